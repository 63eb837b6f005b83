/*
 * Subscribes to Slot's static events and turns them into this game's labels, sounds, effects,
 * counters and saves. On Start it resets static flags. Every frame it keeps the background music
 * and bonus indicators in step with the free-spin and bonus-spin counters. At the end of each spin
 * it picks the win effects to play and updates those counters. Free-spin and bonus-spin winnings
 * are held in totalFreeSpinWin and totalBonusSpinWin until the matching effect-end callback pays
 * them out. effectflg tells SpinButton an effect is running, and EffectEnd or one of its variants
 * clears it. EndGame saves credits and then either offers the total-bet game or sends the session
 * tallies and lets the caller leave.
 */
using JALNEDOR.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using JALNEDOR.Esccapement;

/// <summary>
/// Must sit on the same GameObject as Slot, since OnEnable fetches Slot with GetComponent;
/// SpinButton also looks this component up on the object named SlotManager.
/// </summary>
public class SlotGameCallbacks : MonoBehaviour
{
	
	[HideInInspector]
	public Slot slot;
    public Scatters scatters;

    [SerializeField]
    private UILabel winText;
    [SerializeField]
    private UILabel betText;
    [SerializeField]
    private UISprite logoWin;
    [SerializeField]
    private SlotEffect effect;
    [SerializeField]
    private BonusGameController bonusController;
    [SerializeField]
    private SpinButton spinButton;
    public AudioSource bonusBGM;
    [SerializeField]
    private AudioSource lineSE;

    [SerializeField]
    private MessageWindow shopWindow;


    [SerializeField]
    private List<GameObject> bonusDisplayList;

    /// <summary>
    /// Remembers that bonusDisplayList was switched on, so Update switches the objects off once
    /// when bonusGameNumber drops to zero rather than on every frame.
    /// </summary>
    private bool displayFlag = false;

    /// <summary>
    /// Invoked in OnSpinBegin only for paid spins, never for free or bonus spins; the empty default
    /// delegate lets it be called with no subscribers.
    /// </summary>
    public Action spinAction = delegate { };

    /// <summary>
    /// The session tallies start at zero for each instance and are read only by EndGame's log
    /// request.
    /// </summary>
    int total_in_coin = 0;//消費コイン
    int total_out_coin = 0;//獲得コイン
    int total_spin_count = 0;//通常スピン回数
    [HideInInspector]
    public int total_auto_spin_count = 0;//オートスピン回数
    int total_bonus_count = 0;//ボーナス発生回数
    [HideInInspector]
    public int total_bonus_get = 0;//ボーナスゲーム獲得
    int total_freespin_count = 0;//フリースピン回数
    int total_freespin_get = 0;//フリースピン獲得回数

    /// <summary>
    /// Set by OnSpinSnap and cleared in OnSpinBegin; while it is set, both anticipation callbacks
    /// play no sound.
    /// </summary>
    bool snapflag = false;

    //ボーナスフリースピン用変数
    int freeSpinNumber = 0;
    /// <summary>
    /// Set when a bonus-spin award is made. While it is set, scatter free-spin awards are parked in
    /// the local freeSpinNumber, not slot.freeSpinNumber, and granted by a later scatter hit whose
    /// own award entry is zero. It is cleared when the last bonus spin ends without a retrigger.
    /// </summary>
    bool bigFlag = false;

    //エフェクト再生用変数
    public bool effectflg = false;


    //フリースピンの一時保存
    int totalBonusSpinWin = 0;
    /// <summary>
    /// Both fields hold running totals copied from the latest SlotWinSpin, so OnSpinBegin can show
    /// them and the effect-end callbacks can pay them; each is zeroed after payout.
    /// </summary>
    int totalFreeSpinWin = 0;
    

    /// <summary>
    /// Runs after OnEnable has assigned slot; setting linesPlayed to slot.lines.Count plays every
    /// configured line.
    /// </summary>
    private void Start()
    {
        slot.refs.credits.linesPlayed = slot.lines.Count;

        // Without an inspector-assigned controller, SlotEffect's own bonusController is left
        // unchanged.
        if (bonusController != null)
        {
            effect.bonusController = bonusController;
        }

        // Slot.specialFlag and SlotEffect.effectPlayFlag are static and outlive this scene, so they are
        // reset on every entry; only slot_id 0 can start with specialFlag set, and only while
        // ChangeProbabilityCount is above zero.
        SlotEffect.effectPlayFlag = false;
        if (MainManager.instance.slot_id == 0)
        {
            //サキュバスの場合横星スタート
            if(SaveData.ChangeProbabilityCount > 0)
            {
                Slot.specialFlag = true;
            }
            else
            {
                Slot.specialFlag = false;
            }
        }
        else
        {
            Slot.specialFlag = false;
        }
    }

