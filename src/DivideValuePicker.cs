/*
 * Divides the left operand's value by the right's. The bounds pair the smallest numerator with the
 * largest divisor and the reverse, so left 2..6 over right 1..3 gives 0.67..6.
 */
using UnityEngine;
using System.Xml.Serialization;

public class DivideValuePicker : BinaryValuePicker
{
    public DivideValuePicker()
    {

    }

    [XmlIgnore]
    public override float Value
    {
        get
        {
            return Left.Value / Right.Value;
        }
    }

    [XmlIgnore]
    public override float MinimumValue
    {
        get
        {
            return Left.MinimumValue / Right.MaximumValue;
        }
    }

    [XmlIgnore]
    public override float MaximumValue
    {
        get
        {
            return Left.MaximumValue / Right.MinimumValue;
        }
    }
}
