// Stand-in for the engine's Resources: returns the assets the host registered (Host.Register).
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			return Host.s_resources.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}
	}
}
