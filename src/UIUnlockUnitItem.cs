/*
 * Shows an unlocked unit's avatar sprite and localized system name.
 */
using UnityEngine;

public class UIUnlockUnitItem : MonoBehaviour
{
    [SerializeField]
    private UISprite _sprite;

    [SerializeField]
    private UILabel _label;

    public void Initialize(UnitOriginalData unit)
    {
        _sprite.spriteName = unit.AvatarName;
        _label.text = GlobalSettings.Localization.LocalizeString(unit.SysName);
    }
}
