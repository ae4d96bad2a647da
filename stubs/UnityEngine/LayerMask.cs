// Stand-in for the engine's LayerMask and its layer names: the built-in names, then each new name gets the next free user layer.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
		};
		const int BuiltInCount = 5;
		const int FirstUserLayer = 8;
		const int LayerCount = 32;

		int m_mask;

		public int value { get { return m_mask; } set { m_mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int i) { LayerMask m = new LayerMask(); m.m_mask = i; return m; }

		/// <summary>The layer index of a name; a name not known yet is given the next free user layer (-1 once all are taken).</summary>
		public static int NameToLayer(string layerName)
		{
			int layer;
			if (s_layers.TryGetValue(layerName, out layer))
				return layer;
			layer = FirstUserLayer + (s_layers.Count - BuiltInCount);
			if (layer >= LayerCount)
				return -1;
			s_layers[layerName] = layer;
			return layer;
		}
	}
}
