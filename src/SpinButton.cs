/*
 * Drives the spin button's sprite and the auto-spin loop from Slot's state on every frame. Start
 * finds Slot and SlotGameCallbacks on the object named SlotManager and records Slot's base reel
 * timings, which AutoSpinStart scales by 0.8 and SpinTap restores. While auto-spin is on, Update
 * spends one autoSpinCount and spins each time the slot has waited long enough in ready or after
 * the wins display, unless a MessageWindow is open. Holding the button for 0.7 s slides the preset
 * window in.
 */
using UnityEngine;

public class SpinButton : MonoBehaviour
{
	[SerializeField]
	private string enabledSprite;
	[SerializeField]
	private string disabledSprite;
    [SerializeField]
    private string autoSprite;
    [SerializeField]
    private string stopSprite;

    [SerializeField]
    private string freeSpinSprite;
    [SerializeField]
    private string freeSpinAutoSprite;

    [SerializeField]
    private string BonusSpinSprite;
    [SerializeField]
    private string BonusSpinAutoSprite;

    [SerializeField]
    private UILabel autoSpinNum;

    [SerializeField]
    private GameObject autoWindow;

    public UILabel freeSpinNum;


	[HideInInspector]
	public bool autoSpin = false;
    
    /// <summary>
    /// Both references are looked up by name in Start, so an object named SlotManager carrying both
    /// components must exist.
    /// </summary>
    Slot slot;

    SlotGameCallbacks callbacks;


    [SerializeField]
    UIButton button;

    [SerializeField]
    BoxCollider buttonColider;

    [SerializeField]
    UISprite buttonSprite;


    bool press = false;
    bool change = false;
    bool autoWindowOpen = false;
    /// <summary>
    /// pressTime measures how long the button has been held; stayTime measures how long auto-spin
    /// has waited since its last attempt.
    /// </summary>
    float pressTime = 0.0f;

    float stayTime = 0.0f;

    /// <summary>
    /// Captured once in Start; SpinTap writes them back, so changes made on Slot after Start are
    /// replaced when auto-spin stops.
    /// </summary>
    float spintimeBase;
    float spinTimeIncPerReelBase;
    float spinningSpeedBase;
    float easeOutTimeBase;

    [HideInInspector]
    public int autoSpinCount = 0;

    /// <summary>
    /// Collected once in Start with FindObjectsOfType, which returns only the active windows
    /// present at that moment.
    /// </summary>
    MessageWindow[] messagewindowList;

    void Start()
	{
		slot = GameObject.Find("SlotManager").GetComponent<Slot>();
        callbacks = GameObject.Find("SlotManager").GetComponent<SlotGameCallbacks>();

        spintimeBase = slot.spinTime;
        spinTimeIncPerReelBase = slot.spinTimeIncPerReel;
        spinningSpeedBase = slot.spinningSpeed;
        easeOutTimeBase = slot.easeOutTime;

        messagewindowList = FindObjectsOfType<MessageWindow>();
	}

    void Update()
    {
        // The state switch sets a base sprite and may start an auto spin; the auto, free and bonus
        // block after it overrides the sprite whenever it applies.
        switch (slot.state)
        {
            case SlotState.playingwins:
                

                buttonSprite.spriteName = enabledSprite;

                if (slot.refs.credits.canPlaceBet())
                {
                    buttonColider.enabled = true;
                }
                else
                {
                    buttonSprite.spriteName = disabledSprite;
                }

                if (slot.state != SlotState.playingwins || slot.state == SlotState.playingwins && slot.refs.wins.playingstate != SlotWins.PlayingState.playwins && autoSpin)
                {
                    // In playingwins an auto spin waits for the wins display to leave its playwins
                    // state and then 2.4 s, compared with 0.4 s from ready.
                    stayTime += Time.deltaTime;
                    if (stayTime > 2.4f)
                    {
                        stayTime = 0.0f;

                        // When the count reaches zero, auto-spin stops as a tap stops it, without
                        // another spin.
                        if (autoSpinCount <= 0)
                        {
                            SpinTap();
                            break;
                        }

                        bool failflg = false;

                        // An open window skips this attempt without spending a count; stayTime is
                        // already reset, so the next try comes one full delay later.
                        for (int i = 0; i < messagewindowList.Length; i++)
                        {
                            if (messagewindowList[i].openFlag)
                            {
                                failflg = true;
                                break;
                            }
                        }

                        if (!failflg)
                        {
                            autoSpinCount--;
                            callbacks.total_auto_spin_count++;

                            Spin();
                        }
                    }
                }
                




                break;
            case SlotState.ready:

                buttonSprite.spriteName = enabledSprite;

                if (slot.refs.credits.canPlaceBet())
                {
                    buttonColider.enabled = true;
                }
                else
                {
                    buttonSprite.spriteName = disabledSprite;
                }

                // From ready, auto-spin also waits until SlotEffect.effectPlayFlag is cleared.
                if (autoSpin && !SlotEffect.effectPlayFlag)
                {
                    stayTime += Time.deltaTime;
                    if (stayTime > 0.4f)
                    {
                        stayTime = 0.0f;
                        if (autoSpinCount <= 0)
                        {
                            SpinTap();
                            break;
                        }
                        
                        bool failflg = false;

                        for (int i = 0; i < messagewindowList.Length; i++)
                        {
                            if (messagewindowList[i].openFlag)
                            {
                                failflg = true;
                                break;
                            }
                        }

                        if (!failflg)
                        {
                            autoSpinCount--;
                            callbacks.total_auto_spin_count++;

                            Spin();
                        }
                    }
                }
				break;
            case SlotState.snapping:
                break;
            case SlotState.spinning:
                if (!autoSpin)
                {
                    buttonSprite.spriteName = stopSprite;
                }
                break;
        }

        if (autoSpin)
        {
            if (slot.bonusGameNumber > 0)
            {
                buttonSprite.spriteName = BonusSpinAutoSprite;
            }
            else if (slot.freeSpinNumber > 0)
            {
                buttonSprite.spriteName = freeSpinAutoSprite;
            }
            else
            {
                buttonSprite.spriteName = autoSprite;
            }

        }
        else
        {
            if (slot.bonusGameNumber > 0)
            {
                buttonSprite.spriteName = BonusSpinSprite;
            }
            else if (slot.freeSpinNumber > 0)
            {
                buttonSprite.spriteName = freeSpinSprite;
            }
        }

        // Shows the bonus-spin count first, else the free-spin count, else nothing.
        if (slot.bonusGameNumber > 0)
        {
            freeSpinNum.text = slot.bonusGameNumber.ToString();
        }
        else if (slot.freeSpinNumber > 0)
        {
            freeSpinNum.text = slot.freeSpinNumber.ToString();
        }
        else
        {
            freeSpinNum.text = string.Empty;
        }

        if (press)
        {
            pressTime += Time.deltaTime;

            // pressTime resets, so a button still held reopens the window every 0.7 s.
            if (pressTime > 0.7f)
            {
                pressTime = 0;

                change = true;
                OpenAutoWindow();
            }
        }

        // A count of zero or of 500 and above shows nothing, so AutoSpinBonus's 9999999 displays
        // no number.
        autoSpinNum.text = autoSpinCount <= 0 || autoSpinCount >= 500 ? string.Empty : autoSpinCount.ToString();
    }

