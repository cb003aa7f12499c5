// Stand-in for Easy Save 2 (the ES2 asset): Save/Exists/LoadArray of arrays in a file at the identifier's path.
// The game gives no tag and no password: the file holds the array's bytes.
using System;
using System.IO;

public static class ES2
{
	public static void Save<T>(T[] param, string identifier)
	{
		// Only primitive arrays work here, unlike Easy Save.
		byte[] data = new byte[Buffer.ByteLength(param)];
		Buffer.BlockCopy(param, 0, data, 0, data.Length);
		Directory.CreateDirectory(Path.GetDirectoryName(identifier));
		File.WriteAllBytes(identifier, data);
	}

	public static bool Exists(string identifier)
	{
		return File.Exists(identifier);
	}

	public static T[] LoadArray<T>(string identifier)
	{
		byte[] data = File.ReadAllBytes(identifier);
		T[] ret = new T[data.Length / System.Runtime.InteropServices.Marshal.SizeOf(typeof(T))];
		Buffer.BlockCopy(data, 0, ret, 0, data.Length);
		return ret;
	}
}
