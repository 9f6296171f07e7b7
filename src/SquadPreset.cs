/*
 * Squad preset records: a name, an AI kind, and units, each with an echelon, a unit name and
 * experience.
 */
using System.Collections.Generic;

public class SquadPreset
{
    public string SysName;
    public SquadAiName SquadAiName;
    public List<SquadPresetUnit> Units;
}

public class SquadPresetUnit
{
    public int Echelon;
    public string UnitName;
    public int Exp;
}
