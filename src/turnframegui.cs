/*
 * Turn-order strip shown during non-human turns. On a human turn it hides itself and sets
 * MapGUI.needtorefreshsquads. Otherwise it fills five sprites centred on _centerIndex with the
 * factions at offsets −2 to +2 from the current one in the map's OrderList, and shows the current
 * faction's name.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurnFrameGUI : MonoBehaviour
{
    [SerializeField] private List<UISprite> _factionSprites;
    [SerializeField] private int _centerIndex;
    [SerializeField] private UILabel _factionName;

    public void Refresh(Player currentPlayer)
    {
        if (currentPlayer.IsHuman)
        {
            // The activeSelf checks avoid calling SetActive when the state wouldn't change.
            MapGUI.needtorefreshsquads = true;
            if(gameObject.activeSelf)
                gameObject.SetActive(false);
        }
        else
        {
            // IndexOf returns −1 when the faction isn't in OrderList; then only offsets 1 and 2
            // can land in range.
            int playerIndex = MapCore.Map.OrderList.IndexOf(currentPlayer.Faction);
            
            // _factionSprites needs entries from _centerIndex−2 to _centerIndex+2. For example,
            // with the current faction at index 0 of 4, offsets −2 and −1 are hidden and 0 to 2
            // are shown.
            for (int i = -2; i < 3; i++)
            {
                int playerIndexOffset = playerIndex + i;

                var factionSprite = _factionSprites[_centerIndex + i];
                if (playerIndexOffset >= 0 
                    && playerIndexOffset < MapCore.Map.OrderList.Count)
                {
                    if (!factionSprite.gameObject.activeSelf) factionSprite.gameObject.SetActive(true);
                    
					Faction faction = MapCore.Map.OrderList[playerIndexOffset];
                    factionSprite.spriteName = GlobalSettings.CreateSquadFactionIconName(faction);
                }
                else
                {
                    if (factionSprite.gameObject.activeSelf) factionSprite.gameObject.SetActive(false);
                }
            }
            _factionName.text =	GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateFactionNameKey(currentPlayer.Faction));
            if(!gameObject.activeSelf)
                gameObject.SetActive(true);
        }
    }
}
