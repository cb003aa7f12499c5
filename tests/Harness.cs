using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the start does and runs the start's commands. The save folder is one for the test run
// (libSaveLoad reads the path once): a fresh save unless the folder is handed back in to boot again on it.
public sealed class Harness : IDisposable
{
	/// <summary>
	/// The field is static, so every Harness in one test run shares this folder.
	/// </summary>
	private static readonly string SAVE_PATH = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	public readonly string SavePath = SAVE_PATH;
	public readonly StringWriter Output = new StringWriter();

	public Harness(string savePath = null)
	{
		// Set before the game starts, so the save path it reads is this folder.
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SAVE_PATH);
		// the game's server requests stay on this machine: a closed loopback port unless a test starts the server
		if (Environment.GetEnvironmentVariable("http_proxy") == null) Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
		// The path handed in only decides whether the folder is kept. The folder in use is always
		// SAVE_PATH.
		if (savePath == null && Directory.Exists(SAVE_PATH)) Directory.Delete(SAVE_PATH, true);
		PlayerLoop.Reset();
		GameData.Delete();
		PlayerLoop.Output = Output;
		Scenes.Register();
		PlayerLoop.Start("title");
	}

	// A save past the tutorial with normal stages 1..open open (current = open), changed by set, booted into the menu top
	public static Harness Boot(Action<GameData> set, int open)
	{
		string path;
		using (Harness h = new Harness())
		{
			path = h.SavePath;
			GameData.I.SetFlag(GameData.E_FLAG.TUTORIAL, false);
			for (int i = 1; i <= open; i++) GameData.I.SetStageOpenFlag(i, true, true);
			GameData.I.m_CurrentNormalBattleStage = open;
			if (set != null) set(GameData.I);
			// Written to disk so the second boot loads this state.
			GameManager.I.SaveGame();
		}
		// Passing the path keeps the folder, so this boot reads the save made above.
		Harness b = new Harness(path);
		b.ToMenu();
		return b;
	}

	// From the title to the menu as a player taps through it
	public void ToMenu()
	{
		Run("wait 400", "tap tex_title_02_0", "wait 200", "tap tex_title_bg", "wait 200");
	}

	// A message as the listing prints its text
	public static string Msg(int id) { return "text \"" + CmnMsgManager.I.GetMsg(id).Replace("\n", "\\n") + "\""; }

	public void Run(params string[] lines)
	{
		foreach (string line in lines) Commands.Run(line);
	}

	// The listing now
	public string Screen()
	{
		// The listing goes to a separate writer, so Output keeps only what the game printed. The
		// earlier writer is put back afterwards.
		StringWriter before = (StringWriter)PlayerLoop.Output;
		StringWriter sw = new StringWriter();
		PlayerLoop.Output = sw;
		PlayerLoop.Listing();
		PlayerLoop.Output = before;
		return sw.ToString();
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		// After disposal, game output goes to the console.
		PlayerLoop.Output = Console.Out;
	}
}
