/*
 * Runs the home page. Awake starts the menu music and checks connectivity; when the device is
 * offline or the time API returns 0, it shows a prompt that reloads HomePageScene, and otherwise
 * it calls InitData. InitData loads the sprite sets and, using the server date, decides whether to
 * show the story, sign-in, naming, daily refresh, settlement rewards and novice course. It then
 * selects tab 2 and starts loading ads. Bottom tabs are switched by index across the parallel
 * lists buttonIcons, buttonNames and basePanels. Top sub-panels are switched by buttonMasks, and
 * JumpShop opens tab 0 and scrolls the shop to a section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

public class HomePageUIController : MonoBehaviour
{
    public Image playerIcon;

    public Text playerName;

    public Text playerGold;

    public Text playerDiamonds;

    public Text playerTicket;

    //区分按钮的图片和文字
    public List<GameObject> basePanels = new List<GameObject>();

    public List<Image> buttonIcons = new List<Image>();

    public List<Text> buttonNames = new List<Text>();

    //顶部按钮面板列表
    public List<Image> buttonMasks = new List<Image>();

    public GameObject PreparationPanel;

    public SpritePanel spritePanel;

    public ElementDetailsPanel elementDetailsPanel;

    public ScrollPanel scrollPanel;

    public ScrollPurchasePanel scrollPurchasePanel;

    public FormationPanel formationPanel;

    public PromptPanel promptPanel;

    public TreasureBoxPanel treasureBoxPanel;

    public StoryPanel storyPanel;

    public SignInPanel signInPanel;

    public NameRegistrationPanel nameRegistrationPanel;

    public CombatRewardPanel combatRewardPanel;

    public SettingsPanel settingsPanel;

    public MatchWaitingPanel matchWaitingPanel;

    public SelfBuiltRoomPanel selfBuiltRoomPanel;

    public CombatPanel combatPanel;

    public NovicePanel novicePanel;

    public RankingListPanel rankingListPanel;

    public AdvertisingPanel advertisingPanel;

    public RewardListPanel rewardListPanel;

    public Scrollbar shopScrollbar;

    public Sprite choiceButtonSprite;

    public Sprite unChoiceButtonSprite;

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

    public Sprite[] scrollNotIcons;

    public Sprite[] elementWholeBody;

    public Sprite[] story;

    public Sprite[] treasureBox;

    /// <summary>
    /// Unity runs Awake first, so by the time this executes, JudgeNetworkStatus, and InitData when
    /// the connection is up, have already run.
    /// </summary>
    void Start()
    {
        NetWorkSend.Instance.FanHuiFPB().Close(false);
    }
    //玩家信息展示
    public void PlayerInformationDisplay()
    {
        var userData = GlobalManager.getUserData();
        if (userData == null)
        {
            return;
        }
        // The displayed name comes from the brief user record, not from userData.PlayerName.
        playerName.text = GlobalManager.GetBriefUser().UserName;
        playerGold.text = userData.PlayerGold.ToString();
        playerDiamonds.text = userData.PlayerDiamonds.ToString();
        playerTicket.text = userData.PlayerTicket.ToString();
        //玩家名为空，认为是未初始化的用户，存入表格名
        if (userData.PlayerName == "")
        {
            // An empty stored name is filled from the brief user and saved, so this write happens
            // only until the name is set.
            userData.PlayerName = GlobalManager.GetBriefUser().UserName;
            GlobalManager.saveUserData(userData);
        }
    }

    //判断网络状态
    private void JudgeNetworkStatus()
    {
        //网络不可达，认为掉线
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Confirming reloads the home page, which repeats this check on the fresh scene.
            promptPanel.OpenPanel("提示", "您已掉线，点击确定重连！", "确定", delegate { GlobalManager.loadSceneLoading("HomePageScene"); }, FontStyle.Normal, TextAnchor.MiddleCenter);
        }
        else
        {
            //如果接口返回值为0也视为异常
            if (ApiManager.AcquisitionTime() == 0)
            {
                // A time of 0 is treated as lost connection, the same as no reachability.
                promptPanel.OpenPanel("提示", "您已掉线，点击确定重连！", "确定", delegate { GlobalManager.loadSceneLoading("HomePageScene"); }, FontStyle.Normal, TextAnchor.MiddleCenter);
            }
            else
            {
                InitData();
            }
        }
    }

    //初始化数据
    private void InitData()
    {
        // This runs before the user data is read below.
        GlobalManager.DataModificationReplacement();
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
        scrollNotIcons = Resources.LoadAll<Sprite>("Images/AshScroll");
        elementWholeBody = Resources.LoadAll<Sprite>("Images/ElementWholeBody");
        story = Resources.LoadAll<Sprite>("Images/Story");
        treasureBox = Resources.LoadAll<Sprite>("Images/TreasureBox");
        var userData = GlobalManager.getUserData();
        if (userData != null)
        {
            userData.RefreshUnlockData();
            //获取当前时间
            var time = ApiManager.AcquisitionTime();
            //剧情章节为1时，展示剧情界面
            if (userData.Novice == 1)
            {
                storyPanel.gameObject.SetActive(true);
                storyPanel.Click();
            }
            else
            {
                //如果签到时间小于当前时间，每天只能签到一次
                if (userData.SignInTime < time)
                {
                    signInPanel.OpenPanel();
                }
            }

            //注册用户名为空时打开命名界面
            if (GlobalManager.GetBriefUser().UserName == "")
            {
                nameRegistrationPanel.gameObject.SetActive(true);
            }

            //检查刷新
            if (userData.CheckTime < time)
            {
                    // CheckTime is set to today, so the daily refresh runs once per day.
                    userData.DailyRefreshData();
                    userData.CheckTime = time;
            }

            //检测结算数据
            if (userData.SettlementBoxS.Count(x => x != 0) > 0)
            {
                OpenRewardPanel(userData.SettlementBoxS);
                userData.SettlementBoxS = new int[4];
                GlobalManager.saveUserData(userData);
            }
            // The novice course opens only while its flag is 1 and it is not already marked as in
            // progress in GlobalManager.
            if (userData.NoviceCouresPlay == 1 && !GlobalManager.NoviceCourse)
            {
                novicePanel.gameObject.SetActive(true);
                novicePanel.Click();
            }
            // ParseExact throws unless the value is exactly eight yyyyMMdd digits.
            GlobalManager.welfareTime = DateTime.ParseExact(time.ToString(), "yyyyMMdd", null);
        }
        // Tab 2 is the default when the page opens. It is called directly, so no click sound
        // plays.
        InterfaceDisplay(2);
        //初始化数据
        GlobalManager.InitScrollData();
        GlobalManager.InitSpriteData();
        PlayerInformationDisplay();
        combatRewardPanel.InitialCreation();
        //开始加载广告
        AdvertisementController.ADC.LoadAdvertisementDisplay(AdvertisingCategory.战斗广告, Advertising);
        RangerHandle.ClearCache();
    }


    //广告显示
    private void Advertising()
    {
        //展示模式按钮-广告组件
        foreach (var modeCombat in combatPanel.modes)
        {
            if (modeCombat != null)
            {
                modeCombat.AdsButtonDisplay();
            }
        }
    }

    void Awake()
    {
        AudioUIController.Instance.PlayMusic(BackgroundMusicCategory.开始界面, 0.7f);
        JudgeNetworkStatus();
    }

    /// <summary>
    /// 点击按钮后界面展示
    /// 根据要展示的主体面板/底板传入id值(共4个值0 1 2 3 4)
    /// </summary>
    private void InterfaceDisplay(int id)
    {
        foreach (var item in buttonIcons)
        {
            // Every tab is first reset to the 191x196 unselected look. The chosen tab is then
            // widened to 286x196 and its label tinted (179, 115, 27)/255.
            item.GetComponent<RectTransform>().sizeDelta = new Vector2(191, 196);
            item.sprite = unChoiceButtonSprite;
        }

        foreach (var item in buttonNames)
        {
            item.color = Color.white;
        }
        //点击图标大小发生变化，图标发生变化
        buttonIcons[id].GetComponent<RectTransform>().sizeDelta = new Vector2(286, 196);
        buttonIcons[id].sprite = choiceButtonSprite;
        //根据要展示的主体面板,文字进行修改
        buttonNames[id].color = new Color(179 / 255f, 115 / 255f, 27 / 255f);
        //将所有面板全部关闭，所点击的面板显示
        foreach (var item in basePanels)
        {
            item.gameObject.SetActive(false);
        }
        basePanels[id].gameObject.SetActive(true);
        // Only tabs 1 (scroll and sprite status) and 3 (ranking list) refresh their content when
        // opened.
        switch (id)
        {
            case 1:
                scrollPanel.RefreshStatus();
                spritePanel.RefreshStatus();
                break;
            case 3:
                rankingListPanel.OpenPanel();
                break;
        }
    }

    //点击按钮切换界面
    public void ButtonClickDisplay(int id)
    {
        AudioUIController.Instance.PlaySoundEffect(SoundEffectType.button);
        InterfaceDisplay(id);
    }
    //精灵界面/卷轴界面/阵法界面面板切换
    public void UpperButtonClickDisplay(int id)
    {
        // Every mask is shown, then the one at id is hidden. An id outside 0 to 2 leaves all three
        // sub-panels hidden.
        foreach (var item in buttonMasks)
        {
            item.gameObject.SetActive(true);
        }
        buttonMasks[id].gameObject.SetActive(false);
        spritePanel.gameObject.SetActive(false);
        scrollPanel.gameObject.SetActive(false);
        formationPanel.gameObject.SetActive(false);
        switch (id)
        {
            case 0:
                spritePanel.gameObject.SetActive(true);
                break;
            case 1:
                scrollPanel.gameObject.SetActive(true);
                break;
            case 2:
                formationPanel.gameObject.SetActive(true);
                break;
        }
        AudioUIController.Instance.PlaySoundEffect(SoundEffectType.button);
    }
    //打开结算宝箱界面
    public void OpenRewardPanel(int[] counts)
    {
        TreasureBoxType[] treasureBoxTypes = new[] { TreasureBoxType.普通卷轴宝箱, TreasureBoxType.豪华卷轴宝箱, TreasureBoxType.普通精灵宝箱, TreasureBoxType.豪华精灵宝箱 };
        treasureBoxPanel.OpenMorePanel(treasureBoxTypes, new int[] {
        counts[0],
        counts[1],
        counts[2],
        counts[3]
        });
    }
    //关联商店界面
    public void JumpShop(int st)
    {
        AudioUIController.Instance.PlaySoundEffect(SoundEffectType.button);
        InterfaceDisplay(0);
        switch ((ShopPointType)st)
        {
            case ShopPointType.钻石:
                shopScrollbar.value = 1;
                break;
            case ShopPointType.金币:
                shopScrollbar.value = 0.6f;
                break;
            case ShopPointType.精灵宝箱:
                shopScrollbar.value = 0.4f;
                break;
            case ShopPointType.卷轴宝箱:
                shopScrollbar.value = 0.15f;
                break;
            case ShopPointType.月卡:
                shopScrollbar.value = 0;
                break;
            case ShopPointType.奖章:
                shopScrollbar.value = 0;
                break;
            case ShopPointType.点券:
                shopScrollbar.value = 1;
                break;
        }
    }

}
