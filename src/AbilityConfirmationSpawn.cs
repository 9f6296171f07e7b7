/// <summary>
/// The window of an ability that calls a unit or a barricade: a tap confirms it.
/// </summary>
public class AbilityConfirmationSpawn : AbilityConfirmation
{
    protected override string Describe(AbilityHitDefinition definition)
    {
        UnitOriginalData unit = GameCore.DataBase.Units[definition.SpawnName];
        return string.Format("{0}: {1}", GlobalSettings.Localization[definition.AbilityName],
            GlobalSettings.Localization[unit != null ? unit.LocalizationKey : definition.SpawnName]);
    }

    public override void OnClick()
    {
        Panel.ConfirmTargeting();
    }
}
