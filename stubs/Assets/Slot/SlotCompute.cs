// Stand-in for the slot-machine engine asset's win computation (SlotCompute) and the results it
// hands to the game: SlotWinData (one winning line), SlotWinSpin (one spin) and SlotScatterHitData.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SlotWinData
{
    public int lineNumber;
    public int setIndex;
    public string setName;
    public int matches;
    public int paid;
    public List<GameObject> symbols = new List<GameObject>();
}

public class SlotWinSpin
{
    public int totalWonAdjusted;
    public int totalFreeSpinWin;
    public int totalBonusSpinWin;
    public int maxMatchesOnLine;
    /// <summary>
    /// Number of reels showing the scatter (or bonus) symbol; 0 when none.
    /// </summary>
    public int maxMatchesOnScatter;
    public int maxMatchesOnBonus;
}

public class SlotScatterHitData
{
    public int reel;
    public int count;
    public List<GameObject> symbols = new List<GameObject>();
}

public class SlotCompute
{
    /// <summary>
    /// This spin's winning lines, in line order; the win display shows them in this order.
    /// </summary>
    public List<SlotWinData> lineResultData = new List<SlotWinData>();

    /// <summary>
    /// Running free-spin and bonus-spin wins, cleared by the next paid spin.
    /// </summary>
    public int totalFreeSpinWin;
    public int totalBonusSpinWin;

    private Slot slot;

    public SlotCompute(Slot slot)
    {
        this.slot = slot;
    }

    /// <summary>
    /// A line pays when the symbols from the first reel match left to right: the symbol's pays
    /// entry for that match count (pays[matches - 1]) times the bet per line. Scatter and bonus
    /// symbols pay on no line; they are counted by reel.
    /// </summary>
    public SlotWinSpin Compute()
    {
        SlotWinSpin win = new SlotWinSpin();
        lineResultData.Clear();
        int bet = slot.refs.credits.betPerLine();
        for (int line = 0; line < slot.lines.Count; line++)
        {
            List<int> rows = slot.lines[line].positions;
            int set = Symbol(0, rows[0]);
            if (set == slot.scatterSymbol || set == slot.bonusSymbol)
            {
                continue;
            }
            int matches = 1;
            while (matches < slot.numberOfReels && Symbol(matches, rows[matches]) == set)
            {
                matches++;
            }
            List<int> pays = slot.symbolPays[set].pays;
            int paid = matches <= pays.Count ? pays[matches - 1] * bet : 0;
            if (paid <= 0)
            {
                continue;
            }
            SlotWinData data = new SlotWinData { lineNumber = line, setIndex = set, setName = slot.symbolPrefabs[set].name, matches = matches, paid = paid };
            for (int reel = 0; reel < matches; reel++)
            {
                data.symbols.Add(slot.reels[reel].symbols[rows[reel]]);
            }
            lineResultData.Add(data);
            win.totalWonAdjusted += paid;
            win.maxMatchesOnLine = Math.Max(win.maxMatchesOnLine, matches);
        }
        win.maxMatchesOnScatter = ReelsShowing(slot.scatterSymbol);
        win.maxMatchesOnBonus = ReelsShowing(slot.bonusSymbol);
        return win;
    }

    int Symbol(int reel, int row)
    {
        return slot.reels[reel].stops[row];
    }

    int ReelsShowing(int symbol)
    {
        int count = 0;
        for (int reel = 0; reel < slot.numberOfReels && symbol >= 0; reel++)
        {
            if (Array.IndexOf(slot.reels[reel].stops, symbol) >= 0)
            {
                count++;
            }
        }
        return count;
    }
}
