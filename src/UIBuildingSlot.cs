using UnityEngine;

/// <summary>
/// A building slot of a station in the notebook: the building's icon and state, or an empty slot.
/// </summary>
public class UIBuildingSlot : MonoBehaviour
{
	[SerializeField] private UISprite _icon;
	[SerializeField] private UILabel _state;

	public Building Context { get; private set; }

	public void PushContext(Building building)
	{
		Context = building;
		_icon.spriteName = GlobalSettings.CreateBuildingIconName(building.Original);
		if (!building.IsConstucted)
		{
			_state.text = GlobalSettings.Localization["ui-turns-left"] + " " + building.BuildCooldown;
		}
		else
		{
			_state.text = building.IsActive ? string.Empty : GlobalSettings.Localization.LocalizeString("ui_button_turnOn");
		}
	}

	public void MakeFree()
	{
		Context = null;
		_icon.spriteName = "ui-slot-free";
		_state.text = string.Empty;
	}
}
