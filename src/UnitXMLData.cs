/*
 * Holds the persisted state of one unit as XML attributes and two string lists of ability names.
 * The constructor derives the index and display name from the template, and PushIndex later
 * replaces both. GetCopy duplicates the record, and GetAbilities picks which template abilities
 * are unlocked at the current experience.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

[XmlType("UnitXMLData")]
public class UnitXMLData
{
    [XmlAttribute("PremiumId")]
    public int PremiumId;
    [XmlAttribute("Index")]
    public int Index;
    [XmlAttribute("Name")]
    public string Name;
    [XmlAttribute("SysName")]
    public string SystemName;
    [XmlAttribute("Exp")]
    public int Exp;
    [XmlAttribute("Damage")]
    public float Damage;
    [XmlAttribute("Echelon")]
    public int Echelon;
    [XmlArray]
    [XmlArrayItem(typeof(string))]
    public List<string> BonusAbilities;
    [XmlArrayItem(typeof(string))]
    public List<string> TemporaryAbilities;
    [XmlAttribute("CanMove")]
    public bool CanMoveThisTurn;
    public UnitXMLData()
    {
    }

    public UnitXMLData(UnitOriginalData unitOriginalData, int startExp = 0, bool generateIndex = true, UnitCardsCollection premiumunit = null)
    {
        // A generator index is drawn only when MapCore is active and generateIndex is set;
        // otherwise Index is -1, giving a name ending in "#-1" until PushIndex runs.
        Index = MapCore.IsActive && generateIndex
            ? MapCore.IndexGenerator.GenerateUnitIndex()
            : -1;

        SystemName = unitOriginalData.SysName;
        Name = unitOriginalData.SysName + " #" + Index;
        Exp = startExp;
        CanMoveThisTurn = true;
        if(premiumunit!=null)
            PremiumId = premiumunit.cardid;
        BonusAbilities = new List<string>();
        TemporaryAbilities = new List<string>();
    }

    public void PushIndex(int index)
    {
        Index = index;
        Name = SystemName + " #" + Index;
    }

    /// <summary>
    /// Both ability lists are copied into new lists, so editing the copy's lists leaves this
    /// instance's lists unchanged.
    /// </summary>
    public UnitXMLData GetCopy()
    {
        return new UnitXMLData
        {
            Index = Index,
            Name = Name,
            SystemName = SystemName,
            Exp = Exp,
            Echelon = Echelon,
            BonusAbilities = new List<string>(BonusAbilities),
            TemporaryAbilities = new List<string>(TemporaryAbilities),
            Damage = Damage,
            CanMoveThisTurn = CanMoveThisTurn,
            PremiumId = PremiumId
        };
    }

    /// <summary>
    /// Collects template abilities that pass Check at the level for Exp, one per name where
    /// possible. A later entry with the same name and an equal or higher StartLevel replaces the
    /// earlier one in place, so a name listed at level 1 then level 3 leaves only the level 3 item.
    /// </summary>
    public List<AbilityTreeItem> GetAbilities(UnitOriginalData original)
    {
        var result = new List<AbilityTreeItem>();

        var currentLevel = original.GetLevel(Exp);
        foreach (var ability in original.Abilities)
        {
            if (ability.Check(original, currentLevel))
            {
                var treeItem = new AbilityTreeItem {abilityName = ability.SysName, Level = ability.StartLevel,VoiceSound = ability.VoiceSound};
                var existingItem = result.FirstOrDefault(x => (x.abilityName == treeItem.abilityName) && (x.Level <= treeItem.Level));
                if (existingItem != null)
                {
                    result[result.IndexOf(existingItem)] = treeItem;
                }
                else
                {
                    result.Add(treeItem);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Only temporary abilities are dropped; bonus abilities persist.
    /// </summary>
    public void CleanUp()
    {
        TemporaryAbilities = new List<string>();
    }
}
