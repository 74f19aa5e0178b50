using System.Collections.Generic;

/// <summary>
/// A gold pack as bought: the gold it gave, its market product id and price, and the market's
/// receipt data.
/// </summary>
public class SoomlaGoldItem
{
	public int CurrencyAmount;
	public string ProductId;
	public double Price;
	public Dictionary<string, string> ExtraData;

	public SoomlaGoldItem(int currencyAmount, string productId, double price, Dictionary<string, string> extraData)
	{
		CurrencyAmount = currencyAmount;
		ProductId = productId;
		Price = price;
		ExtraData = extraData;
	}
}
