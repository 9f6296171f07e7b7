/*
 * Registers the four scenes with the host under indices 0 to 3, each paired with its build method.
 */
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Host.RegisterScene(0, "persistent", Scene0.Build);
		Host.RegisterScene(1, "menu", MenuScene.Build);
		Host.RegisterScene(2, "universal_map", MapScene.Build);
		Host.RegisterScene(3, "universal_battle", BattleScene.Build);
	}
}
