using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Login-bonus and sale values from the last server login, kept for the Lobby. In the Lobby it is
/// the login bonus window: the day's first login (loginFlag 1) shows one LoginBonusIcon per day of
/// ConstantData.LoginBonusTable, pays today's coins once and gives the day's roulette spins and
/// videos.
/// </summary>
public class LoginBonus : MonoBehaviour
{
    public static int loginFlag;
    public static int total_login;
    public static float saleCategory1Time;
    public static bool saleCategory1OpenFlag;
    public static float saleCategory2Time;
    public static bool saleCategory2OpenFlag;

    [SerializeField]
    private MessageWindow window;
    [SerializeField]
    private List<LoginBonusIcon> iconList;

    void Start()
    {
        if (loginFlag != 1)
        {
            return;
        }
        // Cleared at once, so a later Lobby visit of the same day pays nothing.
        loginFlag = 0;

        // total_login counts the days logged in, today included; day 1 is index 0, and after the
        // last day the table starts again.
        int today = (total_login - 1) % ConstantData.LoginBonusTable.Length;
        for (int i = 0; i < iconList.Count; i++)
        {
            iconList[i].dayLabel.text = "DAY " + (i + 1);
            iconList[i].coinNumLabel.text = string.Format("{0:#,0}", ConstantData.LoginBonusTable[i]);
            iconList[i].check.gameObject.SetActive(i < today);
            iconList[i].getFrame.gameObject.SetActive(i == today);
            iconList[i].coinEffect.gameObject.SetActive(i == today);
        }
        SaveData.instance.data.credit += ConstantData.LoginBonusTable[today];
        Header.GetCoin();

        // One roulette spin for each of the four wheels (TouchStart builds wheel 1 at count 4), and
        // the day's videos start again.
        RouletteManager.RouletteBonusCount = 4;
        SaveData.instance.data.videoRewardCount = 0;
        SaveData.instance.Save();

        window.Open();
        MainManager.instance.PlaySound(MainManager.SoundType.SE_loginbonus);
    }
}
