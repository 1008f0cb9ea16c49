/*
 * Drives single-player battles in GameScene through GameTest's helpers. Each test sets globals
 * first, such as the formation or a continued run, then advances frames of a fixed length and
 * checks the board, the units and the UI panels. Continue has to come before StartGame because the
 * run it records is read by the next game. Half-second frames make spawns and kills fall on
 * predictable frames, and Until covers outcomes whose frame count is not fixed.
 */
using System.Collections.Generic;
using System.Linq;
using RangerNet;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    [Theory]
    [InlineData(GameFormation.方阵)]
    [InlineData(GameFormation.犄角阵)]
    [InlineData(GameFormation.山型阵)]
    public void SinglePlayerStartLaysTheFormationsGridAndARouteFromTopToBottom(GameFormation formation)
    {
        // Set before StartGame so that the first frame lays out this formation.
        GlobalManager.PlayerGameFormation = formation;
        var pc = StartGame().playerController;
        var route = pc.route.Select(t => t.GetComponent<BattleGridPreset>()).ToList();
        Assert.Equal(30, pc.battleGridPresets.Count);
        // Cells are numbered column by column, five to a column: wID 2, hID 3 gives 2 * 5 + 3 + 1
        // = 14, so the 30 cells run from 1 to 30.
        Assert.All(pc.battleGridPresets, g => Assert.Equal(g.wID * 5 + g.hID + 1, g.latticeID));
        // Every route cell is closed and every other cell is open, so the open cells plus the
        // route length make 30.
        Assert.Equal(30 - route.Count, pc.battleGridPresets.Count(g => g.isOpen));
        Assert.All(route, g => Assert.False(g.isOpen));
        // The route enters at column 0 and leaves at column 5, and each step reaches an edge
        // neighbour at a Manhattan distance of exactly 1, so there is no diagonal jump and no
        // standing still.
        Assert.Equal((0, 5), (route[0].wID, route.Last().wID));
        for (int i = 1; i < route.Count; i++)
            Assert.Equal(1, System.Math.Abs(route[i].wID - route[i - 1].wID) + System.Math.Abs(route[i].hID - route[i - 1].hID));
        // The monster path sprite is named after the formation's enum value.
        Assert.Equal(formation.ToString(), pc.monsterPath.sprite.name);
    }

    [Fact]
    public void ContinuingFromTheHomePagePutsTheSavedRunsElementsBackWithTowersByTheCurrentChoice()
    {
        // The saved run is Wave 3 and Level 2, with element 104 on ground 1 and, on ground 3,
        // element 201 of a group whose members are 201 and 202.
        WriteSave("UserData.json", new UserData { MagicTowerChoiceIds = new[] { 1, 0 }, RecordData = new RecordData { Wave = 3, Level = 2, ElementIDs = new List<ElementPlace> {
            new ElementPlace { GroundID = 1, ElementID = 104 }, new ElementPlace { GroundID = 3, ElementID = 201, ElfGroupID = 1, SameGroupIDS = new[] { 201, 202 } } } } });
        Load("HomePageScene");
        (GlobalManager.roomMode, GlobalManager.gameMode) = (RoomMode.匹配, GameMode.竞技);
        Find<CombatPanel>().SingleGame(true, CallCreateCategory.精灵创建);
        Frames(1);
        var gc = Find<GameControl>();
        var pc = gc.playerController;
        Assert.Equal((NetworkingStatus.单机, (GameMode)0, "精灵创建"), (GlobalManager.networkingStatus, GlobalManager.gameMode, gc.gameUIController.playerPanel.summon.text));
        // Ground 3 comes back with 202 rather than the saved 201, following the save's
        // MagicTowerChoiceIds.
        Assert.Equal(new[] { 104, 202 }, pc.elementPresets.Select(e => e.elementID));
        Assert.Equal(new[] { pc.FindGround(1), pc.FindGround(3) }, pc.elementPresets.Select(e => e.battleGridPreset));
        // The wave label is one past the saved Wave of 3, because a continued run resumes after
        // the recorded wave; the level shows the saved 2.
        Assert.Equal("第4波", gc.waveText.text);
        Assert.Equal("2", gc.gameUIController.playerPanel.level.text);
    }

    [Fact]
    public void WavesSpawnFromTheTableAndABossWaveWaitsUntilItsBossIsKilledOrGetsThrough()
    {
        // With half-second frames, the StartGame frame and two more (1.5 s) spawn nothing, and the
        // next frame, at 2 s, brings the first unit.
        var gc = StartGame(.5f);
        Assert.Equal("第1波", gc.waveText.text);
        Frames(2, .5f);
        Assert.Empty(gc.monsterPresets);
        Frames(1, .5f);
        Assert.Equal(new[] { UnitCategory.喽啰 }, gc.monsterPresets.Select(m => m.UnitCategory));
        Frames(4, .5f);
        // Four more frames bring the rest of wave 1 from the table: three 喽啰 with life 3 and one
        // 精英 with life 10.
        Assert.Equal(new[] { UnitCategory.喽啰, UnitCategory.喽啰, UnitCategory.喽啰, UnitCategory.精英 }, gc.monsterPresets.Select(m => m.UnitCategory));
        Assert.Equal(new[] { 3f, 3, 3, 10 }, gc.monsterPresets.Select(m => m.Life));
        Frames(6, .5f);
        Assert.Equal("第2波", gc.waveText.text);

        // Continuing at the end of wave 4 makes the next game open on wave 5, which holds a single
        // 首领 with life 30.
        Continue(4);
        gc = StartGame(.5f);
        var guic = gc.gameUIController;
        Frames(8, .5f);
        var boss = gc.monsterPresets.Single();
        Assert.Equal((UnitCategory.首领, 30f), (boss.UnitCategory, boss.Life));
        Assert.Equal(CreateMonsterState.创建完毕, gc.cms);
        // While the boss lives, the wave stays at 5 even though creation is finished, and the boss
        // text is still empty.
        Assert.Equal(("第5波", ""), (gc.waveText.text, guic.gemTextBoss.text));
        // Six 105 elements on grounds 1, 3, 4, 5, 6 and 8 kill the boss within four frames; the
        // death is counted under the 首领 index and the next wave starts.
        foreach (var id in new[] { 1, 3, 4, 5, 6, 8 }) gc.Create(id, 105, CampType.玩家);
        Frames(4, .5f);
        Assert.True(boss == null);
        Assert.Equal(1, gc.playerController.deathNumber[(int)UnitCategory.首领]);
        Assert.Equal("第6波", gc.waveText.text);
        // The boss text becomes a Title from the BossData table followed by two spaces.
        Assert.Contains(GameData.getAllData<BossData>(), b => b.Title + "  " == guic.gemTextBoss.text);
        Frames(1, .5f);
        Assert.Equal("00:29", guic.gemTextTime.text);

        Continue(4);
        gc = StartGame(.5f);
        Frames(8, .5f);
        boss = gc.monsterPresets.Single();
        (boss.step, boss.transform.position) = (boss.route.Count - 2, boss.route.Last().position);
        Frames(3, .5f);
        Assert.Equal((2, "第6波"), (FullHearts(gc.playerController), gc.waveText.text));
    }

    [Fact]
    public void PastTheTableTheLastFiveRowsCycleScaledByTheWavesPastIt()
    {
        // Continue(10) makes the game open on wave 11, and three half-second frames bring out its
        // last unit with life 7 and speed 120.
        Continue(10);
        var gc = StartGame(.5f);
        Frames(3, .5f);
        Assert.Equal("第11波", gc.waveText.text);
        Assert.Equal((7f, 120f), (gc.monsterPresets.Last().Life, gc.monsterPresets.Last().speed));
        // A run continued at wave 15 is scaled by the five waves past the table, like an unbroken one.
        Continue(14);
        gc = StartGame(.5f);
        Frames(3, .5f);
        Assert.Equal(60f, gc.monsterPresets.Last().Life);
        // Wave 16 uses wave 11's row again: 6 scaled by 2.2, not wave 11's 7 scaled again.
        gc.cms = CreateMonsterState.获取数据;
        Frames(4, .5f);
        Assert.Equal(13f, gc.monsterPresets.Last().Life);
        // The table row still holds 6, so the scaling did not write back into the table data.
        Assert.Equal(6, GameData.getSingleData<MonsterData>(6).Freak[0]);
    }

    [Fact]
    public void SummonFillsFreeCellsFromTheTableAndAFullGridShowsATip()
    {
        var gc = StartGame();
        var panel = gc.gameUIController.playerPanel;
        var pc = gc.playerController;
        // One Call fills between three and six cells, each of them open and each holding an
        // element ID found in the ElementData table.
        panel.Call();
        var filled = pc.battleGridPresets.Where(g => g.elementPreset != null).ToList();
        Assert.InRange(filled.Count, 3, 6);
        Assert.All(filled, g => Assert.True(g.isOpen && GameData.getSingleData<ElementData>(g.elementPreset.elementID) != null));
        Assert.Equal(filled.Count, pc.elementPresets.Count);
        while (gc.CallorNot(CampType.玩家)) panel.Call();
        int count = pc.elementPresets.Count;
        Assert.InRange(count, 21, 22);
        // One more Call adds nothing and instead queues the full-grid tip, which starts moving at
        // once.
        panel.Call();
        Assert.Equal(count, pc.elementPresets.Count);
        Assert.Equal("没有空位了", gc.gameUIController.mess.Single());
        Assert.True(Find<Tips>().isMove);
    }

    [Fact]
    public void ElementsAreCreatedReplacedSwappedAndRemovedThroughGameControl()
    {
        var gc = StartGame();
        var pc = gc.playerController;
        var a = gc.Create(1, 101, CampType.玩家);
        Assert.Same(a, pc.FindGround(1).elementPreset);
        // Element 101 shows sprites 0 and 1; creating 123 on the same ground destroys it and takes
        // its place, so a then compares equal to null.
        Assert.Equal(("0", "1"), (a.icon.sprite.name, a.levelIcon.sprite.name));
        var b = gc.Create(1, 123, CampType.玩家);
        Assert.True(a == null);
        Assert.Equal(("2", "3"), (b.icon.sprite.name, b.levelIcon.sprite.name));
        var c = gc.Create(3, 201, CampType.玩家);
        Assert.Equal(new[] { b, c }, pc.elementPresets);
        // Swapping grounds 1 and 3 swaps the cells' elements and reparents b under ground 3's
        // transform.
        gc.ElementChangePosition(1, 3, CampType.玩家);
        Assert.Equal(new[] { c, b }, new[] { pc.FindGround(1).elementPreset, pc.FindGround(3).elementPreset });
        Assert.Same(pc.FindGround(3).transform, b.transform.parent);
        // Destruction takes a ground and an element ID, clears that cell and drops the element
        // from the list.
        gc.Destruction(3, 123, CampType.玩家);
        Assert.True(b == null);
        Assert.Null(pc.FindGround(3).elementPreset);
        Assert.Equal(new[] { c }, pc.elementPresets);
        // Ground 2 is not a free cell in the default 方阵 formation, so the element is made but has
        // no cell and is not listed.
        var road = gc.Create(2, 101, CampType.玩家);
        Assert.Null(road.battleGridPreset);
        Assert.Null(pc.FindGround(2).elementPreset);
        Assert.Equal(new[] { c }, pc.elementPresets);
    }

    [Fact]
    public void UnitsWalkAndLeakElementsKillAndThreeLeaksEndTheGameWithItsBoxesSaved()
    {
        // From wave 8, two 105 elements on grounds 1 and 3 kill one unit and are then removed, so
        // later units walk the route unopposed.
        Continue(7);
        var gc = StartGame(.5f);
        var pc = gc.playerController;
        var end = gc.gameUIController.gameEndPanel;
        gc.Create(1, 105, CampType.玩家);
        gc.Create(3, 105, CampType.玩家);
        Until(() => pc.deathNumber[0] == 1, .5f);
        gc.Destruction(1, 105, CampType.玩家);
        gc.Destruction(3, 105, CampType.玩家);
        Until(() => gc.monsterPresets.Any(m => m.step > 0), .5f);
        Until(() => FullHearts(pc) < 3, .5f);
        // One leak empties the last heart first, leaving full, full, empty.
        Assert.Equal(new[] { "fullHeart", "fullHeart", "emptyHeart" }, pc.hearts.Select(h => h.sprite.name));
        Assert.False(end.gameObject.activeSelf);
        // The end panel appears only after the third leak, and the death counts stay at the one
        // early kill.
        Until(() => end.gameObject.activeSelf, .5f);
        Assert.Equal(0, FullHearts(pc));
        Assert.Equal(new[] { 1, 0, 0 }, pc.deathNumber);
        // GameFailure(true) fills the panel with the current wave and a time under 20 seconds, and
        // saves one box in slot 0.
        gc.GameFailure(true);
        Assert.Equal(("失败", GameControl.wave.ToString()), (end.result.text, end.wave.text));
        Assert.Matches("^00:[01][0-9]$", end.time.text);
        Assert.Equal(new[] { 1, 0, 0, 0 }, Saved().SettlementBoxS);
        int units = gc.monsterPresets.Count;
        // After the game ends, ten more frames neither spawn nor remove units.
        Frames(10, .5f);
        Assert.Equal(units, gc.monsterPresets.Count);
    }

    [Fact]
    public void TipsQueueAndPlayBackOneAfterAnother()
    {
        var guic = StartGame().gameUIController;
        // A tip that is already queued is not queued twice, so a, a, b leaves only a and b.
        guic.DisplayTips("a");
        guic.DisplayTips("a");
        guic.DisplayTips("b");
        Assert.Equal(new[] { "a", "b" }, guic.mess);
        Frames(1);
        var first = Find<Tips>();
        Assert.Equal("a", first.text.text);
        // A one-second frame plays the first tip out and destroys it; the next frame shows the
        // second tip, and after its second the queue is empty.
        Frames(1, 1);
        Assert.True(first == null);
        Frames(1);
        Assert.Equal("b", Find<Tips>().text.text);
        Frames(1, 1);
        Assert.Null(Find<Tips>());
        Assert.Empty(guic.mess);
    }

    [Fact]
    public void ShortPauseCountsADepartureLongOneLeavesTheRoomAndSurrenderEndsTheGame()
    {
        var end = StartGame().gameUIController.gameEndPanel;
        GlobalManager.gameMode = GameMode.竞技;
        RangerNetwork.room = "room";
        // A quick pause and resume in 竞技 mode counts one temporary departure and keeps the room.
        Host.Run("pause true");
        Host.Run("pause false");
        Assert.Equal(1, GlobalManager.NumberTemporaryDepartures);
        Assert.Equal("room", RangerNetwork.room);
        Assert.False(end.gameObject.activeSelf);
        Host.Run("pause true");
        // Moving the recorded departure time back by 11 makes the pause look 11 longer, so
        // resuming leaves the room and shows a defeat.
        GlobalManager.TimeTemporaryDepartures -= 11;
        Host.Run("pause false");
        Assert.Null(RangerNetwork.room);
        Assert.Equal("失败", end.result.text);

        var guic = StartGame().gameUIController;
        // Surrender only opens the confirm panel; Confirm closes it and ends the game as a defeat.
        guic.Surrender();
        Assert.True(guic.surrenderPanel.gameObject.activeSelf);
        guic.surrenderPanel.Confirm();
        Assert.False(guic.surrenderPanel.gameObject.activeSelf);
        Assert.Equal("失败", guic.gameEndPanel.result.text);
    }
}
