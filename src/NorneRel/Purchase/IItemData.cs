namespace NorneRel.Purchase
{
    /// <summary>
    /// A store item: the market key it is bought under and the gold it gives.
    /// </summary>
    public interface IItemData
    {
        string IAPKey { get; }
        int Quantity { get; }
    }
}
