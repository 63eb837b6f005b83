// Stand-in for the slot-machine engine asset's Slot component (with SlotState and Slot.refs' type):
// a plain working reel machine written from the game's callers. It holds the symbol prefabs and the
// game's data wrappers (FrequencyWrapper, PaysWrapper, LinesWrapper), spins on the engine's frame
// loop, lands the reels one by one, pays the lines and raises the static events that
// SlotGameCallbacks subscribes to.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum SlotState
{
    ready,
    spinning,
    snapping,
    playingwins
}

/// <summary>
/// The parts of a slot that the game reaches through Slot.refs.
/// </summary>
public class SlotComponents
{
    public SlotCompute compute;
    public SlotCredits credits;
    public SlotLines lines;
    public SlotWins wins;
}

public class Slot : MonoBehaviour
{
    public enum BonusGameType
    {
        Pusher,
        Spin
    }

    /// <summary>
    /// While set, the reels are drawn from specialSymbolFrequencies (when that list is filled).
    /// </summary>
    public static bool specialFlag;

    public static event Action<SlotState> OnSlotStateChangeTo;
    public static event Action<SlotState> OnSlotStateChangeFrom;
    public static event Action<SlotWinData> OnSpinBegin;
    public static event Action OnSpinInsufficentCredits;
    public static event Action OnSpinSnap;
    public static event Action<int, int> OnSpinDone;
    public static event Action OnSpinDoneNoWins;
    public static event Action<int> OnReelLand;
    public static event Action<SlotWinData> OnLineWinComputed;
    public static event Action<SlotWinData, bool> OnLineWinDisplayed;
    public static event Action<SlotWinSpin, int> OnAllWinsComputed;
    public static event Action<SlotScatterHitData> OnScatterSymbolHit;
    public static event Action<SlotScatterHitData> OnAnticipationScatterBegin;
    public static event Action OnAnticipationBonusBegin;
    public static event Action<GameObject, int> OnScatterSymbolLanded;
    public static event Action<int> OnWinDisplayedCycle;
    public static event Action<int, string> OnLinkedSymbolLanded;
    public static event Action<int> OnBeginCreditWinCountOff;
    public static event Action<int> OnCompletedCreditCountOff;
    public static event Action<GameObject> OnSymbolReturningToPool;

    public int numberOfReels = 5;
    /// <summary>
    /// Rows per reel; reelIndent rows at the top and at the bottom are hidden, so 5 and 1 show 3.
    /// </summary>
    public int reelHeight = 5;
    public int reelIndent = 1;

    /// <summary>
    /// Reel r lands spinTime + r * spinTimeIncPerReel + easeOutTime seconds after the spin starts.
    /// </summary>
    public float spinTime = 1f;
    public float spinTimeIncPerReel = 0.3f;
    public float spinningSpeed = 1f;
    public float easeOutTime = 0.2f;

    /// <summary>
    /// One entry per symbol, same index in each list: the prefab (its name is the set name), the
    /// weight per reel and the pay per line bet for each match count.
    /// </summary>
    public List<GameObject> symbolPrefabs = new List<GameObject>();
    public List<FrequencyWrapper> symbolFrequencies = new List<FrequencyWrapper>();
    public List<FrequencyWrapper> specialSymbolFrequencies = new List<FrequencyWrapper>();
    public List<PaysWrapper> symbolPays = new List<PaysWrapper>();
    /// <summary>
    /// Each line gives the visible row (0 = top) it crosses on each reel.
    /// </summary>
    public List<LinesWrapper> lines = new List<LinesWrapper>();

    /// <summary>
    /// Symbol indexes counted anywhere instead of on lines (-1: none).
    /// </summary>
    public int scatterSymbol = -1;
    public int bonusSymbol = -1;

    public bool freeSpin;
    public int freeSpinNumber;
    public List<int> freeSpinAddNumberList = new List<int>();
    public bool bonusGame;
    public BonusGameType bonusGameType;
    public int bonusGameNumber;
    public List<int> bonusGameAddNumberList = new List<int>();

    public bool debugLog;

    [HideInInspector]
    public SlotState state = SlotState.ready;
    [HideInInspector]
    public List<SlotReel> reels = new List<SlotReel>();

    private SlotComponents components;
    private float spinTimer;
    private int reelsLanded;
    private int scatterReels;
    private int bonusReels;
    private List<GameObject> scattersLanded = new List<GameObject>();

    public SlotComponents refs
    {
        get
        {
            if (components == null)
            {
                components = new SlotComponents { compute = new SlotCompute(this), lines = new SlotLines(), wins = new SlotWins() };
            }
            if (components.credits == null)
            {
                components.credits = GetComponent<SlotCredits>();
            }
            return components;
        }
    }

    public int visibleRows
    {
        get { return reelHeight - reelIndent * 2; }
    }

