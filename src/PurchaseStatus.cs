/// <summary>
/// How a gold purchase ended. SUCCESSFUL is the older name of SUCCESS.
/// </summary>
public enum PurchaseStatus
{
	SUCCESS,
	SUCCESSFUL = SUCCESS,
	CANCELED,
	ERROR
}
