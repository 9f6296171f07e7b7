/*
 * One entry in a faction list. PushContext stores a player and shows its faction icon, localized
 * faction name, and relation to the human player's faction in that relation's color.
 * OnFactionClick raises FactionClick with the stored player. When MenuLoader.CampaignIndex is 1,
 * the icon sprite name also drives tutorial behaviour.
 */
using System;
using UnityEngine;

public class UIFactionItem : MonoBehaviour
{
    public event Action<Player> FactionClick;

    #region Attributes
    [SerializeField]
    private UISprite _icon;
    [SerializeField]
    private UILabel _faction;
    [SerializeField]
    private UILabel _factionStatus;

    /// <summary>
    /// Holds the icon sprite name, not the localized faction name; the campaign checks compare it
    /// against sprite names.
    /// </summary>
    public String factionname;
    public Boolean clicked;


    public Player Context { get; private set; }
    #endregion Attributes

    private void Awake()
    {

    }

    public void PushContext(Player player)
    {
        Context = player;
        _icon.spriteName = GlobalSettings.CreateBigFactionIconName(player.Faction);
        factionname = _icon.spriteName;

        _faction.text = GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateFactionNameKey(player.Faction));
        FactionRelation factionRelation = player.GetRelation(MapCore.Map.HumanPlayer.Faction);
        _factionStatus.color = MapCore.MapColorPalette.GetRelationColor(factionRelation);
        _factionStatus.text = GlobalSettings.Localization[GlobalSettings.CreateRelationNameKey(factionRelation)];

        // In campaign 1, the entry whose icon is the hanse sprite is marked clicked as soon as it
        // is filled, without any click.
        if (MenuLoader.CampaignIndex == 1)
        {
            Debug.Log("push");
            if (factionname == "icon-faction-hanse")
            {
                clicked = true;
            }

        }
    }

    public void OnFactionClick()
    {
        // With no subscriber, a click does nothing at all, and clicked is left unset.
        if (this.FactionClick != null)
        {
            if (MenuLoader.CampaignIndex == 1)
            {
                if (factionname == "icon-faction-banditspike")
                {
                    TutoralObject.DestroyObjects();
                }

            }
                

            clicked = true;
            FactionClick(this.Context);
        }
    }

    /// <summary>
    /// Drops every subscriber, so later clicks are ignored until a handler is added again.
    /// </summary>
    public void Clear()
    {
        FactionClick = null;
    }
}
