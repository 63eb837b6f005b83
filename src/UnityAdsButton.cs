/*
 * Drives a rewarded-video button that each frame hides itself once the saved daily reward count
 * reaches the server limit, and otherwise shows the level-based coin amount. A click registers
 * GetMediationReward as the mediation callback and then plays the video. That callback only marks
 * a reward as pending and swaps windows. CloseFinish later grants the coins, saves and sends a log
 * entry.
 */
using UnityEngine;
using JALNEDOR.Esccapement;
using TapjoyUnity;

public class UnityAdsButton : MonoBehaviour
{
    public static UnityAdsButton instance;
    const int LoadPointMax = 3;
    const int LoadPointFrame = 20;

    [SerializeField] GameObject buttonObject;
    [SerializeField] GameObject getItemObject;
    [SerializeField] UILabel getcoinLabel;
    [SerializeField] MessageWindow window;
    [SerializeField] MessageWindow getWindow;

    public static bool VideoPlaying;
    /// <summary>
    /// Set by GetMediationReward and cleared in CloseFinish, so each rewarded video grants coins at
    /// most once.
    /// </summary>
    private bool getReward;

    void Start()
    {
        instance = this;
    }

    void Update()
    {
        if(SaveData.instance.data.videoRewardCount >= ServerDate.VideoAdDailyCount)
        {
            if (buttonObject) buttonObject.SetActive(false);
        }
        else
        {
            if (buttonObject) buttonObject.SetActive(true);
            getcoinLabel.text = "c" + GetCoinNum();
        }
    }

    public void OnClick()
    {
        getItemObject.SetActive(false);
        // The callback is registered before Show so the reward from this playback reaches this
        // button.
        MainManager.instance.admobvideomediation.SetAction(GetMediationReward);
        Show();
    }

    private void Show()
    {
        MainManager.instance.admobvideomediation.Show();
    }

    public void GetMediationReward()
    {
        getReward = true;
        getWindow.Open();
        window.Close();
    }


    void CloseFinish()
    {
        if(getReward)
        {
            getReward = false;
            SaveData.instance.data.videoRewardCount++;
            // pre keeps the credit before the grant and type records where coins went (1 for slot
            // credits, 0 for saved credit); both are sent in the log.
            int pre = 0;
            int type = 0;

            GameObject slotManager = GameObject.Find("SlotManager");
            // If SlotManager exists but has no SlotCredits, no coins are added, yet the count
            // still increments and the log is sent.
            if (slotManager != null)
            {
                SlotCredits credits = slotManager.GetComponent<SlotCredits>();
                if (credits != null)
                {
                    pre = credits.credits;
                    credits.credits += GetCoinNum();
                    SaveData.instance.data.credit = credits.credits;
                    type = 1;
                }
            }
            else
            {
                pre = SaveData.instance.data.credit;
                SaveData.instance.data.credit += GetCoinNum();
                Header.GetCoin();
                type = 0;
            }

            SaveData.instance.Save();
            getItemObject.SetActive(true);
            new JALNEDOR.Json.JsonController<SlotJson.LoginJson>(URL.InsertLogAction, null, null, "generate_id", MainManager.User.GenerateId, "category_id", "0",
            "state01", pre, "state02", GetCoinNum(), "state03", SaveData.instance.data.credit, "state04", type, "state05", 0,
            "string01", string.Empty, "string02", string.Empty, "string03", string.Empty, "string04", string.Empty, "string05", string.Empty);
        }
    }

    public void PlaySound()
    {
        MainManager.instance.PlaySound(MainManager.SoundType.SE_loginbonus);
    }

    private int GetCoinNum()
    {
        // Thresholds are tested in ascending order, for example level 45 fails the checks below 20
        // and 40 and passes the one below 60, giving 500, while level 150 or higher gives 3000.
        int getCoin = 100;

        if (Leveling.instance.GetLevel() < 20) getCoin = 100;
        else if (Leveling.instance.GetLevel() < 40) getCoin = 250;
        else if (Leveling.instance.GetLevel() < 60) getCoin = 500;
        else if (Leveling.instance.GetLevel() < 80) getCoin = 700;
        else if (Leveling.instance.GetLevel() < 100) getCoin = 1000;
        else if (Leveling.instance.GetLevel() < 120) getCoin = 1750;
        else if (Leveling.instance.GetLevel() < 150) getCoin = 2250;
        else getCoin = 3000;

        return getCoin;
    }

}
