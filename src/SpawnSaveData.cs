/*
 * Per-spawn state kept in a save. SpawnManager writes one for each active spawn and, on load,
 * finds its definition by Name.
 */
using System.Xml.Serialization;

/// <summary>
/// XmlSerializer reads and writes this type under the name SpawnXMLData rather than the class name.
/// </summary>
[XmlType("SpawnXMLData")]
public class SpawnSaveData
{
    public SpawnSaveData()
    {
    }

    public string Name { get; set; }

    public int Charges { get; set; }

    public int Delay { get; set; }

    public Faction Faction { get; set; }

    public string Place { get; set; }

    public SquadBehaviourSuggestion.SquadBehaviourDefinition Behaviour { get; set; }

    public bool IsInfinite { get; set; }

    public int Period { get; set; }
}
