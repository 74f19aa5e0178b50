using System.Collections.Generic;

/// <summary>
/// A gold pack as bought: the gold it gave, its market product id and price.
/// </summary>
public class SoomlaGoldItem
{
	public int CurrencyAmount;
	public string ProductId;
	public double Price;

	public SoomlaGoldItem(int currencyAmount, string productId, double price, Dictionary<string, string> extraData)
	{
		CurrencyAmount = currencyAmount;
		ProductId = productId;
		Price = price;
	}
}
