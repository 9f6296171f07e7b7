/*
 * Console entry point: it loads scene 0, runs the host until idle and prints its log. It then runs
 * input lines as commands until quit or end of input.
 */
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Host.LoadScene(0);
		Host.RunUntilIdle();
		Print(Host.TakeLog());
		var commands = new Commands();
		string line;
		// ReadLine returns null at end of input, which ends the loop just as the quit flag does.
		while (!commands.Quit && (line = Console.ReadLine()) != null)
			Print(commands.Execute(line));
		PlayerPrefs.Save();
	}

	static void Print(string text)
	{
		if (!string.IsNullOrEmpty(text)) Console.WriteLine(text);
	}
}
