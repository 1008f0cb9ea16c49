/*
 * Plays matches against a raw TCP client acting as the rival: it connects to the local battle
 * server, queues, and then sends and reads the newline-separated JSON messages the game exchanges,
 * with RPC arguments packed by Args. The game side is driven through its home page and
 * NetworkController, and Until with short sleeps gives the network threads time between frames.
 */
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RangerNet;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
    /// <summary>
    /// Set by Rival, so Send and Receive use the most recent rival connection.
    /// </summary>
    StreamReader reader;
    StreamWriter writer;

    void Send(object message) => writer.WriteLine(JsonConvert.SerializeObject(message));

    /// <summary>
    /// Reads lines until one matches cmd and, if given, rpc, discarding all others; a message that
    /// never comes ends in an IOException after the five-second receive timeout instead of hanging.
    /// </summary>
    JObject Receive(string cmd, string rpc = null)
    {
        while (true)
        {
            var line = JObject.Parse(reader.ReadLine());
            if ((string)line["cmd"] == cmd && (rpc == null || (string)line["rpc"] == rpc)) return line;
        }
    }

    TcpClient Rival()
    {
        var client = new TcpClient("127.0.0.1", Consts.BattlePort) { ReceiveTimeout = 5000 };
        reader = new StreamReader(client.GetStream());
        writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
        Send(new { cmd = "match", userID = "rival", name = "Rival", mode = 1 });
        return client;
    }

    [Fact]
    public void AClientWhoseFirstConnectFailedIsMatchedAfterTheHomePageReloads()
    {
        // With the NetManager object destroyed and the server address unreachable, the first
        // connect on loading the home page fails.
        UnityEngine.Object.Destroy(GameObject.FindGameObjectWithTag("NetManager"));
        GlobalManager.serverIP = "127.0.0.2";
        Load("HomePageScene");
        Frames(2);
        GlobalManager.serverIP = "127.0.0.1";
        // Confirming with the right address reloads the page, and it must connect afresh before
        // queueing.
        Find<PromptPanel>().Confirm();
        Frames(2);
        Find<NetworkController>().QueueUp(0);
        using var client = Rival();
        // The match is made once a GameControl exists; leaving the room then reaches the rival as
        // a left message.
        Until(() => Find<GameControl>() != null, sleep: 5);
        RangerNetwork.LeaveRoom();
        Receive("left");
    }

    [Fact]
    public void MatchedRivalsSeeEachOthersFormationScrollsElementBossAndLivesAndALeaveIsAVictory()
    {
        WriteSave("UserData.json", new UserData { Novice = 2, NoviceCouresPlay = 0, CurrentGameFormation = GameFormation.山型阵, EquiScrollID = new[] { 1, 2, 3, 4 }, EquiScrollNumber = new[] { 1, 0, 2, 0 }, RecordData = new RecordData { Wave = 12 } });
        // A single-player run was continued before this match: the match starts anew and keeps the saved run.
        Continue(12);
        // The continued run, with level 3, must not carry into the match: the game opens at wave 1
        // and level 0, and the saved Wave stays 12.
        GlobalManager.ReplicaModeDataPar.RecordDataPar.Level = 3;
        // The rival queues first and so is the master: its first boss roll arrives before this client's first wave.
        using var client = Rival();
        Load("HomePageScene");
        Frames(2);
        Find<NetworkController>().QueueUp(0);
        Assert.Equal(2, Receive("matched")["players"].Count());
        // RandomMonster with 1 sets the boss roll that later shows as the boss text.
        Send(new { cmd = "rpc", rpc = "RandomMonster", target = 1, args = Args(1) });

        Until(() => Find<GameControl>()?.playerController.battleGridPresets.Count == 30, sleep: 5);
        var gc = Find<GameControl>();
        // The game sends its formation from the save, then its scroll states, IDs and counts.
        var sent = ReadArgs((string)Receive("rpc", "SynchronizationBasicData")["args"]).Cast<GlobRpcData>().ToArray();
        Assert.Equal(GameFormation.山型阵, sent[0].param[0]);
        Assert.Equal(new object[] { new[] { 1, 0, 1, 0 }, new[] { 1, 2, 3, 4 }, new[] { 1, 0, 2, 0 } }, sent[1].param);

        Send(new { cmd = "rpc", rpc = "SynchronizationBasicData", target = 1, args = Args(
            new GlobRpcData { globType = GlobRpcType.同步阵法, param = new object[] { GameFormation.犄角阵 } },
            new GlobRpcData { globType = GlobRpcType.同步卷轴, param = new object[] { new[] { 1, 0, 1, 0 }, new[] { 4, 3, 2, 1 }, new[] { 5, 0, 6, 0 } } }) });
        // The rival's element on grid 7 arrives as a mirror view and shows on the rival's board
        // turned 180 degrees about x.
        Send(new { cmd = "element", target = 1, element = new ElementDataEstablish { UserID = "rival", battleGridID = 7, elementID = 103, ViewCategory = ViewCategory.镜像 } });
        Send(new { cmd = "rpc", rpc = "SynchronousBlood", target = 1, args = Args(-1) });
        var cc = gc.computerController;
        Until(() => FullHearts(cc) == 2, sleep: 5);
        Assert.Equal(("第1波", "0", 12), (gc.waveText.text, gc.gameUIController.playerPanel.level.text, Saved().RecordData.Wave));
        cc.AddMonster(UnitCategory.喽啰, 1, 0, false);
        var unit = gc.monsterPresets.Last();
        (unit.step, unit.transform.position) = (cc.route.Count - 2, cc.route.Last().position);
        Frames(1);
        Assert.True(unit == null);
        Assert.Equal("寒冰领主  ", gc.gameUIController.gemTextBoss.text);
        Assert.StartsWith("00:2", gc.gameUIController.gemTextTime.text);
        Assert.Equal("犄角阵", cc.monsterPath.sprite.name);
        // The rival's formation, 犄角阵, lays its route through the Consts.HornArray cells.
        Assert.Equal(Consts.HornArray.Select(i => cc.battleGridPresets[i].transform), cc.route);
        var element = cc.FindGround(7).elementPreset;
        Assert.Equal((103, 180f), (element.elementID, element.transform.eulerAngles.x));
        var panel = gc.gameUIController.computerPanel;
        Assert.True(panel.gameObject.activeSelf);
        // Slot sprites follow the rival's states {1, 0, 1, 0}, the icons its IDs and the number
        // texts its counts.
        Assert.Equal(new[] { "unlockScroll", "NoUnlockScroll", "unlockScroll", "NoUnlockScroll" }, panel.scrollSlots.Select(s => s.sprite.name));
        Assert.Equal(new[] { "4", "3", "2", "1" }, panel.scrollIcons.Select(s => s.sprite.name));
        Assert.Equal(new[] { "5", "0", "6", "0" }, panel.scrollNumbers.Select(s => s.text));
        Assert.Equal(new[] { "fullHeartHG", "fullHeartHG", "emptyHeartHG" }, cc.hearts.Select(h => h.sprite.name));

        gc.BloodLoss(CampType.玩家);
        // Losing a heart sends the same -1 to the rival.
        Assert.Equal(new object[] { -1 }, ReadArgs((string)Receive("rpc", "SynchronousBlood")["args"]));
        GlobalManager.gameMode = GameMode.大乱斗;
        gc.Create(1, 101, CampType.玩家);
        GlobalManager.gameMode = GameMode.竞技;
        gc.Create(3, 102, CampType.玩家);
        // Receive returns the first element message, so getting ground 3 shows that the element
        // made on ground 1 in 大乱斗 mode was not sent.
        Assert.Equal(3, (int)Receive("element")["element"]["battleGridID"]);
        // The rival leaving ends the match as a victory and saves one box in the 普通精灵宝箱 slot.
        Send(new { cmd = "leave" });
        var end = gc.gameUIController.gameEndPanel;
        Until(() => end.gameObject.activeSelf, sleep: 5);
        Assert.Equal("胜利", end.result.text);
        Assert.Equal(1, Saved().SettlementBoxS[(int)TreasureBoxType.普通精灵宝箱]);
    }
}
