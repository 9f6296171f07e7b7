/*
 * Adds its two operands. The bounds add the operand minimums together and the operand maximums
 * together, so left 1..4 plus right 2..3 gives 3..7.
 */
using UnityEngine;
using System.Xml.Serialization;

public class SummValuePicker : BinaryValuePicker
{
    public SummValuePicker()
    {

    }

    [XmlIgnore]
    public override float Value
    {
        get
        {
            return Left.Value + Right.Value;
        }
    }

    [XmlIgnore]
    public override float MinimumValue
    {
        get
        {
            return Left.MinimumValue + Right.MinimumValue;
        }
    }

    [XmlIgnore]
    public override float MaximumValue
    {
        get
        {
            return Left.MaximumValue + Right.MaximumValue;
        }
    }
}
