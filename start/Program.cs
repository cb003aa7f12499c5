// The start: does Unity's part and no more. It registers the scenes "title", "menu" and "battle" with the objects
// each holds, loads "title", and runs one command a line from standard input:
//   wait N | tap NAME[#K] | tap X Y | hold NAME N | drag NAME NAME2 | type TEXT | pause | screen | quit
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityLib;

public static class Scenes
{
	public static void Register()
	{
		PlayerLoop.RegisterScene("title", () =>
		{
			Add<GameManager>();
			AddCamera().AddComponent<cameraRect>();
			Add<FadeBehaviour>();
			Add<NowLoadingBehaviour>();
			Add<WWWWrapper>();
			Add<libSEPlayer>();
			Add<LibBgmPlayer>();
			Add<TitleBehaviour>();
		});
		PlayerLoop.RegisterScene("menu", () =>
		{
			AddCamera();
			Add<DialogBehaviour>();
			Add<MenuBehaviour>();
		});
		PlayerLoop.RegisterScene("battle", () =>
		{
			AddCamera();
			Add<DialogBehaviour>();
			Add<BattleBehaviour>();
		});
	}

	private static GameObject AddCamera()
	{
		GameObject obj = new GameObject("Main Camera");
		obj.tag = "MainCamera";
		obj.transform.localPosition = new Vector3(0f, 0f, -10f);
		Camera cam = obj.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 3.2f;
		return obj;
	}

	private static T Add<T>() where T : Component, new()
	{
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}
}

public static class Commands
{
	// Runs one command; false when it was "quit"
	public static bool Run(string line)
	{
		string[] arg = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (arg.Length == 0 || arg[0].StartsWith("#")) return true;
		string rest = arg.Length > 1 ? arg[1] : "";
		PlayerLoop.Print("> " + line.Trim());
		switch (arg[0])
		{
		case "wait": Frames(int.Parse(rest)); break;
		case "tap":
			string[] xy = rest.Split(' ');
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
			{
				Press(new Vector3(x, float.Parse(xy[1], CultureInfo.InvariantCulture), 0f), 1);
			}
			else Press(Find(rest), 1);
			break;
		case "hold":
			int sp = rest.LastIndexOf(' ');
			Press(Find(rest.Substring(0, sp)), int.Parse(rest.Substring(sp + 1)));
			break;
		case "drag":
			string[] names = rest.Split(' ');
			Drag(Find(names[0]), Find(names[1]));
			break;
		case "type":
			if (!TouchScreenKeyboard.Finish(rest)) PlayerLoop.Print("no keyboard open");
			Frames(1);
			break;
		case "pause":
			PlayerLoop.SendPause(true);
			PlayerLoop.SendPause(false);
			break;
		case "screen": PlayerLoop.Listing(); break;
		case "quit": PlayerLoop.SendQuit(); return false;
		default: PlayerLoop.Print("unknown command " + arg[0]); break;
		}
		return true;
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) PlayerLoop.Frame();
	}

	// World position of the K-th visible sprite named NAME (NAME#K, K from 1)
	public static Vector3 Find(string name)
	{
		int k = 1;
		int sharp = name.LastIndexOf('#');
		if (sharp > 0)
		{
			k = int.Parse(name.Substring(sharp + 1));
			name = name.Substring(0, sharp);
		}
		foreach (PlayerLoop.Drawn d in PlayerLoop.Visible())
		{
			if (d.Name == name && --k == 0) return d.Pos;
		}
		throw new ArgumentException("no visible sprite " + name);
	}

	private static Vector3 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

	// press on a world position for n frames, then release
	private static void Press(Vector3 world, int n)
	{
		Input.SetTouch(true, Screen(world));
		Frames(n);
		Input.SetTouch(false, Screen(world));
		Frames(1);
	}

	private static void Drag(Vector3 from, Vector3 to)
	{
		const int STEPS = 10;
		for (int i = 0; i <= STEPS; i++)
		{
			Input.SetTouch(true, Screen(from + (to - from) * ((float)i / STEPS)));
			Frames(1);
		}
		Input.SetTouch(false, Screen(to));
		Frames(1);
	}
}

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		PlayerLoop.Start("title");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Commands.Run(line)) return;
		}
	}
}
