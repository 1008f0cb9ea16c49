/*
 * Runs the battle loop: a spawn state machine in Update, the list of live monsters, the
 * battlefield grids, and helpers for targeting, neighbours, summoning and placing elements.
 * StartGame calls InitData, which resets the wave and sets cms to 获取数据. On the next Update,
 * MonsterCalc advances the wave and LimitData picks or scales that wave's MonsterData row. A boss
 * is rolled at the start of each five-wave block. RushMonsters then spawns on timers until a count
 * limit moves cms to 创建完毕, and IsItStrange decides when the next wave may start. The static wave
 * and callLevel are shared with other code, and networked choices go through RangerNetwork RPCs
 * sent by the master client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RangerNet;
using Newtonsoft.Json;

public class GameControl : MonoBehaviour
{
	/// <summary>
	/// 怪物数据集合
	/// </summary>
	private List<MonsterData> monsterDatas = new List<MonsterData> ();
	/// <summary>
	/// 怪物路径,不同阵法，更改精灵
	/// </summary>
	public List<Sprite> monsterPathSprite = new List<Sprite> ();
	/// <summary>
	/// 创建怪物时间间隔
	/// </summary>
	private float monsterInterVal = 0f;
	/// <summary>
	/// 创建怪物间隔延时
	/// </summary>
	private float monsterDelay = 0f;
	/// <summary>
	/// BOSS id
	/// </summary>
	private int bossID;
	/// <summary>
	/// 波数
	/// </summary>
	public static int wave;
	/// <summary>
	/// 召唤等级
	/// </summary>
	public static int callLevel;
	/// <summary>
	/// 召唤阈值时间
	/// </summary>
	private float callInterval;
	//区分怪物类型创建计数
	/// <summary>
	/// 小怪创建计数
	/// </summary>
	private int freakNumber;
	/// <summary>
	/// 精英怪物计数
	/// </summary>
	private int eliteNumber;
	/// <summary>
	/// boss计数
	/// </summary>
	private int bossNumber;
	/// <summary>
	/// 怪物id
	/// </summary>
	private int monsterID;
	/// <summary>
	/// 波数面板
	/// </summary>
	public Text waveText;
	/// <summary>
	/// 波数面板
	/// </summary>
	public Text textWave;
	/// <summary>
	/// 记录最终波
	/// </summary>
	public int limitWave;
	/// <summary>
	/// 界面控制
	/// </summary>
	public GameUIController gameUIController;
	/// <summary>
	/// 引用电脑相关数据
	/// </summary>
	public ComputerController computerController;
	/// <summary>
	/// 引用玩家相关数据
	/// </summary>
	public PlayerController playerController;
	/// <summary>
	/// 拖拽辅助
	/// </summary>
	public DragGridHelper dragGridHelper;
	/// <summary>
	/// 怪物预设
	/// </summary>
	public MonsterPreset monster;
	/// <summary>
	/// 元素预设
	/// </summary>
	public ElementPreset elementPreset;
	/// <summary>
	/// 格子预设
	/// </summary>
	public BattleGridPreset battleGridPreset;
	public Sprite fullHeart;
	public Sprite emptyHeart;
	public Sprite fullHeartHG;
	public Sprite emptyHeartHG;
	/// <summary>
	/// 怪物创建状态
	/// </summary>
	public CreateMonsterState cms;

	/// <summary>
	/// 变异副本数据更改
	/// </summary>
	public void ChangeStrangeState()
	{
		// Acts only once neither camp still has a boss alive. In networked 大乱斗 on the master
		// client both branches below run: the flag is set locally and the RPC is also sent.
		if (!playerController.currentBossExistence && !computerController.currentBossExistence)
		{
			if (GlobalManager.networkingStatus == NetworkingStatus.单机 || 
				GlobalManager.gameMode == GameMode.大乱斗)
			{
				GlobalManager.IsItStrange = true;
			}
			// In networked play only the master client sends the "IsItStrange" RPC to every
			// target. The flag itself is not set in this branch.
			if (GlobalManager.networkingStatus == NetworkingStatus.联网 && RangerNetwork.IsMasterClient)
			{
				RangerNetwork.SendGlobalRPC("IsItStrange", CustomTarget.All);			
			}
		}
	}

	/// <summary>
	/// 是否是变异
	/// </summary>
	/// <returns></returns>
	public bool IsItStrange()
	{
		// Any wave that is not a multiple of 5 lets the next wave start at once. Waves 5, 10, 15
		// and so on, and wave 0, wait for GlobalManager.IsItStrange. For example, wave 7 gives 7 %
		// 5 = 2, so true; wave 10 returns the flag.
		if (wave % 5 != 0)
		{
			return true;
		}
		return GlobalManager.IsItStrange;
	}
	/// <summary>
	/// 怪物管理集合
	/// </summary>
	public List<MonsterPreset> monsterPresets = new List<MonsterPreset>();
	/// <summary>
	/// Backing buffer that GetCampMonsters clears and refills. Only that method writes to it.
	/// </summary>
	private List<MonsterPreset> currentMonsterPresets = new List<MonsterPreset>();
	/// <summary>
	/// 增加怪物
	/// </summary>
	/// <param name="monster"></param>
	public void AddMonster(MonsterPreset monster)
	{
        // Each added monster gets the next number from this counter, and RemoveMonsters(int) looks
        // monsters up by that id. Nothing in this class resets the counter, so ids keep growing
        // across games.
        monsterID++;
        monster.monsterID = monsterID;
        // GetUnitController returns null for camps other than 玩家 and 电脑, so only those two camps
        // may be passed in here.
        GetUnitController(monster.CampType).AddDeBuff(monster);
        monsterPresets.Add(monster);
		//首领级别不排序
		if (monster.UnitCategory != UnitCategory.首领)
		{
			if (monster.isCall)
			{
				// A summoned non-boss is moved in the transform hierarchy to one less than its own
				// list position. For example, with 4 monsters listed after the add, it gets
				// sibling index 2.
				monster.transform.SetSiblingIndex(monsterPresets.Count - 2);
			}
		}
	}
	/// <summary>
	/// 根据阵营获取当前怪物集合
	/// </summary>
	/// <param name="campType"></param>
	/// <returns></returns>
	private List<MonsterPreset> GetCampMonsters(CampType campType)
	{
		// The same buffer list is reused on every call, so a caller holding the result sees it
		// change on the next call.
		currentMonsterPresets.Clear();
		// In 协作 mode, monsters of the other camp marked isUniversal are included as well as the
		// requested camp's own.
		foreach (var item in monsterPresets)
		{
			if (item.CampType == campType)
			{
				currentMonsterPresets.Add(item);
			}

			//协作模式通用怪物也放入
			else if (GlobalManager.gameMode == GameMode.协作)
			{
				if (item.isUniversal)
				{
					currentMonsterPresets.Add(item);
				}
			}
		}
		return currentMonsterPresets;
	}
	/// <summary>
	/// 怪物销毁时减去数量
	/// </summary>
	/// <param name="monster"></param>
	public void RemoveMonster(MonsterPreset monster)
	{
		// The death is reported to the camp controller even when the monster was no longer in the
		// list.
		if (monsterPresets.Contains(monster))
		{
			monsterPresets.Remove(monster);
		}

        switch (monster.CampType)
        {
            case CampType.玩家:
				playerController.MonsterDeathNumber(monster.UnitCategory, 1);
				break;
            case CampType.电脑:
				computerController.MonsterDeathNumber(monster.UnitCategory, 1);
                break;
        }
	}

	/// <summary>
	/// 波数表现
	/// </summary>
	private void WaveDisplay(bool isZero = false)
	{
		// isZero is only passed by InitData. The reset value is one below the first wave shown,
		// because MonsterCalc calls WaveDisplay() and increments the wave before using it.
		if (isZero)
		{
			wave = 0;
			// When continuing a saved single-player run, the wave counter resumes from the record.
			// The next MonsterCalc then increments it before the wave is used.
			if (GlobalManager.roomMode == RoomMode.单人 && GlobalManager.ReplicaModeDataPar.IsContinuePar)
			{
                RecordData recordDataPar = GlobalManager.ReplicaModeDataPar.RecordDataPar;
                if (recordDataPar != null)
                {
					wave = recordDataPar.Wave; 
				}
			}
		}
		else
		{
			// Each new wave also refreshes the single-player task panel.
			wave++;
			if (GlobalManager.roomMode == RoomMode.单人)
			{
				gameUIController.singleModePanel.TaskRefresh();
			}
		}
        // 协作 mode writes to textWave and every other mode to waveText. Both use text entry "10"
        // formatted with the wave number.
        if (GlobalManager.gameMode == GameMode.协作)
        {
			textWave.text = string.Format(GameData.getText("10"), wave);
		}
		else
		{
			waveText.text = string.Format(GameData.getText("10"), wave);
		}
	}
	/// <summary>
	/// 初始化游戏内所有数据
	/// </summary>
	public void InitData()
	{
		// Reset order matters. The wave is set first, then cms = 获取数据 so the next Update runs
		// MonsterCalc, and finally all tracked monsters are destroyed.
		callLevel = 0;
		//存在召唤数值记录，计时才存入
		if (GlobalManager.roomMode == RoomMode.单人 && GlobalManager.ReplicaModeDataPar.RecordDataPar != null)
		{
			// In single play the summon level is taken from any existing record, even when the run
			// is not marked to continue.
			callLevel = GlobalManager.ReplicaModeDataPar.RecordDataPar.Level;
		}			

		// Time.timeScale is set back to 1 because GameFailure sets it to 0. BattleResult stays
		// true until GameFailure clears it.
		gameDuration = 0f;
		GlobalManager.BattleResult = true;
		Time.timeScale = 1f;
		//战场 波数
		WaveDisplay(true);
		//怪物管理
		cms = CreateMonsterState.获取数据;
		//引用事件类 初始化
		PresetControl.pc.InitData();
		//删除怪物
		RemoveMonsters();

    }

	/// <summary>
	/// 格子管理集合
	/// </summary>
	public List<BattleGridPreset> battleGridPresets = new List<BattleGridPreset>();

	/// <summary>
	/// 获取怪物
	/// </summary>
	/// <param name="campType"></param>
	/// <returns></returns>
	public List<MonsterPreset> GetMonsterCollection(CampType campType, bool Special = false)
	{
		// With Special, the live list of every camp is returned, not the shared camp buffer.
		// Callers must not add or remove items while iterating it.
		if (Special)
		{
			return monsterPresets;
		}
		return GetCampMonsters(campType);
	}

	/// <summary>
	/// 获取怪物控制器
	/// </summary>
	/// <param name="campType"></param>
	/// <returns></returns>
	public BasicsUnitController GetUnitController(CampType campType)
	{
		// Any camp other than 玩家 or 电脑 yields null. AddMonster, GetAround and GetAroundRoad use
		// the result without checking for null.
		switch (campType)
		{
			case CampType.玩家:
				return playerController;
			case CampType.电脑:
				return computerController;
			default:
				return null;
		}
	}
	/// <summary>
	/// 游戏开始
	/// </summary>
	public void StartGame()
	{
		//初始化游戏
		playerController.InitData();
		// Both controllers are initialised before this class's InitData, and the player panel is
		// initialised last.
		computerController.InitData();
		InitData();
		gameUIController.playerPanel.InitData();
	}

	/// <summary>
	/// 随机BOSS
	/// </summary>
	private void RandomBoss()
	{
		// Standalone or 大乱斗 rolls locally. In networked play only the master client rolls and
		// sends the chosen list index to the others, so a non-master client does nothing here.
		List<BossData> bossDatas = GameData.getAllData<BossData>();
        if (GlobalManager.networkingStatus == NetworkingStatus.单机 || 
			GlobalManager.gameMode == GameMode.大乱斗)
        {
			if (bossDatas != null && bossDatas.Count > 0)
			{
				// Range with int bounds excludes the upper bound, so the index runs from 0 to
				// Count-1.
				var bossIndex = UnityEngine.Random.Range(0, bossDatas.Count);
				bossID = bossDatas[bossIndex].ID;
				//BOSS出现提示面板
				gameUIController.gemTextBoss.text = bossDatas[bossIndex].Title + "  ";
                // monsterData is non-null here, because MonsterCalc returns before RandomBoss when
                // it is null.
                gameUIController.bossTime = monsterData.CreateBossTime;
            }
		}
		else
        {
			if (RangerNetwork.IsMasterClient)
			{
				if (bossDatas != null && bossDatas.Count > 0)
				{
					var bossIndex = UnityEngine.Random.Range(0, bossDatas.Count);
					GetBossInformation(bossIndex);
					//发送数据
					RangerNetwork.SendGlobalRPC("RandomMonster", CustomTarget.Othter, bossIndex);
				}
			}
		}
	}

	/// <summary>
	/// Applies a boss chosen by list index. The master calls it directly, and the index must be
	/// within 0..Count-1 of the BossData list.
	/// </summary>
	public void GetBossInformation(int index)
    {
		List<BossData> bossDatas = GameData.getAllData<BossData>();
		if (bossDatas != null && monsterData != null && bossDatas.Count > 0)
		{
			// The index comes in over the network as a position in the boss list, not a boss ID. All
			// clients need the same BossData order for it to resolve to the same boss.
			bossID = bossDatas[index].ID;
			//BOSS出现提示面板
			gameUIController.gemTextBoss.text = bossDatas[index].Title + "  ";
			gameUIController.bossTime = monsterData.CreateBossTime;
		}
	}

	/// <summary>
	/// 怪物创建实际时长
	/// </summary>
	public float gameDuration;

	/// <summary>
	/// 游戏开始
	/// </summary>
	void Start()
	{
        //初始化时获取一次
        monsterDatas = GameData.getAllData<MonsterData>();
	}

	/// <summary>
	/// 游戏更新
	/// </summary>
	void Update()
	{

		// One step of the spawn state machine runs per frame. 获取数据 moves straight to 创建怪物 after
		// MonsterCalc. 空闲状态 does nothing until another method changes cms.
		switch (cms)
		{
			//数据第一次必须获取
			case CreateMonsterState.获取数据:
				MonsterCalc();
				cms = CreateMonsterState.创建怪物;
				break;
			//允许创建状态
			case CreateMonsterState.创建怪物:
				RushMonsters();
				break;
			//创建完毕
			case CreateMonsterState.创建完毕:

				// When the gate opens, the flag is cleared so that the next boss wave must wait
				// for ChangeStrangeState again.
				if (IsItStrange())
				{
					//每次怪物创建完成后再次获取数据
					cms = CreateMonsterState.获取数据;
					GlobalManager.IsItStrange = false;
                }

				break;
			//特殊状态控制
			case CreateMonsterState.空闲状态:
				break;
		}

		//怪物创建实质游戏实时时长
		ChargingLevelPromote();
	}

    /// <summary>
    /// Counts scaled game time whenever spawning is not idle. Because GameFailure sets timeScale to
    /// 0, deltaTime adds nothing after a failure.
    /// </summary>
    void ChargingLevelPromote()
    {
        if (cms != CreateMonsterState.空闲状态)
        {
			gameDuration += Time.deltaTime;
		}

	}

	/// <summary>
	/// The current wave's row. Past the end of the table it is a scaled copy, and null means no row
	/// was found for the wave, which ends the game.
	/// </summary>
	public MonsterData monsterData;

	/// <summary>
	/// 获取怪物
	/// </summary>
	private void MonsterCalc()
	{
		// The per-wave counters and timers restart from zero before the wave number advances.
		freakNumber = 0;
        eliteNumber = 0;
        bossNumber = 0;
        monsterDelay = 0f;
        monsterInterVal = 0f;
        //波数表现
        WaveDisplay();

		//处理wave无限召唤时数据上限
		LimitData();

		// GameFailure moves cms to 空闲状态 and shows the end panel.
		if (monsterData == null)
		{
			//当出现空时代表游戏结束出现动画播放、计时归0、停止游戏
			GameFailure();
			return;
		}

		// Wave 1, 6, 11 and so on open a five-wave block. In single play the map is recorded before
		// the boss roll, so the saved layout is the one from the previous wave.
		if (wave % 5 == 1)
		{
            //召唤一次BOOSS
            //记录前一波数的地图数据
            if (GlobalManager.roomMode == RoomMode.单人)
                GlobalManager.RecordElementPlaceData(playerController);
            RandomBoss();
		}

		// In 协作 mode each wave starts with both sides' collaborationFailed flags cleared.
		if (GlobalManager.gameMode == GameMode.协作)
		{
			playerController.collaborationFailed = false;
			computerController.collaborationFailed = false;
		}

	}

	/// <summary>
	/// 处理wave无限召唤时数据上限
	/// </summary>
	private void LimitData()
    {
		// Up to the table size, the row is looked up by ID equal to the wave and the shared table
		// object is used unscaled. The lookup is by ID, not by list position.
		if (wave <= monsterDatas.Count)
		{
			monsterData = monsterDatas.FirstOrDefault(a => a.ID == wave);
			return;
		}
        else
        {
			// Beyond the table, rows are reused from near its end. For example, with 30 rows,
			// waves 31 to 34 map to IDs 26 to 29, and wave 35 gives 30 - 5 + 0 = 25.
			int rowID = monsterDatas.Count - 5 + (wave % 5);
			// limitWave is the number of waves past the table. For example, with 30 rows, wave 32
			// gives 2.
			limitWave = wave - monsterDatas.Count;
			monsterData = monsterDatas.FirstOrDefault(a => a.ID == rowID);
		}

		if (monsterData == null)
		{
			return;
		}
		//放大的是表行的副本，共享的数据表不变
		monsterData = JsonConvert.DeserializeObject<MonsterData>(JsonConvert.SerializeObject(monsterData));

		// Scale grows by 20% per extra wave. For example, limitWave 1 gives 1.2, so a value of 100
		// becomes 120; limitWave 5 gives 2.0. The int cast truncates, and only element 0 of each
		// array is scaled.
		float n = (1f + (limitWave * 0.2f));
		//处理怪物数据计算
		if (monsterData.Freak.Length != 0)
			monsterData.Freak[0] = (int)(monsterData.Freak[0] * n);
		if (monsterData.Elite.Length != 0)
			monsterData.Elite[0] = (int)(monsterData.Elite[0] * n);
		if (monsterData.Boss.Length != 0)
			monsterData.Boss[0] = (int)(monsterData.Boss[0] * n);

	}

	/// <summary>
	/// 高效创建怪物
	/// </summary>
	private void RushMonsters()
	{

		// Spawning waits CreateDelayTime from the start of the wave, then fires one tick every
		// CreateIntervalTime. For example, with a 2 s delay and 0.5 s interval, the first tick
		// comes about 2.5 s in.
		if (monsterData != null)
		{
			monsterDelay += Time.deltaTime;
			if (monsterDelay >= monsterData.CreateDelayTime)
			{
				monsterInterVal += Time.deltaTime;

				if (monsterInterVal >= monsterData.CreateIntervalTime)
				{
					monsterInterVal = 0;
					//boss创建
					if (monsterData.MonsterType.Contains(2))
					{
						bossNumber++; 
						if (bossNumber <= monsterData.Boss[2])
						{
							CreatingMonsters(UnitCategory.首领, monsterData.ID, bossID);
							// Only the first boss receives the rolled bossID. Later bosses in the
							// same wave are created with 0.
							bossID = 0;
						}
						else
						{
							//达到极限值，停止怪物波计算状态，等待下次波数叠加
							cms = CreateMonsterState.创建完毕;
						}
						return;
					}


					//小怪创建
					if (monsterData.MonsterType.Contains(0))
					{
						// One minion is spawned per tick until the count passes Freak[2]. The tick
						// after that ends the wave.
						freakNumber++;
						if (freakNumber <= monsterData.Freak[2])
						{
							CreatingMonsters(UnitCategory.喽啰, monsterData.ID);
						}
						else
						{
							//达到极限值，停止怪物波计算状态，等待下次波数叠加
							cms = CreateMonsterState.创建完毕;
						}
					}

					//精英怪物 保证在小怪创建的前提下出现精英怪物
					if (monsterData.MonsterType.Contains(1))
					{						
						//获取对应精英怪
						if (monsterData.ElitePoint.Contains(freakNumber))
						{
							eliteNumber++;
							if (eliteNumber <= monsterData.Elite[2])
							{
								CreatingMonsters(UnitCategory.精英, monsterData.ID);
							}
						}
					}

                }
            }
		}
	}

	/// <summary>
	/// 创建怪物
	/// </summary>
	/// <param name="unitCategory"></param>
	/// <param name="id"></param>
	/// <param name="BossID"></param>
	public void CreatingMonsters(UnitCategory unitCategory, int id, int BossID = 0)
	{
		// 单人模式 spawns only on the player side, and 双人模式 spawns the same unit on both sides. A null
		// setting or any other value spawns nothing.
		object numberCategory = GlobalManager.GetReplicaModeData(ModeDataCategory.人数类别);
		if (numberCategory != null)
		{
			switch ((NumberCategory)numberCategory)
			{
				case NumberCategory.单人模式:
					playerController.AddMonster(unitCategory, id, BossID, false);
					break;
				case NumberCategory.双人模式:
					playerController.AddMonster(unitCategory, id, BossID, false);
					computerController.AddMonster(unitCategory, id, BossID, false);
					break;
			}
		}
	}
	/// <summary>
	/// 战场表现
	/// </summary>
	public void FormationDisplay(BasicsUnitController buc, GameObject content, GameFormation gameFormation)
	{
		// Cells are numbered from 1, row by row over w with h inner. If LatticeData[0] is 4, the
		// cell at w=1, h=2 gets n = 1*4 + 2 + 1 = 7. When the controller's list starts empty, list
		// index is latticeID - 1.
		int n = 0;
		for (int w = 0; w < Consts.LatticeData[1]; w++)
		{
			for (int h = 0; h < Consts.LatticeData[0]; h++)
			{
				//装备格子预设件
				n++;
				BattleGridPreset bg = Instantiate(battleGridPreset);
				bg.transform.SetParent(content.transform, false);

				bg.GridDisplay(true);

				bg.latticeID = n;
				bg.hID = h;
				bg.wID = w;
				buc.battleGridPresets.Add(bg);
			}
		}
		// The path sprite is chosen by the formation enum's integer value, so monsterPathSprite
		// must follow the enum order.
		buc.monsterPath.sprite = monsterPathSprite[(int)gameFormation];

		switch (gameFormation)
		{
			case GameFormation.方阵:
				// The Consts arrays hold list indices. Each listed cell is hidden and appended to
				// the route in array order, so the array order is the order the monsters walk.
				foreach (var item in Consts.Matrixs)
				{
					buc.battleGridPresets[item].GridDisplay(false);
					buc.route.Add(buc.battleGridPresets[item].transform);
				}
				break;
			case GameFormation.犄角阵:
				foreach (var item in Consts.HornArray)
				{
					buc.battleGridPresets[item].GridDisplay(false);
					buc.route.Add(buc.battleGridPresets[item].transform);
				}
				break;
			case GameFormation.山型阵:
				foreach (var item in Consts.MountainArray)
				{
					buc.battleGridPresets[item].GridDisplay(false);
					buc.route.Add(buc.battleGridPresets[item].transform);
				}
				break;
		}
	}
	/// <summary>
	/// 战场表现协作模式
	/// </summary>
	public void FormationDisplay()
	{
		// Builds one shared grid under PagodaPublic. The same cell objects are then handed to each
		// controller by index lists. Ground IDs are refreshed after the cells are assigned, and
		// camps are refreshed after the routes are built.
		int n = 0;
		for (int w = 0; w < Consts.CollaborativeLatticeData[1]; w++)
		{
			for (int h = 0; h < Consts.CollaborativeLatticeData[0]; h++)
			{
				n++;
				BattleGridPreset bg = Instantiate(battleGridPreset);
				bg.transform.SetParent(gameUIController.PagodaPublic.transform, false);
				bg.GridDisplay(true);
				bg.latticeID = n;
				bg.hID = h;
				bg.wID = w;
				battleGridPresets.Add(bg);
			}
		}
		foreach (var item in Consts.CollaborativeArray)
        {
			battleGridPresets[item].GridDisplay(false);
		}

		foreach (var item in Consts.CollaborativeEnemy)
        {
			computerController.battleGridPresets.Add(battleGridPresets[item]);
		}
		computerController.RefreshGroundID();

		foreach (var item in Consts.CollaborativePlayer)
		{
			playerController.battleGridPresets.Add(battleGridPresets[item]);
		}
		playerController.RefreshGroundID();

		foreach (var item in Consts.CollaborativeRouteEnemy)
		{
			computerController.route.Add(battleGridPresets[item].transform);
		}
		foreach (var item in Consts.CollaborativeRoutePlayer)
		{
			playerController.route.Add(battleGridPresets[item].transform);
		}
		//刷新扑杀怪物与靶点
		playerController.RefreshCamp(CampType.玩家);
		computerController.RefreshCamp(CampType.电脑);
	}

	/// <summary>
	/// 游戏失败
	/// </summary>
	public void GameFailure(bool isVictory = false)
	{
        // The active end panel works as a guard, so repeated calls after the first have no effect.
        if (!gameUIController.gameEndPanel.gameObject.activeInHierarchy)
        {
			GlobalManager.BattleResult = false;
			//游戏结束——生命耗尽
			Time.timeScale = 0;
			//停止怪物生成
			cms = CreateMonsterState.空闲状态;
			//发送数据结算
			gameUIController.gameEndPanel.Display((int)gameDuration, isVictory);
		}
	}

	/// <summary>
	/// 获取目标
	/// </summary>
	/// <param name="attackStrategy"></param>
	/// <returns></returns>
	public MonsterPreset GetTheMonster(AttackStrategy attackStrategy, CampType campType)
	{
		// If no unit beats the starting thresholds, for example every Life is 0 or less under the
		// strong-enemy rule, the caller gets null.
		MonsterPreset monsterPreset = null;
		//获取阵营腿集合
		List<MonsterPreset> monsterPresets = GetMonsterCollection(campType);
		// The list comes from GetCampMonsters' shared buffer unless no camp matches.
		if (monsterPresets != null && monsterPresets.Count > 0)
		{
			int frontStep = -1;
			//存储攻击间隔
			float best = 0f;
            switch (attackStrategy)
            {
                case AttackStrategy.前排:
                    // Chooses the monster with the highest route step. Among monsters on that
                    // step, it chooses the one closest to its next route point. For example, A at
                    // step 2 and 3 units away, B at step 3 and 5 units away, and C at step 3 and 1
                    // unit away gives C.
                    foreach (var item in monsterPresets)
                    {
                        //若之前记录的路线为小于后者 则攻击路线大的 若相同则判断间隔
                        if (item.step > frontStep)
                        {
                            frontStep = item.step;
                            if (item.step + 1 < item.route.Count)
                            {
                                best = Vector3.Distance(item.transform.position, item.route[item.step + 1].transform.position);
                            }
                            monsterPreset = item;
                        }
                        //路线间隔判断间距
                        if (item.step == frontStep)
                        {
							//防止临界时报错
							frontStep = item.step;
							if (item.step + 1 < item.route.Count)
							{
								float distance = Vector3.Distance(item.transform.position, item.route[item.step + 1].transform.position);
								// After a higher step is found, best holds that unit's distance. Only
								// a strictly smaller distance replaces it, so on an exact tie the
								// earlier unit stays.
								if (distance < best)
								{
									best = distance;
									monsterPreset = item;
								}
							}
                        }

                    }
					break;
                //当没有小怪时的优先攻击强敌
                case AttackStrategy.强敌:
                    foreach (var item in monsterPresets)
                    {
                        // Starting from 0, this picks the highest Life. On a tie the earlier unit
                        // in the list is kept.
                        if (item.Life > best)
                        {
							best = item.Life;
							monsterPreset = item;
                        } 
                    } 
                    break;
                case AttackStrategy.随机:
					// Every monster in the camp list is equally likely.
					monsterPreset = monsterPresets[UnityEngine.Random.Range(0, monsterPresets.Count)]; 
					break;                   
            }
			return monsterPreset;
		}
		return null;
	}

    /// <summary>
    /// Index 0 is always the centre cell's own element, even when that is null. Neighbours follow
    /// with the four side cells and, when corner is true, the four diagonal cells. Only neighbours
    /// that hold an element are added, and each neighbour is found by matching hID and wID in the
    /// camp's grid list.
    /// </summary>
    public List<ElementPreset> GetAround(BattleGridPreset battleGridPreset, CampType campType, bool corner = true)
    {
		List<ElementPreset> elementPresets = new List<ElementPreset>();
		elementPresets.Add(battleGridPreset.elementPreset);

        List<BattleGridPreset> battleGridPresets = GetUnitController(campType).battleGridPresets;
        if (battleGridPresets != null && battleGridPresets.Count > 0)
        {
            foreach (var item in battleGridPresets)
            {
                if ((item.hID == battleGridPreset.hID) && (item.wID == battleGridPreset.wID - 1) && item.elementPreset != null)
                {
                    elementPresets.Add(item.elementPreset);
                }
                if ((item.hID == battleGridPreset.hID) && (item.wID == battleGridPreset.wID + 1) && item.elementPreset != null)
                {
                    elementPresets.Add(item.elementPreset);
                }
                if ((item.hID == battleGridPreset.hID - 1) && (item.wID == battleGridPreset.wID) && item.elementPreset != null)
                {
                    elementPresets.Add(item.elementPreset);
                }
                if ((item.hID == battleGridPreset.hID + 1) && (item.wID == battleGridPreset.wID) && item.elementPreset != null)
                {
                    elementPresets.Add(item.elementPreset);
                }
                if (corner && (item.hID == battleGridPreset.hID - 1) && (item.wID == battleGridPreset.wID + 1) && item.elementPreset != null)
                {
                    elementPresets.Add(item.elementPreset);
                }
                if (corner && (item.hID == battleGridPreset.hID + 1) && (item.wID == battleGridPreset.wID + 1) && item.elementPreset != null)
                {
                    elementPresets.Add(item.elementPreset);
                }
                if (corner && (item.hID == battleGridPreset.hID - 1) && (item.wID == battleGridPreset.wID - 1) && item.elementPreset != null)
                {
                    elementPresets.Add(item.elementPreset);
                }
                if (corner && (item.hID == battleGridPreset.hID + 1) && (item.wID == battleGridPreset.wID - 1) && item.elementPreset != null)
                {
                    elementPresets.Add(item.elementPreset);
                }
            }
        }
        return elementPresets;
	}

	/// <summary>
	/// 召唤随机合成
	/// </summary>
	/// <param name="CallLevel"></param>
	/// <param name="Number"></param>
	/// <returns></returns>
	public List<int> GetCreateCollectionIDS(int CallLevel, int Number)
	{
		// The replica setting chooses between rolled elements and a formula-based sprite. If the
		// setting is null or any other value, the result is null.
		object callCreateCategory = GlobalManager.GetReplicaModeData(ModeDataCategory.召唤类型);
		if (callCreateCategory != null)
		{
			switch ((CallCreateCategory)callCreateCategory)
			{
				case CallCreateCategory.元素创建:
					return RandomElement(CallLevel, Number);
				case CallCreateCategory.精灵创建:
					return CreateSprite();
			}
		}
		return null;
	}

	/// <summary>
	/// 随机元素
	/// </summary>
	/// <param name="CallLevel"></param>
	/// <param name="Number"></param>
	/// <returns></returns>
	public List<int> RandomElement(int CallLevel, int Number)
	{
		//初始化数据
		List<ElementData> elementDatas = GameData.getAllData<ElementData>();
		// For each of Number picks, the code draws an element type from 0 to 5 and a roll from 1
		// to 100. It then adds up the CallLevel table one level at a time and stops at the first
		// level whose running total reaches the roll.
		List<int> idCollections = new List<int>();
			int elementType = 0;
		int level = 0;
		//选择几个水晶
		for (int i = 0; i < Number; i++)
		{
			//水晶的元素属性随机添加
			elementType = UnityEngine.Random.Range(0, 6);
			//rollTheDice 掷骰子
			int rollTheDice = UnityEngine.Random.Range(1, 101);
			//创建概率值
			int probability = 0;
			// For example, with the table {50, 30, 15, 4, 1} and a roll of 70: level 1 totals 50,
			// which is under 70, and level 2 totals 80, so level 2 is chosen. If the five entries
			// sum below the roll, or CallLevel is outside 0 to 7, that pick adds nothing.
			for (int k = 0; k < 5; k++)
			{
				//累计概率
				switch (CallLevel)
				{
                    case 0:
						probability += Consts.ElementCallProbability0[k];
                        break;
					case 1:
						probability += Consts.ElementCallProbability1[k];
						break;
					case 2:
						probability += Consts.ElementCallProbability2[k];
						break;
					case 3:
						probability += Consts.ElementCallProbability3[k];
						break;
					case 4:
						probability += Consts.ElementCallProbability4[k];
						break;
					case 5:
						probability += Consts.ElementCallProbability5[k];
						break;
					case 6:
						probability += Consts.ElementCallProbability6[k];
						break;
					case 7:
						probability += Consts.ElementCallProbability7[k];
						break;
				}
				//等级叠加
				level++;
				if (probability >= rollTheDice)
				{
					idCollections.Add(elementDatas.FirstOrDefault(
					a => a.Level == level && a.Element == 0 && a.ElementSystem.Contains(elementType)).ID);
					level = 0;
					probability = 0;
					break;
				}
			}
		}

		//当出现（3个相同等级元素+某一合成条件保持一致+地图[3个相同等级元素]不满）时，进行合成
		idCollections = DisplayElementsSelected(idCollections);

		return idCollections;
	}

	/// <summary>
	/// 召唤精灵
	/// </summary>
	/// <returns></returns>
	public List<int> CreateSprite()
    {
		// Draws a formula ID from 1 to Count. The result lists the formula's component IDs,
		// followed by the tower ID that GlobalManager.MagicTowerChoiceIds selects for that
		// formula.
		List<FormulaData> FormulaDatas = GameData.getAllData<FormulaData>();

		List<int> idCollections = new List<int>();


		FormulaData fd = GameData.getSingleData<FormulaData>(UnityEngine.Random.Range(0, FormulaDatas.Count) + 1);
		var id = fd.SyntheticMagicTowerID[GlobalManager.MagicTowerChoiceIds[fd.ID - 1]];

		foreach (var item in fd.CompositionFormulaID)
        {
			idCollections.Add(item);
		}
		idCollections.Add(id);

		return idCollections;
	}

	/// <summary>
	/// 赐中低概率跨级元素随机方块
	/// </summary>
	public List<int> DisplayElementsSelected(List<int> eIds)
	{
		//寻找同等级元素
		var elementDatas = GameData.getAllData<ElementData>();
		//跨级元素代表
		var elementIDs = new List<int>();

		// An ID that appears at least twice adds the next-level element of the same first element
		// system. An ID that appears exactly three times also adds the element two levels up. For
		// example, [A, A, B] adds one A+1, because the second A is deduplicated. [A, A, A] adds
		// A+1 and A+2, and four copies add only A+1.
		foreach (var item in eIds)
		{
			var colCount = 0;
			foreach (var other in eIds)
			{
				if (item == other)
				{
					colCount++;
				}
			}
			if (colCount >= 2)
			{
				var itemData = GameData.getSingleData<ElementData>(item);
				var higherData = elementDatas.FirstOrDefault(a => a.Level == (itemData.Level + 1) && a.Element == 0 && a.ElementSystem[0] == itemData.ElementSystem[0]);
				if (higherData != null)
				{
					if (!elementIDs.Contains(higherData.ID))
					{
						elementIDs.Add(higherData.ID);
					}
				}
			}
			if (colCount == 3)
			{			
				var itemData = GameData.getSingleData<ElementData>(item);
				var higherData = elementDatas.FirstOrDefault(a => a.Level == (itemData.Level + 2) && a.Element == 0 && a.ElementSystem[0] == itemData.ElementSystem[0]);
				if (higherData != null)
				{
					if (!elementIDs.Contains(higherData.ID))
					{
						elementIDs.Add(higherData.ID);
					}
				}
			}
		}


		//低概率抛出合成元素
		List<FormulaData> FormulaDatas = GameData.getAllData<FormulaData>();
		List<int> matchedIDs = new List<int>();

		// Each formula checks its components against the summoned IDs, and a match adds that
		// formula's chosen tower ID once.
		foreach (var item in FormulaDatas)
		{
			foreach (var componentID in item.CompositionFormulaID)
			{
				foreach (var id in eIds)
				{
					if (componentID == id)
					{
						if (!matchedIDs.Contains(id))
						{
							matchedIDs.Add(id);
						}
					}
				}
			}
			// A formula counts as complete when every distinct component ID appears among the
			// summoned IDs. matchedIDs holds unique matches, so a formula that repeats a component
			// never completes.
			if (matchedIDs.Count == item.CompositionFormulaID.Length)
			{
				var magicTowerID = item.SyntheticMagicTowerID[GlobalManager.MagicTowerChoiceIds[item.ID - 1]];
				if (!elementIDs.Contains(magicTowerID))
				{
					elementIDs.Add(magicTowerID);
				}
			}
			matchedIDs.Clear();
		}


		// Extra IDs are appended to the caller's list itself, and that same list object is
		// returned.
		if (elementIDs.Count > 0)
		{
			foreach (var item in elementIDs)
			{
				eIds.Add(item);
			}
		}

		return eIds;
	}

	/// <summary>
	/// 集结怪物
	/// </summary>
	/// <param name="vector"></param>
	public void GatheringMonsters(CampType campType, Vector3 vector, int step, bool isBoss = false, bool Special = false)
	{
		// With isBoss, bosses are gathered too; otherwise 首领 units keep moving. Special gathers
		// every camp's monsters.
		List<MonsterPreset> monsterPresets = GetMonsterCollection(campType, Special);
		if (monsterPresets != null && monsterPresets.Count > 0)
		{
			foreach (var item in monsterPresets)
			{
				if (isBoss)
				{
					item.Gathering(vector, step);
				}
				else if (item.UnitCategory != UnitCategory.首领)
				{
					item.Gathering(vector, step);
				}
			}
		}
	}

	/// <summary>
	/// 删除所有的怪物
	/// </summary>
	public void RemoveMonsters()
	{
		// Destroy takes effect at the end of the frame. Clearing the list here keeps destroyed
		// monsters from being targeted. This path does not report deaths to the controllers.
		foreach (var item in monsterPresets)
		{
			Destroy(item.gameObject);
		}
		monsterPresets.Clear();
	}

    /// <summary>
    /// 判断是否是节点
    /// </summary>
    /// <param name="id"></param>
    /// <param name="current"></param>
    /// <param name="route"></param>
    /// <returns></returns>
    public bool IsItnode(int id, int current, List<Transform> route)
    {
		// The first and last route points always count as nodes.
		if (id - 1 < 0 || id + 1 >= route.Count)//当前点在第一个或最后一个
        {
			return true;
		}
        // A point equal to current is never treated as a node, unless it is the first or last point.
        if (current == id)//标识正处于当前位置
        {
			return false;
		}

		Transform previous = route[id - 1];
		Transform next = route[id + 1];

		if (previous == null)
		{
			return true;
		}
		if (next == null)
		{
			return true;
		}

        // A point is a turn when its neighbours differ in both x and y. For example, neighbours at
        // (0,0) and (1,1) give true. Neighbours at (0,0) and (0,2) lie on a straight line and give
        // false.
        if (previous.transform.position.x != next.transform.position.x && previous.transform.position.y != next.transform.position.y)//当0元素和2元素X和Y不相等时  针对两个点的判断
        {
            return true;
        }
        return false;
	}
	/// <summary>
	/// 减血
	/// </summary>
	/// <param name="value"></param>
	public virtual void BloodLoss(CampType campType, int value = -1)
	{
        // In 竞技 mode, a player-side loss is applied and sent to the other clients, while a
        // computer-side loss stays local. In 协作 mode any leak ends the game. Every other mode
        // charges the player whatever the camp.
        switch (GlobalManager.gameMode)
        {
            case GameMode.竞技:
                switch (campType)
                {
                    case CampType.玩家:
						playerController.BloodLoss(value);
						RangerNetwork.SendGlobalRPC("SynchronousBlood", CustomTarget.Othter, value);
						break;
                    case CampType.电脑:
						computerController.BloodLoss(value);
                        break;
                }
                break;
            case GameMode.协作:
				CollaborationFailed();
				break;
            default:
				playerController.BloodLoss(value);
                break;
        }		
	}

	public void CollaborationFailed()
	{
        // Both branches end the game locally. Networked play also sends the "CollaborationFailed"
        // RPC to the other clients.
        if (GlobalManager.networkingStatus == NetworkingStatus.单机)
        {
			GameFailure();
		}
        else
        {
			GameFailure();
			RangerNetwork.SendGlobalRPC("CollaborationFailed", CustomTarget.Othter);

        }
    }

	/// <summary>
	/// 创建模拟元素
	/// </summary>
	/// <param name="battleGridID"></param>
	/// <param name="elementID"></param>
	/// <param name="campType"></param>
	/// <returns></returns>
	public ElementPreset CreateElement(int battleGridID, int elementID, CampType campType = CampType.电脑)
	{
		// The element is set up under the UI root first. It is moved onto the grid only if the
		// grid is found, open, and empty after RemoveDestroy. Otherwise it is returned without
		// being placed.
		ElementPreset element = Instantiate(elementPreset);
		element.transform.SetParent(gameUIController.transform, false);

		element.ElemSetData(elementID, campType);
		element.guic = gameUIController;
		element.gameControl = this;
		element.gameUIController = gameUIController;
		element.computerController = computerController;
		element.InitialDisplay();
		BasicsUnitController buc = GetUnitController(campType);
		if (buc != null)
		{
			BattleGridPreset grid = buc.FindGround(battleGridID);
			if (grid != null && grid.isOpen)
			{
				//存在则打破原本关系，重新连接
				if (grid.elementPreset != null)
				{
					grid.elementPreset.RemoveDestroy();
				}
				//不存在则直接连接
				if (grid.elementPreset == null)
				{
					grid.AddElement(element);
					element.transform.SetParent(grid.transform, false);
					//这种替换不是在服务器中存在的，而是客户端单次存在的，所以并不影响服务器的数据
					if (campType == CampType.电脑 && GlobalManager.gameMode == GameMode.竞技)
					{
						// Flips the computer's element 180 degrees about the x axis.
						element.transform.Rotate(new Vector3(180, 0));
					}
					buc.AddElement(element);
				}
			}
			return element;
		}
		return null;
    }

	/// <summary>
	/// Creation goes through RangerNetwork, not CreateElement, so that the network layer handles
	/// it.
	/// </summary>
	public ElementPreset Create(int battleGridID, int elementID, CampType campType)
    {
		return RangerNetwork.InstantiateElement(battleGridID, elementID, campType);
	}

    public void Destruction(int battleGridID, int elementID, CampType campType, ElementPreset ep = null)
    {
		// Removal is handed to RangerNetwork in the same way.
		RangerNetwork.Destory(battleGridID, elementID, campType, ep);
	}

	/// <summary>
	/// 删除方块元素
	/// </summary>
	/// <param name="campType"></param>
	/// <param name="ep"></param>
	public ElementPreset RemoveGem(int battleGridID, int elementID, CampType campType, ElementPreset ep = null)
	{
		// When ep is given, that element is detached from its controller and grid and the method
		// returns null. Otherwise the element on an open grid with the given ID is detached and
		// returned. Neither path destroys the element object.
		BasicsUnitController buc = GetUnitController(campType);
		if (buc != null)
		{
			//如果存在数据
			if (ep != null)
            {
				buc.RemElement(ep);
                if (ep.battleGridPreset != null)
                {
					ep.battleGridPreset.RemElement();
				}				
				return null;
            }

			BattleGridPreset grid = buc.FindGround(battleGridID);
			if (grid != null && grid.elementPreset != null && grid.isOpen)
			{
				ElementPreset element = grid.elementPreset;
				buc.RemElement(element);
				grid.RemElement();
				return element;
			}
		}
        return null;
	}

	/// <summary>
	/// 元素方块交换
	/// </summary>
	/// <param name="battleGridIDA"></param>
	/// <param name="battleGridIDB"></param>
	/// <param name="campType"></param>
	public void ElementChangePosition(int battleGridIDA, int battleGridIDB, CampType campType, ElementPreset ep = null)
	{
		// The two elements are swapped only when both grids hold one. ep replaces a missing
		// element on A, and a move onto an empty B changes nothing.
		BasicsUnitController buc = GetUnitController(campType);
		if (buc != null)
		{
			BattleGridPreset battleGridPresetA = buc.FindGround(battleGridIDA);
			BattleGridPreset battleGridPresetB = buc.FindGround(battleGridIDB);

			ElementPreset elementPresetA = battleGridPresetA.elementPreset;
			ElementPreset elementPresetB = battleGridPresetB.elementPreset;

			//当发起交换的数据为空时，运用旧的数据。解决当前持有元素向下一寄存器飞速发送的问题
			if (elementPresetA == null && ep != null)
			{
				elementPresetA = ep;
			}


			if (battleGridPresetA != null && battleGridPresetB != null)
			{
				if (elementPresetA != null && elementPresetB != null)
				{
					//清除关系
					battleGridPresetA.RemElement();
					battleGridPresetB.RemElement();
					//重建关系
					battleGridPresetA.AddElement(elementPresetB);
					battleGridPresetB.AddElement(elementPresetA);
				}
			}
		}
	}

	/// <summary>
	/// 删除指定怪物
	/// </summary>
	/// <param name="id"></param>
	public void RemoveMonsters(int id)
	{
		// Unlike RemoveMonster, this does not report a death count. When a boss is removed, its
		// camp's boss flag is cleared so that ChangeStrangeState can open the next boss wave.
		foreach (var item in monsterPresets)
		{
			if (item.monsterID == id)
			{
				//删除物体
				// Removing from the list during foreach is allowed here only because the loop
				// breaks right after.
				monsterPresets.Remove(item);
				//走到终点的首领也不再存在，首领波可以结束
				if (item.UnitCategory == UnitCategory.首领)
				{
					GetUnitController(item.CampType).currentBossExistence = false;
					ChangeStrangeState();
				}
				Destroy(item.gameObject);
				
				break;
			}
		}
	}

    /// <summary>
    /// In 协作 and 竞技 modes, fewer than 5 departures allow a pause. The pause time is measured with
    /// realtimeSinceStartup, which ignores timeScale. Resuming after more than 10 s in a room
    /// leaves the room and ends the game; otherwise the pause state is broadcast.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
		//该功能仅支持协作与竞技
		if (GlobalManager.NumberTemporaryDepartures < 5)
        {
            if (GlobalManager.gameMode == GameMode.协作 || GlobalManager.gameMode == GameMode.竞技)
            {
                if (pauseStatus)
                {
					// The count rises on pause, so the 5th pause still takes this branch. The
					// resume that follows it finds the count at 5 and falls through to the leave
					// path below.
					GlobalManager.NumberTemporaryDepartures++;
					GlobalManager.TimeTemporaryDepartures = Time.realtimeSinceStartup;
				}
                else
                {
					//断线计数
					if ((Time.realtimeSinceStartup - GlobalManager.TimeTemporaryDepartures) > 10)
					{
						//判断网络是否连接
						if (RangerNetwork.room != null)
						{
							//当处于临时退出10秒则断线
							RangerNetwork.LeaveRoom();

							//临时结算
							GameFailure();
							return;
						}
					}
				}
				RangerNetwork.SendGlobalRPC("SendMandatorySuspension", CustomTarget.All, pauseStatus);
				return;
			}
		}        

		//判断网络是否连接
		if (RangerNetwork.room != null)
		{
			// The same path runs for every other mode, for both pause and resume events, whenever
			// a room exists.
			RangerNetwork.LeaveRoom();

			//临时结算
			GameFailure();
		}
	}

	/// <summary>
	/// 组队离开房间
	/// </summary>
	/// <param name="isVictory"></param>
    public void LeaveRoom(bool isVictory, string id)
    {
        // In 大乱斗 only the given player is marked as a loser. In other modes the local game ends
        // with the given result.
        if(GlobalManager.gameMode == GameMode.大乱斗)
        {
			gameUIController.eatChickenPanel.Losers(id);
		}
        else
        {
			GameFailure(isVictory);
		}
    }

	public bool NoticeOrNot()
	{
		// No notice is given in 大乱斗 or in a 单人 room.
		if (GlobalManager.gameMode == GameMode.大乱斗 || GlobalManager.roomMode == RoomMode.单人)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the latticeIDs of the cells that GetAroundRoad finds, in the same order.
	/// </summary>
	public List<int> GetAroundRoadIDs(BattleGridPreset battleGridPreset, CampType campType, bool corner = true)
    {
		List<int> ids = new List<int>();
        List<BattleGridPreset> battleGridPresets = GetAroundRoad(battleGridPreset, campType, corner);
        if (battleGridPresets != null && battleGridPresets.Count > 0)
        {
            foreach (var item in battleGridPresets)
            {
				ids.Add(item.latticeID);
            }
        }
		return ids;
	}

	/// <summary>
	/// Same neighbour pattern as GetAround, but it collects the grid cells whose isOpen is false,
	/// and it does not include the centre cell.
	/// </summary>
	public List<BattleGridPreset> GetAroundRoad(BattleGridPreset battleGridPreset, CampType campType, bool corner = true)
	{
		List<BattleGridPreset> battleGridPresets = new List<BattleGridPreset>();
		List<BattleGridPreset> campGridPresets = GetUnitController(campType).battleGridPresets;
		if (campGridPresets != null && campGridPresets.Count > 0)
		{
			foreach (var item in campGridPresets)
			{
				if ((item.hID == battleGridPreset.hID) && (item.wID == battleGridPreset.wID - 1) && !item.isOpen)
				{
					battleGridPresets.Add(item);
				}
				if ((item.hID == battleGridPreset.hID) && (item.wID == battleGridPreset.wID + 1) && !item.isOpen)
				{
					battleGridPresets.Add(item);
				}
				if ((item.hID == battleGridPreset.hID - 1) && (item.wID == battleGridPreset.wID) && !item.isOpen)
				{
					battleGridPresets.Add(item);
				}
				if ((item.hID == battleGridPreset.hID + 1) && (item.wID == battleGridPreset.wID) && !item.isOpen)
				{
					battleGridPresets.Add(item);
				}
				if (corner && (item.hID == battleGridPreset.hID - 1) && (item.wID == battleGridPreset.wID + 1) && !item.isOpen)
				{
					battleGridPresets.Add(item);
				}
				if (corner && (item.hID == battleGridPreset.hID + 1) && (item.wID == battleGridPreset.wID + 1) && !item.isOpen)
				{
					battleGridPresets.Add(item);
				}
				if (corner && (item.hID == battleGridPreset.hID - 1) && (item.wID == battleGridPreset.wID - 1) && !item.isOpen)
				{
					battleGridPresets.Add(item);
				}
				if (corner && (item.hID == battleGridPreset.hID + 1) && (item.wID == battleGridPreset.wID - 1) && !item.isOpen)
				{
					battleGridPresets.Add(item);
				}
			}
		}
		return battleGridPresets;
	}


	/// <summary>
	/// Counts empty open player cells. Two or more free cells allow a summon. Exactly one free cell
	/// is enough only while the dragged item is 空地. The computer side always returns false.
	/// </summary>
	public bool CallorNot(CampType campType)
    {
		int isCount = 0;
        switch (campType)
        {
            case CampType.玩家:
				foreach (var item in playerController.battleGridPresets)
				{
					if (item.elementPreset == null && item.isOpen)
					{
						isCount++;
					}
				}
				//当拖拽的方块为空地时，留一个空位
				if (isCount == 1 && dragGridHelper.dragDropType == DragDropType.空地)
				{
					return true;
				}
                //至少有一个位置可以放元素
				if (isCount > 1)
				{
					return true;
				}
				break;
            case CampType.电脑:
                break;
        }
		return false;
	}

	/// <summary>
	/// 随机元素位置
	/// </summary>
	public int RandomGroundID(CampType campType)
    {
		// isCount ends up holding the result: the latticeID of a random empty open player cell, or
		// 0 when there is none or for the computer side. Cell IDs from FormationDisplay start at
		// 1, so 0 never names a cell.
		int isCount = 0;
        switch (campType)
        {
            case CampType.玩家:
				List<BattleGridPreset> battleGridPresets = new List<BattleGridPreset>();
				foreach (var item in playerController.battleGridPresets)
				{
					if (item.elementPreset == null && item.isOpen)
					{
						isCount++;
						battleGridPresets.Add(item);
					}
				}
                //随机位置
				if (isCount > 0)
				{
					var i = UnityEngine.Random.Range(0, isCount);
					isCount = battleGridPresets[i].latticeID;
				}
				break;
            case CampType.电脑:
                break;
        }
        return isCount;
    }

	/// <summary>
	/// Draws an element type from 0 to 5 and a level from 1 to 4, because the upper bounds are
	/// exclusive. It returns 0 when no matching base element exists.
	/// </summary>
	public int RandomElementID()
	{
		//初始化数据
		List<ElementData> elementDatas = GameData.getAllData<ElementData>();
		int elementType = 0;
		int level = 0;
		//水晶的元素属性随机添加
		elementType = UnityEngine.Random.Range(0, 6);
        //宝箱随机到1~4级别的元素
        level = UnityEngine.Random.Range(1, 5);
		ElementData elementData = elementDatas.FirstOrDefault(
					a => a.Level == level && a.Element == 0 && a.ElementSystem.Contains(elementType));
        if (elementData != null)
        {
			return elementData.ID; 
        }
		return 0;
	}

	/// <summary>
	/// Moves random items from ids into the result one at a time. n-- undoes the loop's n++, so the
	/// loop runs until ids is empty. The caller's list is emptied, and an empty input gives an
	/// empty result.
	/// </summary>
	public List<int> RandomSort(List<int> ids)
    {
		List<int> sortedIDs = new List<int>();
		int i = 0;
		for (int n = 0; n < ids.Count; n++)
		{
			i = UnityEngine.Random.Range(0, ids.Count);
			sortedIDs.Add(ids[i]);
			ids.Remove(ids[i]);
			n--;
			if (ids.Count == 0)
            {
				return sortedIDs;
			}
		}
		return sortedIDs;
	}

	public bool PlaySound()
	{
        // Sound is on only when the user setting IsSound is exactly 1.
        if (GlobalManager.getUserData().IsSound == 1)
        {
			return true;
		}
        return false;
	}
}
