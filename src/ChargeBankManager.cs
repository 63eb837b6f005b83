/*
 * Shows the purchasable coin bank. OpenOrConnect opens the window only when the purchase system
 * reports initialization complete. Otherwise it shows an error window and asks MainManager to
 * start initialization. Open shows the saved bank balance and picks a price and billing product
 * from level-scaled tiers. It also starts a one-week reset countdown if none is running. Update
 * redraws that countdown every frame.
 */
using JALNEDOR.Purchase;
using UnityEngine;

public class ChargeBankManager : MonoBehaviour {
    [SerializeField]
    private MessageWindow window;
    [SerializeField]
    private UILabel coinLabel;
    [SerializeField]
    private UILabel priceLabel;
    [SerializeField]
    private Cross.Android.BillingControllerCustom billingController;
    [SerializeField]
    private UILabel timer;
    public MessageWindow errorwindow;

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
        coinLabel.text = string.Format("{0:#,0}", (int)SaveData.instance.data.betBank);

        // Levels below 20 keep a rate of 1. Higher level bands raise it in steps up to 12 from
        // level 150. For example, at level 45 the rate is 2, so the first tier's limit becomes
        // 39998.
        float rate = 1;
        int level = Leveling.instance.GetLevel();
        if(level >= 20 && level < 40) {
            rate = 1.5f;
        }
        else if(level >= 40 && level < 60) {
            rate = 2f;
        }
        else if(level >= 60 && level < 80) {
            rate = 3f;
        }
        else if(level >= 80 && level < 100) {
            rate = 4.5f;
        }
        else if(level >= 100 && level < 120) {
            rate = 7f;
        }
        else if(level >= 120 && level < 150) {
            rate = 10f;
        }
        else if(level >= 150) {
            rate = 12f;
        }

        // Tiers are checked in ascending order and the first match wins. For example, at level 45
        // a balance of 50000 exceeds 39998 but is at most 94398, so it takes the second tier
        // ($1.99 / ¥240). A balance above the last limit changes neither the label nor the product
        // id.
        if(SaveData.instance.data.betBank <= 19999 * rate) {
            // Japanese shows yen prices; any other language shows dollar prices.
            priceLabel.text = SaveData.SettingLanguage != SaveData.Language.Japanese ? "$0.99":"¥120";
            billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_bank_1;
        }
        else if(SaveData.instance.data.betBank <= 47199 * rate) {
            priceLabel.text = SaveData.SettingLanguage != SaveData.Language.Japanese ? "$1.99":"¥240";
            billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_bank_2;
        }
        else if(SaveData.instance.data.betBank <= 70124 * rate) {
            priceLabel.text = SaveData.SettingLanguage != SaveData.Language.Japanese ? "$3.99":"¥480";
            billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_bank_3;
        }
        else if(SaveData.instance.data.betBank <= 95999 * rate) {
            priceLabel.text = SaveData.SettingLanguage != SaveData.Language.Japanese ? "$5.99":"¥720";
            billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_bank_4;
        }
        else if(SaveData.instance.data.betBank <= 148499 * rate) {
            priceLabel.text = SaveData.SettingLanguage != SaveData.Language.Japanese ? "$7.99":"¥960";
            billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_bank_5;
        }
        else if(SaveData.instance.data.betBank <= 236599 * rate) {
            priceLabel.text = SaveData.SettingLanguage != SaveData.Language.Japanese ? "$12.99":"¥1600";
            billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_bank_6;
        }
        else if(SaveData.instance.data.betBank <= 346874 * rate) {
            priceLabel.text = SaveData.SettingLanguage != SaveData.Language.Japanese ? "$16.99":"¥2000";
            billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_bank_7;
        }
        else if(SaveData.instance.data.betBank <= 499999 * rate) {
            priceLabel.text = SaveData.SettingLanguage != SaveData.Language.Japanese ? "$27.99":"¥3400";
            billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_bank_8;
        }
        else if(SaveData.instance.data.betBank <= 824999 * rate) {
            priceLabel.text = SaveData.SettingLanguage != SaveData.Language.Japanese ? "$38.99":"¥4700";
            billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_bank_9;
        }
        else if(SaveData.instance.data.betBank <= 1209999 * rate) {
            priceLabel.text = SaveData.SettingLanguage != SaveData.Language.Japanese ? "$54.99":"¥6800";
            billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_bank_10;
        }
        else if(SaveData.instance.data.betBank <= 3300000 * rate) {
            priceLabel.text = SaveData.SettingLanguage != SaveData.Language.Japanese ? "$74.99":"¥8800";
            billingController.BillingProductId = Cross.Android.BillingProductId.casino_slot_bank_11;
        }

        // 604800 seconds is seven days. The countdown is only reset when it has reached zero or
        // was never set.
        if(SaveData.instance.data.bankResetTime <= 0) {
            SaveData.instance.data.bankResetTime = 604800;
        }
        
        window.Open();
    }
    
    public void Update(){
        // Above one day the timer shows whole days, so 200000 seconds shows as "2day". Below that
        // it shows hh:mm:ss, so 3725 seconds shows as 01:02:05. The hours never reach 24, so the %
        // 60 on hours has no effect.
        if (SaveData.instance.data.bankResetTime > 86400){
            timer.text = (int)SaveData.instance.data.bankResetTime / 86400 + (SaveData.SettingLanguage != SaveData.Language.Japanese ? "day":"日");
        }
        else{
            timer.text = ((int)(SaveData.instance.data.bankResetTime/60/60) % 60).ToString("00")+ ":"
                       + ((int)(SaveData.instance.data.bankResetTime/60) % 60).ToString("00") + ":"
                       + ((int)(SaveData.instance.data.bankResetTime) % 60).ToString("00");
        }
    }
}
