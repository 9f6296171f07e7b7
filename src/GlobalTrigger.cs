/*
 * Base for a scripted trigger built from two texts: its own source and a list of actions. Each
 * Handle method parses both once on first use and asks the subclass whether the event matches. It
 * runs the actions only on a match and returns whether one happened.
 */
using System.Collections.Generic;
using Metro2033.Parser;

public abstract class GlobalTrigger
{
    private string _source = string.Empty;
    private string _actionsSource = string.Empty;
    private List<GlobalAction> _actions;

    protected abstract void Init(string source);

    /// <summary>
    /// Every match hook returns false by default, so a subclass reacts only to the events it
    /// overrides.
    /// </summary>
    protected virtual bool MatchTurn()
    {
        return false;
    }

    protected virtual bool MatchUnitDeath(UnitData unit, Faction faction)
    {
        return false;
    }

    protected virtual bool MatchStationCapture(Faction oldOwner, Faction newOwner)
    {
        return false;
    }

    public void PushSource(string source, string actionsSource)
    {
        _source = source;
        _actionsSource = actionsSource;
    }

    public bool HandleTurn(LocalDataContext context)
    {
        Initialize();
        return Fire(MatchTurn(), context);
    }

    public bool HandleUnitDeath(LocalDataContext context, UnitData unit, Faction faction)
    {
        Initialize();
        return Fire(MatchUnitDeath(unit, faction), context);
    }

    public bool HandleStationCapture(LocalDataContext context, Faction oldOwner, Faction newOwner)
    {
        Initialize();
        return Fire(MatchStationCapture(oldOwner, newOwner), context);
    }

    private void Initialize()
    {
        // A null action list marks the trigger as not yet parsed, so PushSource must come before
        // the first Handle call.
        if (_actions == null)
        {
            Init(_source);
            _actions = GlobalParser.ParseGlobalActions(_actionsSource);
        }
    }

    private bool Fire(bool matched, LocalDataContext context)
    {
        if (matched)
        {
            foreach (GlobalAction action in _actions)
            {
                // Null entries in the parsed list are skipped, and the rest run in order against
                // the same context.
                if (action != null)
                {
                    action.Execute(context);
                }
            }
        }

        return matched;
    }
}
