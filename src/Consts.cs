/// <summary>
/// Shared constants: network ports, the daily ad limit, the scroll slot count, grid layouts with
/// their route cell indices, and per-summon-level odds for crystal levels 1 to 5.
/// </summary>
public static class Consts
{
    /// <summary>
    /// TimePort is the port of ApiManager's date request; ScrollSlots sizes the scroll bars and the
    /// saved scroll arrays.
    /// </summary>
    public const int BattlePort = 7070, TimePort = 7071, AdsDailyLimit = 3, ScrollSlots = 4;

    //战场格子 {每行格数, 行数}；下标 = 行 * 每行格数 + 列
    public static readonly int[] LatticeData = { 5, 6 };
    //阵法路线：从上边走到下边的格子下标
    public static readonly int[] Matrixs = { 1, 6, 11, 12, 13, 18, 23, 28 };
    /// <summary>
    /// With 5 cells per row, the route above runs down column 1 (1, 6, 11), along row 2 to 13, then
    /// down column 3 (18, 23, 28).
    /// </summary>
    public static readonly int[] HornArray = { 0, 5, 10, 11, 12, 17, 22, 23, 24, 29 };
    public static readonly int[] MountainArray = { 4, 9, 8, 7, 6, 11, 16, 21, 26 };

    //协作战场：第1列为玩家路线，第4列为敌方路线
    public static readonly int[] CollaborativeLatticeData = { 6, 5 };
    /// <summary>
    /// Six cells per row: the player route 1 to 25 is column 1 in rows 0 to 4, the enemy route 4 to
    /// 28 is column 4; this array is both, player first.
    /// </summary>
    public static readonly int[] CollaborativeArray = { 1, 7, 13, 19, 25, 4, 10, 16, 22, 28 };
    /// <summary>
    /// Columns 0 and 2 beside the player route, such as 6 and 8 in row 1; the next array takes
    /// columns 3 and 5.
    /// </summary>
    public static readonly int[] CollaborativePlayer = { 0, 2, 6, 8, 12, 14, 18, 20, 24, 26 };
    public static readonly int[] CollaborativeEnemy = { 3, 5, 9, 11, 15, 17, 21, 23, 27, 29 };
    public static readonly int[] CollaborativeRoutePlayer = { 1, 7, 13, 19, 25 };
    public static readonly int[] CollaborativeRouteEnemy = { 4, 10, 16, 22, 28 };

    //召唤等级对应水晶1~5级的概率(%)
    public static readonly int[] ElementCallProbability0 = { 70, 25, 5, 0, 0 };
    /// <summary>
    /// Each row, the one above included, sums to 100, such as 60+30+10, and the level-5 share never
    /// drops as the row number rises.
    /// </summary>
    public static readonly int[] ElementCallProbability1 = { 60, 30, 10, 0, 0 };
    public static readonly int[] ElementCallProbability2 = { 50, 30, 15, 5, 0 };
    public static readonly int[] ElementCallProbability3 = { 40, 30, 20, 10, 0 };
    public static readonly int[] ElementCallProbability4 = { 30, 30, 25, 10, 5 };
    public static readonly int[] ElementCallProbability5 = { 20, 30, 25, 15, 10 };
    public static readonly int[] ElementCallProbability6 = { 10, 25, 30, 20, 15 };
    public static readonly int[] ElementCallProbability7 = { 5, 20, 30, 25, 20 };
}
