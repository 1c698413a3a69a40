// Stands in for the PlayHaven SDK's purchase record and its resolutions.
namespace PlayHaven
{
    public class Purchase
    {
        public string productIdentifier;
        public int quantity;
    }

    public enum PurchaseResolution
    {
        Purchased,
        Error
    }
}
