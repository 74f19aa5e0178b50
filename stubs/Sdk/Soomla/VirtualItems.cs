// Stand-in for Soomla.Store's virtual items: the currency, packs, goods and categories a store's assets list.
namespace Soomla.Store
{
	public abstract class VirtualItem
	{
		public string Name;
		public string ItemId;

		protected VirtualItem(string name, string description, string itemId)
		{
			// The description argument is dropped in this stub; Soomla's VirtualItem keeps it as
			// Description.
			Name = name;
			ItemId = itemId;
		}
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId)
			: base(name, description, itemId)
		{
		}
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType)
		{
		}
	}

	public class VirtualCategory
	{
	}

	/// <summary>
	/// The stub lists only goods and packs; Soomla's IStoreAssets also asks for the version,
	/// currencies and categories.
	/// </summary>
	public interface IStoreAssets
	{
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
	}
}
