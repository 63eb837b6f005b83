using System.Reflection;
using JALNEDOR;
using JALNEDOR.Purchase;
using UnityEngine;

/// <summary>
/// A new device for each test: the engine's world, and the game's static state that a real start
/// of the app would begin without (the stand-in engine keeps one process for every test).
/// </summary>
static class TestDevice
{
    public static void Reset(string dataPath)
    {
        EngineHost.Reset(dataPath);
        typeof(FileExtensions).GetField("_basePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
        typeof(PurchaseManager).GetProperty("IsInitialized").SetValue(null, PurchaseManager.InitializeStatus.Idle);
        typeof(PurchaseManager).GetProperty("IsLoading").SetValue(null, false);
        UnityEngine.Purchasing.StandInStore.PayNextPurchase = false;
        MainManager.instance = null;
        typeof(Incentive).GetProperty("DefaultIncentive").SetValue(null, null);
        LoginBonus.loginFlag = LoginBonus.total_login = 0;
        LoginBonus.saleCategory1OpenFlag = LoginBonus.saleCategory2OpenFlag = false;
        LobbyManager.centerSlotNum = 1;
    }
}
