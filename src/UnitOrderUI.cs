/*
 * Shows the next units to act as "name(initiative)" joined by " > ", up to _queueLength of them,
 * as given by the battle controller. It also counts queue updates in a static counter that Awake
 * sets back to zero.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// The queue of the next units to act, by initiative.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class UnitOrderUI : MonoBehaviour
{
    public static int battlestepcount;

    [SerializeField] private int _queueLength = 6;

    private UILabel _label;

    private void Awake()
    {
        _label = GetComponent<UILabel>();
        battlestepcount = 0;
    }

    public IEnumerator UpdateQueue()
    {
        battlestepcount++;
        _label.text = string.Join(" > ", BattleCore.BattleController.GetNextUnitsInOrder(_queueLength)
            .Select(x => string.Format("{0}({1})", x.Unit.View.name, x.OrderInitiative)).ToArray());
        yield return null;
    }
}
