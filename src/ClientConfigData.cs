/// <summary>
/// Groups the shop, promotion package and video ad control configuration in one object.
/// </summary>
public class ClientConfigData
{
    public ShopConfigData ShopConfig;
    public PromotionPackage PromotionPackageData;
    public VideoAdControllerData VideoAdControlData;
}
