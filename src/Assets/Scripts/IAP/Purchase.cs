namespace Melvator.IAP
{
    /// <summary>
    /// A purchase as the store plugin reports it (see IabPlugin).
    /// </summary>
    public class Purchase
    {
        public string productId;
        public string orderId;
        public long purchaseTime;
        public string developerPayload;
        public string purchaseToken;
    }
}
