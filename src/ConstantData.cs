/// <summary>
/// Fixed game tables. LevelTable holds, for each level, the total XP at which it starts (ascending,
/// level 1 at 0), and LevelUpRewardTable the coins paid on reaching that level (same index).
/// LoginBonusTable holds the login bonus coins of each day, day 1 first; after the last day the
/// days go round again.
/// ReleaseStep and ReleaseNo are parallel, one entry per slot machine: the level at which the
/// machine opens and its lobby icon number (slot_id indexes ReleaseNo).
/// </summary>
public static class ConstantData
{
    public const int MaxLevel = 200;

    public static readonly int[] LoginBonusTable = { 500, 1000, 1500, 2000, 3000, 4000, 5000 };

    public static readonly int[] LevelTable = BuildTable(500, 0);

    public static readonly int[] LevelUpRewardTable = BuildTable(0, 100);

    public static readonly int[] ReleaseStep = { 1, 5, 10, 15 };

    public static readonly int[] ReleaseNo = { 1, 2, 3, 4 };

    /// <summary>
    /// Entry i is xpStep * i * (i + 1) + coinStep * (i + 1): with xpStep 500, level 2 starts at
    /// 1,000 XP and level 150 at 11,175,000; with coinStep 100, level 2 pays 200 coins.
    /// </summary>
    static int[] BuildTable(int xpStep, int coinStep)
    {
        int[] table = new int[MaxLevel];
        for (int i = 0; i < MaxLevel; i++)
        {
            table[i] = xpStep * i * (i + 1) + coinStep * (i + 1);
        }
        return table;
    }
}
