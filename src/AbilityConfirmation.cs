/*
 * A label window over a unit that describes an ability's effect on it. Show stores the panel and
 * target, sets the text through the subclass's Describe and activates the window. The subclass's
 * OnClick then answers through the stored panel.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// A window over a unit telling what the chosen ability will do to it; a tap on it answers.
/// </summary>
[RequireComponent(typeof(UILabel))]
public abstract class AbilityConfirmation : MonoBehaviour
{
    protected ConfirmationPanel Panel { get; private set; }
    protected UnitCombatController Target { get; private set; }

    public void Show(AbilityHitDefinition definition, ConfirmationPanel panel, UnitCombatController target)
    {
        Panel = panel;
        // Target is set before Describe runs because DescribeHit reads it.
        Target = target;
        GetComponent<UILabel>().text = Describe(definition);
        gameObject.SetActive(true);
    }

    public IEnumerator HideCoroutine()
    {
        gameObject.SetActive(false);
        yield break;
    }

    protected abstract string Describe(AbilityHitDefinition definition);

    public abstract void OnClick();

    protected string DescribeHit(AbilityHitDefinition definition)
    {
        // Uses the additional hit aimed at this target when there is one, else the main hit; the
        // int casts truncate, so a chance of 75.6 shows as 75.
        SingleHitDefinition hit = definition.AdditionalHits.FirstOrDefault(x => x.Target == Target) ?? definition.MainHit;
        return string.Format("{0} -> {1}: {2}% {3}..{4} x{5}", GlobalSettings.Localization[definition.AbilityName], Target.View.name,
            (int)hit.HitChance, (int)hit.MinimumEffect, (int)hit.MaximumEffect, definition.Hits);
    }
}
