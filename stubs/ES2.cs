// Stand-in for Easy Save 2 (the ES2 asset): Save/Exists/LoadArray of arrays in a file at the identifier's path.
// The path options "?tag=NAME" keep several arrays in one file; "encrypt"/"password" are read and not applied.
using System;
using System.Collections.Generic;
using System.IO;

public static class ES2
{
	public static void Save<T>(T[] param, string identifier)
	{
		string tag;
		string path = Parse(identifier, out tag);
		Dictionary<string, byte[]> tags = Read(path);
		byte[] data = new byte[Buffer.ByteLength(param)];
		Buffer.BlockCopy(param, 0, data, 0, data.Length);
		tags[tag] = data;
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			w.Write(tags.Count);
			foreach (var kv in tags)
			{
				w.Write(kv.Key);
				w.Write(kv.Value.Length);
				w.Write(kv.Value);
			}
		}
	}

	public static bool Exists(string identifier)
	{
		string tag;
		string path = Parse(identifier, out tag);
		return Read(path).ContainsKey(tag);
	}

	public static T[] LoadArray<T>(string identifier)
	{
		string tag;
		string path = Parse(identifier, out tag);
		byte[] data;
		if (!Read(path).TryGetValue(tag, out data)) throw new FileNotFoundException(identifier);
		T[] ret = new T[data.Length / System.Runtime.InteropServices.Marshal.SizeOf(typeof(T))];
		Buffer.BlockCopy(data, 0, ret, 0, data.Length);
		return ret;
	}

	private static string Parse(string identifier, out string tag)
	{
		tag = "";
		string[] parts = identifier.Split('?', '&');
		foreach (string p in parts)
		{
			if (p.StartsWith("tag=")) tag = p.Substring(4);
		}
		return parts[0];
	}

	private static Dictionary<string, byte[]> Read(string path)
	{
		Dictionary<string, byte[]> tags = new Dictionary<string, byte[]>();
		if (!File.Exists(path)) return tags;
		using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
		{
			int num = r.ReadInt32();
			for (int i = 0; i < num; i++)
			{
				string key = r.ReadString();
				tags[key] = r.ReadBytes(r.ReadInt32());
			}
		}
		return tags;
	}
}
