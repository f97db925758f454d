/*
 * Plays the game's player-facing jobs end to end. Each test opens a Session and drives the scene
 * in one of two ways: with text commands given to Run, such as click, wait, scroll, send, open,
 * show, down and enter, or with Drag over numbered grid cells. It then checks the outcome in the
 * scene, through the statically imported Text, Shown and Cell helpers and path prefixes such as
 * Home, Game, Levels and Items, and on the server, through Figure and Call. Run and Drag return
 * text output, which tests search for sounds and toasts. State carries between steps through the
 * scene, PlayerPrefs, ApplicationData.Instance and the server, so command order matters.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Session;

/// <summary>One test a job, each played from the host's commands against the server stand-in.</summary>
public class JobTests
{
    /// <summary>
    /// The red-bag panel is reached under its runtime copy's name, with the (Clone) suffix that
    /// instantiation adds.
    /// </summary>
    const string bag = "Canvas/redBagPanel(Clone)/";

    [Fact]
    public void LaunchShowsLuckyCardsOverHomeWithThePlayersFiguresAndASecondLaunchIsTheSamePlayer()
    {
        using var s = new Session();
        string scene = s.Run("show Canvas");
        // Both names are matched at the indent of Canvas's direct children. A later sibling draws
        // over an earlier one, so the lucky cards must come after homePanel in the dump.
        Assert.True(scene.IndexOf("\n  luckyCardPanel") > scene.IndexOf("\n  homePanel"));
        // A new player starts with 5 energy, 100 coins and no level passed, and later checks count
        // from these figures.
        Assert.Equal("体力 x 5", Text(Home + "top/power/power/count"));
        Assert.Equal("100", Text(Home + "top/coin/coin/count"));
        Assert.Equal("已过：0关", Text(Home + "middle/monster/level/count"));
        Assert.True(Shown(Home + "middle/monster/monster(Clone)"));
        // The player's id is kept in PlayerPrefs, and a relaunch must reuse it rather than
        // register a new player.
        string uid = PlayerPrefs.GetString("UID");
        s.Launch();
        Assert.Equal(uid, PlayerPrefs.GetString("UID"));
    }

    [Fact]
    public void FirstStartPlaysLevelOneWithTheGuideAndLaterStartsOpenTheLevelSelect()
    {
        using var s = new Session();
        // The lucky-card panel is open on top at launch, so tests close it before using the home
        // panel.
        s.Run("click Canvas/luckyCardPanel/close", "click " + Home + "middle/start");
        Assert.Equal("第1关", Text(Game + "top/title/Text"));
        Assert.True(Shown(Game + "middle/hand"));
        // After a first start, start opens the level select instead, and the 0.2 s wait lets that
        // switch finish.
        s.Run("click " + Game + "bottom/home", "click " + Home + "middle/start", "wait 0.2");
        Assert.True(Shown(Levels + "middle"));
        Assert.False(Shown(Game + "middle"));
    }

    [Fact]
    public void LevelSelectPagesLevelsMarksThemAndSpendsEnergyOnALevel()
    {
        using var s = new Session();
        s.OpenLevels();
        Assert.Equal("已完成： 0/25", Text(Levels + "middle/Grid/hasFinish/Text"));
        Assert.Equal("1-2", Text(Levels + "top/title/Text"));
        // The first page lists 20 levels, and scrolling to the bottom (0) loads the rest, for 25.
        Assert.Equal(20, CommandRunner.Find(Items.TrimEnd('/')).transform.childCount);
        Assert.True(Shown(Items + "0/play") && !Shown(Items + "0/lock") && Shown(Items + "1/lock"));
        Assert.True(CommandRunner.Find(Items + "1/load/3").activeSelf && !CommandRunner.Find(Items + "1/load/5").activeSelf);
        s.Run("scroll " + Levels + "middle/Grid/ViewPort 0", "wait 0.2");
        Assert.Equal(25, CommandRunner.Find(Items.TrimEnd('/')).transform.childCount);
        s.Run("click " + Items + "1", "wait 0.2");
        Assert.False(Shown(Game + "middle"));
        s.Run("click " + Items + "0", "wait 0.2");
        Assert.Equal("第1关", Text(Game + "top/title/Text"));
        // Starting a level costs one energy, so 5 becomes 4.
        Assert.Equal(4, s.Figure("muscle"));
        // Claiming from the energy panel adds 5, so 4 becomes 9.
        s.Run("click " + Game + "top/back", "click " + Levels + "top/power/addBtn", "click Canvas/addPowerPanel(Clone)/Image/Button", "wait 0.2");
        Assert.Equal("体力 x 9", Text(Levels + "top/power/power/count"));
        s.Run("click " + Levels + "top/close");
        Assert.True(Shown(Home + "middle/start"));
    }

    [Fact]
    public void CoveringEveryCellSendsTheClearAndAFirstClearRaisesThePassedCount()
    {
        using var s = new Session();
        s.Run("click Canvas/luckyCardPanel/close", "click " + Home + "middle/start");
        // On the guided first play the path runs over cells 19 to 22. Covering them wins, and the
        // win is logged as the show sound.
        string log = s.Drag(19, 20, 21, 22);
        Assert.Contains("AudioSource: plays show", log);
        Assert.True(Shown(Game + "returnhome"));
        // The server's curr_level goes from 0 to 1 on this first clear, and home shows the new
        // count after returning.
        Assert.Equal(1, s.Figure("curr_level"));
        s.Run("click " + Game + "returnhome/return", "wait 0.2");
        Assert.Equal("已过：1关", Text(Home + "middle/monster/level/count"));
    }

    [Fact]
    public void TimerCountsDownPlaysTheTimeMusicAndLosesAtZeroThenRestartExtendAndBack()
    {
        using var s = new Session();
        s.Run("click Canvas/luckyCardPanel/close", "click " + Home + "middle/start");
        // The shown time drops in whole seconds: 20.2 s in it reads 19, and by then the time music
        // has started.
        Assert.Contains("AudioSource: music time", s.Run("wait 20.2"));
        Assert.Equal("19", Text(Game + "top/time"));
        // Another 20 s runs the clock out and shows the lose panel with the current 100 coins.
        s.Run("wait 20");
        Assert.True(Shown(Game + "lose"));
        Assert.Equal("100", Text(Game + "lose/coin/coinCount"));
        // Restart hides the lose panel and resets the clock, reading 39 after 0.2 s. Energy then
        // reads 4 of the starting 5.
        s.Run("click " + Game + "lose/restart", "wait 0.2");
        Assert.False(Shown(Game + "lose"));
        Assert.Equal("39", Text(Game + "top/time"));
        Assert.Equal(4, s.Figure("muscle"));
        // Extend, after a second timeout, resets the clock the same way.
        s.Run("wait 40", "click " + Game + "lose/extend", "wait 0.2");
        Assert.Equal("39", Text(Game + "top/time"));
        s.Run("wait 40", "click " + Game + "lose/back");
        Assert.False(Shown(Game + "lose"));
    }

    [Fact]
    public void HintsRewindToTheStartAndShowArrowsAlongThePath()
    {
        using var s = new Session();
        s.OpenLevels();
        s.Run("click " + Items + "0", "wait 0.2");
        // A path on cells 0 and 1 gives the hint progress to rewind.
        s.Drag(0, 1);
        // The coin hint takes 10 of the 100 coins. It wipes the path back to the start, so cell 0
        // loses its highlight, and it puts tips on cells 1 and 2 only.
        s.Run("click " + Game + "bottom/coin", "wait 0.5");
        Assert.Equal(90, s.Figure("gold"));
        Assert.Equal("90", Text(Game + "top/coin/coin/count"));
        Assert.True(Shown(Game + "middle/Grid/1/tip") && Shown(Game + "middle/Grid/2/tip") && !Shown(Game + "middle/Grid/3/tip"));
        Assert.False(Cell(0).isShowBg);
        s.Drag(0, 1);
        // The video hint reports success by toast and also rewinds, leaving the player on cell 0
        // without its highlight.
        Assert.Contains("观看成功，继续闯关吧～", s.Run("click " + Game + "bottom/video", "wait 0.5", "show Canvas/DialogPanel"));
        Assert.False(Cell(0).isShowBg);
        Assert.True(Cell(0).isPlayer);
    }

    [Fact]
    public void GameButtonsGoBackHomeToTheShopAndToTheEnergyPanelWithTheTimerStopped()
    {
        using var s = new Session();
        s.Run("click Canvas/luckyCardPanel/close", "click " + Home + "middle/start", "click " + Game + "top/power/addBtn");
        Assert.True(Shown("Canvas/addPowerPanel(Clone)"));
        // While the energy panel is open the game clock is held, so two seconds later the shown
        // time is unchanged.
        string time = Text(Game + "top/time");
        s.Run("wait 2");
        Assert.Equal(time, Text(Game + "top/time"));
        // The close button only appears three seconds after the panel opens, so the 2 s and 1.5 s
        // waits (3.5 s in all) make it clickable.
        s.Run("wait 1.5", "click Canvas/addPowerPanel(Clone)/close/close");
        // A short path is drawn so that the board reset after the shop can be seen.
        s.Drag(19, 20);
        s.Run("click " + Game + "bottom/shop");
        Assert.True(Shown("Canvas/shopPanel(Clone)/monsters"));
        // Closing the shop resets the board, so a cell of the old path is no longer on it.
        s.Run("click Canvas/shopPanel(Clone)/back", "wait 0.2", "down " + Game + "middle/Grid/20", "wait 0.2");
        Assert.False(Cell(20).isPlayer);
        s.Run("click " + Game + "bottom/home");
        Assert.True(Shown(Home + "middle/start") && !Shown(Game + "middle"));
        // A level started from the list goes back to that list, not home.
        s.Run("click " + Home + "middle/start", "wait 0.2", "click " + Items + "0", "wait 0.2", "click " + Game + "top/back");
        Assert.True(Shown(Levels + "middle") && !Shown(Game + "middle"));
    }

    [Fact]
    public void EnergyPanelShowsCloseAfterThreeSecondsAndClaimAddsEnergy()
    {
        using var s = new Session();
        s.Run("click Canvas/luckyCardPanel/close", "click " + Home + "top/power/addBtn");
        // Right after opening, the close button is hidden and its text reads 2.
        Assert.False(Shown("Canvas/addPowerPanel(Clone)/close/close"));
        Assert.Equal("2", Text("Canvas/addPowerPanel(Clone)/close/Text"));
        s.Run("wait 3");
        Assert.True(Shown("Canvas/addPowerPanel(Clone)/close/close"));
        // Claiming adds 5 energy to the starting 5, toasts, updates home and closes the panel.
        string log = s.Run("click Canvas/addPowerPanel(Clone)/Image/Button", "wait 0.2", "show Canvas/DialogPanel");
        Assert.Contains("奖励领取成功", log);
        Assert.Equal(10, s.Figure("muscle"));
        Assert.Equal("体力 x 10", Text(Home + "top/power/power/count"));
        Assert.False(Shown("Canvas/addPowerPanel(Clone)"));
    }

    [Fact]
    public void ShopShowsPricesUnlocksWithCoinsAndKeepsThePickedMonster()
    {
        using var s = new Session();
        s.Run("click Canvas/luckyCardPanel/close", "click " + Home + "bottom/shop", "wait 0.2");
        const string shop = "Canvas/shopPanel(Clone)/";
        Assert.Equal("300", Text(shop + "monsters/3/price/count"));
        // Monster 0 is owned and selected, so its price is hidden.
        Assert.True(Shown(shop + "monsters/0/selected") && Shown(shop + "monsters/0") && !Shown(shop + "monsters/0/price"));
        s.Run("click " + shop + "monsters/1");
        // Another monster tapped before the unlock's answer: the unlock stays with the first.
        PlayerLoop.Click(CommandRunner.Find(shop + "unLcokBtn"));
        s.Run("click " + shop + "monsters/2", "wait 0.2");
        // Monster 1's unlock spent all 100 coins. It stays selected even though monster 2 was
        // tapped while the answer was pending, and monster 2 keeps its price.
        Assert.Equal(0, s.Figure("gold"));
        Assert.True(Shown(shop + "monsters/1/selected") && Shown(shop + "monsters/2/price"));
        // With no coins left, the unlock is refused by toast.
        Assert.Contains("金币不够啦！", s.Run("click " + shop + "unLcokBtn", "wait 0.1", "show Canvas/DialogPanel"));
        // getCoinBtn brings the coins back to 100. The 2.5 s wait also lets the earlier toast end,
        // since a toast sent while another shows is dropped.
        s.Run("click " + shop + "getCoinBtn", "wait 2.5");
        Assert.Equal("100", Text(shop + "coin/count"));
        // Unlocking an owned monster answers with a toast instead of charging.
        Assert.Contains("已经解锁啦！", s.Run("click " + shop + "monsters/1", "click " + shop + "unLcokBtn", "wait 0.1", "show Canvas/DialogPanel"));
        // Back saves the pick: the server's master_id and ApplicationData.Instance both hold 1.
        s.Run("click " + shop + "back", "wait 0.2");
        Assert.Equal(1, s.Figure("master_id"));
        Assert.Equal(1, ApplicationData.Instance.SELECT_MONSTERINT);
    }

    [Fact]
    public void GetPanelAddsTheRedPacketsCoinsAndGoesHome()
    {
        using var s = new Session();
        s.Run("click Canvas/luckyCardPanel/close", "click " + Home + "bottom/get");
        // Opening adds 50 coins (100 to 150), toasts, closes the panel and returns home, and
        // closing without opening also returns home.
        Assert.Contains("奖励领取成功", s.Run("click Canvas/getPanel(Clone)/redbag/open", "wait 0.2", "show Canvas/DialogPanel"));
        Assert.Equal(150, s.Figure("gold"));
        Assert.Equal("150", Text(Home + "top/coin/coin/count"));
        Assert.True(Shown(Home + "middle/start") && !Shown("Canvas/getPanel(Clone)"));
        s.Run("click " + Home + "bottom/get", "click Canvas/getPanel(Clone)/close/close");
        Assert.True(Shown(Home + "middle/start") && !Shown("Canvas/getPanel(Clone)"));
    }

    [Fact]
    public void RedPacketAfterAThirdLevelClaimsCoinsAndEnergyAndClosesBackToTheGame()
    {
        using var s = new Session();
        // After a third level the packet shows its pass view, and its close button waits 3 s.
        s.ClearLevelThree();
        Assert.True(Shown(bag + "pass") && !Shown(bag + "close/close"));
        s.Run("wait 3");
        Assert.True(Shown(bag + "close/close"));
        // After the claim, gold reads 150 and ENERGY 5, and the pass view is hidden.
        s.Run("click " + bag + "pass/Button", "wait 0.2");
        Assert.Equal(150, s.Figure("gold"));
        Assert.Equal(5, ApplicationData.Instance.ENERGY);
        Assert.False(Shown(bag + "pass"));
        // Init with 3 brings the pass view back. Closing it leaves the game's win view showing.
        s.Run("open Canvas/redBagPanel(Clone)", "send Canvas/redBagPanel(Clone) Init 3", "wait 3", "click " + bag + "close/close");
        Assert.True(Shown(Game + "win") && !Shown(bag + "pass"));
    }

    [Fact]
    public void RedPacketInitWithAnotherValueOpensDoublesAndGivesEnergy()
    {
        using var s = new Session();
        s.ClearLevelThree();
        // Init with 0 shows only the unopened packet.
        s.Run("send Canvas/redBagPanel(Clone) Init 0");
        Assert.True(Shown(bag + "unopen") && !Shown(bag + "open") && !Shown(bag + "pass"));
        // Opening wins 50 coins, so gold reads 150. btn1 adds another 50 for 200, shown in the
        // balance line. btn2 sets energy to 5 and closes the open view.
        s.Run("click " + bag + "unopen/open", "wait 0.2");
        Assert.Equal("50<size=36>金币</size>", Text(bag + "open/add"));
        Assert.Equal(150, s.Figure("gold"));
        s.Run("click " + bag + "open/btn1", "wait 0.2");
        Assert.Equal(200, s.Figure("gold"));
        Assert.Equal("当前余额： 200金币", Text(bag + "open/info"));
        s.Run("click " + bag + "open/btn2", "wait 0.2");
        Assert.Equal(5, s.Figure("muscle"));
        Assert.False(Shown(bag + "open"));
    }

    [Fact]
    public void RewardSetsListTheCollectedPiecesAndPickingOneSelectsIt()
    {
        using var s = new Session();
        // One server draw before opening gives a single piece, so set 0 shows piece0 alone, with
        // its sprite loaded.
        s.Call("tuixy/go");
        s.Run("click Canvas/luckyCardPanel/close", "click " + Home + "bottom/reward", "wait 0.5");
        const string content = "Canvas/showRewardPanel/Scroll View/Viewport/Content/";
        Assert.True(CommandRunner.Find(content + "0").GetComponent<Toggle>().isOn);
        Assert.True(Shown(content + "0/bg/piece0") && !Shown(content + "0/bg/piece1"));
        Assert.NotNull(CommandRunner.Find(content + "0/bg/piece0").GetComponent<Image>().sprite);
        // Picking set 2 stores 2 in ApplicationData.Instance, and the group turns set 0's toggle
        // off.
        s.Run("click " + content + "2", "wait 0.2");
        Assert.Equal(2, ApplicationData.Instance.SELECT_REWARDINT);
        Assert.False(CommandRunner.Find(content + "0").GetComponent<Toggle>().isOn);
        // The next draw then comes from set 2, as the icon's name shows.
        Assert.Contains("piece2_1", s.Call("tuixy/go")["kill"]["icon"].Value);
        s.Run("click Canvas/showRewardPanel/close");
        Assert.False(Shown("Canvas/showRewardPanel"));
    }

    [Fact]
    public void LuckyCardsFlipOneFreeAndOneVideoCardPerOpening()
    {
        using var s = new Session();
        const string cards = "Canvas/luckyCardPanel/";
        // Flipping card 1 gives piece 1 and turns cards 2 and 3 face up as coins and energy. A
        // later tap on card 3 is refused by toast.
        s.Run("click " + cards + "1", "wait 0.2");
        Assert.Equal("碎片 1", Text(cards + "1/face/title"));
        Assert.Equal("金币", Text(cards + "2/face/title"));
        Assert.Equal("体力", Text(cards + "3/face/title"));
        Assert.Contains("已经翻过啦！", s.Run("wait 3", "click " + cards + "3", "wait 0.1", "show Canvas/DialogPanel"));
        // Card 5 gives piece 2 and turns card 4 up, and card 6 is then refused the same way.
        s.Run("wait 2", "click " + cards + "5", "wait 0.2");
        Assert.Equal("碎片 2", Text(cards + "5/face/title"));
        Assert.Equal("金币", Text(cards + "4/face/title"));
        Assert.Contains("已经翻过啦！", s.Run("wait 3", "click " + cards + "6", "wait 0.1", "show Canvas/DialogPanel"));
        // The server's page holds two entries, matching the two pieces drawn.
        Assert.Equal(2, s.Call("tuixy/page")["page"][0]["child"].Count);
        s.Run("click " + cards + "close");
        Assert.False(Shown("Canvas/luckyCardPanel"));
        // Reopened, a card answers its click once.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(s.Run("open Canvas/luckyCardPanel", "click " + cards + "2"), @"\[Log\] 2\r?\n"));
    }

    [Fact]
    public void ImageLoaderKeepsImagesInMemoryAndQueryStringOnesOnDisk()
    {
        using var s = new Session();
        string url = s.Server.Address + "img/a.png?v=1", plain = s.Server.Address + "img/b.png";
        var image = CommandRunner.Find(Home + "middle/start").AddComponent<Image>();
        // The first load goes over the network. After 0.1 s the sprite is 64 wide and a copy sits
        // on disk as imgs/a.png, without the query string.
        Singleton<ImageLoader>.Instance.LoadImage(url, image);
        s.Run("wait 0.1");
        Assert.Equal(64, image.sprite.rect.width);
        Assert.True(File.Exists(Path.Combine(s.Folder, "imgs", "a.png")));
        // After a relaunch the same address gives a sprite with no wait, so it comes from the disk
        // copy.
        s.Launch();
        image = CommandRunner.Find(Home + "middle/start").AddComponent<Image>();
        Singleton<ImageLoader>.Instance.LoadImage(url, image);
        var fromDisk = image.sprite;
        Assert.NotNull(fromDisk);
        // FetchImage only downloads, and the following LoadImage finds the result without waiting.
        Singleton<ImageLoader>.Instance.FetchImage(plain);
        s.Run("wait 0.1");
        Singleton<ImageLoader>.Instance.LoadImage(plain, image);
        var fetched = image.sprite;
        Assert.Equal(64, fetched.rect.width);
        // fromDisk == null uses Unity's object equality, which is true once the object is
        // destroyed. Clearing destroys the disk-read sprite, while the fetched one is still handed
        // out afterwards.
        Singleton<ImageLoader>.Instance.clearMemoryCache();
        Assert.True(fromDisk == null);
        Singleton<ImageLoader>.Instance.LoadImage(plain, image);
        Assert.Same(fetched, image.sprite);
    }

    [Fact]
    public void NativeCallbacksSignInWithWeChatAndRunTheVideoCloseAction()
    {
        using var s = new Session();
        // The sign-in code arrives as a native message. Success is toasted, and the server's
        // submit status then reads 2.
        Assert.Contains("登陆成功！", s.Run("send Singleton onWxCode abc", "wait 0.1", "show Canvas/DialogPanel"));
        Assert.Equal(2, (int)s.Call("tuixy/submit?tap=0")["status"]);
        bool closed = false;
        Singleton<NativeHelperCallBack>.Instance.onCloseAction = () => closed = true;
        s.Run("send Singleton onVideoCloseCallBack a,b");
        Assert.True(closed);
    }

    [Fact]
    public void VoiceButtonTurnsSoundOffAndOnAndSwapsItsIcon()
    {
        using var s = new Session();
        var login = CommandRunner.Find("Canvas/homePanel").GetComponent<UILogin>();
        // The first tap mutes and shows icon 1, and the next click logs no AudioSource line. The
        // second tap restores icon 0 and the click sound.
        s.Run("click " + Home + "bottom/voice");
        Assert.Same(login.voiceiconList[1], CommandRunner.Find(Home + "bottom/voice").GetComponent<Image>().sprite);
        Assert.DoesNotContain("AudioSource", s.Run("click Canvas/luckyCardPanel/close"));
        s.Run("click " + Home + "bottom/voice");
        Assert.Same(login.voiceiconList[0], CommandRunner.Find(Home + "bottom/voice").GetComponent<Image>().sprite);
        Assert.Contains("AudioSource: plays click", s.Run("click " + Home + "bottom/shop"));
    }

    [Fact]
    public void ToastShowsHoldsFadesAndIgnoresAnotherWhileShowing()
    {
        using var s = new Session();
        // The second message arrives while hello is showing and is dropped.
        s.Run("send Canvas/DialogPanel showDialog hello", "send Canvas/DialogPanel showDialog other", "wait 1");
        Assert.Contains("\"hello\"", s.Run("show Canvas/DialogPanel"));
        // By 2.2 s the panel's image has faded to alpha 0, and a new message shows again.
        s.Run("wait 1.2");
        Assert.Equal(0, CommandRunner.Find("Canvas/DialogPanel").GetComponent<Image>().color.a);
        Assert.Contains("\"again\"", s.Run("send Canvas/DialogPanel showDialog again", "show Canvas/DialogPanel"));
    }

    [Fact]
    public void RankSignAndLevelPassPanelsOpenAndGoBackHome()
    {
        using var s = new Session();
        s.Run("click Canvas/luckyCardPanel/close", "click " + Home + "bottom/rank");
        Assert.True(Shown("Canvas/rankPanel"));
        s.Run("click Canvas/rankPanel/close", "click " + Home + "bottom/sign");
        Assert.True(Shown("Canvas/signPanel") && !Shown("Canvas/rankPanel"));
        // The level-pass panel is opened and initialised by message with no level argument. Its
        // open and close buttons both return home.
        s.Run("click Canvas/signPanel/close/close", "open Canvas/levelPassPanel", "send Canvas/levelPassPanel Init");
        Assert.Equal("第0guan", Text("Canvas/levelPassPanel/redbag/level"));
        s.Run("click Canvas/levelPassPanel/redbag/open");
        Assert.True(Shown(Home + "middle/start") && !Shown("Canvas/levelPassPanel"));
        s.Run("open Canvas/levelPassPanel", "click Canvas/levelPassPanel/close/close");
        Assert.True(Shown(Home + "middle/start") && !Shown("Canvas/levelPassPanel") && !Shown("Canvas/signPanel"));
    }
}
