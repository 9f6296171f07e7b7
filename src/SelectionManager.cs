/*
 * Sets a combat unit view's selection state and refreshes its status bar. These run as coroutines
 * that wait _selectionTime, so callers yielding on them pause while the highlight shows. The
 * component registers itself as Instance in Awake and clears it in OnDestroy, so Instance is null
 * before Awake and after destruction.
 */
using System.Collections;
using UnityEngine;

namespace Core
{
    public enum SelectionType
    {
        Current,
        PossibleTarget,
        MainHitPositive,
        MainHitNegative,
        AdditionalHitPositive,
        AdditionalHitNegative
    }

    /// <summary>
    /// Marks units on the field: the active one, possible targets, and the ones an ability will hit.
    /// </summary>
    public class SelectionManager : MonoBehaviour
    {
        [SerializeField] private float _selectionTime = 0.2f;

        public static SelectionManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        public IEnumerator Select(UnitCombatController unit, SelectionType selectionType)
        {
            // The state changes at once; only the wait afterwards is delayed.
            unit.View.Selection = selectionType;
            unit.View.StatusBarController.Refresh();
            yield return new WaitForSeconds(_selectionTime);
        }

        public IEnumerator Deselect(UnitCombatController unit, bool animated)
        {
            // The wait happens only when animating a unit that is currently selected; otherwise
            // the selection clears in the same frame the coroutine starts.
            if (animated && unit.View.IsSelected)
            {
                yield return new WaitForSeconds(_selectionTime);
            }
            InstantDesecelt(unit);
        }

        public void InstantDesecelt(UnitCombatController unit)
        {
            unit.View.Selection = null;
            unit.View.StatusBarController.Refresh();
        }
    }
}
