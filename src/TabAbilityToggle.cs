using System;
using UnityEngine;

/// <summary>
/// One ability in the list of the unit's abilities.
/// </summary>
public class TabAbilityToggle : MonoBehaviour
{
	[SerializeField] private UILabel _name;

	public event Action<TabAbilityToggle> OnSelected;

	public UIAbilityInfo Ability { get; private set; }

	public void Initialize(UIAbilityInfo ability)
	{
		Ability = ability;
		_name.text = GlobalSettings.Localization.LocalizeString(ability.Ability.OriginalData.LocalizationKey);
	}

	public void OnClick()
	{
		if (OnSelected != null)
		{
			OnSelected(this);
		}
	}
}
