/*
 * Checks the rules beneath the job tests with the same Session commands and helpers: how a drawn
 * path grows, steps back and rewinds, when a clear counts, how coin hints are priced, what an
 * empty energy bar does, how the level list pages, and what redeeming answers at each stage. Some
 * tests first change server figures through Call and then Launch, so the client starts from them.
 * One points APIRequest.BaseUrl elsewhere to make a page request fail.
 */
using UnityEngine;
using Xunit;
using static Session;

/// <summary>The rules that the jobs rest on: the path, the win count, hints, energy, paging, redeeming.</summary>
public class RuleTests
{
    [Fact]
    public void PathIgnoresDiagonalAndFarCellsUndoesAStepBackAndRewindsToATappedCell()
    {
        using var s = new Session();
        s.OpenLevels(4);
        s.Run("click " + Items + "4", "wait 0.2");
        // Cell 3 is not next to the path's end at cell 1, so entering it adds nothing.
        s.Run("down " + Game + "middle/Grid/0", "enter " + Game + "middle/Grid/1", "enter " + Game + "middle/Grid/3");
        Assert.True(Cell(1).isPlayer && !Cell(3).isPlayer);
        // Cells 2 to 5 extend the path in turn, and cell 10 is ignored the same way.
        s.Run("enter " + Game + "middle/Grid/2", "enter " + Game + "middle/Grid/3", "enter " + Game + "middle/Grid/4", "enter " + Game + "middle/Grid/5", "enter " + Game + "middle/Grid/10");
        Assert.True(Cell(5).isPlayer && !Cell(10).isPlayer);
        // Entering cell 4 again from 5 is a step back: 5 leaves the path, 4 becomes the end
        // without a highlight, and 3 keeps its highlight.
        s.Run("enter " + Game + "middle/Grid/4", "wait 0.2");
        Assert.True(Cell(4).isPlayer && !Cell(4).isShowBg && Cell(3).isShowBg);
        // Releasing before the board is covered plays no win sound.
        Assert.DoesNotContain("plays show", s.Run("up", "wait 0.2"));
        // Tapping cell 1 on the path rewinds to it: later cells lose their highlight, while cell 0
        // keeps its highlight.
        s.Run("click " + Game + "middle/Grid/1", "wait 0.5");
        Assert.True(Cell(1).isPlayer && !Cell(2).isShowBg && Cell(0).isShowBg);
        // A step on and back within one frame leaves no highlight once the tweens end.
        PlayerLoop.PointerEnter(CommandRunner.Find(Game + "middle/Grid/2"));
        s.Run("enter " + Game + "middle/Grid/1", "wait 0.5");
        Assert.False(Shown(Game + "middle/Grid/1/bg"));
    }

    [Fact]
    public void ClearingTheNewestLevelUnlocksTheNextAndAReplayCountsOnce()
    {
        using var s = new Session();
        s.OpenLevels();
        s.Run("click " + Items + "0", "wait 0.2");
        // Cells 0 to 3 cover level 1 started from the list.
        s.Drag(0, 1, 2, 3);
        Assert.True(Shown(Game + "win"));
        Assert.Equal(1, ApplicationData.Instance.CURRENT_LEVEL);
        s.Run("click " + Game + "win/next/return", "click " + Home + "middle/start", "wait 0.2");
        Assert.True(Shown(Items + "1/play") && !Shown(Items + "1/lock"));
        s.Run("click " + Items + "0", "wait 0.2");
        // Clearing level 1 again logs the unshow sound and leaves CURRENT_LEVEL at 1. next then
        // opens level 2.
        Assert.Contains("plays unshow", s.Drag(0, 1, 2, 3));
        Assert.Equal(1, ApplicationData.Instance.CURRENT_LEVEL);
        s.Run("click " + Game + "win/next", "wait 0.2");
        Assert.Equal("第2关", Text(Game + "top/title/Text"));
    }

    [Fact]
    public void CoinHintCostsMoreEachTimeAndIsRefusedWithoutEnoughCoins()
    {
        using var s = new Session();
        s.OpenLevels();
        s.Run("click " + Items + "0", "wait 0.2");
        // Three hints take 70 of the 100 coins. The fourth is refused by toast and charges
        // nothing, on the server or in the top bar.
        s.Run("click " + Game + "bottom/coin", "wait 0.3", "click " + Game + "bottom/coin", "wait 0.3", "click " + Game + "bottom/coin", "wait 0.3");
        Assert.Equal(30, s.Figure("gold"));
        Assert.Contains("金币不够啦！", s.Run("wait 2", "click " + Game + "bottom/coin", "wait 0.1", "show Canvas/DialogPanel"));
        Assert.Equal(30, s.Figure("gold"));
        Assert.Equal("30", Text(Game + "top/coin/coin/count"));
    }

