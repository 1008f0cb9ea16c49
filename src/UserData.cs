using System.Collections.Generic;

//玩家存档，默认值为新玩家
public class UserData
{
    public string PlayerName { get; set; } = "";
    public int PlayerGold { get; set; }
    public int PlayerDiamonds { get; set; }
    public int PlayerTicket { get; set; }
    public int Novice { get; set; } = 1;
    public int NoviceCouresPlay { get; set; } = 1;
    public int SignInTime { get; set; }
    public long CheckTime { get; set; }
    public int[] SettlementBoxS { get; set; } = new int[4];
    public int[] EquiScrollState { get; set; } = new int[Consts.ScrollSlots];
    public int[] EquiScrollID { get; set; } = new int[Consts.ScrollSlots];
    public int[] EquiScrollNumber { get; set; } = new int[Consts.ScrollSlots];
    public List<SpiritBonus> SpiritBonusSet { get; set; } = new List<SpiritBonus>();
    public List<GroundBonus> GroundBonusSet { get; set; } = new List<GroundBonus>();
    public GameFormation CurrentGameFormation { get; set; }
    public int[] MagicTowerChoiceIds { get; set; } = new int[GameData.getAllData<FormulaData>().Count];
    public int IsSound { get; set; } = 1;
    public RecordData RecordData { get; set; }
    public int AdsNumber { get; set; }

    //卷轴槽位有数量时解锁
    public void RefreshUnlockData()
    {
        for (int i = 0; i < EquiScrollState.Length; i++)
        {
            EquiScrollState[i] = EquiScrollNumber[i] > 0 ? 1 : 0;
        }
    }

    //每日计数重置
    public void DailyRefreshData()
    {
        AdsNumber = 0;
    }

    public List<GroundBonus> GetGroundBonusSet()
    {
        return GroundBonusSet;
    }
}
