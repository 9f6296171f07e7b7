/// <summary>
/// Holds the store identifier used to look up one purchasable item.
/// </summary>
public class ProductInfo
{
    public ProductInfo(string productId)
    {
        ProductId = productId;
    }

    public string ProductId { get; set; }
}
