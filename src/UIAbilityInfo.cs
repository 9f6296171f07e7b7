/// <summary>
/// Ability as listed on the unit's abilities tab.
/// </summary>
public class UIAbilityInfo
{
	public UIAbilityInfo(AbilityInfo ability, int index)
	{
		Ability = ability;
		Index = index;
	}

	public AbilityInfo Ability { get; private set; }

	public int Index { get; private set; }
}
