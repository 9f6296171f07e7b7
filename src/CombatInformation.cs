/*
 * Packs a pending fight between two squads into serializable form and can settle it without a
 * battle scene. The constructor copies each squad's units into XML unit data and adds station
 * turrets to the defender, then builds the BattleData. AutoResolveBattle reads that BattleData,
 * fills VictotyInfo and changes unit Damage in place. It needs BattleData to be set, either by the
 * two-squad constructor with a defender or by deserialization.
 */
using System.Collections.Generic;
using System;
using System.Xml.Serialization;
using System.Linq;

/// <summary>
/// Краткая информация о предстоящем бое(короткая информация, которую можно передать в автокалькулятор боя, а также получить информацию о результатах боя, передав её обратно в расчётную...BattleConstructor)
/// </summary>
[XmlType("CombatInformation")]
public class CombatInformation
{
    /// <summary>
    /// Saved XML depends on these element names, not on the field names.
    /// </summary>
    [XmlElement("AllySquard")]
    public int AttackerIndex;
    [XmlElement("EnemySquard")]
    public int DefenderIndex;

    [XmlElement(typeof(BattleData))]
    public BattleData BattleData;

    [XmlElement(typeof(VictotyInforamtion))]
    public VictotyInforamtion VictotyInfo;

    [XmlAttribute("DayStart")]
    public bool DayStart;

    /// <summary>
    /// Used by XmlSerializer; Attacker and Defender are not serialized and stay null here.
    /// </summary>
    public CombatInformation() {}

    public CombatInformation(Squad attacker, Squad defender)
    {
        Attacker = attacker;
        Defender = defender;

        // With no defender, only the squad references are kept, and the indices and BattleData
        // stay unset.
        if (defender == null) return;

        AttackerIndex = Attacker.Index;
        DefenderIndex = Defender.Index;

        Station station = attacker.CurrentStation;
        // Bonuses come from the attacker's current station, and the float sums are truncated, so
        // 2.9 turrets give 2.
        int coverBonus = 0;
        int turrelBonus = 0;

        if (station != null)
        {
            coverBonus = (int)station.GetBonusSummary(OtherBonusType.addCover);
            turrelBonus = (int)station.GetBonusSummary(OtherBonusType.addTurrel);
        }

        List<UnitXMLData> AttackerUnits = new List<UnitXMLData>();
        foreach (UnitData unit in Attacker.Units)
        {
            AttackerUnits.Add(unit.GetXmlDataCopy());
        }

        List<UnitXMLData> DefenderUnits = new List<UnitXMLData>();
        foreach (UnitData unit in Defender.Units)
        {
            DefenderUnits.Add(unit.GetXmlDataCopy());
        }

        // Each turret is built at the level stored at index 5 of its level table and gets Index
        // -1.
        for (int n = 0; n < turrelBonus; n++)
        {
            UnitOriginalData uod = GameCore.DataBase.Units["turrel"];
            if (uod != null)
            {
                int level = uod.XpLvls[5];
                UnitXMLData newUnitXmlData = new UnitXMLData(uod, level, true, null);
                newUnitXmlData.Index = -1;
                // Only the first half of the echelons is tried, using integer division: an
                // EchelonCount of 5 tries 0 and 1. If all are full, that turret is not added.
                for (int i = 0; i < Constants.EchelonCount / 2; i++)
                    if (DefenderUnits.Count(x => x.Echelon == i) < Constants.EchelonSize)
                    {
                        newUnitXmlData.Echelon = i;
                        DefenderUnits.Add(newUnitXmlData);
                        break;
                    }
            }
        }
        string Location = null;
        BattleData = new BattleData(AttackerUnits, DefenderUnits, attacker.Player.IsHuman, defender.Player.IsHuman, attacker.SquadAiName, defender.SquadAiName, Location, coverBonus);
    }
    
    
    [XmlIgnore]
    public Squad Attacker
    {
        get ;
        private set;
    }
    [XmlIgnore]
    public Squad Defender
    {
        get ;
        private set;
    }

    public void AutoResolveBattle()
    {
        VictotyInfo = new VictotyInforamtion();

        List<UnitXMLData> AttackerUnits = BattleData.AtackerUnits;
        List<UnitXMLData> DefenderUnits = BattleData.DefendUnits;

        // These are the same list objects as BattleData's, so the Damage changes below show in
        // both.
        VictotyInfo.AttackerSurvivours = AttackerUnits;
        VictotyInfo.DefenderSurvivours = DefenderUnits;

        // A human side wins here outright, and a human attacker beats even a human defender. No
        // winner takes damage in this branch.
        if (BattleData.AtackerIsHuman) VictotyInfo.AttackerIsWinner = true;
        else if (BattleData.DefenderIsHuman) VictotyInfo.AttackerIsWinner = false;
        else
        {
            int totalAttackerXp = 0;
            int totalDefenderXp = 0;
            foreach (UnitXMLData unit in BattleData.AtackerUnits)
            {
                UnitOriginalData uod = GameCore.DataBase.Units[unit.SystemName];
                totalAttackerXp += uod.GetLevel(unit.Exp);
            }
            foreach (UnitXMLData unit in BattleData.DefendUnits)
            {
                UnitOriginalData uod = GameCore.DataBase.Units[unit.SystemName];
                totalDefenderXp += uod.GetLevel(unit.Exp);
            }

            // Strength is the sum of unit levels from experience, and a tie goes to the defender.
            VictotyInfo.AttackerIsWinner = totalAttackerXp > totalDefenderXp; 
            List<UnitXMLData> winnerUnits = VictotyInfo.AttackerIsWinner ? AttackerUnits : DefenderUnits;

            // Totals of 10 against 4 give a ratio of 0.4, so a winning unit with Health 50 has 20
            // subtracted from Damage.
            float xpRatio = VictotyInfo.AttackerIsWinner ? (float)totalDefenderXp / totalAttackerXp : (float)totalAttackerXp / totalDefenderXp; 
            foreach (UnitXMLData unit in winnerUnits)
            {
                UnitOriginalData uod = GameCore.DataBase.Units[unit.SystemName];
                int healthLost = (int)(uod.Health * xpRatio);
                unit.Damage -= healthLost; 
                
            }
        }

        // Loser units from either branch get Damage -9000.
        List<UnitXMLData> loserUnits = VictotyInfo.AttackerIsWinner ? DefenderUnits : AttackerUnits;
        foreach (UnitXMLData unit in loserUnits)
            unit.Damage = -9000;

       
        VictotyInfo.Retreated = false;
    }

    [XmlType("VictoryInformation")]
    public class VictotyInforamtion
    {
        [XmlAttribute("Winner")]
        public bool AttackerIsWinner;
        [XmlAttribute("Retreated")]
        public bool Retreated;
        [XmlArray("WinUnits")]
        [XmlArrayItem(typeof(UnitXMLData))]
        public System.Collections.Generic.List<UnitXMLData> AttackerSurvivours;
        [XmlArray("DefeatedUnits")]
        [XmlArrayItem(typeof(UnitXMLData))]
        public System.Collections.Generic.List<UnitXMLData> DefenderSurvivours;
    }
}
