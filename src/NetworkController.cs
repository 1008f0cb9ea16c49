/*
 * Sets up networking from the home page. Start stores itself in the static networkController,
 * resolves the server address into GlobalManager.serverIP, and makes sure a persistent NetManager
 * exists before setting the player's network identity. QueueUp maps a button index to a game mode
 * and starts matchmaking. EnterGame copies the saved formation and tower choices into
 * GlobalManager, loads GameScene and stamps the opening time.
 */
using RangerNet;
using System;
using System.Net;
using UnityEngine;

public class NetworkController : RangerMonoBehaviour
{
    public GameObject NetManager;
    public HomePageUIController homePageUIController;
    public static NetworkController networkController;
    void Start()
    {
        networkController = this;
        GetServerIp();
        ConnectNetwork();
    }
    //获取服务器IP
    void GetServerIp()
    {
        try
        {
            // The first resolved address is used. If resolution fails, serverIP keeps its previous
            // value.
            GlobalManager.serverIP = Dns.GetHostEntry("battle-host.example").AddressList[0].ToString();
        }
        catch(Exception)
        {
        }
    }
    public void ConnectNetwork()
    {
        RangerNetwork.OffLine = false;
        if (!RangerNetwork.OffLine)
        {
            // The tag lookup lets a second call reuse an existing NetManager, as long as the
            // prefab carries that tag; DontDestroyOnLoad keeps the instance across scene loads.
            if (GameObject.FindGameObjectWithTag("NetManager") == null)
            {
                DontDestroyOnLoad(Instantiate(NetManager));
            }
        }
        // The device's unique identifier serves as the network user ID.
        RangerNetwork.userID = SystemInfo.deviceUniqueIdentifier;
        RangerNetwork.playerName = GlobalManager.GetBriefUser().UserName;
        RangerHandle.isInBattleScene = false;
    }
    public void QueueUp(int id)
    {
        GlobalManager.roomMode = RoomMode.匹配;
        // Ids 0 to 2 select 竞技, 协作 and 大乱斗. Any other id still sets the room mode to 匹配 but starts
        // no match.
        switch (id)
        {
            case 0:
                GlobalManager.gameMode = GameMode.竞技;
                RangerNetwork.StartMatchGame((int)GameMode.竞技);
                break;
            case 1:
                GlobalManager.gameMode = GameMode.协作;
                RangerNetwork.StartMatchGame((int)GameMode.协作);
                break;
            case 2:
                GlobalManager.gameMode = GameMode.大乱斗;
                RangerNetwork.StartMatchGame((int)GameMode.大乱斗);
                break;
        }
    }
    public void EnterGame()
    {
        var data = GlobalManager.getUserData();
        GlobalManager.PlayerGameFormation = data.CurrentGameFormation;
        GlobalManager.MagicTowerChoiceIds = data.MagicTowerChoiceIds;
        GlobalManager.loadSceneLoading("GameScene");
        // This timestamp is shown in GameUIController's label next to the version.
        GlobalManager.OpeningTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }
}
