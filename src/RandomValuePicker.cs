/*
 * Picks a random number between the values of its two operands.
 */
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;

public class RandomValuePicker : BinaryValuePicker
{
    public RandomValuePicker()
    {

    }

    /// <summary>
    /// Calls RuntimeVariables.RandomDecimal on every read.
    /// </summary>
    [XmlIgnore]
    public override float Value
    {
        get
        {
            return RuntimeVariables.RandomDecimal(Left.Value, Right.Value);
        }
    }

    /// <summary>
    /// The bounds take the lower of the two minimums and the higher of the two maximums, so left
    /// 5..8 and right 1..3 give 1..8.
    /// </summary>
    [XmlIgnore]
    public override float MinimumValue
    {
        get
        {
            return Mathf.Min(Left.MinimumValue, Right.MinimumValue);
        }
    }

    [XmlIgnore]
    public override float MaximumValue
    {
        get
        {
            return Mathf.Max(Left.MaximumValue, Right.MaximumValue);
        }
    }
}
