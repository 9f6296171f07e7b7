/*
 * Defines a map point: a numbered node of the map graph with its connections, an optional station
 * and a kind. A point's squads are not stored; each read finds them by filtering the map's squad
 * list. Registering or unregistering a squad only asks the station view to redraw its indicators.
 * The path helpers read the connections list, which Initialize must create first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum PointType
{
    Planet,
    InnerCorner,
    Hidden
}

public static class MapPointType
{
    public const PointType Planet = PointType.Planet;
}

public class MapPoint : MonoBehaviour
{
    private Station _station;

    public int Index { get; private set; }
    public string SysName { get; private set; }
    public PointType PointType { get; private set; }
    public List<Connection> Connections { get; private set; }
    public bool PerehodVisible { get; private set; }

    public List<Squad> Squads
    {
        // Builds a new list on every read, so callers may change it freely, but each call rescans
        // all squads.
        get { return MapCore.Map.Squads.Where(x => x.CurrentPoint == this && x.Alive).ToList(); }
    }

    public void Initialize(int index, string sysName, PointType pointType)
    {
        Index = index;
        SysName = sysName;
        PointType = pointType;
        Connections = new List<Connection>();
    }

    public Station GetStation()
    {
        return _station;
    }

    public void SetStation(Station station)
    {
        _station = station;
    }

    public List<Squad> GetSquards()
    {
        return Squads;
    }

    public void RegisterSquad()
    {
        RefreshView();
    }

    public void UnRegisterSquad()
    {
        RefreshView();
    }

    private void RefreshView()
    {
        if (_station != null && _station.View != null)
        {
            _station.View.ResetSquadIndicators(null);
        }
    }

    public void ShowPerehod()
    {
        PerehodVisible = true;
    }

    public void HidePerehod()
    {
        PerehodVisible = false;
    }

    public List<MapPoint> GetNormalPassableConnections()
    {
        List<MapPoint> purePoints;
        return GetNormalPassableConnections(out purePoints);
    }

    public List<MapPoint> GetNormalPassableConnections(out List<MapPoint> purePoints)
    {
        // The out list holds only the ends of Normal connections, while the returned list holds
        // the end of every connection whatever its type.
        purePoints = Connections.Where(x => x.ConnectionType == ConnectionType.Normal).Select(x => x.End).ToList();
        return Connections.Select(x => x.End).ToList();
    }

    void OnClick()
    {
        MapCore.Map.OnMapPointClick(this);
    }
}
