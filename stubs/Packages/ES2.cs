// Stand-in for the save package: values kept in files under Application.persistentDataPath.
// Paths are "name" or "folder/name" ("folder/" is the folder itself); a "?encrypt=true&password=..."
// tail asks for encryption. A file is a sequence of entries: tag (may be empty), whether it is a
// list, a type code and the value(s). Types: bool, int, float, string, Vector3 and lists/arrays of them.
// An encrypted file is a random salt (16 bytes), a random IV (16 bytes) and the AES-CBC cipher text of
// that sequence, with the key derived from the password by PBKDF2 (SHA-256).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

public static class ES2
{
	static readonly Type[] s_types = { typeof(bool), typeof(int), typeof(float), typeof(string), typeof(Vector3) };

	public static bool Exists(string path)
	{
		string name = Name(path);
		return name.EndsWith("/") ? Directory.Exists(FullPath(name)) : File.Exists(FullPath(name));
	}

	/// <summary>Writes a file holding the one value, tagged with the path's name.</summary>
	public static void Save<T>(T value, string path)
	{
		using (ES2Writer writer = ES2Writer.Create(path))
		{
			writer.Write(value, Name(path));
			writer.Save(false);
		}
	}

	/// <summary>The file's first value.</summary>
	public static T Load<T>(string path)
	{
		using (ES2Reader reader = ES2Reader.Create(path))
			return reader.Read<T>();
	}

	public static List<T> LoadList<T>(string path) { return Load<List<T>>(path); }

	public static T[] LoadArray<T>(string path) { return Load<T[]>(path); }

	/// <summary>Deletes the file, or the folder with all it holds when the path ends in '/'.</summary>
	public static void Delete(string path)
	{
		string name = Name(path);
		string full = FullPath(name);
		if (name.EndsWith("/"))
		{
			if (Directory.Exists(full))
				Directory.Delete(full, true);
		}
		else if (File.Exists(full))
			File.Delete(full);
	}

	static string Name(string path)
	{
		int q = path.IndexOf('?');
		return q < 0 ? path : path.Substring(0, q);
	}

	static string FullPath(string name) { return Path.Combine(Application.persistentDataPath, name); }

	/// <summary>The settings given, with what the path's tail asks for laid over them.</summary>
	static ES2Settings Settings(string path, ES2Settings given)
	{
		ES2Settings s = new ES2Settings();
		if (given != null)
		{
			s.encrypt = given.encrypt;
			s.encryptionPassword = given.encryptionPassword;
		}
		int q = path.IndexOf('?');
		if (q >= 0)
		{
			foreach (string pair in path.Substring(q + 1).Split('&'))
			{
				string[] kv = pair.Split(new[] { '=' }, 2);
				if (kv[0] == "encrypt")
					s.encrypt = kv[1] == "true";
				else if (kv[0] == "password")
					s.encryptionPassword = kv[1];
			}
		}
		return s;
	}

	internal static void WriteFile(string path, ES2Settings settings, byte[] data)
	{
		settings = Settings(path, settings);
		string full = FullPath(Name(path));
		Directory.CreateDirectory(Path.GetDirectoryName(full));
		if (settings.encrypt)
		{
			byte[] salt = RandomNumberGenerator.GetBytes(16), iv = RandomNumberGenerator.GetBytes(16);
			using (Aes aes = Aes.Create())
			{
				aes.Key = Key(settings.encryptionPassword, salt);
				byte[] cipher = aes.EncryptCbc(data, iv);
				data = new byte[32 + cipher.Length];
				salt.CopyTo(data, 0);
				iv.CopyTo(data, 16);
				cipher.CopyTo(data, 32);
			}
		}
		File.WriteAllBytes(full, data);
	}

	internal static byte[] ReadFile(string path, ES2Settings settings)
	{
		settings = Settings(path, settings);
		byte[] data = File.ReadAllBytes(FullPath(Name(path)));
		if (!settings.encrypt)
			return data;
		using (Aes aes = Aes.Create())
		{
			aes.Key = Key(settings.encryptionPassword, data.AsSpan(0, 16).ToArray());
			return aes.DecryptCbc(data.AsSpan(32), data.AsSpan(16, 16));
		}
	}

	static byte[] Key(string password, byte[] salt)
	{
		return Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32);
	}

	internal static void WriteEntry(BinaryWriter w, string tag, Type type, object value)
	{
		bool many = type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));
		Type elem = type.IsArray ? type.GetElementType() : many ? type.GetGenericArguments()[0] : type;
		int code = Array.IndexOf(s_types, elem);
		if (code < 0)
			throw new NotSupportedException("ES2 stand-in cannot store " + type);
		w.Write(tag);
		w.Write(many);
		w.Write((byte)code);
		if (!many)
		{
			WriteValue(w, code, value);
			return;
		}
		IList list = (IList)value;
		w.Write(list.Count);
		foreach (object o in list)
			WriteValue(w, code, o);
	}

	static void WriteValue(BinaryWriter w, int code, object o)
	{
		switch (code)
		{
			case 0: w.Write((bool)o); break;
			case 1: w.Write((int)o); break;
			case 2: w.Write((float)o); break;
			case 3: w.Write((string)o); break;
			default: Vector3 v = (Vector3)o; w.Write(v.x); w.Write(v.y); w.Write(v.z); break;
		}
	}

	/// <summary>Reads one entry: its tag and its value (a list comes back as an array of its element type).</summary>
	internal static KeyValuePair<string, object> ReadEntry(BinaryReader r)
	{
		string tag = r.ReadString();
		bool many = r.ReadBoolean();
		int code = r.ReadByte();
		if (!many)
			return new KeyValuePair<string, object>(tag, ReadValue(r, code));
		Array a = Array.CreateInstance(s_types[code], r.ReadInt32());
		for (int i = 0; i < a.Length; i++)
			a.SetValue(ReadValue(r, code), i);
		return new KeyValuePair<string, object>(tag, a);
	}

	static object ReadValue(BinaryReader r, int code)
	{
		switch (code)
		{
			case 0: return r.ReadBoolean();
			case 1: return r.ReadInt32();
			case 2: return r.ReadSingle();
			case 3: return r.ReadString();
			default: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		}
	}

	/// <summary>A stored value as T; a stored list may be asked for as an array or a List.</summary>
	internal static T As<T>(object v)
	{
		if (v is T)
			return (T)v;
		if (v is Array && typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(List<>))
			return (T)Activator.CreateInstance(typeof(T), v);
		throw new InvalidCastException("ES2: stored " + v.GetType() + ", asked for " + typeof(T));
	}
}
