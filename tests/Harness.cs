using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the start does and runs the start's commands. The save folder is one for the test run
// (libSaveLoad reads the path once): a fresh save unless the folder is handed back in to boot again on it.
public sealed class Harness : IDisposable
{
	private static readonly string SAVE_PATH = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	public readonly string SavePath = SAVE_PATH;
	public readonly StringWriter Output = new StringWriter();

	public Harness(string savePath = null)
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SAVE_PATH);
		// the game's server requests stay on this machine: a closed loopback port unless a test starts the server
		if (Environment.GetEnvironmentVariable("http_proxy") == null) Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
		if (savePath == null && Directory.Exists(SAVE_PATH)) Directory.Delete(SAVE_PATH, true);
		PlayerLoop.Reset();
		GameData.Delete();
		PlayerLoop.Output = Output;
		Scenes.Register();
		PlayerLoop.Start("title");
	}

	public void Run(params string[] lines)
	{
		foreach (string line in lines) Commands.Run(line);
	}

	// The listing now
	public string Screen()
	{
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
		PlayerLoop.Output = Console.Out;
	}
}
