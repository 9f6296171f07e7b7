using System.Collections.Generic;

public enum BuildingAction
{
	Construct,
	Demolish,
	OnOffSwitch
}

/// <summary>
/// An action on a building and the error keys that forbid it.
/// </summary>
public class BuildingActionDefinition
{
	public BuildingAction Action;
	public List<string> Constraints = new List<string>();
}
