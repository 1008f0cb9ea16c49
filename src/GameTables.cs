//数据表的一行，ID为主键
public class TableRow
{
    /// <summary>
    /// The key getSingleData matches; for MonsterData it is the wave number.
    /// </summary>
    public int ID { get; set; }
}

//波数表，ID即波数；Freak/Elite/Boss: {血量, 速度, 数量}
public class MonsterData : TableRow
{
    public int[] MonsterType { get; set; }
    /// <summary>
    /// AddMonster reads [0] as HP and [1] as speed from the chosen row.
    /// </summary>
    public int[] Freak { get; set; }
    public int[] Elite { get; set; }
    public int[] Boss { get; set; }
    public int[] ElitePoint { get; set; }
    public float CreateDelayTime { get; set; }
    public float CreateIntervalTime { get; set; }
    public float CreateBossTime { get; set; }
}

public class BossData : TableRow
{
    public string Title { get; set; }
}

//Element: 0 水晶, 1 魔塔
public class ElementData : TableRow
{
    public int Level { get; set; }
    /// <summary>
    /// RecordElementPlaceData treats 1 as a tower.
    /// </summary>
    public int Element { get; set; }
    public int[] ElementSystem { get; set; }
}

public class FormulaData : TableRow
{
    public int[] CompositionFormulaID { get; set; }
    /// <summary>
    /// Searched by Contains when saving a board, and indexed by the saved choice in SpritePanel.
    /// </summary>
    public int[] SyntheticMagicTowerID { get; set; }
}
