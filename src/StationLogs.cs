/*
 * Plain data holders for turn reporting and map painting. A player's upkeep log gathers, for one
 * turn, the total income, squad salary, one entry per station with its income, food use and new
 * buildings, and entries for starving buildings. Hire data pairs a unit with its hire info, and a
 * transition paint records a color for a link between two named ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class HireData
{
    public UnitData Unit;
    public UnitToHire HireInfo;
}

public class StationUpkeepLog
{
    public string Station;
    public ResourcesContainer BuildingIncome;
    public int FoodConsume;
    public List<string> ConstructedBuildings;
}

public class StarvationLog
{
    public string Station;
    public string StarvingBuilding;
    public string DestroedBuildings;
}

public class PlayerUpkeepLog
{
    public int Turn;
    public bool Viewed;
    public float SquadsSalary;
    /// <summary>
    /// These three start out created, so code filling a log can add to them without null checks;
    /// the list fields of the other classes start as null.
    /// </summary>
    public ResourcesContainer Income = new ResourcesContainer();
    public List<StationUpkeepLog> StationUpkeepLogs = new List<StationUpkeepLog>();
    public List<StarvationLog> StarvationLogs = new List<StarvationLog>();
}

public class TransitionPaint
{
    public TransitionPaint(string from, string to, Color color)
    {
        From = from;
        To = to;
        Color = color;
    }

    public string From { get; private set; }
    public string To { get; private set; }
    public Color Color { get; private set; }
}