    void Start()
    {
        for (int r = reels.Count; r < numberOfReels; r++)
        {
            GameObject go = new GameObject("Reel" + r);
            go.transform.SetParent(transform);
            go.transform.localPosition = new Vector3(r, 0, 0);
            reels.Add(go.AddComponent<SlotReel>());
            PlaceSymbols(r, DrawReel(r));
        }
    }

    public void log(string message)
    {
        if (debugLog)
        {
            Debug.Log(message);
        }
    }

    /// <summary>
    /// Starts a spin when ready (or while the wins are shown once the win effects are over), taking
    /// the total bet unless free; during a spin it lands the remaining reels at once.
    /// </summary>
    public void spin(bool free)
    {
        if (state == SlotState.spinning)
        {
            Snap();
            return;
        }
        if (state != SlotState.ready && (state != SlotState.playingwins || refs.wins.playingstate == SlotWins.PlayingState.playwins))
        {
            return;
        }
        if (!free)
        {
            if (!refs.credits.canPlaceBet())
            {
                Raise(OnSpinInsufficentCredits, h => ((Action)h)());
                return;
            }
            refs.credits.placeBet();
            refs.compute.totalFreeSpinWin = 0;
            refs.compute.totalBonusSpinWin = 0;
        }
        refs.wins.playingstate = SlotWins.PlayingState.none;
        spinTimer = 0;
        reelsLanded = 0;
        scatterReels = 0;
        bonusReels = 0;
        scattersLanded.Clear();
        SetState(SlotState.spinning);
        SlotWinData begin = new SlotWinData();
        Raise(OnSpinBegin, h => ((Action<SlotWinData>)h)(begin));
    }

    void Update()
    {
        if (state == SlotState.spinning)
        {
            spinTimer += Time.deltaTime;
            while (reelsLanded < numberOfReels && spinTimer >= spinTime + reelsLanded * spinTimeIncPerReel + easeOutTime)
            {
                LandReel();
            }
            if (reelsLanded >= numberOfReels)
            {
                Finish();
            }
        }
        else if (state == SlotState.playingwins && refs.wins.playingstate == SlotWins.PlayingState.showlines)
        {
            UpdateWinDisplay();
        }
    }

    void Snap()
    {
        SetState(SlotState.snapping);
        Raise(OnSpinSnap, h => ((Action)h)());
        while (reelsLanded < numberOfReels)
        {
            LandReel();
        }
        Finish();
    }

    void SetState(SlotState next)
    {
        SlotState previous = state;
        Raise(OnSlotStateChangeFrom, h => ((Action<SlotState>)h)(previous));
        state = next;
        Raise(OnSlotStateChangeTo, h => ((Action<SlotState>)h)(next));
    }

    /// <summary>
    /// Each visible position is drawn on its own by the symbols' weights for this reel.
    /// </summary>
    int[] DrawReel(int reel)
    {
        List<FrequencyWrapper> table = specialFlag && specialSymbolFrequencies.Count > 0 ? specialSymbolFrequencies : symbolFrequencies;
        int total = 0;
        foreach (FrequencyWrapper f in table)
        {
            total += f.freq[reel];
        }
        int[] stops = new int[visibleRows];
        for (int row = 0; row < stops.Length; row++)
        {
            int roll = UnityEngine.Random.Range(0, total);
            int symbol = 0;
            while (roll >= table[symbol].freq[reel])
            {
                roll -= table[symbol].freq[reel];
                symbol++;
            }
            stops[row] = symbol;
        }
        return stops;
    }

    void PlaceSymbols(int reel, int[] stops)
    {
        SlotReel slotReel = reels[reel];
        foreach (GameObject old in slotReel.symbols)
        {
            Raise(OnSymbolReturningToPool, h => ((Action<GameObject>)h)(old));
            Destroy(old);
        }
        slotReel.symbols.Clear();
        for (int row = 0; row < stops.Length; row++)
        {
            GameObject prefab = symbolPrefabs[stops[row]];
            GameObject symbol = Instantiate(prefab) as GameObject;
            symbol.name = prefab.name;
            symbol.transform.SetParent(slotReel.transform);
            symbol.transform.localPosition = new Vector3(0, -row, 0);
            symbol.SetActive(true);
            slotReel.symbols.Add(symbol);
        }
        slotReel.stops = stops;
    }

