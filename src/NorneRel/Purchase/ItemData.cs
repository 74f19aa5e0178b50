namespace NorneRel.Purchase
{
    /// <summary>
    /// One entry of Resources/ItemDataList, read by name from its JSON.
    /// </summary>
    public class ItemData : IItemData
    {
        public string IAPKey { get; set; }
        public int Quantity { get; set; }
    }
}
