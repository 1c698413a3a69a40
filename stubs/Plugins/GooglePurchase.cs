// Stands in for Prime31's GooglePurchase: one purchase made in the billing stand-in.
public class GooglePurchase
{
    public string productId { get; private set; }
    public string purchaseToken { get; private set; }

    internal GooglePurchase(string productId, string purchaseToken)
    {
        this.productId = productId;
        this.purchaseToken = purchaseToken;
    }

    public override string ToString()
    {
        return string.Format("<GooglePurchase> productId: {0}, purchaseToken: {1}", productId, purchaseToken);
    }
}
