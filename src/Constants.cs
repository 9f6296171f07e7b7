/*
 * Holds the game's shared settings in one static class: mutable public fields for flags, slot
 * numbers and tuning values, getter-only properties that return fixed numbers and names, two
 * lookup collections, and nested classes for sprite names, text identifiers and data file paths.
 * Other code reads these members directly, so every value is global state shared by all callers.
 * The nested Strings class maps enum values to identifier strings through switch statements, and
 * each switch has its own fallback for values it does not list. Paths holds format templates that
 * callers fill in with string.Format.
 */
using System.Collections.Generic;
/// <summary>
/// Being static, the class cannot be instantiated. Members are reached as Constants.Name, and the
/// nested classes as Constants.Strings, Constants.Paths and Constants.SpriteNames.
/// </summary>
public static class Constants
{
    /// <summary>
    /// These flags are plain public static fields, not const or readonly, so any code can change
    /// them at run time and every later reader sees the new value.
    /// </summary>
    public static bool IsMagicSamsung = false;
    public static bool IsSamsung = false;
    public static bool IsPremium = true;
    public static bool IsServerVersion = false;
    public static bool IsPolishVersion = false;
    public static bool IsSpainVersion = false;
    public static bool TutorialEnabled = true;
    /// <summary>
    /// With no initializer, these two start as false, the default for bool.
    /// </summary>
    public static bool AbilityDebug;
    public static bool VisibilityDebug;
    /// <summary>
    /// The numbered slot fields hold the distinct values 0, 1 and 4 through 8, so no two of them
    /// name the same index. SaveSlotCount is a count, not one of these indices.
    /// </summary>
    public static int AutoSaveSlot = 0;
    public static int NextDaySlot = 1;
    public static int SaveSlotCount = 3;
    public static int NextDaySlotTutorial = 4;
    public static int AutoSaveSlotTutorial = 5;
    public static int Tutorial1 = 6;
    public static int Tutorial2 = 7;
    public static int Tutorial3 = 8;
    public static int MaxSquadCapacity = 6;
    public static int MaxAssaultSquadPerPlayer = 5;
    /// <summary>
    /// As a multiplier, 0.5 halves whatever it scales: a value of 200 becomes 100.
    /// </summary>
    public static float BuildingSellCoefficient = 0.5f;
    public static float FoodPerWorker = 1f;
    public static int StarvingTime = 3;
    public static int RelationStepCost = 50;
    public static int RelationStepValue = 2;
    public static int MaxResourceCount = 99999;
    public static int EchelonSize = 4;
    public static int EchelonCount = 6;
    public static float MapSquadSpeed = 0.2f;
    /// <summary>
    /// From here on, most values are getter-only properties. Each call returns the same literal,
    /// and unlike the fields above, no caller can assign a new one. This one always returns
    /// UILayout.Phone.
    /// </summary>
    public static UILayout DebugLayout
    {
        get
        {
            return UILayout.Phone;
        }
    }
    public static int QuestCountToHandlePerFrame
    {
        get
        {
            return 4;
        }
    }
    /// <summary>
    /// Both delay properties return fixed floats, 1.25 here and 0.1 for the start delay. The unit
    /// is whatever the reading code measures time in.
    /// </summary>
    public static float LongPressDelay
    {
        get
        {
            return 1.25f;
        }
    }
    public static float LongPressStartDelay
    {
        get
        {
            return 0.1f;
        }
    }
    /// <summary>
    /// The "empty" marker is the literal word "none", not an empty string, so a check against
    /// string.Empty or null will not recognise it.
    /// </summary>
    public static string EmptyString
    {
        get
        {
            return "none";
        }
    }
    public static string EmptyProjectileName
    {
        get
        {
            return "EmptyProjectile";
        }
    }
    public static string EmptyAttackEffectName
    {
        get
        {
            return "EmptyAttackEffect";
        }
    }
    public static string DefaultDamageRecievedEffect
    {
        get
        {
            return "Blood";
        }
    }
    public static string MarketBuildingName
    {
        get
        {
            return "BigMart";
        }
    }
    public static string SquadIconNamePart
    {
        get
        {
            return "squad";
        }
    }
    public static string StationIconNamePart
    {
        get
        {
            return "station";
        }
    }
    public static string AttackIconName
    {
        get
        {
            return "attack";
        }
    }
    public static string MoveIconName
    {
        get
        {
            return "move";
        }
    }
    public static string SettleIconName
    {
        get
        {
            return "settle";
        }
    }
    public static float DefaultRegenerationRate
    {
        get
        {
            return 0.2f;
        }
    }
    public static int ToggleBuildingsGroup
    {
        get
        {
            return 120;
        }
    }
    /// <summary>
    /// Seven tabs are mapped. Reading a tab that is not listed through the indexer throws
    /// KeyNotFoundException, while TryGetValue reads it without that risk. The field is mutable and
    /// the dictionary is one shared instance, so an entry added or removed anywhere changes it for
    /// every reader.
    /// </summary>
    public static Dictionary<JournalTab, string> JournalTabIcons = new Dictionary<JournalTab, string>() { { JournalTab.Overview , "icon-journal-overview" }, { JournalTab.Buildings , "icon-journal-buildings" }, { JournalTab.Research , "icon-journal-research" }, { JournalTab.Units , "icon-journal-units" }, { JournalTab.Tavern , "icon-journal-tavern" }, { JournalTab.Factions , "indicator-diplomacy" }, { JournalTab.EmpireOverview , "icon-faction-science" } };
    /// <summary>
    /// This list holds nine quest names. List.Contains compares strings with ordinal,
    /// case-sensitive equality, so a lookup must match the spelling exactly. Like the dictionary
    /// above, it is one shared mutable instance.
    /// </summary>
    public static List<string> RateQuests = new List<string>() { "boss3_bandit", "help_bauman", "help_most", "help_pavelec", "kill_on_novogireevo", "rate_us_complete", "redz_2", "reich_2", "thugs_dialog" };
    /// <summary>
    /// This list holds a single quest name. TutorialEndingTurn below is a separate number and is
    /// not tied to this list anywhere in this class.
    /// </summary>
    public static List<string> TutorialEndingQuests = new List<string>() { "hire_fighter" };
    public static int TutorialEndingTurn = 4;
    /// <summary>
    /// Groups two sprite name getters, each returning a fixed string.
    /// </summary>
    public static class SpriteNames
    {
        public static string EmptyBuildingSlot
        {
            get
            {
                return "ui-icon-deny";
            }
        }
        public static string DisabledBuildingSlot
        {
            get
            {
                return "icon-disabled-slot";
            }
        }
    }
    /// <summary>
    /// Getter-only properties here return fixed identifier strings. The Create methods below pick
    /// one identifier per enum value through a switch, and each method has its own fallback.
    /// </summary>
    public static class Strings
    {
        public static string Level
        {
            get
            {
                return "ui_level";
            }
        }
        public static string RequiresLevel
        {
            get
            {
                return "ui_requires_level";
            }
        }
        public static string UIAbilityTriggerTarget
        {
            get
            {
                return "ui_ability_trigger_target";
            }
        }
        public static string UIAbilityTriggerType
        {
            get
            {
                return "ui_ability_trigger_type";
            }
        }
        public static string UIAbilityCooldown
        {
            get
            {
                return "ui_ability_cooldown";
            }
        }
        public static string UIAbilityAccuracy
        {
            get
            {
                return "ui_ability_accuracy";
            }
        }
        public static string UIAbilityAoeType
        {
            get
            {
                return "ui_ability_aoe_type";
            }
        }
        public static string UIAbilityRange
        {
            get
            {
                return "ui_ability_range";
            }
        }
        public static string UIAbilityDuration
        {
            get
            {
                return "ui_ability_duration";
            }
        }
        public static string UIAbilityCharacteristic
        {
            get
            {
                return "ui_ability_characteristic";
            }
        }
        public static string UIAbilityTriggerChances
        {
            get
            {
                return "ui_trigger_chances";
            }
        }
        public static string UIAbilityTriggerTargetSelf
        {
            get
            {
                return "ui_ability_trigger_target_self";
            }
        }
        public static string UIAbilityTriggerTargetEnemy
        {
            get
            {
                return "ui_ability_trigger_target_enemy";
            }
        }
        public static string UIZeroCooldown
        {
            get
            {
                return "ui_zero_cooldown";
            }
        }
        public static string UIAbilityPosteffects
        {
            get
            {
                return "ui_ability_posteffects";
            }
        }
        public static string UIAbilityEffect
        {
            get
            {
                return "ui_ability_effect";
            }
        }
        /// <summary>
        /// Reads ability.Visual and returns the matching identifier. A value not listed falls
        /// through to "ui_ability_manual_enemy", so ManualEnemy and any unlisted visual type give
        /// the same result.
        /// </summary>
        public static string CreateAbilityVisualKey(AbilityData ability)
        {
            switch (ability.Visual)
            {
                case AbilityData.VisualType.AffectorNegative:
                    return "ui_ability_affector_negative";
                case AbilityData.VisualType.AffectorPositive:
                    return "ui_ability_affector_positive";
                case AbilityData.VisualType.AuraNegative:
                    return "ui_ability_aura_negative";
                case AbilityData.VisualType.AuraPositive:
                    return "ui_ability_aura_positive";
                case AbilityData.VisualType.ManualEnemy:
                    return "ui_ability_manual_enemy";
                case AbilityData.VisualType.ManualFriend:
                    return "ui_ability_manual_friend";
                case AbilityData.VisualType.Summon:
                    return "ui_ability_summon";
                case AbilityData.VisualType.TriggerAggressive:
                    return "ui_ability_trigger_aggressive";
                case AbilityData.VisualType.TriggerDefensive:
                    return "ui_ability_trigger_defensive";
            }
            return "ui_ability_manual_enemy";
        }
        /// <summary>
        /// Unlike the other Create methods, an unmatched usage type returns an empty string instead
        /// of an identifier, so callers should expect an empty result for any value not listed. For
        /// example, OnTurnStarted returns "ui_trigger_onturnstarted".
        /// </summary>
        public static string CreateTriggerTypeKey(AbilityData.UsageType usageType)
        {
            switch (usageType)
            {
                case AbilityData.UsageType.OnBattleStarted:
                    return "ui_trigger_onbattlestarted";
                case AbilityData.UsageType.OnBecomeActive:
                    return "ui_trigger_onbecomeactive";
                case AbilityData.UsageType.OnBecomeInactive:
                    return "ui_trigger_onbecomeinactive";
                case AbilityData.UsageType.OnCoverEntered:
                    return "ui_trigger_oncoverentered";
                case AbilityData.UsageType.OnCoverExited:
                    return "ui_trigger_oncoverexited";
                case AbilityData.UsageType.OnDamageDealt:
                    return "ui_trigger_ondamagedealt";
                case AbilityData.UsageType.OnDamageRecieved:
                    return "ui_trigger_ondamagerecieved";
                case AbilityData.UsageType.OnDeath:
                    return "ui_trigger_ondeath";
                case AbilityData.UsageType.OnMoved:
                    return "ui_trigger_onmoved";
                case AbilityData.UsageType.OnTurnEnded:
                    return "ui_trigger_onturnended";
                case AbilityData.UsageType.OnTurnStarted:
                    return "ui_trigger_onturnstarted";
            }
            return "";
        }
        /// <summary>
        /// Only Point and Line are named. Every other SpreadingType, including values added to the
        /// enum later, maps to "ui_spreading_splash". For example, SpreadingType.Line gives
        /// "ui_spreading_line".
        /// </summary>
        public static string CreateAoeTypeKey(SpreadingType spreadingType)
        {
            switch (spreadingType)
            {
                case SpreadingType.Point:
                    return "ui_spreading_point";
                case SpreadingType.Line:
                    return "ui_spreading_line";
                default:
                    return "ui_spreading_splash";
            }
        }
        /// <summary>
        /// Health and every unlisted characteristic share the default "ui_char_health", so a
        /// missing case shows up as the health identifier rather than failing.
        /// </summary>
        public static string CreateCharacteristicKey(CharacteristicType characteristicType)
        {
            switch (characteristicType)
            {
                case CharacteristicType.Accuracy:
                    return "ui_char_accuracy";
                case CharacteristicType.ActionPoints:
                    return "ui_char_actionpoints";
                case CharacteristicType.ElectricResistance:
                    return "ui_char_electricres";
                case CharacteristicType.Evasion:
                    return "ui_char_evasion";
                case CharacteristicType.FireResistance:
                    return "ui_char_fireres";
                case CharacteristicType.Health:
                    return "ui_char_health";
                case CharacteristicType.Initiative:
                    return "ui_char_initiative";
                case CharacteristicType.MaxHealth:
                    return "ui_char_maxhealth";
                case CharacteristicType.PhysicResistance:
                    return "ui_char_physicres";
                case CharacteristicType.PoisonResistance:
                    return "ui_char_poisonres";
                default:
                    return "ui_char_health";
            }
        }
        /// <summary>
        /// The checks run in the order Covered, Normal, Static. Any other value gets
        /// "ui_movement_uncovered", so the order only matters if one of these comparisons is
        /// changed.
        /// </summary>
        public static string CreateMovementKey(AbilityData.MovementType movementType)
        {
            if (movementType == AbilityData.MovementType.Covered)
                return "ui_movement_covered";
            if (movementType == AbilityData.MovementType.Normal)
                return "ui_movement_normal";
            if (movementType == AbilityData.MovementType.Static)
                return "ui_movement_static";
            return "ui_movement_uncovered";
        }
    }
    /// <summary>
    /// These are templates whose {0} is filled by string.Format: for example,
    /// string.Format(Paths.Units, 2) yields "CSV/campaign-2/units". Being const, these strings are
    /// copied into any assembly that uses them at compile time, so changing one needs those callers
    /// rebuilt.
    /// </summary>
    public static class Paths
    {
    	public const string Abilities = "CSV/campaign-{0}/abilities";
    	public const string Units     = "CSV/campaign-{0}/units";
        public const string Buildings = "CSV/campaign-{0}/buildings";
        public const string Technologies="CSV/campaign-{0}/technologies";
        public const string SquadPresets = "CSV/campaign-{0}/squadPresets";
        public const string Spawns = "CSV/campaign-{0}/spawns";
        public const string News = "CSV/campaign-{0}/news";
        public const string Quests = "CSV/campaign-{0}/quests";
        public const string FirstSave = "CSV/campaign-{0}/first-save";
        public const string cards = "CSV/campaign-{0}/cards";
        /// <summary>
        /// These three paths have no placeholder and are used as they stand. The locale paths below
        /// take one argument, so string.Format(Paths.Locale, "en") gives "CSV/Locale/en-locale".
        /// </summary>
        public const string DebugBattleSettings = "CSV/debugBattleSettings";
        public const string TransitionPoints = "CSV/transition-points";
        public const string StationTags = "CSV/station-tags";
        public const string Locale = "CSV/Locale/{0}-locale";
        public const string LocaleStations = "CSV/Locale/{0}-locale-stations";
        public const string LocaleItems = "CSV/Locale/{0}-locale-items";
    }
}
