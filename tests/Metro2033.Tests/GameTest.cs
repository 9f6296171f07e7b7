using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>Base of the game's tests: a fresh data folder, a reset host with the example's scenes, and typed commands.</summary>
public abstract class GameTest : IDisposable
{
	readonly Commands _commands = new Commands();
	/// <summary>
	/// Each test instance gets its own temporary data folder, which Dispose deletes.
	/// </summary>
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "metro-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		// The data path is set before the host is reset and the scenes are registered. Dispose
		// clears it only after its own reset.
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

	/// <summary>Closes the open windows with their back buttons, as the player does before the next move.</summary>
	protected void CloseWindows()
	{
		BaseInterface window;
		// Closes the first window that is showing, each round. The cap of 10 rounds stops the loop
		// if a window never closes.
		for (int i = 0; i < 10 && (window = UnityEngine.Object.FindObjectsOfType<BaseInterface>().FirstOrDefault(x => x.Showing)) != null; i++)
		{
			Run(window.GetType().Name + " OnButtonBackPush");
		}
	}

	protected static Station StationAt(string name)
	{
		return MapCore.Map.Stations.First(x => x.Position.SysName == name);
	}

	public virtual void Dispose()
	{
		Host.Reset();
		Environment.SetEnvironmentVariable("METRO_DATA_PATH", null);
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
	}
}
