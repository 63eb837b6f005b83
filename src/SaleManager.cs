using System;
using UnityEngine;

/// <summary>
/// A sale of the lobby, category 1 (starter and sales) or 2 (limited sales). A sale that the
/// Title found open starts its time here and opens its window; while the time runs its button
/// shows the time left and opens the window, whose buy button buys the product that the sale
/// names by its id in the server's product list.
/// </summary>
public class SaleManager : MonoBehaviour {
    [SerializeField]
    private int category;
    [SerializeField]
    private GameObject button;
    [SerializeField]
    private UILabel timer;
    [SerializeField]
    private MessageWindow window;
    [SerializeField]
    private UISprite banner;
    [SerializeField]
    private Cross.Android.BillingControllerCustom billingController;
    public MessageWindow errorwindow;

    void Start() {
        if(category == 1 && LoginBonus.saleCategory1OpenFlag) {
            LoginBonus.saleCategory1OpenFlag = false;
            SaveData.instance.data.saleCategory1Time = LoginBonus.saleCategory1Time;
            OpenOrConnect();
        }
        else if(category == 2 && LoginBonus.saleCategory2OpenFlag) {
            LoginBonus.saleCategory2OpenFlag = false;
            SaveData.instance.data.saleCategory2Time = LoginBonus.saleCategory2Time;
            OpenOrConnect();
        }
    }

    void Update() {
        float time = category == 1 ? SaveData.instance.data.saleCategory1Time : SaveData.instance.data.saleCategory2Time;
        // A sale bought (its time set to 0) or run out hides its button and closes its window.
        button.SetActive(time > 0);
        if(time <= 0 && window.openFlag) {
            window.Close();
        }
        // For example, 86400 s shows 24:00:00.
        timer.text = ((int)(time/60/60)).ToString("00") + ":"
                   + ((int)(time/60) % 60).ToString("00") + ":"
                   + ((int)time % 60).ToString("00");
    }

    public void OpenOrConnect() {
        if(JALNEDOR.Purchase.PurchaseManager.IsInitialized == JALNEDOR.Purchase.PurchaseManager.InitializeStatus.Complete) {
            Open();
        }
        else {
            errorwindow.Open();
            MainManager.instance.InitPurchase(null);
        }
    }

    public void Open() {
        int saleId = category == 1 ? SaveData.instance.data.saleCategory1SaleID : SaveData.instance.data.saleCategory2SaleID;
        foreach(var product in MainManager.instance.productJson.productList) {
            if(product != null && product.id == saleId) {
                billingController.BillingProductId = (Cross.Android.BillingProductId)Enum.Parse(typeof(Cross.Android.BillingProductId), product.productId);
                banner.spriteName = product.productId;
            }
        }
        window.Open();
    }
}