    /// <summary>
    /// The events are static, so these subscriptions outlive this object; OnDisable removes each
    /// one, and the two lists must stay in step or a destroyed instance would keep receiving
    /// callbacks. slot is re-fetched here, overriding any inspector value.
    /// </summary>
    void OnEnable()
    {
        slot = GetComponent<Slot>();
        Slot.OnSlotStateChangeTo += OnSlotStateChangeTo;
        Slot.OnSlotStateChangeFrom += OnSlotStateChangeFrom;
        Slot.OnSpinBegin += OnSpinBegin;
        Slot.OnSpinInsufficentCredits += OnSpinInsufficentCredits;
        Slot.OnSpinSnap += OnSpinSnap;
        Slot.OnSpinDone += OnSpinDone;
        Slot.OnSpinDoneNoWins += OnSpinDoneNoWins;
        Slot.OnReelLand += OnReelLand;
        Slot.OnLineWinComputed += OnLineWinComputed;
        Slot.OnLineWinDisplayed += OnLineWinDisplayed;
        Slot.OnAllWinsComputed += OnAllWinsComputed;
        Slot.OnScatterSymbolHit += OnScatterSymbolHit;
        Slot.OnAnticipationScatterBegin += OnAnticipationScatterBegin;
        Slot.OnAnticipationBonusBegin += OnAnticipationBonusBegin;
        Slot.OnScatterSymbolLanded += OnScatterSymbolLanded;
        Slot.OnWinDisplayedCycle += OnWinDisplayedCycle;
        Slot.OnLinkedSymbolLanded += OnLinkedSymbolLanded;
        Slot.OnBeginCreditWinCountOff += OnBeginCreditWinCountOff;
        Slot.OnCompletedCreditCountOff += OnCompletedCreditCountOff;
        Slot.OnSymbolReturningToPool += OnSymbolReturningToPool;
    }

    void OnDisable()
    {
        Slot.OnSlotStateChangeTo -= OnSlotStateChangeTo;
        Slot.OnSlotStateChangeFrom -= OnSlotStateChangeFrom;
        Slot.OnSpinBegin -= OnSpinBegin;
        Slot.OnSpinInsufficentCredits -= OnSpinInsufficentCredits;
        Slot.OnSpinSnap -= OnSpinSnap;
        Slot.OnSpinDone -= OnSpinDone;
        Slot.OnSpinDoneNoWins -= OnSpinDoneNoWins;
        Slot.OnReelLand -= OnReelLand;
        Slot.OnLineWinComputed -= OnLineWinComputed;
        Slot.OnLineWinDisplayed -= OnLineWinDisplayed;
        Slot.OnAllWinsComputed -= OnAllWinsComputed;
        Slot.OnScatterSymbolHit -= OnScatterSymbolHit;
        Slot.OnAnticipationScatterBegin -= OnAnticipationScatterBegin;
        Slot.OnAnticipationBonusBegin -= OnAnticipationBonusBegin;
        Slot.OnScatterSymbolLanded -= OnScatterSymbolLanded;
        Slot.OnWinDisplayedCycle -= OnWinDisplayedCycle;
        Slot.OnLinkedSymbolLanded -= OnLinkedSymbolLanded;
        Slot.OnBeginCreditWinCountOff -= OnBeginCreditWinCountOff;
        Slot.OnCompletedCreditCountOff -= OnCompletedCreditCountOff;
        Slot.OnSymbolReturningToPool -= OnSymbolReturningToPool;
    }

