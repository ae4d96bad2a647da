// Stand-in for the save package's writer: collects a sequence of values (tagged or not) and writes them
// to the file on Save. Disposing without Save writes nothing.
using System;
using System.Collections.Generic;
using System.IO;

public class ES2Writer : IDisposable
{
	readonly string m_path;
	readonly ES2Settings m_settings;
	readonly MemoryStream m_data = new MemoryStream();
	readonly BinaryWriter m_writer;

	ES2Writer(string path, ES2Settings settings)
	{
		m_path = path;
		m_settings = settings;
		m_writer = new BinaryWriter(m_data);
	}

	public static ES2Writer Create(string path, ES2Settings settings = null) { return new ES2Writer(path, settings); }

	public void Write<T>(T value) { ES2.WriteEntry(m_writer, "", typeof(T), value); }

	public void Write<T>(T value, string tag) { ES2.WriteEntry(m_writer, tag, typeof(T), value); }

	public void Write<T>(List<T> value) { ES2.WriteEntry(m_writer, "", typeof(List<T>), value); }

	public void Write<T>(T[] value) { ES2.WriteEntry(m_writer, "", typeof(T[]), value); }

	/// <summary>Replaces the file with what was written. The flag changes nothing in this stand-in.</summary>
	public void Save(bool flag)
	{
		m_writer.Flush();
		ES2.WriteFile(m_path, m_settings, m_data.ToArray());
	}

	public void Dispose() { m_writer.Dispose(); }
}
