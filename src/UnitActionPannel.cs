/*
 * Text-based battle action panel. A single label lists the active unit's manual abilities, the
 * moves it can make, cover, skip and menu, and the click handlers pass choices to the battle
 * controller. A blocked flag is set when the active unit's side is not human, or by Block or Hide;
 * while it is set, commands are ignored and the label shows only the unit's name. The static
 * Instance points to the most recently awakened panel until that panel is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The human side's buttons for its active unit: its manual abilities, moves, cover, skip and the menu.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class UnitActionPannel : MonoBehaviour
{
    private UILabel _label;
    private bool _blocked = true;

    public static UnitActionPannel Instance { get; private set; }

    private BattleController Controller
    {
        get { return BattleCore.BattleController; }
    }

    private void Awake()
    {
        Instance = this;
        _label = GetComponent<UILabel>();
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public IEnumerator Setup()
    {
        _blocked = !Controller.IsHuman(Controller.ActiveUnit.Side);
        Refresh();
        yield return null;
    }

    public IEnumerator ResetButtons()
    {
        _blocked = false;
        Refresh();
        yield return null;
    }

    public IEnumerator SelectAbility(Ability ability)
    {
        Refresh();
        yield return null;
    }

    public void Block()
    {
        _blocked = true;
        Refresh();
    }

    public IEnumerator Hide()
    {
        _blocked = true;
        _label.text = string.Empty;
        yield return null;
    }

    public void OnAbilityClick(int number)
    {
        List<Ability> abilities = Controller.AvailableManualAbilities;
        // Numbers are 1-based, as shown on the label. Out-of-range or uncharged picks, and any
        // pick while blocked, are ignored. Example: with three abilities, 3 selects abilities[2]
        // and 4 does nothing.
        if (_blocked || number < 1 || number > abilities.Count || !abilities[number - 1].Charged)
        {
            return;
        }
        StartCoroutine(Controller.SetNewActiveAbility(abilities[number - 1]));
    }

    public void OnMoveForwardClick()
    {
        Command(PlayerCommands.MoveForward);
    }

    public void OnMoveBackwardClick()
    {
        Command(PlayerCommands.MoveBackward);
    }

    public void OnCoverClick()
    {
        Command(PlayerCommands.GetInCover);
    }

    public void OnSkipClick()
    {
        Command(PlayerCommands.Whait);
    }

    public void OnMenuClick()
    {
        Controller.OpenMenu();
    }

    private void Command(PlayerCommands command)
    {
        if (!_blocked)
        {
            Controller.SetCommand(command);
        }
    }

    private void Refresh()
    {
        UnitCombatController unit = Controller.ActiveUnit;
        if (_blocked || unit == null)
        {
            // When blocked or with no active unit, the label shows only the unit's name, or
            // nothing if there is no unit.
            _label.text = unit == null ? string.Empty : unit.View.name;
            return;
        }
        StringBuilder text = new StringBuilder(unit.View.name).Append(':');
        List<Ability> abilities = Controller.AvailableManualAbilities;
        for (int i = 0; i < abilities.Count; i++)
        {
            Ability ability = abilities[i];
            text.AppendFormat(" {0}.{1}", i + 1, GlobalSettings.Localization[ability.Info.OriginalData.LocalizationKey]);
            if (!ability.Charged)
            {
                // An uncharged ability shows its remaining cooldown when that is positive and is
                // marked empty otherwise; the active ability gets a trailing star, e.g. "
                // 1.Name(cooldown 2)*".
                text.Append(ability.Cooldown > 0 ? "(cooldown " + ability.Cooldown + ")" : "(empty)");
            }
            if (ability == Controller.ActiveAbility)
            {
                text.Append('*');
            }
        }
        // Forward, back and cover are listed only when the controller allows them; skip and menu
        // are added whenever this list is built.
        text.Append(" |");
        if (Controller.CanMoveAtDirection(MoveDirection.Forward, unit))
        {
            text.Append(" forward");
        }
        if (Controller.CanMoveAtDirection(MoveDirection.Backward, unit))
        {
            text.Append(" back");
        }
        if (Controller.CanCover(unit))
        {
            text.Append(" cover");
        }
        _label.text = text.Append(" skip menu").ToString();
    }
}