    void Update()
    {
        betText.text = string.Format("{0:#,0}", slot.refs.credits.totalBet());

        // While any free or bonus spin remains or SlotEffect runs a bonus game, the main music is
        // stopped and the bonus music started if the BGM setting is on; otherwise the reverse. The
        // bonus music is stopped only while the setting is on.
        if (slot.freeSpinNumber > 0 || slot.bonusGameNumber > 0 || effect.bonusGameFlag == true)
        {
            if (MainManager.instance.mainBGM.isPlaying)
            {
                MainManager.instance.mainBGM.Stop();
            }

            if(SaveData.SettingBGM && !bonusBGM.isPlaying)
            {
                bonusBGM.Play();
            }
        }
        else
        {
            if(SaveData.SettingBGM && !MainManager.instance.mainBGM.isPlaying)
            {
                MainManager.instance.mainBGM.Play();
            }

            if(SaveData.SettingBGM && bonusBGM.isPlaying)
            {
                bonusBGM.Stop();
            }
        }

        // Only the Spin bonus type drives bonusDisplayList; with the Pusher type those objects are
        // left untouched.
        if (slot.bonusGameType == Slot.BonusGameType.Spin)
        {
            if (slot.bonusGameNumber > 0)
            {
                displayFlag = true;
                for (int i = 0;i < bonusDisplayList.Count; i++)
                {
                    bonusDisplayList[i].SetActive(true);
                }
            }
            else
            {
                if (displayFlag)
                {
                    displayFlag = false;
                    for (int i = 0; i < bonusDisplayList.Count; i++)
                    {
                        bonusDisplayList[i].SetActive(false);
                    }
                }
            }
        }

        // In Unity the Android back key also reports as Escape; the scene is left only if EndGame
        // returns true.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GoLobby();
        }
    }
	/// <summary>
	/// The lobby load, MoveSlotLobby and SlotEndCount run only when EndGame does not divert to the
	/// total-bet game; EndGame has saved credits in either case.
	/// </summary>
	void GoLobby(){


        if (EndGame())
        {
            SceneManager2.instance.Load("Lobby");
            MainManager.instance.MoveSlotLobby();
            SaveData.SlotEndCount++;
        }
	}
    void OnSlotStateChangeFrom(SlotState state)
    {
        slot.log("onSlotStateChangeFrom " + state);
        switch (state)
        {
            case SlotState.playingwins:
                break;
            case SlotState.ready:
                break;
            case SlotState.snapping:
                break;
            case SlotState.spinning:
                break;
        }
    }

    /// <summary>
    /// Public, but like OnSlotStateChangeFrom it only logs; every case is empty.
    /// </summary>
    public void OnSlotStateChangeTo(SlotState state)
    {
        slot.log("OnSlotStateChangeTo " + state);
        switch (state)
        {
            case SlotState.playingwins:
                break;
            case SlotState.ready:
                break;
            case SlotState.snapping:
                break;
            case SlotState.spinning:
                break;
        }
    }

    void OnSpinBegin(SlotWinData data)
    {
        // Every reel's EndBrethMove runs and the payline overlay is hidden before the reels move.
        for (int i = 0; i < slot.reels.Count; i++)
        {
            slot.reels[i].EndBrethMove();
        }

        slot.refs.lines.hideLines();

        // Charging happens only for paid spins. In that case the bet is added to total_in_coin,
        // spinAction runs, the bet is passed to ChargeBank, and the label resets to 0 under the
        // win logo. During free or bonus spins the label instead shows the running total kept from
        // the previous spin, under the total-win logo, and bonus spins take precedence.
        if (slot.freeSpinNumber <= 0 && slot.bonusGameNumber <= 0)
        {
            total_in_coin += slot.refs.credits.totalBet();

            spinAction();

            MainManager.instance.ChargeBank(slot.refs.credits.totalBet());

            winText.text = string.Format("{0:#,0}", 0);

            logoWin.spriteName = "logo_win";
        }
        else
        {
            if (slot.bonusGameNumber > 0)
            {
                winText.text = string.Format("{0:#,0}", totalBonusSpinWin);
            }
            else if (slot.freeSpinNumber > 0)
            {
                winText.text = string.Format("{0:#,0}", totalFreeSpinWin);
            }
            

            logoWin.spriteName = "logo_totalwin";
        }
        
        MainManager.instance.PlaySound(MainManager.SoundType.SE_spin);
        // Cleared so this spin's anticipation sounds play unless OnSpinSnap fires.
        snapflag = false;

        slot.log("OnSpinBegin Callback");
    }

    void OnSpinInsufficentCredits()
    {
        // Running out of credits during auto-spin only ends auto-spin and returns the screen
        // timeout to the system setting; on a manual spin the shop window opens instead.
        if(spinButton.autoSpin)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            spinButton.autoSpin = false;
        }
        else
        {
            shopWindow.Open();
        }

        slot.log("OnSpinInsufficentCredits Callback");
    }

    void OnReelLand(int obj)
    {
        MainManager.instance.PlaySound(MainManager.SoundType.SE_reel);
    }

    void OnSpinSnap()
    {
        snapflag = true;
        slot.log("OnSpinSnap Callback");
    }

    void OnSpinDone(int totalWon, int timesWin)
    {
        slot.log("OnSpinDone Callback");
    }

    void OnSpinDoneNoWins()
    {
        slot.log("OnSpinDoneNoWins Callback");
    }

    /// <summary>
    /// Jackpot priority: checks matches 5, 6 and 7 in that order and moves the first Jackpot entry
    /// found to the front of the results, so it is shown first; setting matches to 8 and then
    /// incrementing ends the loop after one move.
    /// </summary>
    void OnLineWinComputed(SlotWinData win)
    {
        slot.log("OnLineWinComputed Callback");

        //ジャックポット優先
        int matches = 5;
        while (matches < 8)
        {
            // For example, with Jackpot entries at index 3 (matches 6) and index 5 (matches 5),
            // the matches-5 pass finds index 5 and inserts it at 0. The old copy then sits at 6,
            // hence RemoveAt(index + 1). The matches-6 entry moves to index 4 and is not pulled
            // forward.
            int index = slot.refs.compute.lineResultData.FindIndex(item => item.setName == "Jackpot" && item.matches == matches);
            if (index > -1)
            {
                slot.refs.compute.lineResultData.Insert(0, slot.refs.compute.lineResultData[index]);
                slot.refs.compute.lineResultData.RemoveAt(index + 1);
                matches = 8;
            }
            matches++;
        }

        slot.log("win line " + win.lineNumber +
                " :: set: " + win.setName + " (" + win.setIndex + ")" +
                " paid: " + win.paid + " matches: " + win.matches);
    }

    void OnLineWinDisplayed(SlotWinData win, bool isFirstLoop)
    {
        // Each displayed line starts from a clean state: the overlays and reel motion from the
        // previous line are cleared, only this win's symbols animate, and only its line is drawn.
        slot.refs.lines.hideLines();

        for (int i = 0; i < slot.reels.Count; i++)
        {
            slot.reels[i].EndBrethMove();
        }

        foreach (var symbol in win.symbols)
        {
            if (symbol.GetComponent<Animator>())
            {
                symbol.GetComponent<Animator>().SetTrigger("playwin");
            }
            
            if (symbol.GetComponent<SlotSymbol>() && symbol.GetComponent<SlotSymbol>().breathmove)
            {
                symbol.GetComponent<SlotSymbol>().breathmove.StartMove();
            }
        }

        slot.refs.lines.displayOneLines(win.lineNumber);

        slot.log("OnLineWinDisplayed Callback");
        slot.log("win line " + win.lineNumber +
                " :: set: " + win.setName + " (" + win.setIndex + ")" +
                " paid: " + win.paid + " matches: " + win.matches);
    }

    void OnAllWinsComputed(SlotWinSpin win, int timesBet)
    {
        slot.log("OnAllWinsComputed Callback");

        // EffectEnd is the default end action; the free-spin and bonus-spin finishes below replace
        // it so that their effect's end pays out the held total.
        effect.effectEndAction = EffectEnd;


        if (win.totalWonAdjusted > 0 && SaveData.instance.data.settingSE)
        {
            lineSE.Play();
        }

        // The counters are read before this method decrements them. The label shows the bonus-spin
        // total, else the free-spin total, and only otherwise this spin's adjusted win.
        if (slot.bonusGameNumber > 0)
        {
            winText.text = string.Format("{0:#,0}", win.totalBonusSpinWin);
        }
        else if (slot.freeSpinNumber > 0)
        {
            winText.text = string.Format("{0:#,0}", win.totalFreeSpinWin);
        }
        else
        {
            winText.text = string.Format("{0:#,0}", win.totalWonAdjusted);
        }

        // Both tallies include free and bonus spins: every spin's adjusted win is added and every
        // spin is counted.
        total_out_coin += win.totalWonAdjusted;
        total_spin_count++;


        // In this scene each spin uses up one ChangeProbabilityCount, and specialFlag stays set
        // only while the count is above zero; a count of 1 drops to 0 and clears the flag.
        if(Application.loadedLevelName == "4 Sheep Ranch")
        {
            SaveData.ChangeProbabilityCount--;
            Slot.specialFlag = SaveData.ChangeProbabilityCount > 0;
        }

        // Five or more matches on any line start Start5kind, which can run together with the big
        // or mega win below.
        if (win.maxMatchesOnLine >=5){
            effect.Start5kind();
            effectflg = true;
        }

        // The thresholds are strict multiples of the total bet: with a bet of 100, a win of 2001
        // starts the mega win, 1001 to 2000 the big win, and 1000 or less neither.
        if (win.totalWonAdjusted > slot.refs.credits.totalBet() * 20){
            effect.StartMegaWin(win.totalWonAdjusted);
            effectflg = true;
        }
        else if (win.totalWonAdjusted > slot.refs.credits.totalBet() * 10){
            effect.StartBigWin(win.totalWonAdjusted);
            effectflg = true;
        }
        if (slot.bonusGame)
        {
            if (slot.bonusGameType == Slot.BonusGameType.Pusher)
            {
                // maxMatchesOnBonus indexes bonusGameAddNumberList from 1, so 3 matches read entry
                // 2; zero matches or a zero entry trigger nothing. For Pusher the bonus game
                // receives the bet times the entry, so a bet of 50 and an entry of 4 give 200.
                if (win.maxMatchesOnBonus > 0 && slot.bonusGameAddNumberList[win.maxMatchesOnBonus - 1] > 0)
                {
                    total_bonus_count++;
                    effectflg = true;
                    effect.StartBonusGame(slot.refs.credits.totalBet() * slot.bonusGameAddNumberList[win.maxMatchesOnBonus - 1]);

                    // Only a count of 500 or more stops auto-spin here. Among SpinButton's presets
                    // only AutoSpinBonus's 9999999 qualifies; the 50, 100 and 200 presets keep
                    // spinning.
                    if (spinButton.autoSpinCount >= 500)
                    {
                        Screen.sleepTimeout = SleepTimeout.SystemSetting;
                        spinButton.autoSpin = false;
                    }
                }
            }
            else if(slot.bonusGameType == Slot.BonusGameType.Spin)
            {
                // Each bonus spin uses one from bonusGameNumber and copies the running total. When
                // the last one is used without a new award, the total is added to total_bonus_get,
                // and its win effect is set to pay out through EffectEndbonusSpinWon.
                if (slot.bonusGameNumber > 0)
                {
                    slot.bonusGameNumber--;
                    total_bonus_count++;
                    totalBonusSpinWin = win.totalBonusSpinWin;
                    if(slot.bonusGameNumber == 0)
                    {
                        if(win.maxMatchesOnBonus <= 0 || slot.bonusGameAddNumberList[win.maxMatchesOnBonus - 1] <= 0)
                        {
                            
                            total_bonus_get += win.totalBonusSpinWin;
                            effect.effectEndAction = EffectEndbonusSpinWon;
                            effect.StartBonusGameWin(win.totalBonusSpinWin);
                            effectflg = true;
                            
                            bigFlag = false;
                            
                        }
                    }
                }
                // The award is added to bonusGameNumber, so a retrigger on the last bonus spin
                // brings it back above zero before the free-spin check below.
                if (win.maxMatchesOnBonus > 0 && slot.bonusGameAddNumberList[win.maxMatchesOnBonus - 1] > 0 && slot.bonusGameAddNumberList[win.maxMatchesOnBonus - 1] > 0)
                {
                    effect.StartBonusGameSpin(slot.bonusGameAddNumberList[win.maxMatchesOnBonus - 1]);
                    slot.bonusGameNumber += slot.bonusGameAddNumberList[win.maxMatchesOnBonus - 1];
                    effectflg = true;

                    bigFlag = true;

                    if (spinButton.autoSpinCount >= 500)
                    {
                        Screen.sleepTimeout = SleepTimeout.SystemSetting;
                        spinButton.autoSpin = false;
                    }
                }
            }
        }
        if (slot.freeSpin)
        {
            // A free spin is used up only while no bonus spins remain, so bonus spins pause the
            // free-spin count. Ending the last free spin without a new award shows its total and
            // pays it through EffectEndFreeSpinWon.
            if (slot.freeSpinNumber > 0 && slot.bonusGameNumber <= 0)
            {
                slot.freeSpinNumber--;
                total_freespin_count++;
                totalFreeSpinWin = win.totalFreeSpinWin;
                if (slot.freeSpinNumber == 0)
                {
                    if (win.maxMatchesOnScatter <= 0 || slot.freeSpinAddNumberList[win.maxMatchesOnScatter - 1] <= 0)
                    {
                        effect.effectEndAction = EffectEndFreeSpinWon;
                        total_freespin_get += win.totalFreeSpinWin;
                        effect.StartFreeSpinWin(win.totalFreeSpinWin);
                        effectflg = true;
                    }
                }
            }
            
            if (win.maxMatchesOnScatter > 0)
            {
                if (slot.freeSpinAddNumberList[win.maxMatchesOnScatter - 1] > 0)
                {

                    // While bigFlag is set, including on the same spin that started bonus spins,
                    // an award overwrites the parked count rather than adding to it: awards of 10
                    // and then 5 leave 5.
                    if(bigFlag == false)
                    {
                        effect.StartFreeSpin(slot.freeSpinAddNumberList[win.maxMatchesOnScatter - 1]);
                        slot.freeSpinNumber += slot.freeSpinAddNumberList[win.maxMatchesOnScatter - 1];
                        effectflg = true;
                    }
                    else
                    {
                        freeSpinNumber = slot.freeSpinAddNumberList[win.maxMatchesOnScatter - 1];
                    }
                }
                else if(freeSpinNumber > 0 && bigFlag == true)
                {
                    effect.StartFreeSpin(freeSpinNumber);
                    slot.freeSpinNumber += freeSpinNumber;
                    
                    freeSpinNumber = 0;
                    effectflg = true;
                }
            }
        }

        // If no effect set effectflg in this call, EffectEnd runs at once.
        if(effectflg == false)
        {
            EffectEnd();
        }

        // Once no free or bonus spins remain, credits receive AwardXp's result for the total bet
        // and the balance is saved; during free or bonus spins nothing is saved here.
        if(slot.freeSpinNumber <= 0 && slot.bonusGameNumber <= 0)
        {
            slot.refs.credits.awardWin(Leveling.instance.AwardXp(slot.refs.credits.totalBet()));

            SaveData.instance.data.credit = slot.refs.credits.credits;
            SaveData.instance.Save();
        }
    }

    void OnScatterSymbolLanded(GameObject symbol, int count)
    {
        // No landing animation while snapping; otherwise playwin is triggered and any BreathMove
        // component is enabled.
        if (slot.state == SlotState.snapping)
            return;

        Animator anim = symbol.GetComponent<Animator>();
        if (anim)
            anim.SetTrigger("playwin");

        if (symbol.GetComponent<BreathMove>())
        {
            symbol.GetComponent<BreathMove>().enabled = true;
        }
    }

    void OnScatterSymbolHit(SlotScatterHitData hit)
    {
        slot.log("OnScatterSymbolHit Callback");
    }

    void OnAnticipationScatterBegin(SlotScatterHitData hit)
    {
        // Suppressed once the spin has been snapped.
        if(!snapflag)
        {
            MainManager.instance.PlaySound(MainManager.SoundType.SE_chancesymbol);
        }
        slot.log("OnAnticipationScatterBegin Callback");
    }

    void OnAnticipationBonusBegin()
    {
        if (!snapflag)
        {
            MainManager.instance.PlaySound(MainManager.SoundType.SE_chancesymbol);
        }
        slot.log("OnAnticipationScatterBegin Callback");
    }

    public void OnLinkedSymbolLanded(int reel, string linkName)
    {
        slot.log("OnLinkedSymbolLanded:" + reel + " : " + linkName);
    }

    private void OnWinDisplayedCycle(int count)
    {
        slot.log("OnWinDisplayedCycle Callback");
    }

    private void OnBeginCreditWinCountOff(int obj)
    {
    }

    private void OnCompletedCreditCountOff(int obj)
    {
    }

    private void OnSymbolReturningToPool(GameObject obj)
    {
    }

    /// <summary>
    /// Every end path clears effectflg, which SpinButton.Spin checks before spinning, and then
    /// calls EndEffect on the wins component.
    /// </summary>
    private void EffectEnd()
    {
        effectflg = false;

        slot.refs.wins.EndEffect();
    }

    /// <summary>
    /// Pays the held free-spin total when its effect ends, then zeroes it so the next free-spin
    /// series counts from zero.
    /// </summary>
    private void EffectEndFreeSpinWon()
    {
        effectflg = false;

        slot.refs.credits.awardWin(totalFreeSpinWin);
        
        slot.refs.wins.EndEffect();

        totalFreeSpinWin = 0;
    }

    /// <summary>
    /// The same as EffectEndFreeSpinWon, for the held bonus-spin total.
    /// </summary>
    private void EffectEndbonusSpinWon()
    {
        effectflg = false;

        slot.refs.credits.awardWin(totalBonusSpinWin);
        
        slot.refs.wins.EndEffect();

        totalBonusSpinWin = 0;
        
    }

    public bool EndGame()
    {
        // Credits are saved first, so they persist whichever way this returns.
        SaveData.instance.data.credit = slot.refs.credits.credits;
        SaveData.instance.Save();

        // coinDown scales the spending threshold below by level: under level 20 it stays 1, giving
        // 7000 coins, and at level 85 it is 4.5, giving 31500.
        float coinDown = 1f;

        if(Leveling.instance.GetLevel() >= 20 && Leveling.instance.GetLevel() < 40)
        {
            coinDown = 1.5f;
        }
        else if(Leveling.instance.GetLevel() >= 40 && Leveling.instance.GetLevel() < 60)
        {
            coinDown = 2f;
        }
        else if (Leveling.instance.GetLevel() >= 60 && Leveling.instance.GetLevel() < 80)
        {
            coinDown = 3f;
        }
        else if (Leveling.instance.GetLevel() >= 80 && Leveling.instance.GetLevel() < 100)
        {
            coinDown = 4.5f;
        }
        else if (Leveling.instance.GetLevel() >= 100 && Leveling.instance.GetLevel() < 120)
        {
            coinDown = 7f;
        }
        else if (Leveling.instance.GetLevel() >= 120 && Leveling.instance.GetLevel() < 150)
        {
            coinDown = 10f;
        }
        else if (Leveling.instance.GetLevel() >= 150)
        {
            coinDown = 12f;
        }

        // The interstitial is requested on every exit attempt, whether or not the total-bet game
        // is offered.
        MainManager.instance.DisplayInterstitial();


        // If the session spent enough, the store has started (its window can open) and the random
        // roll hits, the total-bet game is offered instead of leaving, and no session log is sent.
        if (total_in_coin >= 7000 * coinDown && JALNEDOR.Purchase.PurchaseManager.IsInitialized == JALNEDOR.Purchase.PurchaseManager.InitializeStatus.Complete && UnityEngine.Random.Range(0, 100) < ServerDate.CoinReturnParcent)
        {
            MainManager.instance.GetTotalBetGame((int)Round(total_in_coin, -2, MidpointRounding.AwayFromZero));
            return false;
        }
        else
        {
            // Only a true result leads GoLobby to load the lobby; the tallies are sent as
            // alternating name and value arguments.
            new JsonController<SlotJson.LoginJson>(URL.InsertLogSlot, null, null,
                "generate_id", MainManager.User.GenerateId,
            "slot_id", MainManager.instance.slot_id,
            "spin_count", total_spin_count,//通常スピン回数
            "auto_spin_count", total_auto_spin_count,//オートスピン回数
            "bonus_count", total_bonus_count,//ボーナス発生回数
            "bonus_get", total_bonus_get,//ボーナスゲーム獲得量
            "freespin_count", total_freespin_count,//フリースピン回数
            "freespin_get", total_freespin_get,//フリースピン獲得量
            "in_coin", total_in_coin,
            "out_coin", total_out_coin
                );
            return true;
        }
    }

    /// <summary>
    /// decimals of -2 make mult 0.01, so 12345 scales to about 123.45, rounds to 123 and divides
    /// back to 12300.
    /// </summary>
    private double Round(double value, int decimals, MidpointRounding mode)
    {

        var mult = System.Math.Pow(10.0, decimals);
        return System.Math.Round(value * mult, mode) / mult;
    } 
}
