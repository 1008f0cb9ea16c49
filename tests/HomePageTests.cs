/*
 * Checks the home page against the save file on disk. Each test writes UserData.json or leaves it
 * out, loads HomePageScene, then reads both the panels and what the page wrote back through Saved.
 * Loading the scene again stands for a later visit, while the in-memory data from
 * GlobalManager.getUserData carries over the reload.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HomePageTests : GameTest
{
    static HomePageUIController Home => Find<HomePageUIController>();
    /// <summary>
    /// Today's date as one eight-digit number in year, month, day order, the form in which
    /// SignInTime and CheckTime are saved.
    /// </summary>
    static int Today => int.Parse(DateTime.Now.ToString("yyyyMMdd"));

    [Fact]
    public void NewPlayerGetsStoryNameAndCombatTabWithAdsThenSignsInNextVisit()
    {
        Load("HomePageScene");
        var home = Home;
        Assert.True(home.storyPanel.gameObject.activeSelf);
        Assert.Equal("0", home.storyPanel.image.sprite.name);
        Assert.True(home.nameRegistrationPanel.gameObject.activeSelf);
        // With no save, base panel 2 is the one open and every mode shows its ads button.
        Assert.Equal(new[] { false, false, true, false }, home.basePanels.Select(p => p.activeSelf));
        Assert.All(home.combatPanel.modes, m => Assert.True(m.adsButton.activeSelf));
        // Three clicks page through the story and close it, and the save then records Novice as 2.
        for (int i = 0; i < 3; i++) home.storyPanel.Click();
        Assert.False(home.storyPanel.gameObject.activeSelf);
        Assert.Equal(2, Saved().Novice);

        // The second visit asks for a sign-in; signing in saves today's number, so a third visit
        // on the same day skips the panel.
        Load("HomePageScene");
        Assert.True(Home.signInPanel.gameObject.activeSelf);
        Home.signInPanel.SignIn();
        Assert.Equal(Today, Saved().SignInTime);
        Load("HomePageScene");
        Assert.False(Home.signInPanel.gameObject.activeSelf);
    }

    [Fact]
    public void ReturningPlayerSeesTheSaveOpensItsBoxesAndRefreshesOncePerDay()
    {
        WriteSave("BriefUser.json", new BriefUser { UserName = "Ranger" });
        // SignInTime is today while CheckTime is a day long past, so the load resets AdsNumber but
        // shows no sign-in.
        WriteSave("UserData.json", new UserData { Novice = 2, NoviceCouresPlay = 0, PlayerGold = 120, PlayerDiamonds = 30, PlayerTicket = 5, SignInTime = Today, CheckTime = 20000101, AdsNumber = 3, SettlementBoxS = new[] { 2, 0, 1, 0 } });
        Load("HomePageScene");
        var home = Home;
        Assert.Equal(new[] { "Ranger", "120", "30", "5" }, new[] { home.playerName, home.playerGold, home.playerDiamonds, home.playerTicket }.Select(t => t.text));
        // Only nonzero box counts are listed, one per line: 2 of slot 0 and 1 of slot 2.
        Assert.Equal("普通卷轴宝箱 x2\n普通精灵宝箱 x1", home.treasureBoxPanel.content.text);
        Assert.True(home.combatPanel.modes[0].adsButton.activeSelf);
        var saved = Saved();
        // Showing the boxes opens them: the saved counts drop to zero, the name is copied from
        // BriefUser, AdsNumber goes to 0 and CheckTime to today.
        Assert.Equal(new int[4], saved.SettlementBoxS);
        Assert.Equal(("Ranger", 0, (long)Today), (saved.PlayerName, saved.AdsNumber, saved.CheckTime));

        // The in-memory AdsNumber of 3 survives a same-day reload, and at that count the first
        // mode hides its ads button.
        GlobalManager.getUserData().AdsNumber = 3;
        Load("HomePageScene");
        Assert.Equal(3, Saved().AdsNumber);
        Assert.False(Home.combatPanel.modes[0].adsButton.activeSelf);
        Assert.False(Home.treasureBoxPanel.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OfflineHomePageShowsAPromptWhoseConfirmReloadsIt(bool unreachable)
    {
        if (unreachable) Application.internetReachability = NetworkReachability.NotReachable;
        else GlobalManager.serverIP = "127.0.0.2";
        Load("HomePageScene");
        var prompt = Home.promptPanel;
        Assert.True(prompt.gameObject.activeSelf);
        Assert.Equal(("提示", "您已掉线，点击确定重连！"), (prompt.title.text, prompt.content.text));
        Assert.False(File.Exists(Path.Combine(saveFolder, "UserData.json")));

        GlobalManager.serverIP = "127.0.0.1";
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Confirm reloads the page: the old prompt is destroyed, the new page's prompt stays
        // hidden, base panel 2 opens and the save is written.
        prompt.Confirm();
        Assert.True(prompt == null);
        Assert.False(Home.promptPanel.gameObject.activeSelf);
        Assert.True(Home.basePanels[2].activeSelf);
        Assert.True(File.Exists(Path.Combine(saveFolder, "UserData.json")));
    }

    [Fact]
    public void TabsSwitchPanelsRefreshTheCollectionOpenTheRankingAndJumpToTheShop()
    {
        Load("HomePageScene");
        var home = Home;
        var data = GlobalManager.getUserData();
        // These in-memory changes show once the tab opens, so the collection is refreshed from the
        // current data.
        data.MagicTowerChoiceIds[0] = 1;
        data.EquiScrollID[1] = 3;
        data.EquiScrollNumber[1] = 2;
        home.ButtonClickDisplay(1);
        Assert.Equal(new[] { false, true, false, false }, home.basePanels.Select(p => p.activeSelf));
        Assert.Equal("choiceButtonSprite", home.buttonIcons[1].sprite.name);
        Assert.Equal("1: 202\n2: 203", home.spritePanel.text.text);
        // One line per scroll slot; slot 1 shows ID 3 and count 2 from the data set above.
        Assert.Equal("0 x0 0\n3 x2 0\n0 x0 0\n0 x0 0", home.scrollPanel.text.text);

        home.UpperButtonClickDisplay(2);
        // Upper tab 2 shows the formation panel and masks every upper button except its own.
        Assert.Equal(new[] { true, true, false, true }, home.buttonMasks.Select(m => m.gameObject.activeSelf));
        Assert.Equal(new[] { false, false, true }, new MonoBehaviour[] { home.spritePanel, home.scrollPanel, home.formationPanel }.Select(p => p.gameObject.activeSelf));

        home.ButtonClickDisplay(3);
        Assert.True(home.rankingListPanel.gameObject.activeSelf);
        home.JumpShop((int)ShopPointType.金币);
        Assert.Equal(new[] { true, false, false, false }, home.basePanels.Select(p => p.activeSelf));
        Assert.Equal(0.6f, home.shopScrollbar.value);
    }

    [Fact]
    public void OldSaveIsPaddedWhenTheHomePageLoads()
    {
        // The save is written from an anonymous object with arrays shorter than four and two, a
        // null EquiScrollState and null bonus sets.
        WriteSave("UserData.json", new { Novice = 2, NoviceCouresPlay = 0, SettlementBoxS = new[] { 0, 1 }, EquiScrollState = (int[])null, EquiScrollID = new[] { 2 }, EquiScrollNumber = new[] { 3 }, MagicTowerChoiceIds = new[] { 1 }, SpiritBonusSet = (object)null, GroundBonusSet = (object)null });
        Load("HomePageScene");
        // The box in slot 1 of the short array still shows, and is then opened and zeroed like one
        // in a full array.
        Assert.Equal("豪华卷轴宝箱 x1", Home.treasureBoxPanel.content.text);
        var saved = Saved();
        Assert.Equal(new int[4], saved.SettlementBoxS);
        // Short arrays are padded with zeros to four entries, or to two for the tower choices,
        // except that a missing EquiScrollState starts with 1.
        Assert.Equal(new[] { 1, 0, 0, 0 }, saved.EquiScrollState);
        Assert.Equal(new[] { 2, 0, 0, 0 }, saved.EquiScrollID);
        Assert.Equal(new[] { 3, 0, 0, 0 }, saved.EquiScrollNumber);
        Assert.Equal(new[] { 1, 0 }, saved.MagicTowerChoiceIds);
        Assert.NotNull(saved.SpiritBonusSet);
        Assert.NotNull(saved.GroundBonusSet);
    }
}
