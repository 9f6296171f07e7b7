/*
 * Builds the starting SaveData for a campaign from a CSV table. GenerateSave first resets the
 * shared MapCore.IndexGenerator with new IndexGeneratorData. AddFirstSaveData then reads the table
 * in order: a header of map names, station rows, and faction rows. ParseStationString turns each
 * station cell into a StationData and appends any garrison squads to data.SquadDatas. Faction rows
 * become PlayerData with relations set in both directions. Finally every unit is renumbered, and
 * the generator's final state is written back into the save, so the generator must be initialised
 * before any parsing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Metro2033.Parser;
using UnityEngine;

public static class FirstSaveGenerator
{
    private const string _buildingPrefix = "buildings";
    private const string _factionPrefix = "faction";
    private const string _slotPrefix = "slots";
    private const string _settlePrefix = "settle";
    private const string _unitsPrefix = "units";

    /// <summary>
    /// ',' separates parameters such as "faction@X,slots@4", and '@' separates a parameter's prefix
    /// from its values; the same pair also splits faction relation strings such as "B@r,C@r".
    /// </summary>
    private static char[] _paramSeparators = new char[] { ',' };
    private static char[] _valueSeparators = new char[] { '@' };

    private static void AddFirstSaveData(SaveData data, Map map, int campainIndex)
    {
		string firstSaveCsv = string.Format(Constants.Paths.FirstSave, MenuLoader.CampaignIndex);
		
        Stream fileStream = null;
        // Windows player builds read the table from a file on disk, with GetFileStream appending
        // ".csv"; every other platform loads it as a TextAsset from Resources.
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
			fileStream = GetFileStream(firstSaveCsv);
        }
        else
        {
			fileStream = GetResourceStream(firstSaveCsv);
        }

        using StreamReader reader = new StreamReader(fileStream);
        var mapNamesStr = reader.ReadLine();
        // The first line lists the map columns, with quotes and spaces stripped and empty cells
        // dropped, so mapNames.Count decides how many station/data cell pairs each following row
        // is read for.
        List<string> mapNames = mapNamesStr.Replace("\"", string.Empty).Replace(" ", string.Empty).Trim().Split(GlobalParser.SeparatorColumns, StringSplitOptions.RemoveEmptyEntries).ToList();
        
        var line = reader.ReadLine();
        data.StationDatas = new List<StationData>();
        data.SquadDatas = new List<SquadData>();
        // Station rows run until an empty line or one starting with "/", and that terminating line
        // is left in line.
        while(!string.IsNullOrEmpty(line) && !line.StartsWith("/"))
        {
            line = line.Replace(" ", string.Empty).Trim();
            var split = line.Split(GlobalParser.SeparatorColumns);
            // Pair i sits at cells 2i and 2i+1: for i = 1 the station is split[2] and its data
            // split[3], which needs split.Length of at least 4; a shorter row stops reading
            // further maps for that row.
            for (int i = 0; i < mapNames.Count; i++)
            {
                //в строке 2 элемента: имя станции и ее данные
                //мы перебираем карты, поэтому добавляем 2
                if (split.Length < (i * 2 + 2))
                {
                    break;
                }
                var station = split[i * 2];
                if (string.IsNullOrEmpty(station) == false)
                {
                    // A name that matches no map point's SysName, or a point of another type,
                    // yields no StationData and no error.
                    var mapPoint = map.MapPoints.FirstOrDefault(x => x.SysName == station);
                    if (mapPoint != null && mapPoint.PointType == MapPointType.Planet)//станции - на планетах
                    {
                        // Each station draws one fresh squad index before parsing, and
                        // ParseStationString gives that index to any garrison squad it creates.
                        data.StationDatas.Add(ParseStationString(mapPoint, split[i * 2 + 1],MapCore.IndexGenerator.GenerateSquadIndex(), data));
                    }
                }
            }
            line = reader.ReadLine();
        }
        // The first read drops the line right after the terminator, and the second loads the first
        // faction row, so exactly one line between the two blocks is ignored.
        line = reader.ReadLine();
        line = reader.ReadLine();

        data.PlayerDatas = new List<PlayerData>();
        Dictionary<Faction, string> relations = new Dictionary<Faction, string>();
        
        // In each faction row, cell 0 is the faction and cell 1 its relation list or "none". Cell
        // 2 becomes a flag when positive, and cells 4 and 3 are passed, in that order, as
        // GenerateNewPlayerData's last two arguments. The block ends at the first empty line or
        // end of file.
        while(!string.IsNullOrEmpty(line))
        {
            line = line.Replace(" ", string.Empty).Trim();
            var split = line.Split(GlobalParser.SeparatorColumns);
            var faction = GlobalParser.ParseEnumFaction(split[0]);
            var playerData = Player.GenerateNewPlayerData(faction, int.Parse(split[2]) > 0, int.Parse(split[4]), int.Parse(split[3]));
            if (split[1] != "none")
            {
                // Relations are applied only after all rows are read, so a row may name a faction
                // whose PlayerData comes later; Dictionary.Add throws if one faction has two rows
                // with relations.
                relations.Add(faction, split[1]);
            }
            data.PlayerDatas.Add(playerData);

            line = reader.ReadLine();
        }

        // Each "target@relation" entry is written both ways: for row A with "B@r", both
        // A.Relations[B] and B.Relations[A] become r. Later entries overwrite earlier values for
        // the same pair, and a side with no PlayerData is skipped.
        foreach(var factionRelation in relations)
        {
            string[] values = factionRelation.Value.Split(_paramSeparators);

            foreach(var val in values)
            {
                var factionAndRelation = val.Split(_valueSeparators);
                var targFaction = GlobalParser.ParseEnumFaction(factionAndRelation[0]);
                var relation = GlobalParser.ParseEnumFactionRelation(factionAndRelation[1]);
                var playerData = data.PlayerDatas.FirstOrDefault(x => x.Faction == factionRelation.Key);
                if(playerData != null)
                {
                    playerData.Relations[(int)targFaction] = (int)relation;
                }
                playerData = data.PlayerDatas.FirstOrDefault(x => x.Faction == targFaction);
                if (playerData != null)
                {
                    playerData.Relations[(int)factionRelation.Key] = (int)relation;
                }
            }
        }
        

        // Renumbers every garrison unit 1, 2, 3… in squad order, overwriting the indices given at
        // construction; PushIndex also rebuilds each unit's Name from its new index.
        var allUnits = data.SquadDatas.SelectMany(x => x.Units).ToList();
        int index = 1;
        foreach(var unit in allUnits)
        {
            unit.PushIndex(index);
            index++;
        }
    }

    public static SaveData GenerateSave(Map map, int campainIndex)
    {
        SaveData saveData = new SaveData();
        saveData.IndexData = new IndexGeneratorData();
        // Squad and unit indices drawn during parsing come from this new IndexGeneratorData;
        // IndexData is then replaced with the generator's final state, so later indices continue
        // after the ones used here.
        MapCore.IndexGenerator.Init(saveData.IndexData);
        saveData.TurnNumber = 1;

        AddFirstSaveData(saveData, map, campainIndex);

        saveData.NewsDatas = new List<NewsSaveData>();
        saveData.SpawnDatas = new List<SpawnSaveData>();

        saveData.IndexData = MapCore.IndexGenerator.GenerateSave();
        return saveData;
    }

    /// <summary>
    /// Starts from a default station (Wild owner, not settlable, no slots, buildings or workers),
    /// which "none" returns unchanged; otherwise each "prefix@values" parameter is applied in
    /// order.
    /// </summary>
    private static StationData ParseStationString(MapPoint mapPoint, string source, int garissonIndex, SaveData saveData)
    {
        StationData result = new StationData();

        result.BuildingSaves = new List<BuildingSaveData>();
        result.MapPointIndex = mapPoint.Index;
        result.Owner = Faction.Wild;
        result.settleStatus = SettleStatus.NotSettlable;
        result.Slots = new List<SlotData>();
        result.WorkerDatas = new List<WorkerData>();
        result.BuildIsActive = true;

        if (source == "none")
        {
            return result;
        }

        List<string> paramsSplit = source.Replace(" ", string.Empty).Trim().Split(_paramSeparators, StringSplitOptions.RemoveEmptyEntries).ToList();

        foreach (var param in paramsSplit)
        {
            string[] valuesSplit = param.Split(_valueSeparators, StringSplitOptions.RemoveEmptyEntries);

            // Unknown prefixes are ignored. Parameter order matters for units, because the
            // garrison squad takes result.Owner as it stands at that point, so "faction" must come
            // before "units" or the squad stays Wild.
            switch (valuesSplit[0])
            {
                case _factionPrefix:
                    result.Owner = GlobalParser.ParseEnumFaction(valuesSplit[1]);
                    break;
                case _settlePrefix:
                    result.settleStatus = GlobalParser.ParseEnumSettleStatus(valuesSplit[1]);
                    break;
                case _slotPrefix:
                    int count = int.Parse(valuesSplit[1]);
                    // Replaces the slot list, including slots from an earlier "slots" parameter,
                    // with count freshly generated free slots.
                    result.Slots = Station.GenrateFreeSlots(count);
                    break;
                case _buildingPrefix:
                    // "buildings@a@b" adds two constructed buildings with Index 1 and 2 and
                    // lowercased system names.
                    for (int i = 1; i < valuesSplit.Length; i++)
                    {
                        result.BuildingSaves.Add(new BuildingSaveData()
                        {
                            BuildCooldown = 0,
                            Index = i,
                            IsConctructed = true,
                            StarvingCounter = 0,
                            StopedByPlayer = false,
                            SystemName = valuesSplit[i].ToLower(),
                            Technologies = new List<string>()
                        });
                    }
                    break;
                case _unitsPrefix:
                    var squadPreset = GameCore.DataBase.Squads[valuesSplit[1]];
                    if (squadPreset != null)
                    {
                        var squadData = new SquadData();
                        squadData.SquadType = SquadType.Garissoned;
                        squadData.CurrentPoint = mapPoint.Index;
                        squadData.PreviousPoint = mapPoint.Index;
                        squadData.Owner = result.Owner;
                        // All squads of one station share garissonIndex, since it is drawn once
                        // per station.
                        squadData.Index = garissonIndex;
                        
                        squadData.Units = new List<UnitXMLData>();
                        foreach (var unit in squadPreset.Units)
                        {
                            var data = new UnitXMLData(GameCore.DataBase.Units[unit.UnitName], unit.Exp);
                            data.Echelon = unit.Echelon;
                            squadData.Units.Add(data);
                        }
                        
                        saveData.SquadDatas.Add(squadData);
                    }
                    break;
            }
        }

        // Building k (0-based) takes slot k, so the station needs at least as many slots as
        // buildings. This runs after all parameters, so "slots" may appear before or after
        // "buildings".
        int slotIndex = 0;
        foreach (var saveBuilding in result.BuildingSaves)
        {
            result.Slots[slotIndex].BuildingIndex = saveBuilding.Index;
            slotIndex++;
        }

        return result;
    }


    private static Stream GetResourceStream(string path)
    {
        var file = Resources.Load(path) as TextAsset;

        // The asset's bytes are wrapped in a MemoryStream so the reader receives a Stream on both
        // platforms.
        return new MemoryStream(file.bytes);
    }

    private static Stream GetFileStream(string path)
    {
        string personalPath = string.Empty;
        string fileName = path + ".csv";
        string pathFilePersonal = System.IO.Path.Combine(personalPath, fileName);

        return File.OpenRead(pathFilePersonal);
    }
}
