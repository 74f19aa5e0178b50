/// <summary>
/// The outcome of a gold purchase; goldItem is set only on success.
/// </summary>
public class PurchaseResult
{
	public PurchaseStatus status;
	public SoomlaGoldItem goldItem;

	public override string ToString()
	{
		return status + (goldItem == null ? string.Empty : " " + goldItem.ProductId + " x" + goldItem.CurrencyAmount);
	}
}
