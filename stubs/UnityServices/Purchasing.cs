// Stand-in for Unity IAP: the game only imports its namespace so far; it holds just the product kinds.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
