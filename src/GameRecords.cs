/*
 * Plain save shapes: options for a solo run, the board snapshot used to continue one, and each
 * placed element with the tower recipe it belongs to.
 */
using System;
using System.Collections.Generic;

//副本模式数据
public class ReplicaModeData
{
    public bool IsContinuePar { get; set; }
    public RecordData RecordDataPar { get; set; }
    /// <summary>
    /// Defaults are a single-player run with element summoning.
    /// </summary>
    public NumberCategory NumberCategoryPar { get; set; } = NumberCategory.单人模式;
    public CallCreateCategory CallCreateCategoryPar { get; set; } = CallCreateCategory.元素创建;
}

//继续游戏的地图记录
public class RecordData
{
    /// <summary>
    /// RecordElementPlaceData stores the wave before the one in progress.
    /// </summary>
    public int Wave { get; set; }
    public int Level { get; set; }
    public List<ElementPlace> ElementIDs { get; set; }
}

public class ElementPlace
{
    public int GroundID { get; set; }
    public int ElementID { get; set; }
    /// <summary>
    /// Set only for towers found in a recipe; other entries keep 0 and a null SameGroupIDS.
    /// </summary>
    public int ElfGroupID { get; set; }
    public int[] SameGroupIDS { get; set; }
}

[Serializable]
public class SpiritBonus
{
    public int ID { get; set; }
    public int Level { get; set; }
}

[Serializable]
public class GroundBonus
{
    public int GroundID { get; set; }
    public int Level { get; set; }
}

public class BriefUser
{
    public string UserName { get; set; } = "";
}
