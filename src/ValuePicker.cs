/*
 * Abstract base for serialisable number sources. The XmlInclude list lets XmlSerializer write and
 * read the seven subclasses through members typed as ValuePicker. Value, its range and the nested
 * parameter and runtime pickers are all computed, so none of them is stored in XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlInclude(typeof(NumericValuePicker))]
[XmlInclude(typeof(SummValuePicker))]
[XmlInclude(typeof(MultiplyValuePicker))]
[XmlInclude(typeof(DivideValuePicker))]
[XmlInclude(typeof(RandomValuePicker))]
[XmlInclude(typeof(ParameterValuePicker))]
[XmlInclude(typeof(RuntimeValuePicker))]
public abstract class ValuePicker
{
    [XmlIgnore]
    public abstract float Value { get; }

    [XmlIgnore]
    public abstract float MinimumValue { get; }

    [XmlIgnore]
    public abstract float MaximumValue { get; }

    [XmlIgnore]
    public abstract List<ParameterValuePicker> ParametrizedPickers { get; }

    [XmlIgnore]
    public abstract List<RuntimeValuePicker> RuntimePickers { get; }
}
