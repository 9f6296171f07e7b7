/*
 * Builds the whole text of a unit's status label from its UnitView and UnitCombatController. Each
 * setter stores its part and rebuilds all of the text through Refresh, and Initialize runs Refresh
 * first, so Initialize must come before any other call.
 */
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The bar over a unit: health, cover, stun, effects on it, selection and the preview of an ability's effect.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class UnitStatusBar : MonoBehaviour
{
    private UILabel _label;
    private UnitView _view;
    private bool _selected;
    private string _damagePreview;

    public void Initialize(UnitView view)
    {
        _view = view;
        _label = GetComponent<UILabel>();
        Refresh();
    }

    public void SetSelected(bool selected)
    {
        _selected = selected;
        Refresh();
    }

    public void ShowDamage(float minimum, float maximum, int hits, float hitChance)
    {
        // The values are truncated: ShowDamage(12.7, 20.2, 3, 64.9) shows "12..20 x3 64%".
        _damagePreview = string.Format("{0}..{1} x{2} {3}%", (int)minimum, (int)maximum, hits, (int)hitChance);
        Refresh();
    }

    public void HideDamage()
    {
        _damagePreview = null;
        Refresh();
    }

    public void Refresh()
    {
        UnitCombatController unit = _view.UnitController;
        StringBuilder text = new StringBuilder(_view.name);
        // A dead unit shows only its name and " dead", which drops the selection, effects and
        // damage preview even if they are set.
        if (!unit.Data.IsAlive)
        {
            _label.text = text.Append(" dead").ToString();
            return;
        }
        text.AppendFormat(" {0}/{1}", (int)unit.Data.Health, unit.Data.MaxHealth);
        if (_selected)
        {
            text.Append(" *");
        }
        if (unit.Covered)
        {
            text.Append(" [cover]");
        }
        if (_view.Stunned)
        {
            text.Append(" [stun]");
        }
        // Affector effects are listed, except those whose primary effect is on Movement, each as
        // "+" and its localised name, and limited ones also with their charges left, such as
        // "+<name>(2)".
        foreach (Ability effect in unit.GetAbilitiesByUsageType(AbilityData.UsageType.Affector).Where(x => x.Info.PrimaryEffect.Characteristic != CharacteristicType.Movement))
        {
            text.Append(" +").Append(GlobalSettings.Localization[effect.Info.OriginalData.LocalizationKey]);
            if (!effect.InfiniteCharges)
            {
                text.Append('(').Append(effect.ChargesLeft).Append(')');
            }
        }
        if (_view.IsSelected)
        {
            // The selection type is printed by its enum name.
            text.Append(" <").Append(_view.Selection.Value).Append('>');
        }
        if (_damagePreview != null)
        {
            text.Append(" ").Append(_damagePreview);
        }
        _label.text = text.ToString();
    }
}
