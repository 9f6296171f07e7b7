/*
 * Holds food and money amounts, serialized to XML as attributes of a Resources element. Addition
 * and subtraction work member by member and return a new container, leaving both operands
 * unchanged.
 */
using System.Xml.Serialization;

[XmlType("Resources")]
public class ResourcesContainer
{
    [XmlAttribute("Food")]
    public float Food;
    [XmlAttribute("Money")]
    public float Money;

    public bool IsEmpty()
    {
        // Empty means both amounts are exactly zero.
        return Food == 0 && Money == 0;
    }

    public static ResourcesContainer operator +(ResourcesContainer a, ResourcesContainer b)
    {
        return new ResourcesContainer { Food = a.Food + b.Food, Money = a.Money + b.Money };
    }

    public static ResourcesContainer operator -(ResourcesContainer a, ResourcesContainer b)
    {
        return new ResourcesContainer { Food = a.Food - b.Food, Money = a.Money - b.Money };
    }
}
