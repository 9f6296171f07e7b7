/*
 * Builds the map scene by loading the station and squad prefabs and making sure each has its view
 * component. It then creates the map GUI, the map (given the station prefab and the GUI), the map
 * core and the screens under a UI root.
 */
using UnityEngine;

public static class MapScene
{
	public static void Build()
	{
		var stationPrefab = Prefab<StationView>("MapObjects/Station");
		Prefab<SquadView>("MapObjects/SimpleSquadFixed");

		var mapGui = new GameObject("MapGUI").AddComponent<MapGUI>();
		var map = new GameObject("Map").AddComponent<Map>();
		map.StationPrefab = stationPrefab;
		map.MapGui = mapGui;
		new GameObject("MapCore").AddComponent<MapCore>();

		MapScreens.Build(new GameObject("UI Root"));
	}

	// the prefab's authored component, as the editor saved it
	static GameObject Prefab<T>(string path) where T : Component
	{
		var prefab = (GameObject)Resources.Load(path);
		// The component is added only when the loaded prefab lacks one, so a prefab that already
		// has it keeps its saved settings.
		if (prefab.GetComponent<T>() == null)
		{
			prefab.AddComponent<T>();
		}
		return prefab;
	}
}
