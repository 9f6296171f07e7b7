using System.Collections.Generic;

public enum UnitAction
{
	ReadOnly,
	Hire,
	Dismiss
}

/// <summary>
/// A unit shown on a unit screen, what the player may do with it and why he may not.
/// </summary>
public class UnitContext
{
	public UnitData Unit;
	public UnitAction Action;
	public Squad SquadToHire;
	public List<string> Errors;
}
