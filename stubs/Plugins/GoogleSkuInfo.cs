// Stands in for Prime31's GoogleSkuInfo: a store listing whose title, description and price are made from the SKU id.
public class GoogleSkuInfo
{
    public string title { get; private set; }
    public string description { get; private set; }
    public string price { get; private set; }
    public string productId { get; private set; }

    internal GoogleSkuInfo(string sku)
    {
        productId = sku;
        string name = sku.Replace('_', ' ');
        title = name.Length > 0 ? char.ToUpperInvariant(name[0]) + name.Substring(1) : name;
        description = title + " pack";
        // The number the id ends with sets the price tier: coin_1 costs $0.99, coin_2 $1.99, ...
        int start = sku.Length;
        while (start > 0 && char.IsDigit(sku[start - 1]))
        {
            start--;
        }
        int tier = start < sku.Length ? int.Parse(sku.Substring(start)) : 1;
        price = "$" + System.Math.Max(tier - 1, 0) + ".99";
    }

    public override string ToString()
    {
        return string.Format("<GoogleSkuInfo> productId: {0}, title: {1}, description: {2}, price: {3}", productId, title, description, price);
    }
}
