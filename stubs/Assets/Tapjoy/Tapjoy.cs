// Stand-in for the Tapjoy Unity SDK: purchases it is told to track are printed.
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
        {
            EngineHost.Print("Tapjoy: purchase " + productId + " " + productPrice + " " + currencyCode
                + (campaignId == null ? "" : " campaign " + campaignId));
        }
    }
}