    public void OnRD()
    {
        // A press while the preset window is open closes it and also starts the hold timer again.
        press = true;

        if (autoWindowOpen)
        {
            CloseAutoWindow();
        }
    }

    public void OnRU()
    {
        pressTime = 0;

        press = false;
    }

    public void OnTap()
    {
    }

    /// <summary>
    /// Tapping during auto-spin stops it and restores the base reel timings and the screen timeout
    /// instead of spinning.
    /// </summary>
    public void SpinTap()
    {
        if (!autoSpin)
        {
            Spin();
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            autoSpin = false;
            slot.spinTime = spintimeBase;
            slot.spinTimeIncPerReel = spinTimeIncPerReelBase;
            slot.spinningSpeed = spinningSpeedBase;
            slot.easeOutTime = easeOutTimeBase;
            autoSpinCount = 0;
        }
    }
    
    void Spin()
    {
        // Spins only when no SlotGameCallbacks effect is running and, in playingwins, once the
        // wins display has left playwins; the argument is true while free or bonus spins remain.
        if (!callbacks.effectflg)
        {
            if (slot.state != SlotState.playingwins || slot.state == SlotState.playingwins && slot.refs.wins.playingstate != SlotWins.PlayingState.playwins)
            {
                slot.spin((slot.freeSpinNumber > 0 || slot.bonusGameNumber > 0));
            }
        }
    }

    public void AutoSpinBonus()
    {
        // 9999999 is at least 500, which both hides the count label and lets bonus awards in
        // SlotGameCallbacks stop auto-spin.
        autoSpinCount = 9999999;
        AutoSpinStart();
    }

    public void AutoSpin200()
    {
        autoSpinCount = 200;
        AutoSpinStart();
    }

    public void AutoSpin100()
    {
        autoSpinCount = 100;
        AutoSpinStart();
    }

    public void AutoSpin50()
    {
        autoSpinCount = 50;
        AutoSpinStart();
    }

    void AutoSpinStart()
    {
        autoSpin = true;
        CloseAutoWindow();

        // The factors apply to the captured bases rather than the current values, so repeated
        // starts do not compound; a base of 2.0 becomes 1.6. The screen is kept awake until
        // SpinTap or SlotGameCallbacks turns auto-spin off.
        slot.spinTime = spintimeBase * 0.8f;
        slot.spinTimeIncPerReel = spinTimeIncPerReelBase * 0.8f;
        slot.spinningSpeed = spinningSpeedBase * 0.8f;
        slot.easeOutTime = easeOutTimeBase * 0.8f;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void OpenAutoWindow()
    {
        // The window slides to local y 0 to open and -210 to close, over 0.2 s; autoWindowOpen
        // records which move was requested last.
        autoWindowOpen = true;
        iTween.MoveTo(autoWindow, iTween.Hash(
            "y", 0,
            "islocal", true,
            "easetype", iTween.EaseType.linear,
            "time", 0.2f));
    }

    void CloseAutoWindow()
    {
        autoWindowOpen = false;
        iTween.MoveTo(autoWindow, iTween.Hash(
            "y", -210,
            "islocal", true,
            "easetype", iTween.EaseType.linear,
            "time", 0.2f));
    }
}
