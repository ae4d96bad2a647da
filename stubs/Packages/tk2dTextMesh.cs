// Stand-in for the 2D toolkit package's text mesh. No mesh is built: it keeps the text and its look,
// wraps words and estimates the size. Each visible character is 1 unit wide and each line 1 unit
// high before scale; "^cRGBA" colour codes (caret, 'c', four hex digits) take no room.
using System.Text;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	/// <summary>Width in characters that FormatText wraps to; 0 leaves lines as they are.</summary>
	public int wordWrapWidth;

	/// <summary>Changes show at once in this stand-in, so there is nothing left to build.</summary>
	public void Commit() { }

	/// <summary>Breaks lines between words so none is longer than wordWrapWidth visible characters.</summary>
	public string FormatText(string s)
	{
		if (wordWrapWidth <= 0)
			return s;
		StringBuilder sb = new StringBuilder();
		string[] lines = s.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			if (i > 0)
				sb.Append('\n');
			int lineLength = 0;
			bool first = true;
			foreach (string word in lines[i].Split(' '))
			{
				int wordLength = VisibleLength(word);
				if (!first && lineLength + 1 + wordLength > wordWrapWidth)
				{
					sb.Append('\n');
					lineLength = 0;
				}
				else if (!first)
				{
					sb.Append(' ');
					lineLength++;
				}
				sb.Append(word);
				lineLength += wordLength;
				first = false;
			}
		}
		return sb.ToString();
	}

	/// <summary>Size of s as laid out (no wrapping of its own), centred on the mesh's origin.</summary>
	public Bounds GetEstimatedMeshBoundsForString(string s)
	{
		string[] lines = s.Split('\n');
		int longest = 0;
		foreach (string line in lines)
			longest = Mathf.Max(longest, VisibleLength(line));
		return new Bounds(Vector3.zero, new Vector3(longest * scale.x, lines.Length * scale.y, 0f));
	}

	static int VisibleLength(string s)
	{
		int n = 0;
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] == '^' && i + 5 < s.Length && s[i + 1] == 'c')
				i += 5;
			else
				n++;
		}
		return n;
	}
}
