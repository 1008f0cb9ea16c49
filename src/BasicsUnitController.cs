/*
 * Holds one side's battlefield: hearts, grid cells, monster route, placed elements, kill counts
 * and a slow-down factor. The player and computer subclasses differ only in their starting camp,
 * which picks the heart sprites and is pushed onto placed elements by RefreshCamp. InitData must
 * run after hearts is filled, since lives starts at the heart count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RangerNet;

/// <summary>
/// 一方战场
/// </summary>
public class BasicsUnitController : MonoBehaviour
{
	public GameControl gameControl;
	public GameUIController gameUIController;
	//怪物层
	public GameObject monsterLayer;
	public Image monsterPath;
	public List<Image> hearts = new List<Image>();
	public List<BattleGridPreset> battleGridPresets = new List<BattleGridPreset>();
	public List<Transform> route = new List<Transform>();
	public bool currentBossExistence;
	public bool collaborationFailed;
	public List<ElementPreset> elementPresets = new List<ElementPreset>();
	//击杀数，按UnitCategory
	public int[] deathNumber = new int[3];
	//减速系数
	public float speedFactor = 1f;
	public int lives;

	public virtual CampType campType { get; set; }

	public void InitData()
	{
		lives = hearts.Count;
		// A zero change only repaints the hearts; with no hearts lives is 0 and this call already
		// reaches GameFailure.
		BloodLoss(0);
		currentBossExistence = false;
		collaborationFailed = false;
		deathNumber = new int[3];
		elementPresets.Clear();
	}

	/// <summary>
	/// 减血
	/// </summary>
	public void BloodLoss(int value = -1)
	{
		// The default -1 costs one heart: with 3 hearts and lives 2, hearts[0] and [1] show full
		// and hearts[2] empty. Every call at zero or below calls GameFailure again.
		lives += value;
		bool player = campType == CampType.玩家;
		for (int i = 0; i < hearts.Count; i++)
		{
			hearts[i].sprite = i < lives ? (player ? gameControl.fullHeart : gameControl.fullHeartHG) : (player ? gameControl.emptyHeart : gameControl.emptyHeartHG);
		}
		if (lives <= 0)
		{
			gameControl.GameFailure(!player);
		}
	}

	/// <summary>
	/// 创建怪物
	/// </summary>
	public void AddMonster(UnitCategory category, int id, int bossID, bool isCall)
	{
		//镜像路线还未生成
		if (route.Count == 0)
		{
			return;
		}
		//本波放大后的数据在gameControl.monsterData中
		MonsterData md = gameControl.monsterData?.ID == id ? gameControl.monsterData : GameData.getSingleData<MonsterData>(id);
		// 喽啰 reads Freak, 精英 reads Elite, anything else Boss; a Freak row {100, 2, n} gives HP 100
		// and speed 2.
		int[] row = category == UnitCategory.喽啰 ? md.Freak : category == UnitCategory.精英 ? md.Elite : md.Boss;
		MonsterProperties mp = new MonsterProperties { HP = row[0], Speed = row[1] };
		MonsterPreset unit = Instantiate(gameControl.monster);
		unit.transform.SetParent(monsterLayer.transform, false);
		unit.transform.position = route[0].position;
		unit.Life = mp.HP;
		unit.speed = mp.Speed;
		unit.CampType = campType;
		// The monster gets this side's route list itself and starts at its first point.
		unit.route = route;
		unit.UnitCategory = category;
		unit.isCall = isCall;
		unit.gameControl = gameControl;
		if (category == UnitCategory.首领)
		{
			// Cleared again when MonsterDeathNumber records a boss kill.
			currentBossExistence = true;
		}
		gameControl.AddMonster(unit);
	}

	public void AddDeBuff(MonsterPreset unit)
	{
		// Multiplies, so a factor of 0.5 halves the speed and repeated calls compound.
		unit.speed *= speedFactor;
	}

	public void MonsterDeathNumber(UnitCategory category, int n)
	{
		deathNumber[(int)category] += n;
		if (category == UnitCategory.首领)
		{
			currentBossExistence = false;
			gameControl.ChangeStrangeState();
		}
	}

	public void RefreshGroundID()
	{
		for (int i = 0; i < battleGridPresets.Count; i++)
		{
			// IDs start at 1, so 0 is free to mean no cell, as PlayerPanel.Call expects from
			// RandomGroundID; FindGround returns null for an unknown ID.
			battleGridPresets[i].latticeID = i + 1;
		}
	}

	public void RefreshCamp(CampType camp)
	{
		campType = camp;
		// Only elements sitting on this side's grid cells take the new camp.
		foreach (var item in battleGridPresets)
		{
			if (item.elementPreset != null)
			{
				item.elementPreset.CampType = camp;
			}
		}
	}

	public BattleGridPreset FindGround(int id)
	{
		return battleGridPresets.Find(a => a.latticeID == id);
	}

	public void AddElement(ElementPreset ep)
	{
		elementPresets.Add(ep);
	}

	public void RemElement(ElementPreset ep)
	{
		elementPresets.Remove(ep);
	}
}

public class PlayerController : BasicsUnitController
{
	public override CampType campType { get; set; } = CampType.玩家;
}

public class ComputerController : BasicsUnitController
{
	public override CampType campType { get; set; } = CampType.电脑;
}
