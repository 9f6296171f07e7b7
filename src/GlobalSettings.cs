/*
 * Holds the game-wide preferences, localization, station tags and screen layout, which Invalidate
 * rebuilds together. It also builds the string keys for localized text and the icon and image
 * names, from enum names, system names and local keys.
 */
using UnityEngine;

public static class GlobalSettings
{
    #region Property

    public static GameLocalization Localization { get; private set; }

    public static UserPreferences UserPreferences { get; private set; }

    public static StationTags StationTags { get; private set; }

    public static UILayout UILayout { get; private set; }

    public static UILayoutMode LayoutMode { get; set; }

    #endregion
    //---------------------------------------------------------------------//
    #region Public Methods

    public static void Invalidate()
    {
        // Preferences come first because the localization language is read from them two lines
        // below.
        UserPreferences = new UserPreferences();
        Localization = new GameLocalization();
        Localization.LoadLocalization((GameLocalization.Language) UserPreferences.Localization);
        StationTags = new StationTags();
        UILayout = DetectLayout();
    }

    public static string CreateFactionNameKey(Faction faction)
    {
        // Enum names are lowercased into the key, so Faction.Wild gives faction-name-wild.
        return "faction-name-" + faction.ToString().ToLower();
    }

    public static string CreateRelationNameKey(FactionRelation relation)
    {
        return "relation-" + relation.ToString().ToLower();
    }

    public static string CreateSquadNameKey(SquadName squadName)
    {
        return "squad-name-" + squadName.ToString().ToLower();
    }

    public static string CreateQuestNameKey(Quest quest)
    {
        return "quest-name-" + quest.SystemName.ToLower();
    }

    public static string CreateUnitStoryKey(UnitData unit)
    {
        return unit.UnitOriginalData.LocalizationKey.ToLower() + "-story";
    }

    public static string CreateBuildingNameKey(BuildingOriginalData building)
    {
        // Unlike the short and story keys below, the name key is the LocalKey itself and is not
        // lowercased.
        return building.LocalKey;
    }

    public static string CreateBuildingShortDescription(BuildingOriginalData building)
    {
        return building.LocalKey.ToLower() + "-short";
    }

    public static string CreateBuildingStoryKey(BuildingOriginalData building)
    {
        return building.LocalKey.ToLower() + "-story";
    }

    public static string CreateBuildingIconName(BuildingOriginalData building)
    {
        return "icon-building-" + building.SysName.ToLower();
    }

    public static string CreateBuildingImageName(BuildingOriginalData building)
    {
        return "building-" + building.SysName.ToLower();
    }

    public static string CreateBigFactionIconName(Faction faction)
    {
        return "icon-faction-" + faction.ToString().ToLower();
    }

    public static string CreateSquadFactionIconName(Faction faction)
    {
        return "icon-squad-" + faction.ToString().ToLower();
    }

    public static string CreateSquadNameIconName(SquadName squadName)
    {
        return "icon-player-squad-" + squadName.ToString().ToLower();
    }

    public static string CreateEffectTypeIconName(AbilityData.Source source)
    {
        return "icon-damage-" + source.ToString().ToLower();
    }

    #endregion
    //---------------------------------------------------------------------//
    #region Private Methods

    private static UILayout DetectLayout()
    {
        // Orientation does not matter, because only the long and short sides of the screen are
        // compared.
        float longSide = Mathf.Max(Screen.width, Screen.height);
        float shortSide = Mathf.Min(Screen.width, Screen.height);

        // A zero or negative side falls back to the debug layout, which also keeps the ratio below
        // from dividing by zero.
        if (shortSide <= 0f)
            return Constants.DebugLayout;

        // A ratio above 1.5 counts as a phone: 1920 by 1080 gives 1.78 and picks Phone. 2732 by
        // 2048 gives 1.33 and, being at least 2732 long, picks IPADPRO, while 2048 by 1536 picks
        // TABLET.
        if (longSide / shortSide > 1.5f)
            return UILayout.Phone;

        return longSide >= 2732f ? UILayout.IPADPRO : UILayout.TABLET;
    }

    #endregion
}
