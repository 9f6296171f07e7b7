/*
 * Pooled selection marker that plays animation clips named In and Out, the enum names as strings,
 * and waits for them to finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class UnitSelection : PoolComponent
{
    private enum SelectionAnimation
    {
        In,
        Out,
    }

    public IEnumerator Show()
    {
        GetComponent<Animation>().Play(SelectionAnimation.In.ToString());
        // Waits the clip length divided by timeScale, e.g. a 1 second clip at timeScale 0.5 waits
        // WaitForSeconds(2).
        yield return new WaitForSeconds(GetComponent<Animation>()[SelectionAnimation.In.ToString()].length/Time.timeScale);
    }

    public IEnumerator Hide()
    {
        GetComponent<Animation>().Play(SelectionAnimation.Out.ToString());
        yield return new WaitForSeconds(GetComponent<Animation>()[SelectionAnimation.Out.ToString()].length / Time.timeScale);
    }

    public override void OnPoolInitialization()
    {

    }

    public override void OnPoolActivation()
    {
        // Pooled instances start collapsed to zero scale on activation and deactivation.
        transform.localScale = Vector3.zero;
    }

    public override void OnPoolDeactivation()
    {
        transform.localScale = Vector3.zero;
    }
}
