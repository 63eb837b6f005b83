/*
 * Runs a card-flip bonus round in tiers. A row of cards is dealt, and each card the player opens
 * is drawn at that moment as a coin prize, a multiplier, a Next card or an End card. Card.OnClick
 * calls Lottery while mode is Stay, and later calls OpenEnd. OpenEnd adds the prize to coin or
 * magnification, redeals one tier higher on Next, or calls Result on End. The tier (hierarchy)
 * picks the table row used by every draw, and cardCount, cleared on each deal, picks the Next
 * chance within it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;

public class BonusCardGame : BonusGameBase
{
    [SerializeField]
    private List<Card> cardList;

    [SerializeField]
    private List<Vector3> posList;

    /// <summary>
    /// Current tier: 0 at the start of a round and raised by one on each Next. Next can only come
    /// up in tiers 0–4, so it never passes 5, the last index of hierarchyEndProbability.
    /// </summary>
    private int hierarchy;

    /// <summary>
    /// Cards opened in the current deal. OpenEnd raises it after each card, and Lottery compares it
    /// with cardList.Count - 1 to force the outcome of the last card.
    /// </summary>
    private int cardCount;

    /// <summary>
    /// Chance in percent of each value outcome, one array per tier 0–5. Indexes 0–5 pay bet/2 and
    /// 1, 2, 3, 5 and 10 times bet in coins; indexes 6–9 are multipliers of 2, 3, 5 and 10.
    /// </summary>
    private int[] hierarchy1Probability = { 10, 30, 22, 15, 5, 0, 10, 6, 2, 1 };
    private int[] hierarchy2Probability = { 0, 20, 25, 20, 7, 2, 15, 6, 4, 1 };
    private int[] hierarchy3Probability = { 0, 10, 25, 20, 10, 5, 15, 6, 5, 4 };
    private int[] hierarchy4Probability = { 0, 0, 11, 30, 18, 7, 15, 10, 5, 4 };
    private int[] hierarchy5Probability = { 0, 0, 0, 25, 25, 10, 20, 10, 5, 5 };
    private int[] hierarchy6Probability = { 0, 0, 0, 0, 35, 20, 0, 20, 15, 10 };

    /// <summary>
    /// Per-tier chance in percent that a card is Next, indexed by cardCount, so each array covers
    /// cardCount 0–4. Tier 5 has no array, and CheckNext returns false there.
    /// </summary>
    private int[] hierarchyNext1Probability = { 6, 25, 40, 60, 80 };
    private int[] hierarchyNext2Probability = { 12, 35, 55, 75, 95 };
    private int[] hierarchyNext3Probability = { 28, 50, 75, 90, 95 };
    private int[] hierarchyNext4Probability = { 35, 60, 80, 90, 95 };
    private int[] hierarchyNext5Probability = { 50, 75, 75, 85, 90 };

    /// <summary>
    /// Chance in percent that a card is End, indexed by tier. Tier 0 has 0 and its last card is
    /// forced to Next, so the first deal never ends the round.
    /// </summary>
    private int[] hierarchyEndProbability = { 0, 30, 45, 65, 75 , 85};

    public enum Type
    {
        Coin,
        Magnification,
        Next,
        End
    }

    /// <summary>
    /// Starts a round only while the base mode is still Init, so re-enabling the object mid-round
    /// keeps its state.
    /// </summary>
    private void OnEnable()
    {
        if (mode == Mode.Init)
        {
            init();
        }
    }

    /// <summary>
    /// Rewrites the caption every frame from the language setting, so a language change shows at
    /// once.
    /// </summary>
    public void Update()
    {
        base.Update();

        if (SaveData.SettingLanguage == SaveData.Language.Japanese)
        {
            discription.text = "出たら終了";
        }
        else
        {
            discription.text = "to end With";
        }
    }

    public void init()
    {
        hierarchy = 0;
        cardCount = 0;
        DealCard();
    }

    /// <summary>
    /// Puts every card face down at x = 575 and slides card i to posList[i], starting 0.15 × i s
    /// later. Only the last card's tween calls DealEnd, so clicks stay blocked in Deal mode until
    /// the row has landed. With five cards, the last starts at 0.6 s and lands at 1.1 s.
    /// </summary>
    private void DealCard()
    {
	    mode = Mode.Deal;

	    cardCount = 0;

	    for (int i = 0; i < cardList.Count; i++)
	    {
	        cardList[i].Reset();
	        cardList[i].transform.localPosition = new Vector3(575.0f, 0.0f);

	        if (i == cardList.Count - 1)
	        {
		        iTween.MoveTo(cardList[i].gameObject ,iTween.Hash("x" , posList[i].x , "y" , posList[i].y , "z" , posList[i].z , "islocal" , true , "time" , 0.5f , "delay" , 0.15f * i , "oncomplete" , "DealEnd" , "oncompletetarget" , gameObject));
	        }
	        else
	        {
		        iTween.MoveTo(cardList[i].gameObject ,iTween.Hash("x" , posList[i].x , "y" , posList[i].y , "z" , posList[i].z , "islocal" , true , "time" , 0.5f , "delay" , 0.15f * i));
	        }
	    }
    }

    private void DealEnd()
    {
        mode = Mode.Stay;
    }

    /// <summary>
    /// Blocks clicks, moves up one tier, and slides every card off to x = -575. The tweens'
    /// completion calls DealCard, which redeals at the new tier.
    /// </summary>
    private void ThrowCard()
    {
        mode = Mode.Deal;

        hierarchy++;

        for (int i = 0; i < cardList.Count; i++)
        {
            iTween.MoveTo(cardList[i].gameObject, iTween.Hash("x", -575.0f, "y", 0.0f, "islocal", true, "time", 0.5f, "oncomplete", "DealCard", "oncompletetarget", gameObject));
        }
    }

    /// <summary>
    /// Decides a card's face when it is clicked, before it flips, by writing type and num onto the
    /// card; OpenEnd applies it later.
    /// </summary>
    public void Lottery(Card card)
    {
        // End is rolled before Next, and Next before the value draw, so each outcome's real rate
        // is lower than its table figure. The last card of a deal is Next unless it is End (End in
        // the last tier, which has no Next), so every round ends.
        if (CheckEnd() || hierarchy == hierarchyEndProbability.Length - 1 && cardCount == cardList.Count - 1)
        {
            // Because && binds before ||, the forced End needs both tier 5 and the last card;
            // CheckEnd is rolled on every card.
            card.type = Type.End;

            return;
        }
        else if (CheckNext() || cardCount == cardList.Count - 1)
        {
            // CheckNext runs before the last-card test, so its table is read for every card, with
            // cardCount up to cardList.Count - 1.
            card.type = Type.Next;

            return;
        }

        int type = Check();

        switch (type)
        {
            case 0:
                card.type = Type.Coin;
                // bet / 2 is integer division, and the result is rounded to tens. For example, bet
                // 24 gives 12, then 1.2 rounds to 1 and scales back to 10.
                card.num = bet / 2;
                card.num = (int)Round(card.num, -1, MidpointRounding.AwayFromZero);

                break;
            case 1:
                card.type = Type.Coin;
                card.num = bet;

                break;
            case 2:
                card.type = Type.Coin;
                card.num = bet * 2;

                break;
            case 3:
                card.type = Type.Coin;
                card.num = bet * 3;

                break;
            case 4:
                card.type = Type.Coin;
                card.num = bet * 5;

                break;
            case 5:
                card.type = Type.Coin;
                card.num = bet * 10;

                break;
            case 6:
                // OpenEnd adds multipliers to magnification rather than multiplying, so drawing x2
                // and then x3 adds 5.
                card.type = Type.Magnification;
                card.num = 2;

                break;
            case 7:
                card.type = Type.Magnification;
                card.num = 3;

                break;
            case 8:
                card.type = Type.Magnification;
                card.num = 5;

                break;
            case 9:
                card.type = Type.Magnification;
                card.num = 10;

                break;
        }
    }

    /// <summary>
    /// Called from Card.Next once a card's reveal pause is over. cardCount rises first, so the next
    /// Lottery counts this card; on Next, DealCard clears the count.
    /// </summary>
    public void OpenEnd(Card card)
    {
        cardCount++;

        switch (card.type)
        {
            case Type.Coin:
                coin += card.num;

                break;
            case Type.Next:
                ThrowCard();

                break;
            case Type.Magnification:
                magnification += card.num;

                break;
            case Type.End:
                mode = Mode.Result;
                Result();

                break;
        }
    }

    /// <summary>
    /// Walks the current tier's table. At each entry it draws r in [0, max) and stops if r is below
    /// that entry's percentage; otherwise it subtracts the entry from max. In tier 0, index 0 wins
    /// on r &lt; 10 (10%). Otherwise r in [0, 90) &lt; 30 wins index 1, which is 30/90 of the
    /// remaining 90%, or 30%.
    /// </summary>
    private int Check()
    {
        int max = 100;

        switch (hierarchy)
        {
            case 0:
                for (int i = 0; i < hierarchy1Probability.Length; i++)
                {
                    int r = UnityEngine.Random.Range(0, max);
                    if (r < hierarchy1Probability[i])
                    {
                        return i;
                    }
                    else
                    {
                        max -= hierarchy1Probability[i];
                    }
                }
                break;
            case 1:
                for (int i = 0; i < hierarchy2Probability.Length; i++)
                {
                    int r = UnityEngine.Random.Range(0, max);
                    if (r < hierarchy2Probability[i])
                    {
                        return i;
                    }
                    else
                    {
                        max -= hierarchy2Probability[i];
                    }
                }
                break;
            case 2:
                for (int i = 0; i < hierarchy3Probability.Length; i++)
                {
                    int r = UnityEngine.Random.Range(0, max);
                    if (r < hierarchy3Probability[i])
                    {
                        return i;
                    }
                    else
                    {
                        max -= hierarchy3Probability[i];
                    }
                }
                break;
            case 3:
                for (int i = 0; i < hierarchy4Probability.Length; i++)
                {
                    int r = UnityEngine.Random.Range(0, max);
                    if (r < hierarchy4Probability[i])
                    {
                        return i;
                    }
                    else
                    {
                        max -= hierarchy4Probability[i];
                    }
                }
                break;
            case 4:
                for (int i = 0; i < hierarchy5Probability.Length; i++)
                {
                    int r = UnityEngine.Random.Range(0, max);
                    if (r < hierarchy5Probability[i])
                    {
                        return i;
                    }
                    else
                    {
                        max -= hierarchy5Probability[i];
                    }
                }
                break;
            case 5:
                for (int i = 0; i < hierarchy6Probability.Length; i++)
                {
                    int r = UnityEngine.Random.Range(0, max);
                    if (r < hierarchy6Probability[i])
                    {
                        return i;
                    }
                    else
                    {
                        max -= hierarchy6Probability[i];
                    }
                }
                break;
        }

        // Reached when no entry is chosen or hierarchy is outside 0–5, and gives the x10
        // multiplier.
        return hierarchy1Probability.Length - 1;
    }

    /// <summary>
    /// Rolls 0–99 against the Next chance for the tier and card position. Tier 5 matches no case
    /// and returns false.
    /// </summary>
    private bool CheckNext()
    {
        bool next = false;

        switch (hierarchy)
        {
            case 0:
                next = UnityEngine.Random.Range(0, 100) < hierarchyNext1Probability[cardCount];

                break;
            case 1:
                next = UnityEngine.Random.Range(0, 100) < hierarchyNext2Probability[cardCount];

                break;
            case 2:
                next = UnityEngine.Random.Range(0, 100) < hierarchyNext3Probability[cardCount];

                break;
            case 3:
                next = UnityEngine.Random.Range(0, 100) < hierarchyNext4Probability[cardCount];

                break;
            case 4:
                next = UnityEngine.Random.Range(0, 100) < hierarchyNext5Probability[cardCount];

                break;
        }

        return next;
    }

    private bool CheckEnd()
    {
        return UnityEngine.Random.Range(0, 100) < hierarchyEndProbability[hierarchy];
    }

    /// <summary>
    /// Rounds to units of 10^-decimals by scaling, rounding and scaling back. With decimals = -1,
    /// 18 becomes 1.8, rounds to 2, then becomes 20.
    /// </summary>
    double Round(double value, int decimals, MidpointRounding mode)
    {
        double digit = System.Math.Pow(10, decimals);
        return System.Math.Round(value * digit, mode) / digit;
    }
}
