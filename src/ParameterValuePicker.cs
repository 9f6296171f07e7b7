/*
 * Stands for a value supplied from outside. Its value and bounds come from an assigned inner
 * picker and read as zero until one is set. Only Index and Type are serialized; the inner picker
 * is not.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Value passed in by the context: the Index-th parameter of the binding that applies the ability.
/// </summary>
public class ParameterValuePicker : ValuePicker
{
    public enum ParameterType
    {
        Context,
        TypeDependent
    }

    public int Index { get; set; }

    public ParameterType Type { get; set; }

    [XmlIgnore]
    public ValuePicker ValuePicker { get; set; }

    [XmlIgnore]
    public override float Value
    {
        get
        {
            return ValuePicker == null ? 0 : ValuePicker.Value;
        }
    }

    [XmlIgnore]
    public override float MinimumValue
    {
        get
        {
            return ValuePicker == null ? 0 : ValuePicker.MinimumValue;
        }
    }

    [XmlIgnore]
    public override float MaximumValue
    {
        get
        {
            return ValuePicker == null ? 0 : ValuePicker.MaximumValue;
        }
    }

    [XmlIgnore]
    public override List<ParameterValuePicker> ParametrizedPickers
    {
        get
        {
            // Returns a new one-item list holding this picker on each read; it has no runtime
            // pickers.
            return new List<ParameterValuePicker> { this };
        }
    }

    [XmlIgnore]
    public override List<RuntimeValuePicker> RuntimePickers
    {
        get
        {
            return new List<RuntimeValuePicker>();
        }
    }
}
