namespace IAP
{
    /// <summary>
    /// One coin pack of the store, as the billing service listed it. Index is its place in the
    /// store (1 = coin_1); SaleText, when set, marks a sale and is shown on the row.
    /// </summary>
    public class Data
    {
        public string Title { get; private set; }
        public string Description { get; private set; }
        public string Price { get; private set; }
        public string ProductID { get; private set; }
        public int Index { get; private set; }
        public int Coins { get; private set; }
        public string SaleText { get; set; }

        public Data(string title, string description, string price, string productId, int index, int coins)
        {
            Title = title;
            Description = description;
            Price = price;
            ProductID = productId;
            Index = index;
            Coins = coins;
        }

        public override string ToString()
        {
            return ProductID + " \"" + Title + "\" " + Coins + " coins for " + Price;
        }
    }
}
