/*
 * Holds the setup for one battle: attacker and defender unit lists, cover placements, the station
 * and whether each side is human or AI-driven. It is meant for XmlSerializer: the public
 * underscore fields and attribute fields carry the XML data, while the read-only properties are
 * marked XmlIgnore and only expose those fields. The full constructor takes the given units or
 * parses them from a debug settings text, then always generates fresh covers and a station, so
 * covers passed in from outside are never kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

[XmlType("BattleData")]
/// <summary>
/// контент для работы с битвой
/// </summary>
public class BattleData
{
    //юниты нападающих
    [XmlArray("AtackerUnits"), XmlArrayItem(typeof(UnitXMLData))]
    public List<UnitXMLData> _atackerUnits;

    [XmlArray("DefendUnits"), XmlArrayItem(typeof(UnitXMLData))]
    public List<UnitXMLData> _defendUnits;

    [XmlArray("CoverDatas"), XmlArrayItem(typeof(CoverData))]
    public List<CoverData> _cover;

    [XmlElement(typeof(StationData))]
    public StationData _stationData;

    /// <summary>
    /// юниты нападающих
    /// </summary>
    [XmlIgnore]
    public List<UnitXMLData> AtackerUnits
    { get { return _atackerUnits; } }

    /// <summary>
    /// юниты защитников
    /// </summary>
    [XmlIgnore]
    public List<UnitXMLData> DefendUnits
    { get { return _defendUnits; } }

    /// <summary>
    /// укрытия на поле
    /// </summary>
    [XmlIgnore]
    public List<CoverData> Cover
    { get { return _cover; } }

    /// <summary>
    /// поле
    /// </summary>
    [XmlIgnore]
    public StationData Station
    { get { return _stationData; } }

    /// <summary>
    /// Places five covers on any echelon, then defenderBonusCovers more restricted to higher
    /// echelons. Bonus covers restart their numbering at Barricade_1, so their names repeat those
    /// of the first five.
    /// </summary>
    private List<CoverData> GenerateCover(int defenderBonusCovers = 0)
    {
        List<CoverData> coverDatas = new List<CoverData>();

        for (int i = 0; i < 5; i++)
        {
            CoverData singleCover = new CoverData();

            singleCover.CoverName = "Barricade_" + (i + 1);

            // Redraws the cell until no cover already in the list has the same Echelon and
            // Position, so each cell holds at most one cover.
            do
            {
                singleCover.Echelon = RuntimeVariables.RandomInteger(0, Constants.EchelonCount);
                singleCover.Position = RuntimeVariables.RandomInteger(0, Constants.EchelonSize - 1);

                singleCover.ProtectionRating = 25;
            }
            while (coverDatas.Exists(x => x.Position == singleCover.Position && x.Echelon == singleCover.Echelon));
            coverDatas.Add(singleCover);
        }

        for (int i = 0; i < defenderBonusCovers; i++)
        {
            CoverData singleCover = new CoverData();

            singleCover.CoverName = "Barricade_" + (i + 1);

            do
            {
                // The lower bound of 3 keeps bonus covers out of echelons 0 to 2.
                singleCover.Echelon = RuntimeVariables.RandomInteger(3, Constants.EchelonCount);
                singleCover.Position = RuntimeVariables.RandomInteger(0, Constants.EchelonSize - 1);

                singleCover.ProtectionRating = 25;
            }
            while (coverDatas.Exists(x => x.Position == singleCover.Position && x.Echelon == singleCover.Echelon));
            coverDatas.Add(singleCover);
        }

        return coverDatas;
    }

    /// <summary>
    /// Chooses the station name by priority: the static ForcedStationName first, then the station
    /// argument, then a random name.
    /// </summary>
    private StationData GenetateStationData(string station)
    {
        StationData stationData = new StationData();

        if (ForcedStationName != MenuLoader.ForceStationName.Unset)
        {
            switch (ForcedStationName)
            {
                case MenuLoader.ForceStationName.Station1:
                    stationData.StationName = "Station_1";
                break;
                case MenuLoader.ForceStationName .Station2:
                    // The Station2 option maps to "Station_5", not "Station_2".
                    stationData.StationName = "Station_5";
                break;
                default:
                    stationData.StationName = "Station_1";
                break;
            }
        }
        else if (!string.IsNullOrEmpty(station))
        {
            stationData.StationName = station;
        }
        else
        {
            stationData.GenerateRandomStationName();
        }

        return stationData;
    }

    //вычисляет юнитов из названия
    private List<UnitXMLData> GenerateUnits(params string[] names)
    {
        List<UnitXMLData> units = new List<UnitXMLData>();
        foreach (var name in names)
        {
            // Splitting on both ':' and '@' turns "1:Name@2" into ["1", "Name", "2"] and "1:Name"
            // into ["1", "Name"].
            string[] details = name.Split(new char[] { ':', '@' }, StringSplitOptions.RemoveEmptyEntries);

            //эшелон:имя@экип
            if (name.IndexOf("@", StringComparison.Ordinal) != -1)
            {
                // int.Parse and Convert.ToInt32 throw on non-numeric text, so a malformed entry
                // aborts the whole constructor.
                int line = int.Parse(details[0]);
                int equipment = Convert.ToInt32(details[2]);

                var originalData = GameCore.DataBase.Units[details[1]];
                // The equipment value is 1-based: with equipment 2 and XpLvls[1] equal to 5, the
                // unit gets xpLevel 4.
                int xpLevel = originalData.XpLvls[equipment - 1] - 1;

                var unit = new UnitXMLData(originalData, xpLevel, true);

                unit.Echelon = line;

                units.Add(unit);
            }
            else
            {
                //эшелон:имя
                int line = int.Parse(details[0]);

                var originalData = GameCore.DataBase.Units[details[1]];
                // Entries without '@' always start at xpLevel 0.
                int xpLevel = 0;
                UnitXMLData unit = new UnitXMLData(originalData, xpLevel, true);

                unit.Echelon = line;

                units.Add(unit);
            }
        }
        return units;
    }

    [XmlAttribute("AttackerIsHuman")]
    public bool AtackerIsHuman;
    [XmlAttribute("DefenderIsHuman")]
    public bool DefenderIsHuman;
    [XmlAttribute("DefenderAiName")]
    public SquadAiName DefenderAIName;
    [XmlAttribute("AttackerAiName")]
    public SquadAiName AttackerAIName;
    /// <summary>
    /// Static and therefore shared by every BattleData. XmlSerializer does not write static fields,
    /// so it never appears in the XML; GenetateStationData reads it each time a station is built.
    /// </summary>
    [XmlAttribute("TutorialMode")]
    [XmlIgnore]
    public static MenuLoader.ForceStationName ForcedStationName = MenuLoader.ForceStationName.Unset;

    /// <summary>
    /// The debug file is used only when either unit list is null; a non-null list is stored as-is,
    /// without copying.
    /// </summary>
    public BattleData(List<UnitXMLData> attackers, List<UnitXMLData> defenders, bool atackerIsHuman, 
                      bool defenderIsHuman, SquadAiName attackerAi, SquadAiName defenderAiName, string stationModel,
                      int defenderBonusCover = 0)
    {
        //если хоть одно значение не задано - включаем по умлочанию 
        if (attackers == null || defenders == null)
        {
            List<string> res = ResourceTextLoader.LoadAsTextData(Constants.Paths.DebugBattleSettings, string.Empty);

            _atackerUnits = GenerateUnits(res[0].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            _defendUnits = GenerateUnits(res[1].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));   
        }
        else
        {
            _atackerUnits = attackers;
            _defendUnits = defenders;
        }

        AtackerIsHuman = atackerIsHuman;
        DefenderIsHuman = defenderIsHuman;
        AttackerAIName = attackerAi;
        DefenderAIName = defenderAiName;

        //генерация пятерки эшелонов и укрытий
        _cover = GenerateCover(defenderBonusCover);

        // A null or empty stationModel falls back to the forced or the random name.
        _stationData = GenetateStationData(stationModel);
    }

    /// <summary>
    /// Uses the Basic AI for both sides and passes a null station, so the station comes from
    /// ForcedStationName or a random pick, with no bonus covers.
    /// </summary>
    public BattleData(List<UnitXMLData> attackers, List<UnitXMLData> defenders, bool atackerIsHuman, bool defenderIsHuman)
        : this(attackers, defenders, atackerIsHuman, defenderIsHuman, SquadAiName.Basic, SquadAiName.Basic, null)
    {
    }

    /// <summary>
    /// Needed by XmlSerializer; it runs no generation, so every field stays null or default until
    /// deserialization fills it.
    /// </summary>
    public BattleData()
    {
    }

    [XmlType("CoverData")]
    /// <summary>
    /// содержимое эшелонов и укрытий
    /// </summary>
    public class CoverData
    {
        /// <summary>
        /// название укрытия
        /// </summary>
        [XmlAttribute("CoverName")]
        public string CoverName;

        /// <summary>
        /// ряд юнитов
        /// </summary>
        [XmlAttribute("Echelon")]
        public int Echelon;

        /// <summary>
        /// позиция в этом ряду
        /// </summary>
        [XmlAttribute("Position")]
        public int Position;

        /// <summary>
        /// GenerateCover always sets this to 25.
        /// </summary>
        [XmlAttribute("ProtectionRating")]
        public float ProtectionRating;
    }

   [XmlType("StationData")]
    public class StationData
    {
       [XmlAttribute("StationName")]
        public string StationName;

        public void GenerateRandomStationName()
        {
            // The number comes from RuntimeVariables.RandomInteger(1, 5); whether 5 can be drawn
            // depends on that method's bounds.
            StationName = "Station_" + RuntimeVariables.RandomInteger(1, 5);
        }
    }
}
