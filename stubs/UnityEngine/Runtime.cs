// Stand-in for Unity's runtime services (Time, Screen, Application, SystemInfo, Debug, Resources) and its
// input devices (Input, TouchScreenKeyboard), which the start program drives with scripted touches and typed text.
// Settings come from environment variables: PERSISTENT_DATA_PATH, DEVICE_ID, RESOURCES_PATH.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public const float FRAME_TIME = 1f / 60f;
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				return string.IsNullOrEmpty(path) ? Path.Combine(Directory.GetCurrentDirectory(), "persistent") : path;
			}
		}

		// No browser here: print the address that would open
		public static void OpenURL(string url) { PlayerLoop.Print("OpenURL " + url); }

		// The scene changes at the end of the frame, as in Unity
		public static void LoadLevel(string name) { PlayerLoop.LoadScene(name); }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = Environment.GetEnvironmentVariable("DEVICE_ID");
				return string.IsNullOrEmpty(id) ? "0000000000000001" : id;
			}
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public static class Resources
	{
		private static readonly string[] EXTS = { ".png", ".txt", ".json", ".wav" };

		// src/Assets/Resources of this checkout (or RESOURCES_PATH)
		private static string RootPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("RESOURCES_PATH");
				if (!string.IsNullOrEmpty(path)) return path;
				for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
				{
					string p = Path.Combine(dir.FullName, "src", "Assets", "Resources");
					if (Directory.Exists(p)) return p;
				}
				return Path.Combine("src", "Assets", "Resources");
			}
		}

		public static Object Load(string path)
		{
			foreach (string ext in EXTS)
			{
				string file = Path.Combine(RootPath, path + ext);
				if (File.Exists(file)) return LoadFile(file);
			}
			return null;
		}

		public static Object[] LoadAll(string path)
		{
			List<Object> list = new List<Object>();
			string dir = Path.Combine(RootPath, path);
			if (Directory.Exists(dir))
			{
				List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
				{
					if (Array.IndexOf(EXTS, Path.GetExtension(file)) < 0) continue;
					list.Add(LoadFile(file));
				}
			}
			return list.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload) { }

		private static Object LoadFile(string file)
		{
			Object obj;
			byte[] data = File.ReadAllBytes(file);
			switch (Path.GetExtension(file))
			{
			case ".png":
				// IHDR: width and height, big endian, at bytes 16 and 20
				obj = new Texture2D(BigEndian(data, 16), BigEndian(data, 20));
				break;
			case ".wav":
				// byte rate at 28, data size after the "data" chunk id
				int dataPos = IndexOf(data, "data");
				int size = dataPos < 0 ? 0 : BitConverter.ToInt32(data, dataPos + 4);
				obj = new AudioClip((float)size / BitConverter.ToInt32(data, 28));
				break;
			default:
				obj = new TextAsset(new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'));
				break;
			}
			obj.name = Path.GetFileNameWithoutExtension(file);
			return obj;
		}

		private static int BigEndian(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

		private static int IndexOf(byte[] d, string id)
		{
			for (int i = 12; i + 8 <= d.Length; i++)
			{
				if (d[i] == id[0] && d[i + 1] == id[1] && d[i + 2] == id[2] && d[i + 3] == id[3]) return i;
			}
			return -1;
		}
	}

	// The touch panel: one finger, reported through the mouse calls; the start program presses and moves it
	public static class Input
	{
		private static bool s_Pressed, s_Now, s_Before;
		private static Vector3 s_Pos, s_NowPos;

		public static Vector3 mousePosition { get { return s_NowPos; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_Now; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Now && !s_Before; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_Now && s_Before; }

		// device side: the finger's state from the next frame on (screen pixels, origin bottom left)
		public static void SetTouch(bool pressed, Vector3 screenPos)
		{
			s_Pressed = pressed;
			s_Pos = screenPos;
		}

		internal static void NextFrame()
		{
			s_Before = s_Now;
			s_Now = s_Pressed;
			s_NowPos = s_Pos;
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0,
	}

	// The on-screen keyboard: open until the user finishes it (the start program's "type" command)
	public class TouchScreenKeyboard
	{
		private static TouchScreenKeyboard Current { get; set; }
		public string text { get; set; }
		public bool done { get; private set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			Current = new TouchScreenKeyboard { text = text };
			return Current;
		}

		// device side: the user types text and closes the keyboard
		public static bool Finish(string typed)
		{
			if (Current == null || Current.done) return false;
			Current.text = typed;
			Current.done = true;
			return true;
		}
	}
}
