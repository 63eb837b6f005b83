/*
 * Runs a pyramid pick bonus round on five rows of tiles, from six down to two. At the start, the
 * tiles are filled in a random order from one of five preset payout sets, and the player picks one
 * tile per row from the top. A picked Coin adds its payout to coin, a Next reveals the rest of the
 * row and moves play down a row, and an End stops the round. PyramidItem reads steps to know which
 * row is live and endflag to refuse picks. It calls back OpenEnd after a pick and OpenAllEnd after
 * each reveal, and Update calls Result two seconds after endflag is set.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;

public class BonusPyramid : BonusGameBase
{
    /// <summary>
    /// Rows from top (targetList1, six tiles) to bottom (targetList5, two tiles). Each list needs
    /// at least as many entries as its shuffle array.
    /// </summary>
    [SerializeField]
    private List<PyramidItem> targetList1;

    [SerializeField]
    private List<PyramidItem> targetList2;

    [SerializeField]
    private List<PyramidItem> targetList3;

    [SerializeField]
    private List<PyramidItem> targetList4;

    [SerializeField]
    private List<PyramidItem> targetList5;

    /// <summary>
    /// Slot orders per row: after Shuffle, entry i names which targetR_C of the chosen set tile i
    /// gets. Each array is shuffled in place on every Init; it stays a permutation, so every value
    /// still appears once.
    /// </summary>
    private int[] targetShuffleList1 = { 1, 2, 3, 4, 5, 6 };

    private int[] targetShuffleList2 = { 1, 2, 3, 4, 5 };

    private int[] targetShuffleList3 = { 1, 2, 3, 4 };

    private int[] targetShuffleList4 = { 1, 2, 3 };

    private int[] targetShuffleList5 = { 1, 2 };

    /// <summary>
    /// Five preset payout layouts; InitTargetSet picks one at random for each round.
    /// </summary>
    [SerializeField]
    private TargetList compensationSet1;

    [SerializeField]
    private TargetList compensationSet2;

    [SerializeField]
    private TargetList compensationSet3;

    [SerializeField]
    private TargetList compensationSet4;

    [SerializeField]
    private TargetList compensationSet5;

    /// <summary>
    /// Set once the round is over. Update counts endTimer up to 2 s before calling Result, and
    /// PyramidItem.OnClick refuses picks while it is set.
    /// </summary>
    [HideInInspector]
    public bool endflag;

    private float endTimer;

    public enum Type
    {
        Coin,
        Next,
        End
    }

    /// <summary>
    /// One payout layout: targetR_C is column C of row R. Row R holds 7 - R entries, matching the
    /// row and shuffle array sizes.
    /// </summary>
    [Serializable]
    public class TargetList
    {
        public Target target1_1;
        public Target target1_2;
        public Target target1_3;
        public Target target1_4;
        public Target target1_5;
        public Target target1_6;

        public Target target2_1;
        public Target target2_2;
        public Target target2_3;
        public Target target2_4;
        public Target target2_5;

        public Target target3_1;
        public Target target3_2;
        public Target target3_3;
        public Target target3_4;

        public Target target4_1;
        public Target target4_2;
        public Target target4_3;

        public Target target5_1;
        public Target target5_2;
    }

    /// <summary>
    /// A tile's outcome and, for Coin, its payout as a multiple of bet.
    /// </summary>
    [Serializable]
    public class Target
    {
        public Type type;

        public float num;
    }

    /// <summary>
    /// Row now in play, 0 for the top row. OpenAllLine and OpenAllEnd raise it, and each
    /// PyramidItem compares it with its own step to decide whether it is clickable.
    /// </summary>
    [HideInInspector]
    public int steps;

    [SerializeField]
    private GameObject iconList;

    /// <summary>
    /// Reveal animations still running in the current row. OpenAllLine counts them up and
    /// OpenAllEnd counts them down; the row advances at zero.
    /// </summary>
    private int openAllCount;

    private TargetList playset;

    private void OnEnable()
    {
        if (mode == Mode.Init)
        {
            Init();
        }
    }

    /// <summary>
    /// Shuffle and InitTargetSet must run before InitTarget, which reads the shuffled orders and
    /// playset. The icon column returns to its start, undoing the 150-unit moves of the previous
    /// round.
    /// </summary>
    private void Init()
    {
        steps = 0;
        endflag = false;
        Shuffle();
        InitTargetSet();
        InitTarget();
        
        iconList.transform.localPosition = Vector3.zero;

        mode = Mode.Stay;
    }

    /// <summary>
    /// The 2 s wait after endflag keeps the last opened tile on screen. endflag is cleared before
    /// Result, so Result is called once per end.
    /// </summary>
    private void Update()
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

        if (endflag)
        {
            endTimer += Time.deltaTime;

            if (endTimer > 2.0f)
            {
                mode = Mode.Result;
                endflag = false;
                endTimer = 0.0f;
                Result();
            }
        }
    }

    /// <summary>
    /// Applies the picked tile; PyramidItem.OpenEnd has already marked it open and set mode back to
    /// Stay. A coin on the bottom row (steps 4) ends the round, since no row follows. An End only
    /// sets endflag, which blocks picks until Update calls Result.
    /// </summary>
    public void OpenEnd(PyramidItem item)
    {
        switch (item.type)
        {
            case Type.Coin:
                {
                    coin += item.num;

                    if (steps == 4)
                    {
                        mode = Mode.Result;
                        endflag = true;
                    }
                }
                break;
            case Type.Next:
                {
                    OpenAllLine();
                }
                break;
            case Type.End:
                endflag = true;
                break;
        }
    }

    /// <summary>
    /// Starts a reveal on every tile of the live row not yet opened; the picked tile is already
    /// open, so it is skipped. If no reveal started, the row advances here at once; otherwise the
    /// last OpenAllEnd advances it. Each advance slides iconList down 150 units, e.g. from 0 to
    /// -150 after the top row.
    /// </summary>
    public void OpenAllLine()
    {
        switch (steps)
        {
            case 0:
                for (int i = 0; i < targetList1.Count; i++)
                {
                    if (!targetList1[i].openFlag)
                    {
                        targetList1[i].OpenAll();
                        openAllCount++;
                    }
                }

                break;
            case 1:
                for (int i = 0; i < targetList2.Count; i++)
                {
                    if (!targetList2[i].openFlag)
                    {
                        targetList2[i].OpenAll();
                        openAllCount++;
                    }
                }

                break;
            case 2:
                for (int i = 0; i < targetList3.Count; i++)
                {
                    if (!targetList3[i].openFlag)
                    {
                        targetList3[i].OpenAll();
                        openAllCount++;
                    }
                }

                break;
            case 3:
                for (int i = 0; i < targetList4.Count; i++)
                {
                    if (!targetList4[i].openFlag)
                    {
                        targetList4[i].OpenAll();
                        openAllCount++;
                    }
                }

                break;
            case 4:
                for (int i = 0; i < targetList5.Count; i++)
                {
                    if (!targetList5[i].openFlag)
                    {
                        targetList5[i].OpenAll();
                        openAllCount++;
                    }
                }

                break;
        }

        if (openAllCount <= 0)
        {
            openAllCount = 0;
            steps++;
            iTween.MoveTo(iconList, iTween.Hash("y", iconList.transform.localPosition.y - 150.0f, "islocal", true, "time", 0.8f, "easetype", iTween.EaseType.linear));
        }
    }

    /// <summary>
    /// Called by each revealed tile when its animation ends. The call that brings openAllCount to 0
    /// advances steps and slides the icons, here over 0.4 s.
    /// </summary>
    public void OpenAllEnd(PyramidItem item)
    {
        // Revealed tiles are only shown; only the picked ones pay.
        openAllCount--;

        if (openAllCount <= 0)
        {
            openAllCount = 0;
            steps++;
            iTween.MoveTo(iconList, iTween.Hash("y", iconList.transform.localPosition.y - 150.0f, "islocal", true, "time", 0.4f, "easetype", iTween.EaseType.linear));
        }
    }

    /// <summary>
    /// Fisher–Yates shuffles each order array with one System.Random seeded from Unity's generator.
    /// From the end down, slot n swaps with a random slot in 0..n. For the two-entry array, n = 1
    /// and the partner is 0 or 1, so each order is equally likely.
    /// </summary>
    private void Shuffle()
    {
        int k = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        System.Random rnd1 = new System.Random(k);
        int n1 = targetShuffleList1.Length;
        while (1 < n1)
        {
            n1--;
            int i1 = rnd1.Next(n1 + 1);
            int temp1 = targetShuffleList1[i1];
            targetShuffleList1[i1] = targetShuffleList1[n1];
            targetShuffleList1[n1] = temp1;
        }

        int n2 = targetShuffleList2.Length;
        while (1 < n2)
        {
            n2--;
            int i2 = rnd1.Next(n2 + 1);
            int temp2 = targetShuffleList2[i2];
            targetShuffleList2[i2] = targetShuffleList2[n2];
            targetShuffleList2[n2] = temp2;
        }

        int n3 = targetShuffleList3.Length;
        while (1 < n3)
        {
            n3--;
            int i3 = rnd1.Next(n3 + 1);
            int temp3 = targetShuffleList3[i3];
            targetShuffleList3[i3] = targetShuffleList3[n3];
            targetShuffleList3[n3] = temp3;
        }

        int n4 = targetShuffleList4.Length;
        while (1 < n4)
        {
            n4--;
            int i4 = rnd1.Next(n4 + 1);
            int temp4 = targetShuffleList4[i4];
            targetShuffleList4[i4] = targetShuffleList4[n4];
            targetShuffleList4[n4] = temp4;
        }

        int n5 = targetShuffleList5.Length;
        while (1 < n5)
        {
            n5--;
            int i5 = rnd1.Next(n5 + 1);
            int temp5 = targetShuffleList5[i5];
            targetShuffleList5[i5] = targetShuffleList5[n5];
            targetShuffleList5[n5] = temp5;
        }
    }

    private void InitTargetSet()
    {
        // Integer Random.Range excludes its upper bound, so r is 0–4 and each of the five sets is
        // equally likely.
        int r = UnityEngine.Random.Range(0, 5);

        switch (r)
        {
            case 0:
                playset = compensationSet1;
                break;
            case 1:
                playset = compensationSet2;
                break;
            case 2:
                playset = compensationSet3;
                break;
            case 3:
                playset = compensationSet4;
                break;
            case 4:
                playset = compensationSet5;
                break;
        }
    }

    /// <summary>
    /// Resets every tile, then fills tile i of each row from the set entry its shuffle value names,
    /// with step set to the row index 0–4. The payout is bet × num cut to an int: bet 50 with num
    /// 2.5 gives 125, which PyramidItem.Init then rounds to tens.
    /// </summary>
    private void InitTarget()
    {
        for (int i = 0; i < targetShuffleList1.Length; i++)
        {
            targetList1[i].Reset();

            switch (targetShuffleList1[i])
            {
                case 1:
                    targetList1[i].Init(playset.target1_1.type, (int)(bet * playset.target1_1.num), 0);
                    break;
                case 2:
                    targetList1[i].Init(playset.target1_2.type, (int)(bet * playset.target1_2.num), 0);
                    break;
                case 3:
                    targetList1[i].Init(playset.target1_3.type, (int)(bet * playset.target1_3.num), 0);
                    break;
                case 4:
                    targetList1[i].Init(playset.target1_4.type, (int)(bet * playset.target1_4.num), 0);
                    break;
                case 5:
                    targetList1[i].Init(playset.target1_5.type, (int)(bet * playset.target1_5.num), 0);
                    break;
                case 6:
                    targetList1[i].Init(playset.target1_6.type, (int)(bet * playset.target1_6.num), 0);
                    break;
            }
        }

        for (int i = 0; i < targetShuffleList2.Length; i++)
        {
            targetList2[i].Reset();

            switch (targetShuffleList2[i])
            {
                case 1:
                    targetList2[i].Init(playset.target2_1.type, (int)(bet * playset.target2_1.num), 1);
                    break;
                case 2:
                    targetList2[i].Init(playset.target2_2.type, (int)(bet * playset.target2_2.num), 1);
                    break;
                case 3:
                    targetList2[i].Init(playset.target2_3.type, (int)(bet * playset.target2_3.num), 1);
                    break;
                case 4:
                    targetList2[i].Init(playset.target2_4.type, (int)(bet * playset.target2_4.num), 1);
                    break;
                case 5:
                    targetList2[i].Init(playset.target2_5.type, (int)(bet * playset.target2_5.num), 1);
                    break;
            }
        }

        for (int i = 0; i < targetShuffleList3.Length; i++)
        {
            targetList3[i].Reset();

            switch (targetShuffleList3[i])
            {
                case 1:
                    targetList3[i].Init(playset.target3_1.type, (int)(bet * playset.target3_1.num), 2);
                    break;
                case 2:
                    targetList3[i].Init(playset.target3_2.type, (int)(bet * playset.target3_2.num), 2);
                    break;
                case 3:
                    targetList3[i].Init(playset.target3_3.type, (int)(bet * playset.target3_3.num), 2);
                    break;
                case 4:
                    targetList3[i].Init(playset.target3_4.type, (int)(bet * playset.target3_4.num), 2);
                    break;
            }
        }

        for (int i = 0; i < targetShuffleList4.Length; i++)
        {
            targetList4[i].Reset();

            switch (targetShuffleList4[i])
            {
                case 1:
                    targetList4[i].Init(playset.target4_1.type, (int)(bet * playset.target4_1.num), 3);
                    break;
                case 2:
                    targetList4[i].Init(playset.target4_2.type, (int)(bet * playset.target4_2.num), 3);
                    break;
                case 3:
                    targetList4[i].Init(playset.target4_3.type, (int)(bet * playset.target4_3.num), 3);
                    break;
            }
        }
        
        for (int i = 0; i < targetShuffleList5.Length; i++)
        {
            targetList5[i].Reset();

            switch (targetShuffleList5[i])
            {
                case 1:
                    targetList5[i].Init(playset.target5_1.type, (int)(bet * playset.target5_1.num), 4);
                    break;
                case 2:
                    targetList5[i].Init(playset.target5_2.type, (int)(bet * playset.target5_2.num), 4);
                    break;
            }
        }
    }
}
