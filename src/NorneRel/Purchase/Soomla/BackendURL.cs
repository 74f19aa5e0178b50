namespace NorneRel.Purchase.Soomla
{
    /// <summary>
    /// Addresses of the purchase services, on the servers' host and port from the settings.
    /// </summary>
    public class BackendURL
    {
        public static string PurchaseVerify
        {
            get { return "http://" + ServicesConfig.inst.Host + ":" + ServicesConfig.inst.Port + "/purchase/facebook/verify"; }
        }
    }
}
