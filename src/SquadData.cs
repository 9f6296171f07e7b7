/*
 * Stores a squad's saved state as XML: its owner, units, route points, remaining moves, stage,
 * type, AI, behaviour, logic, name and tag. CopyData builds a new SquadData from an existing one,
 * field by field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Sets the serialized type name to "SquardData", so saved data is read back only under that exact
/// spelling.
/// </summary>
[XmlType("SquardData")]
public class SquadData
{
    /// <summary>
    /// Owner faction  name
    /// </summary>
    [XmlAttribute("owner")]
    public Faction Owner;
    /// <summary>
    /// Writes the units inside a "units" element, with each item serialized as UnitXMLData.
    /// </summary>
    [XmlArray("units"), XmlArrayItem(typeof(UnitXMLData))]
    public List<UnitXMLData> Units;
    [XmlAttribute("CurrentPoint")]
    public int CurrentPoint;

    [XmlAttribute("DestanationPoint")]
    public int DestanationPoint;

    [XmlAttribute("PreviousPoint")]
    public int PreviousPoint;

    [XmlAttribute("MovesLeft")]
    public int MovesLeft;

    [XmlAttribute("Index")]
    public int Index;

    [XmlAttribute("Stage")]
    public Squad.Stage Stage;
    /// <summary>
    /// Тип отряда - шлялка, блокпост или станк
    /// </summary>
    [XmlAttribute("Type")]
    public SquadType SquadType;

    [XmlElement("Ai")]
    public SquadAiName SquadAiName;
    /// <summary>
    /// патруль или штурм
    /// </summary>
    [XmlElement("Behaviour")]
    public SquadBehaviourSuggestion.SquadBehaviourDefinition Behaviour;
    /// <summary>
    /// Для сохранения в файлы
    /// </summary>
    [XmlElement("Logic")]
    public SquadLogicSaveData Logic;
    /// <summary>
    /// Имя
    /// </summary>
    [XmlElement("Name")]
    public SquadName SquadName;

    [XmlElement("Tag")]
    public string Tag;
    /// <summary>
    /// The copy gets its own units list holding the same entries, so adding or removing units in it
    /// leaves the source list untouched. Concatenating string.Empty turns a null Tag into an empty
    /// string.
    /// </summary>
    public static SquadData CopyData(SquadData data)
    {
        return new SquadData
        {
            Owner = data.Owner,
            SquadAiName = data.SquadAiName,
            Units = new List<UnitXMLData>(data.Units),

            CurrentPoint = data.CurrentPoint,
            DestanationPoint = data.DestanationPoint,
            PreviousPoint = data.PreviousPoint,
            MovesLeft = data.MovesLeft,
            Index = data.Index,
            Stage = data.Stage,
            SquadType = data.SquadType,

            Behaviour = data.Behaviour,
            Logic = data.Logic,
            SquadName = data.SquadName,
            Tag = data.Tag + string.Empty
        };
    }
}
