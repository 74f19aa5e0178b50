/*
 * Describes the shop offers: each has a product ID, time and purchase limits, and element-value
 * visual settings.
 */
using System.Collections.Generic;

public class ShopConfigData
{
    public List<OfferItem> OfferItems;

    public class OfferItem
    {
        public List<VisualSetting> VisualSettings;
        public int TimeLimit;
        public int PurchaseLimit;
        public string ProductId;
    }

    public class VisualSetting
    {
        public string Element;
        public string Value;
    }
}
