/*
 * Exercises the battle rules of the game controller returned by StartGame: target picking,
 * neighbour lookup, element draws and selection, route nodes, summon limits, lives and queued
 * network messages. Most tests build a fresh game and then assert on what the controller returns
 * or on the hearts left. Several tests write static GlobalManager fields before StartGame, so
 * those settings are already in place when the game starts and also carry into later calls.
 */
using System.Collections.Generic;
using System.Linq;
using RangerNet;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void TargetIsTheFrontUnitTheStrongestOrARandomOne()
    {
        var gc = StartGame();
        var route = gc.playerController.route;
        Assert.Null(gc.GetTheMonster(AttackStrategy.前排, CampType.玩家));
        for (int i = 0; i < 3; i++) gc.CreatingMonsters(UnitCategory.喽啰, 1);
        var u = gc.monsterPresets.ToArray();
        // Before any step or position is changed, the first monster created counts as the front
        // one.
        Assert.Same(u[0], gc.GetTheMonster(AttackStrategy.前排, CampType.玩家));
        (u[0].step, u[0].Life, u[0].transform.position) = (1, 5, route[1].position);
        (u[1].step, u[1].Life, u[1].transform.position) = (1, 3, route[1].position + new Vector3(0, -50));
        u[2].Life = 9;
        Assert.Same(u[1], gc.GetTheMonster(AttackStrategy.前排, CampType.玩家));
        // Ranking here follows Life alone, so u[2] with 9 beats 5 and 3 regardless of position.
        Assert.Same(u[2], gc.GetTheMonster(AttackStrategy.强敌, CampType.玩家));
        // Thirty random picks must reach all three monsters; comparing with u also needs u to be
        // in monsterID order.
        Assert.Equal(u, Enumerable.Range(0, 30).Select(_ => gc.GetTheMonster(AttackStrategy.随机, CampType.玩家)).Distinct().OrderBy(m => m.monsterID));
        // The computer camp has no monsters, so the lookup yields null.
        Assert.Null(gc.GetTheMonster(AttackStrategy.前排, CampType.电脑));
    }

    [Fact]
    public void AroundFindsNeighbourElementsAndRoadCellsWithAndWithoutCorners()
    {
        var gc = StartGame();
        var grids = gc.playerController.battleGridPresets;
        // Elements are keyed by i, the index used on grids, but created at i + 1.
        var e = new[] { 15, 16, 17, 20, 22, 25, 26, 27 }.ToDictionary(i => i, i => gc.CreateElement(i + 1, 101, CampType.玩家));
        // With corners, the result starts with null for the empty cell, then holds all eight
        // surrounding elements in key order.
        Assert.Equal(new ElementPreset[] { null }.Concat(e.Values), gc.GetAround(grids[21], CampType.玩家));
        Assert.Equal(new[] { null, e[16], e[20], e[22], e[26] }, gc.GetAround(grids[21], CampType.玩家, false));
        // Results for cells 7 and 17 are concatenated, so the shared road IDs 12, 13 and 14 appear
        // twice.
        Assert.Equal(new[] { 2, 7, 12, 13, 14, 12, 13, 14, 19, 24 }, new[] { 7, 17 }.SelectMany(i => gc.GetAroundRoadIDs(grids[i], CampType.玩家)));
        Assert.Equal(new[] { 7, 13, 13, 19 }, new[] { 7, 17 }.SelectMany(i => gc.GetAroundRoadIDs(grids[i], CampType.玩家, false)));
    }

    [Fact]
    public void SummonLevelsDrawCrystalLevelsByTheirChances()
    {
        var gc = StartGame();
        for (int callLevel = 0; callLevel < 8; callLevel++)
        {
            // Reflection reads the static arrays ElementCallProbability0 to
            // ElementCallProbability7, one chance per crystal level.
            var chances = (int[])typeof(Consts).GetField("ElementCallProbability" + callLevel).GetValue(null);
            var levels = Enumerable.Range(0, 700).SelectMany(_ => gc.RandomElement(callLevel, 3).Take(3))
                .Select(id => GameData.getSingleData<ElementData>(id)).ToList();
            Assert.All(levels, d => Assert.Equal(0, d.Element));
            for (int level = 1; level <= 5; level++)
            {
                int p = chances[level - 1];
                // 700 draws of 3 give 2100 elements, so a chance p expects about p * 21 hits, give
                // or take 84. For p = 30 that is 546 to 714; for p = 0 the upper bound is 0, so
                // none may appear.
                Assert.InRange(levels.Count(d => d.Level == level), (p - 4) * 21, p == 0 ? 0 : (p + 4) * 21);
            }
        }
        // Call level 8 is past the last array and yields no elements.
        Assert.Empty(gc.RandomElement(8, 3));
    }

    [Fact]
    public void SelectionAddsNextLevelsForPairsAndTriplesAndTheChosenTowerForAFormula()
    {
        var gc = StartGame();
        GlobalManager.MagicTowerChoiceIds = new[] { 1, 0 };
        Assert.Equal(new[] { 102, 102, 103 }, gc.DisplayElementsSelected(new List<int> { 102, 102 }));
        // A triple gains the next two levels, while a pair gains only one.
        Assert.Equal(new[] { 111, 111, 111, 112, 113 }, gc.DisplayElementsSelected(new List<int> { 111, 111, 111 }));
        // A pair of 105 gains nothing.
        Assert.Equal(new[] { 105, 105 }, gc.DisplayElementsSelected(new List<int> { 105, 105 }));
        // These three together append 202, the formula result for the chosen towers.
        Assert.Equal(new[] { 131, 101, 111, 202 }, gc.DisplayElementsSelected(new List<int> { 131, 101, 111 }));
    }

    [Fact]
    public void SpriteSummonGivesAFormulaWithTheChosenTower()
    {
        GlobalManager.ReplicaModeDataPar.CallCreateCategoryPar = CallCreateCategory.精灵创建;
        GlobalManager.MagicTowerChoiceIds = new[] { 1, 0 };
        var gc = StartGame();
        Assert.Equal("精灵创建", gc.gameUIController.playerPanel.summon.text);
        // Twenty draws of three IDs must produce only these two distinct sets.
        var drawn = Enumerable.Range(0, 20).Select(_ => string.Join(",", gc.GetCreateCollectionIDS(0, 3))).Distinct().OrderBy(s => s);
        Assert.Equal(new[] { "101,111,202", "121,131,203" }, drawn);
    }

    [Fact]
    public void RouteNodesAreItsEndsAndTurns()
    {
        var gc = StartGame();
        var route = gc.playerController.route;
        // Passing -1 marks only indices 0, 2, 4 and 7 as nodes on this route.
        Assert.Equal(new[] { true, false, true, false, true, false, false, true }, route.Select((_, i) => gc.IsItnode(i, -1, route)));
        Assert.False(gc.IsItnode(2, 2, route));
        Assert.True(gc.IsItnode(0, 0, route));
        // A null first entry still lets index 1 count as a node.
        Assert.True(gc.IsItnode(1, -1, new List<Transform> { null, route[1], route[2] }));
    }

    [Fact]
    public void FullGridRefusesSummonsUnlessOneCellIsLeftWhileDraggingGround()
    {
        var gc = StartGame();
        var open = gc.playerController.battleGridPresets.Where(g => g.isOpen).ToList();
        // 200 draws must touch every open cell and nothing else.
        Assert.Equal(open.Select(g => g.latticeID), Enumerable.Range(0, 200).Select(_ => gc.RandomGroundID(CampType.玩家)).Distinct().OrderBy(i => i));
        foreach (var g in open.Skip(1)) gc.CreateElement(g.latticeID, 101, CampType.玩家);
        // Summoning is refused once a single open cell is left.
        Assert.False(gc.CallorNot(CampType.玩家));
        Assert.Equal(open[0].latticeID, gc.RandomGroundID(CampType.玩家));
        gc.dragGridHelper.dragDropType = DragDropType.空地;
        // While the drag type is 空地, that last cell still allows a summon.
        Assert.True(gc.CallorNot(CampType.玩家));
        gc.CreateElement(open[0].latticeID, 101, CampType.玩家);
        Assert.False(gc.CallorNot(CampType.玩家));
        // With no open cell left, the random ground ID is 0.
        Assert.Equal(0, gc.RandomGroundID(CampType.玩家));
    }

    [Fact]
    public void RandomSortDrawsEveryIdOnceAndEmptiesTheInput()
    {
        var gc = StartGame();
        var ids = Enumerable.Range(1, 10).ToList();
        // RandomSort drains the list it is given, so the caller's list ends empty.
        var sorted = gc.RandomSort(ids);
        Assert.Empty(ids);
        Assert.Equal(Enumerable.Range(1, 10), sorted.OrderBy(i => i));
        Assert.NotEqual(Enumerable.Range(1, 10), sorted);
    }

    [Fact]
    public void LeaksCostLivesByGameMode()
    {
        var gc = StartGame();
        var end = gc.gameUIController.gameEndPanel;
        gc.BloodLoss(CampType.电脑);
        // In the default mode a leak on the computer side takes a heart from the player.
        Assert.Equal((2, 3), (FullHearts(gc.playerController), FullHearts(gc.computerController)));
        GlobalManager.gameMode = GameMode.竞技;
        gc.BloodLoss(CampType.玩家);
        for (int i = 0; i < 3; i++) gc.BloodLoss(CampType.电脑);
        // In 竞技 each leak costs the camp's own heart, and the computer hitting 0 puts 胜利 on the
        // end panel.
        Assert.Equal((1, 0), (FullHearts(gc.playerController), FullHearts(gc.computerController)));
        Assert.Equal("胜利", end.result.text);

        GlobalManager.gameMode = GameMode.协作;
        gc = StartGame();
        gc.BloodLoss(CampType.玩家);
        // In 协作 a player leak leaves all 3 hearts, yet the panel still reads 失败.
        Assert.Equal(3, FullHearts(gc.playerController));
        Assert.Equal("失败", gc.gameUIController.gameEndPanel.result.text);
    }

    [Fact]
    public void BattleMessagesWaitForTheBattleSceneAndClearCacheDropsThem()
    {
        var cc = StartGame().computerController;
        GlobalManager.gameMode = GameMode.竞技;
        var blood = new RangerMessage { cmd = "rpc", rpc = "SynchronousBlood", args = Args(-1) };
        RangerHandle.Handle(blood);
        // The message is held until the battle scene is joined.
        Assert.Equal(3, FullHearts(cc));
        RangerNetwork.JoinBattleScene();
        Assert.Equal(2, FullHearts(cc));
        RangerHandle.isInBattleScene = false;
        // Rejoining after resetting the flag does not apply it again.
        RangerNetwork.JoinBattleScene();
        RangerHandle.isInBattleScene = false;
        RangerHandle.Handle(blood);
        // ClearCache drops the message queued just before, so joining again leaves the hearts at
        // 2.
        RangerHandle.ClearCache();
        RangerNetwork.JoinBattleScene();
        Assert.Equal(2, FullHearts(cc));
    }

    [Fact]
    public void ReplicaModeDataFollowsTheRoomAndTheMode()
    {
        GlobalManager.ReplicaModeDataPar.NumberCategoryPar = NumberCategory.双人模式;
        Assert.Equal(NumberCategory.双人模式, GlobalManager.GetReplicaModeData(ModeDataCategory.人数类别));
        GlobalManager.roomMode = RoomMode.匹配;
        GlobalManager.gameMode = GameMode.大乱斗;
        // A matched room in 大乱斗 reports 单人模式 whatever value was stored.
        Assert.Equal(NumberCategory.单人模式, GlobalManager.GetReplicaModeData(ModeDataCategory.人数类别));
    }
}
