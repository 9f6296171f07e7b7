/*
 * A constant leaf in the value picker tree that returns its stored NumericValue, the only member
 * that is not marked XmlIgnore.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class NumericValuePicker : ValuePicker
{
    public NumericValuePicker()
    {

    }

    public float NumericValue { get; set; }

    [XmlIgnore]
    public override float Value
    {
        get
        {
            return NumericValue;
        }
    }

    /// <summary>
    /// Each read builds a new empty list, so a constant adds no parameter or runtime pickers when
    /// callers gather them from a tree.
    /// </summary>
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
            return new List<RuntimeValuePicker>();
        }
    }

    /// <summary>
    /// The minimum and maximum both equal the constant, so a value of 5 has the range 5..5.
    /// </summary>
    [XmlIgnore]
    public override float MinimumValue
    {
        get
        {
            return NumericValue;
        }
    }

    [XmlIgnore]
    public override float MaximumValue
    {
        get
        {
            return NumericValue;
        }
    }
}
