using UnityEngine;

/// <summary>
/// Icon of a squad: its name sign for the player's squads, the faction sign for others.
/// </summary>
public class SquadIcon : MonoBehaviour
{
	[SerializeField] private UISprite _sprite;

	public UISprite Sprite
	{
		get { return _sprite; }
	}

	public Squad Squad { get; private set; }

	public SquadName SquadName
	{
		get { return Squad != null ? Squad.SquadName : SquadName.NONE; }
	}

	public void Initialize(Squad squad)
	{
		Squad = squad;
		_sprite.spriteName = squad.Player.IsHuman
			? GlobalSettings.CreateSquadNameIconName(squad.SquadName)
			: GlobalSettings.CreateSquadFactionIconName(squad.Player.Faction);
	}
}
