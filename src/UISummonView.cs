/*
 * Fills a summon panel's portrait, name and level labels, either from a unit instance or from
 * spawn object data.
 */
using System;
using UnityEngine;

public class UISummonView : MonoBehaviour
{
    [SerializeField]
    private UISprite _portrait;

    [SerializeField]
    private UILabel _name;

    [SerializeField]
    private UILabel _level;
    
    public void PushInfo(UnitData unit)
    {
        _portrait.spriteName = unit.UnitOriginalData.AvatarName;
        _name.text = GlobalSettings.Localization.LocalizeString(unit.UnitOriginalData.LocalizationKey);
    }

    public void PushInfo(SpawnObjectData spawnObjectData)
    {
        // Spawns named cover, in any letter case, are skipped and leave the view unchanged; other
        // names must exist as keys in the units database.
        if (!spawnObjectData.SpawnObject.Equals("cover", StringComparison.OrdinalIgnoreCase))
        {
            var unitOriginalData = GameCore.DataBase.Units[spawnObjectData.SpawnObject];

            _portrait.spriteName = unitOriginalData.AvatarName;
            _name.text = GlobalSettings.Localization[unitOriginalData.LocalizationKey];
            
            string level = GlobalSettings.Localization[Constants.Strings.Level];
            
            // Displays the localized level word followed by a space and the number.
            _level.text = level + " " + spawnObjectData.Level;
        }
    }
}