    void LandReel()
    {
        int reel = reelsLanded++;
        int[] stops = DrawReel(reel);
        PlaceSymbols(reel, stops);
        Raise(OnReelLand, h => ((Action<int>)h)(reel));

        bool scatter = false;
        bool bonus = false;
        for (int row = 0; row < stops.Length; row++)
        {
            if (stops[row] == scatterSymbol)
            {
                scatter = true;
                GameObject symbol = reels[reel].symbols[row];
                scattersLanded.Add(symbol);
                int count = scattersLanded.Count;
                Raise(OnScatterSymbolLanded, h => ((Action<GameObject, int>)h)(symbol, count));
            }
            bonus |= stops[row] == bonusSymbol;
        }

        // Anticipation starts when the reels landed so far reach a count the symbol's PaysWrapper
        // flags, while reels are still to come.
        bool reelsLeft = reelsLanded < numberOfReels;
        if (scatter && Anticipates(scatterSymbol, ++scatterReels) && reelsLeft)
        {
            SlotScatterHitData hit = ScatterHit(reel, scatterReels);
            Raise(OnAnticipationScatterBegin, h => ((Action<SlotScatterHitData>)h)(hit));
        }
        if (bonus && Anticipates(bonusSymbol, ++bonusReels) && reelsLeft)
        {
            Raise(OnAnticipationBonusBegin, h => ((Action)h)());
        }
    }

    bool Anticipates(int symbol, int count)
    {
        List<bool> flags = symbolPays[symbol].anticipate;
        return flags != null && count - 1 < flags.Count && flags[count - 1];
    }

    SlotScatterHitData ScatterHit(int reel, int count)
    {
        return new SlotScatterHitData { reel = reel, count = count, symbols = new List<GameObject>(scattersLanded) };
    }

    /// <summary>
    /// Pays the landed reels: a normal spin's win is credited; a bonus spin's (while
    /// bonusGameNumber is above 0) or a free spin's goes to its running total instead, which the game
    /// pays when the round ends.
    /// </summary>
    void Finish()
    {
        SlotCompute compute = refs.compute;
        SlotWinSpin win = compute.Compute();
        refs.wins.playingstate = SlotWins.PlayingState.playwins;
        SetState(SlotState.playingwins);

        foreach (SlotWinData line in compute.lineResultData.ToArray())
        {
            Raise(OnLineWinComputed, h => ((Action<SlotWinData>)h)(line));
        }
        if (win.maxMatchesOnScatter > 0)
        {
            SlotScatterHitData hit = ScatterHit(numberOfReels - 1, win.maxMatchesOnScatter);
            Raise(OnScatterSymbolHit, h => ((Action<SlotScatterHitData>)h)(hit));
        }

        int won = win.totalWonAdjusted;
        if (bonusGameNumber > 0)
        {
            compute.totalBonusSpinWin += won;
        }
        else if (freeSpinNumber > 0)
        {
            compute.totalFreeSpinWin += won;
        }
        else if (won > 0)
        {
            Raise(OnBeginCreditWinCountOff, h => ((Action<int>)h)(won));
            refs.credits.awardWin(won);
            Raise(OnCompletedCreditCountOff, h => ((Action<int>)h)(won));
        }
        win.totalFreeSpinWin = compute.totalFreeSpinWin;
        win.totalBonusSpinWin = compute.totalBonusSpinWin;

        int timesBet = won / refs.credits.totalBet();
        Raise(OnAllWinsComputed, h => ((Action<SlotWinSpin, int>)h)(win, timesBet));
        int lineWins = compute.lineResultData.Count;
        if (won > 0)
        {
            Raise(OnSpinDone, h => ((Action<int, int>)h)(won, lineWins));
        }
        else
        {
            Raise(OnSpinDoneNoWins, h => ((Action)h)());
        }
    }

    /// <summary>
    /// After SlotWins.EndEffect each winning line is shown for lineDisplayTime in turn, then the slot
    /// is ready again.
    /// </summary>
    void UpdateWinDisplay()
    {
        SlotWins wins = refs.wins;
        wins.timer += Time.deltaTime;
        if (wins.timer < wins.lineDisplayTime)
        {
            return;
        }
        wins.timer = 0;
        List<SlotWinData> results = refs.compute.lineResultData;
        if (wins.shown < results.Count)
        {
            SlotWinData line = results[wins.shown++];
            Raise(OnLineWinDisplayed, h => ((Action<SlotWinData, bool>)h)(line, true));
            return;
        }
        wins.playingstate = SlotWins.PlayingState.none;
        if (results.Count > 0)
        {
            Raise(OnWinDisplayedCycle, h => ((Action<int>)h)(1));
        }
        SetState(SlotState.ready);
    }

    /// <summary>
    /// Calls each handler in turn, skipping those of objects already destroyed (the host can destroy
    /// a scene without their OnDisable unsubscribing them).
    /// </summary>
    static void Raise(Delegate handlers, Action<Delegate> call)
    {
        if (handlers == null)
        {
            return;
        }
        foreach (Delegate handler in handlers.GetInvocationList())
        {
            UnityEngine.Object owner = handler.Target as UnityEngine.Object;
            if (handler.Target is UnityEngine.Object && owner == null)
            {
                continue;
            }
            call(handler);
        }
    }
}
