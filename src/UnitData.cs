/*
 * Pairs a unit's serialisable UnitXMLData with its database template UnitOriginalData and a list
 * of AbilityInfo built from both. Every stat is computed on read as the template value plus the
 * summed values of affector abilities aimed at that characteristic. Health is MaxHealth plus a
 * stored Damage that is kept at or below zero. Changes made through CreateAbility, TakeDamage,
 * AddExp or CleanUp end in ParametrsChanged, which raises OnParametrChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class UnitData
{
    /// <summary>
    /// Raised with no arguments by ParametrsChanged after a change to damage, experience or the
    /// ability list.
    /// </summary>
    public Action OnParametrChanges;

    public UnitData(UnitXMLData unitXmlData, UnitCardsCollection premiumcard = null, int BossHealth = 0)
    {
        XmlData = unitXmlData;
        // The template is looked up by the xml data's SystemName.
        UnitOriginalData = GameCore.DataBase.Units[XmlData.SystemName];
        if (premiumcard != null)
        {
            XmlData.PremiumId = premiumcard.cardid;
        }
        CreateAbilities();
        // The Health override is set on the object GetCopy returns rather than on the entry read
        // from GameCore.DataBase.Units.
        if (BossHealth != 0)
        {
            UnitOriginalData = UnitOriginalData.GetCopy();
            UnitOriginalData.Health = BossHealth;
        }
    }

    public UnitData(UnitOriginalData originalUnit)
    {
        // Fresh xml data with zero experience; it gets a generated unit index only while MapCore
        // is active, otherwise -1.
        XmlData = new UnitXMLData(originalUnit,0,true);
        UnitOriginalData = originalUnit;
        
        CreateAbilities();
    }

    public int Index 
    {
        get
        {
            return XmlData.Index;
        }
    }

    public int Level
    {
        get
        {
            return UnitOriginalData.GetLevel(XmlData.Exp);
        }
    }

    public string Name
    {
        get
        {
            return XmlData.Name;
        }
    }

    public float Damage
    {
        get
        {
            return XmlData.Damage;
        }
        // Damage is stored as a non-positive number, and any write above zero clamps to 0: with
        // Damage at -5, adding 8 gives 3, which becomes 0.
        set
        {
            XmlData.Damage = value;

            if(XmlData.Damage > 0)
            {
                XmlData.Damage = 0;
            }
        }
    }

    public bool IsAlive
    {
        get
        {
            return Health > 0;
        }
    }

    public float Health
    {
        get
        {
            // Health is MaxHealth plus Damage plus Health affectors; template 100, a MaxHealth
            // affector of +20 and Damage of -30 give 90.
            return MaxHealth + Damage + GetAffectorValues(CharacteristicType.Health);
        }
    }

    public int MaxHealth
    {
        get
        {
            return UnitOriginalData.Health + GetAffectorValues(CharacteristicType.MaxHealth);
        }
    }

    public int Initiative
    {
        get
        {
            return UnitOriginalData.Initiative + GetAffectorValues(CharacteristicType.Initiative);
        }
    }

    public float Evasion
    {
        get
        {
            return UnitOriginalData.Evasion + GetAffectorValues(CharacteristicType.Evasion);
        }
    }

    public int ActionPoints
    {
        get
        {
            return UnitOriginalData.ActionPoints + GetAffectorValues(CharacteristicType.ActionPoints);
        }
    }

    public int Accuracy
    {
        get
        {
            return UnitOriginalData.Accuracy + GetAffectorValues(CharacteristicType.Accuracy);
        }
    }

    public float PhysicResistance
    {
        get
        {
            // Resistance indices are 0 physical, 1 fire, 2 electric and 3 poison, matching the raw
            // branches in GetParameter.
            return UnitOriginalData.Resistance[0] + GetAffectorValues(CharacteristicType.PhysicResistance);
        }
    }

    public float PoisonResistance
    {
        get
        {
            return UnitOriginalData.Resistance[3] + GetAffectorValues(CharacteristicType.PoisonResistance);
        }
    }

    public float ElectricResistance
    {
        get
        {
            return UnitOriginalData.Resistance[2] + GetAffectorValues(CharacteristicType.ElectricResistance);
        }
    }

    public float FireResistance
    {
        get
        {
            return UnitOriginalData.Resistance[1] + GetAffectorValues(CharacteristicType.FireResistance);
        }
    }

    public AbilityData.MovementType MovementType
    {
        get
        {
            var affectors = GetAffectors(CharacteristicType.Movement);

            if(affectors != null && affectors.Count > 0)
            {
                // When several movement affectors are present, the one with the lowest parameter
                // value decides, and its value is cast straight to MovementType; without any, the
                // unit is Static.
                var affector = affectors.OrderBy(x => (int)x.PrimaryEffect.EffectParameter.Value).FirstOrDefault();

                return (AbilityData.MovementType)(int)affector.PrimaryEffect.EffectParameter.Value;
            }
            else
            {
                return AbilityData.MovementType.Static;
            }
        }
    }

    public UnitXMLData XmlData { get; private set; }

    public UnitOriginalData UnitOriginalData { get; private set; }

    public IEnumerable<AbilityInfo> Affectors
    {
        get
        {
            // Recomputed from Abilities on each access.
            return Abilities.Where(x => x.OriginalData.Type == AbilityData.UsageType.Affector);
        }
    }

    public List<AbilityInfo> Abilities;

    public float GetParameter(CharacteristicType characteristic, bool needRawParameter = false)
    {
        switch (characteristic)
        {
            case CharacteristicType.Health:
                // Raw health counts MaxHealth affectors but not Health affectors: template 100,
                // MaxHealth affector +20 and Damage -30 give 90. It returns 0 once template health
                // plus Damage is 0 or less. Level always reflects experience, and unhandled
                // characteristics give 0.
                return needRawParameter ? (UnitOriginalData.Health + Damage) > 0 ? MaxHealth + Damage : 0 : Health;
            case CharacteristicType.MaxHealth:
                return needRawParameter ? UnitOriginalData.Health : MaxHealth;
            case CharacteristicType.Initiative:
                return needRawParameter ? UnitOriginalData.Initiative : Initiative;
            case CharacteristicType.ActionPoints:
                return needRawParameter ? UnitOriginalData.ActionPoints : ActionPoints;
            case CharacteristicType.Evasion:
                return needRawParameter ? UnitOriginalData.Evasion : Evasion;
            case CharacteristicType.Accuracy:
                return needRawParameter ? UnitOriginalData.Accuracy : Accuracy;
            case CharacteristicType.PhysicResistance:
                return needRawParameter ? UnitOriginalData.Resistance[0] : PhysicResistance;
            case CharacteristicType.ElectricResistance:
                return needRawParameter ? UnitOriginalData.Resistance[2] : ElectricResistance;
            case CharacteristicType.FireResistance:
                return needRawParameter ? UnitOriginalData.Resistance[1] : FireResistance;
            case CharacteristicType.PoisonResistance:
                return needRawParameter ? UnitOriginalData.Resistance[3] : PoisonResistance;
            case CharacteristicType.Level:
                return Level;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Rebuilds the list from scratch. Abilities that GetAbilities unlocks for the current
    /// experience come first, with their tree level and voice sound. Each bonus and temporary
    /// ability is then added at level 1 with no sound, and null lists are tolerated.
    /// </summary>
    public void CreateAbilities()
    {
        Abilities = new List<AbilityInfo>();

        var visibleTemporaryAbilities = new List<string>();
        if (XmlData.BonusAbilities != null)
        {
            visibleTemporaryAbilities.AddRange(XmlData.BonusAbilities);
        }
        if (XmlData.TemporaryAbilities != null)
        {
            visibleTemporaryAbilities.AddRange(XmlData.TemporaryAbilities);
        }
        
        List<AbilityTreeItem> abilitiesByLevel = XmlData.GetAbilities(UnitOriginalData);

        foreach (var ability in abilitiesByLevel)
        {
            var data = GameCore.DataBase.Abilities[ability.abilityName];
            CreateAbility(data, ability.Level, ability.VoiceSound);
        }

        foreach (var ability in visibleTemporaryAbilities)
        {
            var data = GameCore.DataBase.Abilities[ability];
            CreateAbility(data, 1 , UnitSounds.None);
        }
    }

    private void CreateAbility(AbilityData ability, int level, UnitSounds voiceSound)
    {
        var newAbility = new AbilityInfo(ability, this, level);
        newAbility.VoiceSound = voiceSound;

        // Only one movement affector is kept. A new one is dropped when the existing one's value
        // is equal or higher; otherwise it replaces it, and Remove(null) when none exists simply
        // returns false.
        if (ability.Type == AbilityData.UsageType.Affector && newAbility.PrimaryEffect.Characteristic == CharacteristicType.Movement)
        {
            var existingMovementAffector = Affectors.FirstOrDefault(x => x.PrimaryEffect.Characteristic == CharacteristicType.Movement);

            if(existingMovementAffector != null && existingMovementAffector.PrimaryEffect.EffectParameter.Value >= newAbility.PrimaryEffect.EffectParameter.Value)
            {
                return;
            }
            else
            {
                Abilities.Remove(existingMovementAffector);
            }
        }

        Abilities.Add(newAbility);
        // Listeners are notified after every ability added, including each one added during
        // CreateAbilities.
        ParametrsChanged();
    }

    public List<AbilityInfo> GetAbilitiesByUsageType(AbilityData.UsageType usageType)
    {
        return Abilities.Where(x => x.OriginalData.Type == usageType).ToList();
    }

    public List<AbilityInfo> GetAffectors(CharacteristicType targetCharacteristic)
    {
        return Affectors.Where(x => x.PrimaryEffect.Characteristic == targetCharacteristic).ToList();
    }

    private int GetAffectorValues(CharacteristicType targetCharacteristic)
    {
        var affectors = GetAffectors(targetCharacteristic);


        float value = 0;
        if (affectors.Count > 0)
        {
            foreach (var affector in affectors)
            {
                value += affector.PrimaryEffect.EffectParameter.Value;
            }
        }

        // Values are summed as floats and truncated toward zero only at the end, so 1.5 + 1.5
        // gives 3 but 0.6 + 0.6 gives 1.
        return (int)value;
    }

    public int CalculateDamage(float damage, AbilityData.Source damageSource = AbilityData.Source.None)
    {
        var damageModif = 0f;
        switch (damageSource)
        {
            case AbilityData.Source.Physic:
                damageModif = PhysicResistance;
                break;
            case AbilityData.Source.Electric:
                damageModif = ElectricResistance;
                break;
            case AbilityData.Source.Fire:
                damageModif = FireResistance;
                break;
            case AbilityData.Source.Poison:
                damageModif = PoisonResistance;
                break;
            default:
                damageModif = 0;
                break;
        }

        // Resistance acts as a percentage: damage -50 against fire resistance 20 gives (int)(-50 ×
        // 80 / 100) = -40. Source None ignores resistance.
        return (int)(damage * (100f - damageModif) / 100f);
    }


    public void TakeDamage(float damage, AbilityData.Source damageSource)
    {
        var realDamage = CalculateDamage(damage, damageSource);
        // A result whose sign differs from the incoming damage, which happens when resistance
        // exceeds 100, is zeroed rather than reversed.
        if (realDamage*damage<0)
            realDamage = 0;

        // The final figure is also stored in the static Ability.megarealdamage before being
        // applied.
        Ability.megarealdamage = realDamage;

        // Negative values wound and positive ones heal, both through the clamping Damage setter.
        Damage += realDamage;

        if (Health > MaxHealth)
        {
            Damage = 0;
        }
        ParametrsChanged();
    }

    public void AddBonusAbility(AbilityData abilityData, bool isTemporary)
    {
        if (abilityData == null)
        {
            Debug.LogError("No ability found");
            return;
        }

        // The system name is recorded in the matching xml list before the ability is created, so
        // it is kept with the xml data and rebuilt by CreateAbilities; a name already present is
        // ignored. CleanUp drops temporary ones, while bonus ones stay.
        if (isTemporary)
        {
            if (XmlData.TemporaryAbilities.All(x => x != abilityData.SystemName))
            {
                XmlData.TemporaryAbilities.Add(abilityData.SystemName);
                CreateAbility(abilityData, 1, UnitSounds.None);
            }
        }
        else
        {
            if (XmlData.BonusAbilities.All(x => x != abilityData.SystemName))
            {
                XmlData.BonusAbilities.Add(abilityData.SystemName);
                CreateAbility(abilityData, 1, UnitSounds.None);
            }
        }
    }

    public void CleanUp()
    {
        // Names are read before XmlData.CleanUp clears the list, since the removal needs them;
        // every ability carrying a listed name is removed.
        foreach (var temporaryAbility in XmlData.TemporaryAbilities)
        {
            Abilities.RemoveAll(x => x.OriginalData.SystemName == temporaryAbility);
        }

        XmlData.CleanUp();

        ParametrsChanged();
    }

    public UnitXMLData GetXmlDataCopy()
    {
        return XmlData.GetCopy();
    }

    public bool AddExp(int value)
    {
        // At the top level, XpLvls.Count + 1, experience is no longer added and false is returned;
        // otherwise the result is true only when the added experience raised Level. Abilities are
        // not rebuilt here.
        if(Level >= (UnitOriginalData.XpLvls.Count + 1))
        {
            return false;
        }
        else
        {
            var oldLevel = Level;
            XmlData.Exp += value;
            ParametrsChanged();
            return Level > oldLevel;
        }
    }

    public void ParametrsChanged()
    {
        if(OnParametrChanges != null)
        {
            OnParametrChanges();
        }
    }
}
