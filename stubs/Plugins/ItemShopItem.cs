// Stands in for the item-shop plugin's item type, which the game only names.
namespace ItemShop
{
    public class Item
    {
    }
}
