/*
 * A scene singleton that is set on Awake and cleared on destroy. SelectAvailableEchelons stores
 * the echelons the battle controller allows a unit to move to, forward and backward. SelectEchelon
 * turns a tap on one of those echelons into a move command.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Highlights the echelons the active unit may move to; a tap on one of them moves it there.
/// </summary>
public class EchelonSelector : MonoBehaviour
{
    private readonly List<int> _selectedEchelons = new List<int>();
    private UnitCombatController _unit;

    public static EchelonSelector Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void SelectAvailableEchelons(UnitCombatController unit)
    {
        // Starts from an empty list, so echelons offered to a previous unit can't be chosen.
        HideSelections();
        _unit = unit;
        BattleController controller = BattleCore.BattleController;
        foreach (MoveDirection direction in new[] { MoveDirection.Forward, MoveDirection.Backward })
        {
            if (controller.CanMoveAtDirection(direction, unit))
            {
                _selectedEchelons.Add(controller.GetEchelonByUnitDirection(direction, unit));
            }
        }
    }

    public void HideSelections()
    {
        _selectedEchelons.Clear();
    }

    public void SelectEchelon(int echelon)
    {
        // A tap on an echelon that was not offered, including any tap after HideSelections, does
        // nothing.
        if (!_selectedEchelons.Contains(echelon))
        {
            return;
        }
        BattleController controller = BattleCore.BattleController;
        bool forward = controller.GetDirrectionForMove(_unit, echelon) == MoveDirection.Forward;
        // Only the direction is sent as the command; the chosen echelon number is not passed on.
        controller.SetCommand(forward ? PlayerCommands.MoveForward : PlayerCommands.MoveBackward);
    }
}