    [Fact]
    public void WithoutEnergyALevelOpensTheEnergyPanelInstead()
    {
        using var s = new Session();
        // Taking 5 energy on the server and relaunching starts the player with none.
        s.Call("game/set_dec?type=muscle&num=5");
        s.Launch();
        s.OpenLevels();
        Assert.Contains("体力不够啦！", s.Run("click " + Items + "0", "wait 0.1", "show Canvas/DialogPanel"));
        Assert.True(Shown("Canvas/addPowerPanel(Clone)") && !Shown(Game + "middle"));
        Assert.Equal(0, s.Figure("muscle"));
    }

    [Fact]
    public void AFailedPageIsAskedForAgainAndTheLastPageLoadsOnceAndTheListStopsThere()
    {
        using var s = new Session();
        s.OpenLevels();
        // A failed page is asked for again on the next scroll.
        APIRequest.BaseUrl = s.Server.Address + "down/";
        s.Run("scroll " + Levels + "middle/Grid/ViewPort 0", "wait 0.2");
        // Restoring the address lets later requests succeed.
        APIRequest.BaseUrl = s.Server.Address;
        // Each pass up to 0.5 and back to 0 asks for more: the first retries the failed page, and
        // the second finds the list already at its end.
        s.Run("scroll " + Levels + "middle/Grid/ViewPort 0.5", "scroll " + Levels + "middle/Grid/ViewPort 0", "wait 0.2", "scroll " + Levels + "middle/Grid/ViewPort 0.5", "scroll " + Levels + "middle/Grid/ViewPort 0", "wait 0.2");
        Assert.Equal(25, CommandRunner.Find(Items.TrimEnd('/')).transform.childCount);
        // The list and the static levelDic both hold 25, so no page was added twice.
        Assert.Equal(25, LevelConfig.levelDic.Count);
        Assert.True(CommandRunner.Find(Items + "24/load/27").activeSelf && !CommandRunner.Find(Items + "24/load/28").activeSelf);
    }

    [Fact]
    public void RedeemAnswersLoginMissingPiecesPrizeRedeemedAndAlreadyRedeemed()
    {
        using var s = new Session();
        const string panel = "Canvas/showRewardPanel/";
        s.Run("click Canvas/luckyCardPanel/close", "click " + Home + "bottom/reward", "wait 0.2");
        // Before login the button gives no toast, so the dump holds no quoted text.
        Assert.DoesNotContain("\"", s.Run("click " + panel + "Button", "wait 0.2", "show Canvas/DialogPanel"));
        s.Call("login/to?code=x");
        Assert.Contains("碎片还未集齐哦！", s.Run("click " + panel + "Button", "wait 0.2", "show Canvas/DialogPanel"));
        // Four more draws complete the selected set. The 2.5 s waits let each toast end before the
        // next try.
        for (int i = 0; i < 4; i++) s.Call("tuixy/go");
        Assert.Contains("兑换成功！", s.Run("wait 2.5", "click " + panel + "Button", "wait 0.3", "show Canvas/DialogPanel"));
        Assert.Contains("已经兑换过了", s.Run("wait 2.5", "click " + panel + "Button", "wait 0.2", "show Canvas/DialogPanel"));
        // Set 1 is picked and completed with 16 draws, and redeeming it shows the prize view with
        // its image.
        s.Run("click " + panel + "Scroll View/Viewport/Content/1", "wait 0.2");
        for (int i = 0; i < 16; i++) s.Call("tuixy/go");
        s.Run("click " + panel + "Button", "wait 0.2");
        Assert.True(Shown(panel + "show"));
        Assert.NotNull(CommandRunner.Find(panel + "show/reward").GetComponent<UnityEngine.UI.Image>().sprite);
    }

    [Fact]
    public void ShopClosedWithoutAPickKeepsTheSelectedMonster()
    {
        using var s = new Session();
        // Monster 2 is unlocked and selected on the server before the relaunch.
        s.Call("game/set_unlock?master_id=2");
        s.Call("game/get_unlock_master_list?select_id=2");
        s.Launch();
        // Closing the shop without a tap leaves master_id at 2.
        s.Run("click Canvas/luckyCardPanel/close", "click " + Home + "bottom/shop", "wait 0.2", "click Canvas/shopPanel(Clone)/back", "wait 0.2");
        Assert.Equal(2, s.Figure("master_id"));
    }
}
