/// <summary>
/// Sellable items: card packs, bullets and food in three sizes, and book parts.
/// </summary>
public enum Metro2033Product
{
    Cards_Random,
    Cards_Preset,
    BulletsSmall,
    BulletsBig,
    BulletsHuge,
    FoodSmall,
    FoodBig,
    FoodHuge,
    Book1_Part2,
    Book1_Part3,
    Book1_Full
}
