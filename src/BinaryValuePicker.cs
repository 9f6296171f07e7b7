/*
 * Base for pickers that combine two sub-pickers. Its parameter and runtime picker lists put Left's
 * entries before Right's and are left out of XML. Both sides must be set before these lists are
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

public abstract class BinaryValuePicker : ValuePicker
{
    public ValuePicker Left { get; set; }

    public ValuePicker Right { get; set; }

    [XmlIgnore]
    public override List<ParameterValuePicker> ParametrizedPickers
    {
        get
        {
            return Left.ParametrizedPickers.Concat(Right.ParametrizedPickers).ToList();
        }
    }

    [XmlIgnore]
    public override List<RuntimeValuePicker> RuntimePickers
    {
        get
        {
            return Left.RuntimePickers.Concat(Right.RuntimePickers).ToList();
        }
    }
}
