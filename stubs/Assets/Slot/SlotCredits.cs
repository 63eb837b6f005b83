// Stand-in for the slot-machine engine asset's SlotCredits component: the player's credits in a
// slot and the bet (bet per line from aSlot.BetsWrapper x linesPlayed).
using System.Collections.Generic;
using UnityEngine;

public class SlotCredits : MonoBehaviour
{
    public int credits;
    public List<aSlot.BetsWrapper> bets = new List<aSlot.BetsWrapper>();
    /// <summary>
    /// Index in bets of the bet per line in use.
    /// </summary>
    public int currentBet;

    [HideInInspector]
    public int linesPlayed = 1;

    /// <summary>
    /// The slot starts from the game's saved credits.
    /// </summary>
    void Start()
    {
        if (SaveData.instance != null)
        {
            credits = SaveData.instance.data.credit;
        }
    }

    public int betPerLine()
    {
        return bets[currentBet].value;
    }

    public int totalBet()
    {
        return betPerLine() * linesPlayed;
    }

    public bool canPlaceBet()
    {
        return credits >= totalBet();
    }

    public void placeBet()
    {
        credits -= totalBet();
    }

    public void awardWin(int amount)
    {
        credits += amount;
    }
}
