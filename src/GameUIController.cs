/*
 * Runs the battle scene's UI. Awake loads the icon sprite sets. Start plays the music and calls
 * InitInterface, which builds either a networked room or a single-player scene; a continued
 * single-player record also has its saved element placements recreated. Update counts down the
 * boss timer into gemTextTime. Tips are queued in mess and shown one at a time: DisplayTips spawns
 * the first, and CachePlayback uses messId as a read cursor to spawn the next or reset the queue.
 * SceneCreationPlayer packs formation, scroll and bonus data into GlobRpcData packets for the
 * other side, and ExecutionGlobRpcData applies one such packet, building the mirrored enemy
 * formation.
 */
using RangerNet;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class GameUIController : MonoBehaviour
{
    /// <summary>
    /// Queue of tip texts. Entries stay in the list after they are shown; messId marks the next one
    /// to show, and the list is only emptied once every entry has been shown.
    /// </summary>
    public List<string> mess = new List<string>();

    /// <summary>
    /// Records that the expired timer has already been written as 00:00, so that text is set once
    /// rather than every frame.
    /// </summary>
    private bool isTime = false;
	public Text text;
    public Text label;
    public GameControl gameControl;
    public PlayerPanel playerPanel;
    public ComputerPanel computerPanel;
    public EatChickenPanel eatChickenPanel;
    public ElementInformationPanel elementInformationPanel;
    public GameStartPanel gameStartPanel;
    public GameEndPanel gameEndPanel;
    public SurrenderPanel surrenderPanel;
    public ScrollInformationPanel scrollInformationPanel;
    public ExpressionPanel expressionPanel;
    public AbilityReminder abilityReminder;
    public MandatoryStopPanel mandatoryStopPanel;
    public SingleModePanel singleModePanel;
    public Tips tips;
    public GameObject gameBarPanel;
    public Text gemTextBoss;
    public Text gemTextTime;
    public GameObject computerHps;
    public GameObject monsterEnemy;
    public GameObject monsterPlayer;
    public GameObject PagodaEnemy;
    public GameObject PagodaPlayer;
    public GameObject PagodaPublic;
    public GameObject montersLayer;
    public GameObject bulletLayer;
    public GameObject buffDisplayLayer;
    public GameObject elememtPresetLayer;
    public GameObject enemylayer;
    public GameObject playerlayer;
    public GameObject publiclayer;
    public GameObject separateLayer;

    /// <summary>
    /// Seconds left on the boss countdown. It can drop slightly below zero on the last frame, and
    /// CountdownRefresh treats that the same as zero.
    /// </summary>
    public float bossTime;
    public Sprite unlockScroll;
    public Sprite NoUnlockScroll;

    //icon资源数组
    public Sprite[] spriteElement;
    public Sprite[] levelElement;
    public Sprite[] monsterIcon;
    public Sprite[] abilityIcon;
    public Sprite[] skillIcon;
    public Sprite[] bulletIcon;
    public Sprite[] buffIcon;
    public Sprite[] abilityAvailableIcon;//技能栏技能图标有图标颜色，但是怪物有技能图标没有颜色，故现在用的是这种图标
    public Sprite[] monsterSkillIcon;
    public Sprite[] scrollAbilityIcons;
    public Sprite[] expressionIcons;

    /// <summary>
    /// Index in mess of the next tip to spawn. It is 1 while the first tip is on screen and returns
    /// to 0 when the queue is cleared.
    /// </summary>
    public int messId = 0;
    void Awake()
    {
        // The sets load in Awake, and Unity runs every scene Awake before any Start, so panels
        // reading these arrays in Start find them filled.
        spriteElement = Resources.LoadAll<Sprite>("Images/Element");
        levelElement = Resources.LoadAll<Sprite>("Images/Level");
        monsterIcon = Resources.LoadAll<Sprite>("Images/Monster");
        abilityIcon = Resources.LoadAll<Sprite>("Images/Ability");
        skillIcon = Resources.LoadAll<Sprite>("Images/Skill");
        bulletIcon = Resources.LoadAll<Sprite>("Images/Bullet");
        buffIcon = Resources.LoadAll<Sprite>("Images/Buff");
        abilityAvailableIcon = Resources.LoadAll<Sprite>("Images/AbilityAvailable");
        monsterSkillIcon = Resources.LoadAll<Sprite>("Images/MonsterSkillIcon");
        scrollAbilityIcons = Resources.LoadAll<Sprite>("Images/Scroll");
        expressionIcons = Resources.LoadAll<Sprite>("Images/Expression");
    }

    void Start()
    {
        AudioUIController.Instance.PlayMusic(BackgroundMusicCategory.游戏界面, 1f);
        InitInterface();
    }

    //初始化界面
    private void InitInterface()
    {
        singleModePanel.OpenImage(false);
        // Resets the departure counter each time a battle scene opens.
        GlobalManager.NumberTemporaryDepartures = 0;
        // -1 is Unity's SleepTimeout.NeverSleep, so the screen stays on during play.
        Screen.sleepTimeout = -1;
        playerPanel.CallableType();
        // The game is started before either scene branch below lays out formations and layers.
        gameControl.StartGame();
        label.text = GlobalManager.OpeningTime + " " + GlobalManager.Version;
        // Every room mode except single-player is treated as networked.
        if (GlobalManager.roomMode != RoomMode.单人)
        {
            GlobalManager.networkingStatus = NetworkingStatus.联网;
            BattleRoom();
            // The mode data comes back as an object that may be null, so it is cast only after the
            // null check.
            var numberCategory = GlobalManager.GetReplicaModeData(ModeDataCategory.人数类别);
            if(numberCategory != null && (NumberCategory)numberCategory == NumberCategory.双人模式)
            {
                computerPanel.OpenPanel();
            }
        }
        else
        {
            GlobalManager.networkingStatus = NetworkingStatus.单机;
            AloneSceneCreation();
            // Saved placements are restored only when the replica data says this is a continued
            // game and a record exists.
            if(GlobalManager.ReplicaModeDataPar != null && GlobalManager.ReplicaModeDataPar.IsContinuePar)
            {
                RecordData recordData = GlobalManager.ReplicaModeDataPar.RecordDataPar;
                if(recordData != null)
                {
                    foreach(var place in recordData.ElementIDs)
                    {
                        int elementID = place.ElementID;
                        // For an element in a group, the real element is chosen from SameGroupIDS
                        // by the player's tower choice for that group, and ElfGroupID is 1-based.
                        // Example: ElfGroupID 2 with MagicTowerChoiceIds[1] = 0 picks
                        // SameGroupIDS[0]. An ElfGroupID of 0 or an empty group keeps
                        // place.ElementID.
                        if (place.ElfGroupID != 0 && place.SameGroupIDS != null && place.SameGroupIDS.Length != 0)
                        {
                            elementID = place.SameGroupIDS[GlobalManager.MagicTowerChoiceIds[place.ElfGroupID - 1]];
                        }
                        // Each restored element is created on its saved ground cell for the player
                        // camp, and its local position is then set to (60, -60).
                        PresetControl.pc.gc.Create(place.GroundID, elementID,CampType.玩家).transform.localPosition = new Vector3(60,-60);
                    }
                }
            }
        }
    }

    //开始房间游戏
    private void BattleRoom()
    {
        // The local scene is built, and the sync packets are sent, before the client joins the
        // battle scene.
        SceneCreationPlayer();
        RangerNetwork.JoinBattleScene();
    }
    //实时更新时间
    void Update()
    {
        CountdownRefresh();
    }
    //倒计时刷新
    private void CountdownRefresh()
    {
        // Example: with bossTime at 125.7, minute = 125 / 60 = 2 and second = (int)(125.7 - 120) =
        // 5, which shows "02:05".
        if (bossTime > 0)
        {
            bossTime -= Time.deltaTime;
            int minute = (int)(bossTime) / 60;
            int second = (int)(bossTime - minute * 60);
            gemTextTime.text = string.Format("{0:D2}:{1:D2}", minute, second);
            // Clearing the flag while time remains lets a later expiry, after bossTime is raised
            // again, write 00:00 once more.
            if (isTime)
            {
                isTime = false;
            }
        }
        else
        {
            if (!isTime)
            {
                isTime = true;
                gemTextTime.text = "00:00";
            }
        }
    }
    //开启提示
    public void DisplayTips(string s)
    {
        //如果消息队列不为空
        if(mess.Count > 0)
        {
            //且消息队列最后和想要塞入的消息并不一样
            if(mess[mess.Count-1] != s)
            {
                //塞入消息队列
                mess.Add(s);
            }
        }
        else
        {
            // With an empty queue the tip is stored and spawned at once, and messId moves to 1 so
            // CachePlayback continues from the second entry.
            mess.Add(s);
            //创建提示物体
            Tips tipper = Instantiate(tips);
            tipper.transform.SetParent(this.transform, false);
            tipper.tips = s;
            tipper.gameUIController = this;
            tipper.isMove = true;
            messId++;
        }
    }
    /// <summary>
    /// Shows the next queued tip if any remain unshown. Otherwise it empties the queue and resets
    /// the cursor, which is what lets the next DisplayTips spawn a tip straight away rather than
    /// only queue it.
    /// </summary>
    public void CachePlayback()
    {
        if(mess.Count > messId)
        {
            //创建提示物体
            Tips tipper = Instantiate(tips);
            tipper.transform.SetParent(this.transform, false);
            tipper.tips = mess[messId];
            tipper.gameUIController = this;
            tipper.isMove = true;
            messId++;
        }
        else
        {
            // Until this runs, mess stays non-empty, so DisplayTips only appends to it.
            mess.Clear();
            messId = 0;
        }
       
    }

    //投降选项图标
    public void Surrender()
    {
        surrenderPanel.gameObject.SetActive(true);
    }
    //单人场景生成
    public void AloneSceneCreation()
    {
        // Single-player shows only the single-mode panel, and the player formation on PagodaPlayer
        // with the player and separate layers visible.
        singleModePanel.gameObject.SetActive(true);
        singleModePanel.TaskRefresh();
        computerPanel.gameObject.SetActive(false);
        eatChickenPanel.gameObject.SetActive(false);
        gameControl.FormationDisplay(gameControl.playerController,PagodaPlayer,GlobalManager.PlayerGameFormation);
        enemylayer.SetActive(false);
        playerlayer.SetActive(true);
        separateLayer.SetActive(true);
        publiclayer.SetActive(false);
        computerHps.SetActive(false);
        var userData = GlobalManager.getUserData();
        // Without user data the layers are already set, and only the scroll display is skipped.
        if (userData == null)
        {
            return;
        }
        playerPanel.ScrollStateDisplay(userData.EquiScrollState, userData.EquiScrollID, userData.EquiScrollNumber);
    }
    //非主机场景生成
    public void SceneCreation()
    {
        
    }
    //镜像场景生成
    //需要及时两端自动同步
    public void SceneCreationMirror()
    {
        // If the enemy side already has presets, the method returns, so a repeated formation
        // packet cannot build the mirrored formation twice.
        if (gameControl.computerController.battleGridPresets.Count != 0)
        {
            return;
        }
        // Only competitive mode (竞技) places a mirrored rival formation. Co-op (协作) and brawl (大乱斗)
        // do nothing here.
        switch (GlobalManager.gameMode)
        {
            case GameMode.竞技:
                gameControl.FormationDisplay(gameControl.computerController, PagodaEnemy, GlobalManager.RivalGameFormation);
                break;
            case GameMode.协作:
                break;
            case GameMode.大乱斗:
                break;
        }
    }
    //玩家/"主机"场景生成
    public void SceneCreationPlayer()
    {
        // Without user data the method returns before any panel change or network send.
        var userData = GlobalManager.getUserData();
        if (userData == null)
        {
            return;
        }
        playerPanel.ScrollStateDisplay(userData.EquiScrollState, userData.EquiScrollID, userData.EquiScrollNumber);
        eatChickenPanel.gameObject.SetActive(false);
        computerPanel.gameObject.SetActive(true);
        singleModePanel.gameObject.SetActive(false);
        // Three packets go to the other clients in one call: formation, scroll state and bonuses,
        // each built by PackagingGlobRpcData.
        RangerNetwork.SendGlobalRPC("SynchronizationBasicData", CustomTarget.Othter, PackagingGlobRpcData(GlobRpcType.同步阵法), PackagingGlobRpcData(GlobRpcType.同步卷轴), PackagingGlobRpcData(GlobRpcType.同步加成));
        // The modes differ in which layers they show. 竞技 shows the enemy and player layers. 大乱斗
        // swaps the computer panel for the brawl panel and hides the enemy layer. 协作 uses the
        // parameterless FormationDisplay and shows only the public layer.
        switch (GlobalManager.gameMode)
        {
            case GameMode.竞技:
                gameControl.FormationDisplay(gameControl.playerController, PagodaPlayer, GlobalManager.PlayerGameFormation);
                enemylayer.SetActive(true);
                playerlayer.SetActive(true);
                separateLayer.SetActive(true);
                publiclayer.SetActive(false);
                break;
            case GameMode.大乱斗:
                computerPanel.gameObject.SetActive(false);
                eatChickenPanel.gameObject.SetActive(true);
                eatChickenPanel.CreateAvatar();
                gameControl.FormationDisplay(gameControl.playerController, PagodaPlayer, GlobalManager.PlayerGameFormation);
                enemylayer.SetActive(false);
                playerlayer.SetActive(true);
                separateLayer.SetActive(true);
                publiclayer.SetActive(false);
                computerHps.SetActive(false);
                break;
            case GameMode.协作:
                gameControl.FormationDisplay();
                enemylayer.SetActive(false);
                playerlayer.SetActive(false);
                separateLayer.SetActive(false);
                publiclayer.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Builds one sync packet with a type tag and positional params. It returns null when there is
    /// no user data. The index layout here must match the casts in ExecutionGlobRpcData.
    /// </summary>
    private GlobRpcData PackagingGlobRpcData(GlobRpcType globRpcType, params object[] param)
    {

        var userData = GlobalManager.getUserData();
        if (userData == null)
        {
            return null;
        }
        GlobRpcData globRpcData = new GlobRpcData();
        globRpcData.globType = globRpcType;
        switch (globRpcType)
        {
            // The formation packet is [PlayerGameFormation].
            case GlobRpcType.同步阵法:
                globRpcData.param = new object[] { 0 };
                globRpcData.param[0] = GlobalManager.PlayerGameFormation;
                break;
            // The scroll packet is [state, id, number]. The receiver casts each of these to int[].
            case GlobRpcType.同步卷轴:
                globRpcData.param = new object[] { 0, 0, 0 };
                globRpcData.param[0] = userData.EquiScrollState;
                globRpcData.param[1] = userData.EquiScrollID;
                globRpcData.param[2] = userData.EquiScrollNumber;
                break;
            // The bonus packet is [SpiritBonusSet, ground bonus set], which the receiver reads as
            // List<SpiritBonus> and List<GroundBonus>.
            case GlobRpcType.同步加成:
                globRpcData.param = new object[] { 0, 0 };
                globRpcData.param[0] = userData.SpiritBonusSet;
                globRpcData.param[1] = userData.GetGroundBonusSet();
                break;
        }
        return globRpcData;
    }

    /// <summary>
    /// Applies a received packet. A null packet, or one with missing or empty params, is ignored. A
    /// param of another type fails its cast with an InvalidCastException.
    /// </summary>
    public void ExecutionGlobRpcData(GlobRpcData grd)
    {
        if (grd == null || grd.param == null || grd.param.Length == 0)
            return;

        switch (grd.globType)
        {
            case GlobRpcType.同步阵法:
                // The rival formation is stored before SceneCreationMirror runs, because that
                // method reads it from GlobalManager.
                GlobalManager.RivalGameFormation = (GameFormation)grd.param[0];
                PresetControl.pc.guic.SceneCreationMirror();
                break;
            case GlobRpcType.同步卷轴:
                PresetControl.pc.guic.computerPanel.ScrollStateDisplay((int[])grd.param[0], (int[])grd.param[1], (int[])grd.param[2]);
                break;
            case GlobRpcType.同步加成:
                // The received bonus lists replace the global bonus sets outright.
                GlobalManager.SpiritBonusSet = (List<SpiritBonus>)grd.param[0];
                GlobalManager.GroundBonusSet = (List<GroundBonus>)grd.param[1];
                break;
        }
    }
}

/// <summary>
/// A network-serializable packet: globType says how to read the positional param array.
/// </summary>
[Serializable]
public class GlobRpcData
{
    public GlobRpcType globType { get; set; }
    public object[] param { get; set; }
}
