/*
 * Works out the player's level from the saved XP against ConstantData.LevelTable. When XP crosses
 * a threshold, it shows a level-up window with a coin reward. AwardXp adds XP, recomputes the
 * level through ComputeLevel and compares it with beforLevel to detect a level-up; Start and
 * ComputeLevelRetry reset that baseline. CloseLevelUpWindow can announce a newly released machine,
 * and GoLobby then loads the lobby centred on it. OnClick registers GetMediationReward as the
 * rewarded video's callback before showing the video, and that callback pays the level reward once
 * more and logs it.
 */
using UnityEngine;

public class Leveling : MonoBehaviour {


    public static Leveling instance = null;

    [SerializeField]
    private MessageWindow levelUpWindow;
    [SerializeField]
    private UILabel levelNumLabel;
    [SerializeField]
    private UILabel getCoinNumLabel;
    [SerializeField]
    private MessageWindow newMachineWindow;
    [SerializeField]
    private UISprite newMachineIcon;

    [SerializeField]
    private GameObject rewardVideoButton;

    private SlotGameCallbacks slotcallBack;

    private int levelCurrent = 10;
    private float percentToNext;
    private bool firstcomputeLevelFlag = true;
    private int beforLevel;

    private int getcoin=0;
    private int newSlotNum = 1;

    void Start()
    {
        instance = this;
        beforLevel = ComputeLevel();
    }


    /// <summary>
    /// Scans every table entry, and the last threshold at or below currentXP sets the level to its
    /// index plus one, so the table must ascend. Example: table {0,100,300} and XP 150 gives level
    /// 2 and percentToNext (150-100)/(300-100)=0.25. Reaching the final entry sets percent to 1. If
    /// XP is below every entry, the level is 1 and percentToNext keeps its earlier value.
    /// </summary>
    int ComputeLevel()
    {
        int level_cnt = 1;
        levelCurrent = 1;

        for (int i = 0; i < ConstantData.LevelTable.Length; i++)
        {
            if (ConstantData.LevelTable[i] <= SaveData.instance.data.currentXP)
            {
                level_cnt = i + 1;

                if (i == ConstantData.LevelTable.Length - 1)
                {
                    percentToNext = 1;
                    levelCurrent = level_cnt;
                    break;
                }
                else
                {
                    percentToNext = ((float)SaveData.instance.data.currentXP - (float)ConstantData.LevelTable[i]) / ((float)ConstantData.LevelTable[i + 1] - (float)ConstantData.LevelTable[i]);
                    levelCurrent = level_cnt;
                }
            }
        }

        return level_cnt;
    }
    public int GetLevel()
    {
        return levelCurrent;
    }
    public float GetPercent()
    {
        return percentToNext;
    }

    public int AwardXp(int amount)
    {
        getcoin = 0;
        // At the top level no XP is added and no reward is paid.
        if (levelCurrent == ConstantData.LevelTable.Length)
        {
            return 0;
        }

        SaveData.instance.data.currentXP += amount;

        int level = ComputeLevel();
        if (level > beforLevel)
        {
            // A jump of several levels in one award calls levelUp once, with the reward for the
            // final level only.
            getcoin = levelUp(level);
        }
        beforLevel = level;

        return getcoin;
    }

    public int levelUp(int level)
    {
        levelNumLabel.text = level.ToString();
        // The reward is indexed by level minus one, and "{0:#,0}" groups digits, so 12345 shows as
        // "12,345" in a comma culture.
        getCoinNumLabel.text = string.Format("{0:#,0}", ConstantData.LevelUpRewardTable[level - 1]);
        if (GameObject.Find("SlotManager"))
        {
            if (GameObject.Find("SlotManager").GetComponent<SlotGameCallbacks>())
            {
                slotcallBack = GameObject.Find("SlotManager").GetComponent<SlotGameCallbacks>();
            }
        }

        // slotcallBack keeps any earlier lookup result, so the video button shows if SlotManager
        // was ever found.
        rewardVideoButton.SetActive(slotcallBack!= null);

        levelUpWindow.Open();
        MainManager.instance.PlaySound(MainManager.SoundType.SE_lvup);
        // AwardXp hands this reward back to its caller.
        return ConstantData.LevelUpRewardTable[level - 1];
    }

    public void CloseLevelUpWindow()
    {
        // ReleaseStep and ReleaseNo are parallel arrays. The first step equal to the current level
        // picks the icon and the lobby slot number; with no match, no window opens.
        for (int i = 0; i < ConstantData.ReleaseStep.Length; i++)
        {
            if (ConstantData.ReleaseStep[i] == GetLevel())
            {
                newMachineIcon.spriteName = "lobby_icon_" + ConstantData.ReleaseNo[i];
                newSlotNum = i + 1;
                newMachineWindow.Open();
                return;
            }
        }
    }

    public void ComputeLevelRetry()
    {
        beforLevel = ComputeLevel();
    }

    public void GoLobby()
    {
        // newSlotNum stays at 1 unless CloseLevelUpWindow found a released machine.
        LobbyManager.centerSlotNum = newSlotNum;
        newMachineWindow.Close();
        SceneManager2.instance.Load("Lobby");
        MainManager.instance.MoveSlotLobby();
        SaveData.SlotEndCount++;
    }

    public void OnClick()
    {
        MainManager.instance.admobvideomediation.SetAction(GetMediationReward);
        Show();

    }

    private void Show()
    {
        MainManager.instance.admobvideomediation.Show();
    }

    private void GetMediationReward()
    {
        // The label shows twice the reward, while awardWin adds one more reward amount on top of
        // the one already paid.
        getCoinNumLabel.text = string.Format("{0:#,0}",  (ConstantData.LevelUpRewardTable[levelCurrent - 1] *2));
        // The balance before the bonus is captured so the log can record both states.
        int state1 = slotcallBack.slot.refs.credits.credits;
        slotcallBack.slot.refs.credits.awardWin(ConstantData.LevelUpRewardTable[levelCurrent - 1]);
        rewardVideoButton.SetActive(false);
        new JALNEDOR.Json.JsonController<SlotJson.LoginJson>(
             JALNEDOR.Esccapement.URL.InsertLogAction,
             null,
             null,
             "generate_id", MainManager.User.GenerateId,
             "category_id", "1",
             "state01", state1,
             "state02", ConstantData.LevelUpRewardTable[levelCurrent - 1],
             "state03", SaveData.instance.data.credit,
             "state04", levelCurrent,
             "state05", 0,
             "string01", string.Empty,
             "string02", string.Empty,
             "string03", string.Empty,
             "string04", string.Empty,
             "string05", string.Empty);
        // The slot's credits, now including the bonus, are copied into the save data and written
        // out.
        SaveData.instance.data.credit = slotcallBack.slot.refs.credits.credits;
        SaveData.instance.Save();
    }
}
