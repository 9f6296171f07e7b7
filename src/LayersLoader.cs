/*
 * Loads one station prefab from Resources on Awake, chosen by the TestStation field, and passes it
 * to Pool.Pull with a null second argument. On disable it asks Unity to unload assets that are no
 * longer referenced.
 */
using UnityEngine;

public class LayersLoader : MonoBehaviour 
{	
    private GameObject _currentStationAsset;

	/// <summary>
	/// Member names double as prefab names under Resources/_stations, numbered 0 to 19.
	/// </summary>
	public enum Stations
	{
        station_1 = 0	,
        station_2		, 
        station_3		, 
        station_4		, 
        station_5		, 
        station_6		, 
        station_7		, 
        station_8		, 
        station_9		, 
        station_10		,
        station_11		,
        station_12		,
        station_13		,
        station_14		,
        station_15		,
        station_16		,
        station_17		,
        station_18		,
        station_19		,
        station_20		,		
	}

	public Stations TestStation;

	void Awake ()
	{
        LoadLayers();
	}

    void OnDisable()
    {
        UnloadAssets();
    }

    void LoadLayers()
    {
        LoadStation();      
    }

    void LoadStation()
    {        
        // For station_3 the path is "_stations/station_3"; Resources.Load returns null if no
        // prefab exists there.
        _currentStationAsset = (GameObject)Resources.Load("_stations/" + TestStation.ToString(), typeof(GameObject));
        
        Debug.Log("_currentStation " + _currentStationAsset.name);

        Pool.Pull(_currentStationAsset, null);
    }

    void UnloadAssets()
    {
        // Frees only assets nothing still references, so the pulled station is released only once
        // no longer used.
        Resources.UnloadUnusedAssets();
    }
}
