/*
 * Fills a reward widget from a QuestReward: a unit reward shows that unit's avatar and localized
 * name from the game database, and any other reward shows an icon with its amount.
 */
using UnityEngine;

/// <summary>
/// A quest reward: bullets, food or a unit.
/// </summary>
public class RewardView : MonoBehaviour
{
	[SerializeField] private UISprite _icon;
	[SerializeField] private UILabel _value;

	public void Initalize(QuestReward reward)
	{
		if (reward.Reward == QuestReward.RewardType.Unit)
		{
			UnitOriginalData unit = GameCore.DataBase.Units[reward.Unit];
			_icon.spriteName = unit.AvatarName;
			_value.text = GlobalSettings.Localization.LocalizeString(unit.LocalizationKey);
		}
		else
		{
			// Every non-unit reward type other than Money falls to the food icon.
			_icon.spriteName = reward.Reward == QuestReward.RewardType.Money ? "icon-bullets" : "icon-food";
			_value.text = "+" + reward.Value;
		}
	}
}
