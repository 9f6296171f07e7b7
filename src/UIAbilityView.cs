/*
 * Fills four labels from an ability. The name uses its localization key, the description uses the
 * same key with -desc appended, and level and range are shown as plain numbers.
 */
using UnityEngine;

/// <summary>
/// Description of the selected ability: name, text, level and range.
/// </summary>
public class UIAbilityView : MonoBehaviour
{
	[SerializeField] private UILabel _name;
	[SerializeField] private UILabel _description;
	[SerializeField] private UILabel _level;
	[SerializeField] private UILabel _range;

	public void PushContext(AbilityInfo ability)
	{
		_name.text = GlobalSettings.Localization.LocalizeString(ability.OriginalData.LocalizationKey);
		_description.text = GlobalSettings.Localization.LocalizeString(ability.OriginalData.LocalizationKey + "-desc");
		_level.text = ability.Level.ToString();
		_range.text = ability.Range.ToString();
	}
}
