using System;
using System.IO;
using UnityEngine;

/// <summary>Base of the game's tests: a fresh data folder, a reset host with the example's scenes, and typed commands.</summary>
public abstract class GameTest : IDisposable
{
	readonly Commands _commands = new Commands();
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "metro-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("METRO_DATA_PATH", DataPath);
		Host.Reset();
		GameCore.ResetCombatInformation();
		Scenes.Register();
	}

	/// <summary>Loads scene 0 as the player starts the game and runs until it waits for input; returns the log.</summary>
	protected string Boot()
	{
		Host.LoadScene(0);
		Host.RunUntilIdle();
		return Host.TakeLog();
	}

	/// <summary>Types one command (see example/Commands.cs); returns what the game logged and the command's answer.</summary>
	protected string Run(string command) { return _commands.Execute(command); }

	public virtual void Dispose()
	{
		Host.Reset();
		Environment.SetEnvironmentVariable("METRO_DATA_PATH", null);
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
	}
}
