using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Characteristic of a unit in battle: the ability's owner or its current target.
/// </summary>
public class RuntimeValuePicker : ValuePicker
{
    public enum RuntimePickerTargetType
    {
        Self,
        Target
    }

    public RuntimePickerTargetType Target { get; set; }

    public CharacteristicType Characteristic { get; set; }

    /// <summary>
    /// An affector reads raw characteristics, or it would read itself.
    /// </summary>
    [XmlIgnore]
    public bool IsInAffector { get; set; }

    [XmlIgnore]
    public UnitData Unit { get; set; }

    [XmlIgnore]
    public override float Value
    {
        get
        {
            return Unit == null ? 0 : Unit.GetParameter(Characteristic, IsInAffector);
        }
    }

    [XmlIgnore]
    public override float MinimumValue
    {
        get
        {
            return Value;
        }
    }

    [XmlIgnore]
    public override float MaximumValue
    {
        get
        {
            return Value;
        }
    }

    [XmlIgnore]
    public override List<ParameterValuePicker> ParametrizedPickers
    {
        get
        {
            return new List<ParameterValuePicker>();
        }
    }

    [XmlIgnore]
    public override List<RuntimeValuePicker> RuntimePickers
    {
        get
        {
            return new List<RuntimeValuePicker> { this };
        }
    }
}
