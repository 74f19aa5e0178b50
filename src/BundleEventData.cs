/// <summary>
/// A time-limited offer: the popup that shows it, the store product it sells, the level that
/// starts it and how long it runs.
/// </summary>
public class BundleEventData
{
	public enum BundleType
	{
		StarterPack,
		HeartPack,
		FirstTimeBuyerPack
	}

	public BundleType BundlePackageType;
	public string PopupName;
	public string ProductId;
	public string ItemVirtualId;
	public int Chapter;
	public int StartLevel;
	public double DurationHours;
}
