/*
 * Shows one faction's relation toward the human player and lets the player pay to improve it.
 * Initalize reads the relation and its numeric value from that faction's player, shows the fixed
 * step cost and enables the button by the human player's CanBuyRelation. A successful purchase
 * redraws the tab by calling Initalize again and then raises ReputationChanged for the faction.
 */
using System;
using UnityEngine;

/// <summary>
/// Relation of a faction with the player, and buying a better one for bullets.
/// </summary>
public class TabDiplomacy : MonoBehaviour
{
	[SerializeField] private UISprite _icon;
	[SerializeField] private UILabel _faction;
	[SerializeField] private UILabel _relation;
	[SerializeField] private UILabel _cost;
	[SerializeField] private UIButton _improveButton;

	private Faction _context;

	public event Action<Faction> ReputationChanged;

	public void Initalize(Faction faction)
	{
		_context = faction;
		Player player = MapCore.Map.GetPlayer(faction);
		FactionRelation relation = player.GetRelation(MapCore.Map.HumanPlayer.Faction);
		_icon.spriteName = GlobalSettings.CreateBigFactionIconName(faction);
		_faction.text = GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateFactionNameKey(faction));
		_relation.text = GlobalSettings.Localization[GlobalSettings.CreateRelationNameKey(relation)] + " " + player.GetRelationValue(MapCore.Map.HumanPlayer.Faction);
		_relation.color = MapCore.MapColorPalette.GetRelationColor(relation);
		_cost.text = Constants.RelationStepCost.ToString();
		_improveButton.isEnabled = MapCore.Map.HumanPlayer.CanBuyRelation(faction);
	}

	public void OnImproveClick()
	{
		// A failed purchase leaves the display as it is and raises no event.
		if (!MapCore.Map.HumanPlayer.BuyRelation(_context))
		{
			return;
		}
		Initalize(_context);
		if (ReputationChanged != null)
		{
			ReputationChanged(_context);
		}
	}
}
