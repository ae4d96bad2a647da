// Stand-in for the save package's reader: reads a file's values back in the order written, or by tag.
// Reading past the last value throws EndOfStreamException.
using System;
using System.Collections.Generic;
using System.IO;

public class ES2Reader : IDisposable
{
	readonly string m_path;
	readonly List<KeyValuePair<string, object>> m_entries = new List<KeyValuePair<string, object>>();
	int m_next;

	ES2Reader(string path, ES2Settings settings)
	{
		m_path = path;
		using (BinaryReader r = new BinaryReader(new MemoryStream(ES2.ReadFile(path, settings))))
			while (r.BaseStream.Position < r.BaseStream.Length)
				m_entries.Add(ES2.ReadEntry(r));
	}

	public static ES2Reader Create(string path, ES2Settings settings = null) { return new ES2Reader(path, settings); }

	public T Read<T>()
	{
		if (m_next >= m_entries.Count)
			throw new EndOfStreamException("ES2: no more values in " + m_path);
		return ES2.As<T>(m_entries[m_next++].Value);
	}

	public T Read<T>(string tag)
	{
		int i = m_entries.FindIndex(e => e.Key == tag);
		if (i < 0)
			throw new KeyNotFoundException("ES2: no tag " + tag + " in " + m_path);
		return ES2.As<T>(m_entries[i].Value);
	}

	public T[] ReadArray<T>() { return Read<T[]>(); }

	public void Dispose() { }
}
