// Stand-in for the AppsFlyer tracking wrapper: the purchase revenue it is told of is printed.
using UnityEngine;

public static class AppsFlyerCustom
{
    public static void Purchase(int price)
    {
        EngineHost.Print("AppsFlyer: af_purchase revenue " + price);
    }
}
