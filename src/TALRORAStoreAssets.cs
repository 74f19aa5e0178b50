using Soomla.Store;

/// <summary>
/// Soomla store definition: one gold currency and seven market-bought gold packs, with no virtual
/// goods or categories.
/// </summary>
public class TALRORAStoreAssets : IStoreAssets
{
    public const string GOLD_CURRENCY_ITEM_ID = "currency_gold";
    
    /// <summary>
    /// These are market product IDs. They must match the products set up in the app stores, or
    /// purchases cannot be matched.
    /// </summary>
    public const string GOLD_PACK_15_ID = "hard.currency.15";
    public const string GOLD_PACK_50_ID = "hard.currency.50";
    public const string GOLD_PACK_210_ID = "hard.currency.210";
    public const string GOLD_PACK_560_ID = "hard.currency.560";
    public const string GOLD_PACK_1200_ID = "hard.currency.1200";
    public const string GOLD_PACK_STARTER_ID = "hard.currency.starter";
    public const string GOLD_PACK_HEART_ID = "hard.currency.heartbundle";
    /// <summary>
    /// The item id here must equal GOLD_CURRENCY_ITEM_ID, which every pack refers to.
    /// </summary>
    public static VirtualCurrency GOLD_CURRENCY = new VirtualCurrency(
        "Gold", // name
        "",     // description
        "currency_gold" // item id
    );

    public static VirtualCurrencyPack GOLD_PACK_15 = new VirtualCurrencyPack(
        "15 Gold Pieces",                                       // name
        "",                                                     // description
        "gold_15",                                              // item id
        15,                                                     // number of currencies in the pack
        GOLD_CURRENCY_ITEM_ID,                                // the currency associated with this pack
        new PurchaseWithMarket(GOLD_PACK_15_ID, 1.99)   // purchase type
    );
    public static VirtualCurrencyPack GOLD_PACK_50 = new VirtualCurrencyPack(
        "50 Gold Pieces",                                       // name
        "",                                                     // description
        "gold_50",                                              // item id
        50,                                                     // number of currencies in the pack
        GOLD_CURRENCY_ITEM_ID,                                // the currency associated with this pack
        new PurchaseWithMarket(GOLD_PACK_50_ID, 9.99)   // purchase type
    );
    public static VirtualCurrencyPack GOLD_PACK_210 = new VirtualCurrencyPack(
        "210 Gold Pieces",                                      // name
        "",                                                     // description
        "gold_210",                                             // item id
        210,                                                    // number of currencies in the pack
        GOLD_CURRENCY_ITEM_ID,                                // the currency associated with this pack
        new PurchaseWithMarket(GOLD_PACK_210_ID, 29.99) // purchase type
    );
    public static VirtualCurrencyPack GOLD_PACK_560 = new VirtualCurrencyPack(
        "560 Gold Pieces",                                      // name
        "",                                                     // description
        "gold_560",                                             // item id
        560,                                                    // number of currencies in the pack
        GOLD_CURRENCY_ITEM_ID,                                // the currency associated with this pack
        new PurchaseWithMarket(GOLD_PACK_560_ID, 59.99) // purchase type
    );

    public static VirtualCurrencyPack GOLD_PACK_1200 = new VirtualCurrencyPack(
        "1200 Gold Pieces",                                     // name
        "",                                                     // description
        "gold_1200",                                            // item id
        1200,                                                   // number of currencies in the pack
        GOLD_CURRENCY_ITEM_ID,                                // the currency associated with this pack
        new PurchaseWithMarket(GOLD_PACK_1200_ID, 99.99)// purchase type
    );

    /// <summary>
    /// The starter pack gives 92 gold for 1.99, while GOLD_PACK_15 gives 15 gold at the same price.
    /// </summary>
    public static VirtualCurrencyPack GOLD_PACK_STARTER = new VirtualCurrencyPack(
        "Starter Gold Pack",                                    // name
        "",                                                     // description
        "gold_starter",                                         // item id
        92,                                                     // number of currencies in the pack
        GOLD_CURRENCY_ITEM_ID,                                // the currency associated with this pack
        new PurchaseWithMarket(GOLD_PACK_STARTER_ID, 1.99)         // purchase type
    );
    /// <summary>
    /// The amount is 113*2 = 226 gold for 17.99.
    /// </summary>
    public static VirtualCurrencyPack GOLD_PACK_HEART = new VirtualCurrencyPack(
        "Heart Pack",                                    // name
        "",                                                     // description
        "gold_heart",                                         // item id
        113*2,                                                     // number of currencies in the pack
        GOLD_CURRENCY_ITEM_ID,                                // the currency associated with this pack
        new PurchaseWithMarket(GOLD_PACK_HEART_ID, 17.99)         // purchase type
    );

    /// <summary>
    /// Soomla uses the version to detect changed store assets. It stays 0 here, so editing the
    /// packs does not bump it.
    /// </summary>
    public int GetVersion()
    {
        return 0;
    }

    public VirtualCurrency[] GetCurrencies()
    {
        return new VirtualCurrency[] { GOLD_CURRENCY };
    }

    public VirtualGood[] GetGoods()
    {
        return new VirtualGood[] { };
    }

    /// <summary>
    /// Only the packs listed here are registered with the store. A new pack must be added to this
    /// array as well.
    /// </summary>
    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return new VirtualCurrencyPack[] { 
            GOLD_PACK_15,
            GOLD_PACK_50,
            GOLD_PACK_210,
            GOLD_PACK_560,
            GOLD_PACK_1200,
            GOLD_PACK_STARTER,
            GOLD_PACK_HEART
        };
    }

    public VirtualCategory[] GetCategories()
    {
        return new VirtualCategory[] { };
    }
}
