// Stand-in for Soomla.Store's purchase types: an item bought through the market, by product id and price.
namespace Soomla.Store
{
	public abstract class PurchaseType
	{
	}

	public class PurchaseWithMarket : PurchaseType
	{
		public MarketItem MarketItem;

		public PurchaseWithMarket(string productId, double price)
		{
			MarketItem = new MarketItem(productId, price);
		}
	}

	public class MarketItem
	{
		public string ProductId;
		public double Price;
		// Filled from the market when the store starts.
		public string MarketPriceAndCurrency;

		public MarketItem(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}
}
