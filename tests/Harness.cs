using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the start does, on a save folder of its own, and runs the start's commands
public sealed class Harness : IDisposable
{
	public readonly string SavePath;
	public readonly StringWriter Output = new StringWriter();

	public Harness(string savePath = null)
	{
		SavePath = savePath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SavePath);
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
