/*
 * Drives the coin bar, charging, Android and iPhone purchases, records, children's videos with
 * their quizzes, teacher recommendations and the more-video lists and searches. Each test starts a
 * scene against a server built from a seed whose text is edited by (old, new) pairs, logs in, and
 * taps through. Results are read from component fields, the screen dump, the log and UserInfo's
 * balance. Rows and its wrappers turn a pooled scroll view into the rows a person sees, in data
 * order. Pull and Back wait out the list's pull interval and the play's loading panel, so repeated
 * pulls and backs are not swallowed. Tests also call `own` to read orders, mark them paid, accept
 * receipts and fix the clock.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs J26–J38 (coins, charging, records, children's videos, quizzes, recommendations, more videos)
/// from the started scene on the game server stand-in, then the rules they rest on.
/// </summary>
[Collection("Host")]
public class CoinsVideoJobsTests : SceneTest
{
    /// <summary>Starts the app on a server stand-in whose seed is edited by the (old, new) pairs, and logs in.</summary>
    void Start(string account = "13800000001", RuntimePlatform platform = RuntimePlatform.Android, params string[] seedEdits)
    {
        // The platform picks which purchase path runs: Android goes through UIPay, iPhone through
        // the store purchase in J29.
        StartScene(Server(seedEdits).Url, platform);
        Login(account);
        // Every test begins on the home screen; a login that stops elsewhere fails here.
        Assert.Equal("UIMain", Top);
    }

    /// <summary>A pull past the list's end; a list takes one pull per 1.5 s.</summary>
    void Pull(string screen) { Commands.Pull(screen + "/scrollView", true); scene.Settle(1.6f); }
    /// <summary>The [Back] button, once the loading panel of a play (hidden 1 s after its answer) is gone.</summary>
    void Back(string screen) { scene.Wait(1.1f); Tap(screen, "OnBack"); }

    /// <summary>The dialog a person sees ("text [button] [button]"), or null.</summary>
    string Dialog { get { return Line("-- dialog: "); } }
    string Line(string head)
    {
        // Only the first line with the prefix counts; the prefix is cut and the rest trimmed, and
        // no such line gives null.
        string l = Show().Split('\n').FirstOrDefault(x => x.StartsWith(head));
        return l == null ? null : l.Substring(head.Length).Trim();
    }

    /// <summary>The shown rows of a screen's list, in data order.</summary>
    static T[] Rows<T>(string screen) where T : ScrollViewLoopUseItemBase
    {
        // Pooled loop items are recycled, so only active ones are shown rows, and RealIndex, not
        // their place in Items, gives the data order.
        return Find<ScrollViewLoopUse>(screen + "/scrollView").Items.OfType<T>().Where(i => i.gameObject.activeInHierarchy).OrderBy(i => i.RealIndex).ToArray();
    }

    /// <summary>The video names a grid of three a row shows (video list and common search).</summary>
    static string[] Grid(string screen)
    {
        // Each row holds three slots; a name counts only when its slot is active, so a last row
        // with one video adds one name.
        return Rows<UIChildrenVideoListItem>(screen).SelectMany(r => r.names.Where((n, i) => r.oneItem[i].activeSelf).Select(n => n.text)).ToArray();
    }

    static string[] Records()
    {
        // Each record reads as "price name", such as "6.00 60龙币".
        return Rows<UIChargeRecordItem>("UICommonRecord").Select(r => r.txtPrice.text + " " + r.txtproduct_name.text).ToArray();
    }

    /// <summary>
    /// Only PlayLocalMedia log lines are kept, so the line count is the number of plays and the
    /// last line ends with the file played.
    /// </summary>
    string Played { get { return string.Join("\n", log.ToString().Split('\n').Where(l => l.Contains("PlayLocalMedia"))); } }

    [Fact]
    public void J26_CoinBarShowsTheBalanceAndMovesOntoTheChargeScreen()
    {
        Start();
        var bar = Find<FastChargePnl>("FastChargePnl");
        // The seeded balance is 50 coins.
        Assert.Equal("50", bar.txtGold.text);
        Assert.Equal("UIMain", bar.transform.parent.name);
        Assert.Equal(new Vector2(0, -30), bar.GetComponent<RectTransform>().anchoredPosition);
        Assert.True(bar.btnCharge.activeSelf);
        Tap("FastChargePnl", "OnCharge");
        Assert.Equal("UICharge", Top);
        // Opening the charge screen moves the same bar under UICharge, shifts it to (-130, -40)
        // and hides its charge button, since that screen is already open.
        Assert.Equal("UICharge", bar.transform.parent.name);
        Assert.Equal(new Vector2(-130, -40), bar.GetComponent<RectTransform>().anchoredPosition);
        Assert.False(bar.btnCharge.activeSelf);
        Assert.Equal("50", bar.txtGold.text);
    }

    [Fact]
    public void J27_ChargeScreenListsCoinsAndVipCardsByTabAndOpensItsPages()
    {
        Start();
        Tap("FastChargePnl", "OnCharge");
        // Each product reads as "name price"; toggles[1] switches the list from coins to cards.
        Func<string[]> products = () => Rows<UIChargeItem>("UICharge").Select(r => r.txtproduct_name.text + " " + r.txtPrice.text).ToArray();
        Assert.Equal(new[] { "60龙币 ￥6.00", "300龙币 ￥30.00", "680龙币 ￥68.00" }, products());
        var charge = Find<UICharge>("UICharge");
        Assert.True(charge.toggles[1].gameObject.activeSelf);
        Commands.Set("UICharge", "toggles[1]", true);
        scene.Settle();
        Assert.Equal(new[] { "月卡 ￥18.00", "年卡 ￥168.00" }, products());
        Tap("UICharge", "OnClickBTN", "0");
        Assert.Equal("UIGoldInstruction", Top);
        Tap("UIGoldInstruction", "OnBack");
        Tap("UICharge", "OnClickBTN", "2");
        Assert.Equal("消费记录", Find<UICommonRecord>("UICommonRecord").titleTxt.text);
    }

    [Fact]
    public void J28_AndroidPurchaseEndsUnpaidAndOnlyBillingsPaymentBringsCoins()
    {
        Start();
        Tap("FastChargePnl", "OnCharge");
        Tap("UICharge/scrollView/0", "OnItemClicked");
        Assert.Equal("UIPay", Top);
        var pay = Find<UIPay>("UIPay");
        Assert.Equal("龙币类型：60龙币", pay.nameTxt.text);
        Assert.Equal("金额：6.00RMB", pay.priceTxt.text);
        // On Android the first two pay buttons show and the third is hidden.
        Assert.Equal(new[] { true, true, false }, pay.payBtn.Select(b => b.gameObject.activeSelf));
        Assert.Equal(new Vector2(0, -50), Find<FastChargePnl>("UIPay/FastChargePnl").GetComponent<RectTransform>().anchoredPosition);
        Tap("UIPay", "OnClickBTN", "0");
        // Payment option 0 creates an order but shows no dialog and adds no coins.
        Assert.NotNull(own.LastOrderId);
        Assert.Null(Dialog);
        Tap("UIPay", "OnBack");
        Assert.Equal("50", UserInfo.Gold);

        Tap("UICharge/scrollView/0", "OnItemClicked");
        Tap("UIPay", "OnClickBTN", "1");
        Assert.Equal("您未安装微信 [确定]", Dialog);
        Tap("MessageBox", "OnConfirm");
        PhoneApps.Installed = "WX";
        // The next payment reports success, but coins arrive only when the order is marked paid;
        // reopening the charge screen then reloads 50 + 60 = 110.
        AndroidDevice.PayNextPayment();
        Tap("UIPay", "OnClickBTN", "1");
        Assert.Equal("充值成功，5分钟之内到账！ [确定]", Dialog);
        Tap("MessageBox", "OnConfirm");
        Tap("UIPay", "OnBack");
        Assert.Equal("50", UserInfo.Gold);
        Assert.True(own.MarkPaid(own.LastOrderId));
        Tap("UICharge", "OnBack");
        Tap("FastChargePnl", "OnCharge");
        Assert.Equal("110", UserInfo.Gold);
        Tap("UICharge", "OnClickBTN", "1");
        Assert.Equal("充值记录", Find<UICommonRecord>("UICommonRecord").titleTxt.text);
        Assert.Equal(new[] { "6.00 60龙币" }, Records());
    }

    /// <summary>An Apple purchase on the iPhone stand-in ends unpaid; paid only by the test's own call, then verified and reloaded.</summary>
    [Fact]
    public void J29_IosPurchaseIsUnpaidUnlessTheStorePaysThenTheReceiptIsVerified()
    {
        Start(platform: RuntimePlatform.IPhonePlayer);
        Tap("FastChargePnl", "OnCharge");
        Tap("UICharge/scrollView/0", "OnItemClicked");
        // The iPhone path logs the order id and, with no payment made, shows failure.
        Assert.Contains("支付订单：" + own.LastOrderId, log.ToString());
        Assert.Equal("购买失败！ [确定]", Dialog);
        Tap("MessageBox", "OnConfirm");
        Assert.Equal("50", UserInfo.Gold);

        // With a paid receipt accepted, the second purchase succeeds and the balance reloads to 50
        // + 60 = 110.
        own.AcceptReceipt(IPhoneDevice.PayNextPurchase());
        Tap("UICharge/scrollView/0", "OnItemClicked");
        Assert.Equal("购买成功 [确定]", Dialog);
        Assert.Equal("110", UserInfo.Gold);
    }

    [Fact]
    public void J30_RecordsShowIncomeSpendingAndPlays()
    {
        Start("13800000002");
        // A fixed server clock makes the record's time text a known value.
        own.Clock = () => new DateTime(2025, 5, 1, 9, 0, 0);
        Open("UIChildrenVideoList", "1");
        // This account has no school, so the list shows no tab toggles.
        Assert.False(Find<UIChildrenVideoList>("UIChildrenVideoList").toggles[1].gameObject.activeSelf); // a non-school account gets no tabs
        Tap("UIChildrenVideoList/scrollView/0", "OnItemClicked", "1");
        Tap("MessageBox", "OnConfirm");
        Tap("UIChildrenVideoList", "OnCharge");
        Tap("UICharge", "OnClickBTN", "2");
        var record = Find<UICommonRecord>("UICommonRecord");
        Assert.Equal(new[] { "消费记录", "时间", "龙币", "详情" }, new[] { record.titleTxt.text, record.top1Txt.text, record.top2Txt.text, record.top3Txt.text });
        // Spending lists the 5-coin purchase above the 20-coin new-user reward.
        Assert.Equal(new[] { "-5 两只老虎", "+20 新用户奖励" }, Records());
        Assert.Equal("2025-05-01 09:00:00", Rows<UIChargeRecordItem>("UICommonRecord")[0].txtproduct_desc.text);
        Back("UICommonRecord");
        Back("UICharge");
        Back("UIChildrenVideoList");
        Tap("UIMain", "OnClickBTN", "ChildrenVideo_BTN");
        Tap("UIChildrenVideoClassify", "OnRecord");
        Assert.Equal("视频播放记录", record.titleTxt.text);
        // The play record lists the same video with its price, without the sign.
        Assert.Equal(new[] { "5 两只老虎" }, Records());
    }

    [Fact]
    public void J31_CategoriesShowANewBadgeUntilOpened()
    {
        Start();
        Tap("UIMain", "OnClickBTN", "ChildrenVideo_BTN");
        Assert.Equal("UIChildrenVideoClassify", Top);
        var tiles = Rows<UIChildrenVideoClassifyItem>("UIChildrenVideoClassify");
        // Both categories start with a badge; opening the first clears only its own badge.
        Assert.Equal(new[] { true, true }, tiles.Select(t => t.new1.activeSelf));
        // Image URLs carry a resize suffix that scales them to 480 pixels high.
        Assert.EndsWith("/files/img/c1.png?x-oss-process=image/resize,h_480", tiles[0].img1.URL);
        Tap("UIChildrenVideoClassify/scrollView/0", "OnItemClicked");
        Assert.Equal("UIChildrenVideoList", Top);
        Assert.Equal(new[] { "小兔子乖乖", "两只老虎", "数鸭子" }, Grid("UIChildrenVideoList"));
        Tap("UIChildrenVideoList", "OnBack");
        Assert.Equal(new[] { false, true }, Rows<UIChildrenVideoClassifyItem>("UIChildrenVideoClassify").Select(t => t.new1.activeSelf));
        Tap("UIChildrenVideoClassify", "OnSearch");
        Commands.Type("UICommonSearchList", "inputField", "月亮");
        scene.Settle();
        Assert.Equal(new[] { "月亮为什么会变" }, Grid("UICommonSearchList"));
    }

    [Fact]
    public void J32_SchoolAccountStartsOnRecommendedAndTheAllTabPages()
    {
        Start();
        Open("UIChildrenVideoList", "1", "1");
        var list = Find<UIChildrenVideoList>("UIChildrenVideoList");
        // A school account opens on tab 0, the recommended videos (two here); tab 1 lists all of
        // them and pages on pull.
        Assert.True(list.toggles[0].gameObject.activeSelf && list.toggles[0].isOn);
        Assert.Equal(new[] { "小兔子乖乖", "两只老虎" }, Grid("UIChildrenVideoList"));
        Commands.Set("UIChildrenVideoList", "toggles[1]", true);
        scene.Settle();
        Assert.Equal(new[] { "小兔子乖乖", "两只老虎", "数鸭子" }, Grid("UIChildrenVideoList"));
        Pull("UIChildrenVideoList");
        Assert.Equal(new[] { "小兔子乖乖", "两只老虎", "数鸭子", "拔萝卜" }, Grid("UIChildrenVideoList"));
        Tap("UIChildrenVideoList", "OnClickBTN", "0");
        Commands.Type("UICommonSearchList", "inputField", "老虎");
        scene.Settle();
        Assert.Equal(new[] { "两只老虎" }, Grid("UICommonSearchList"));
    }

    [Fact]
    public void J33_PaidVideoIsBoughtOncePlaysAndComesBackFromThePlayer()
    {
        Start();
        Open("UIChildrenVideoList", "1");
        Tap("UIChildrenVideoList/scrollView/0", "OnItemClicked", "1");
        Assert.Equal("5龙币，确认购买？ [确定] [取消]", Dialog);
        Tap("MessageBox", "OnConfirm");
        // Buying at 5 coins plays the video and leaves 50 - 5 = 45; no black panel may stay active
        // after the play.
        Assert.EndsWith("/files/video/2.mp4\")", Played);
        Assert.DoesNotContain(Host.AllGameObjects, g => g.name == "BlackPanel" && g.activeInHierarchy);
        Assert.Equal("45", UserInfo.Gold);
        // The purchase is remembered by video id and screen, so the second tap plays at once with
        // no dialog and no further charge.
        Assert.True(UIDataMgr.IsCheck("2", "UIChildrenVideoList"));
        Tap("UIChildrenVideoList/scrollView/0", "OnItemClicked", "1");
        Assert.Null(Dialog);
        Assert.Equal(2, Played.Split('\n').Length);
        Assert.Equal(45, UserInfo.Balance);
    }

    [Fact]
    public void J34_QuizAfterTheVideoMarksRightAndWrongWithTheirSounds()
    {
        Start();
        Open("UIChildrenVideoList", "1");
        Tap("UIChildrenVideoList/scrollView/0", "OnItemClicked", "0");
        Assert.Equal("UIVideoTest", Top);
        var quiz = Find<UIVideoTest>("UIVideoTest");
        Assert.Equal("问题：1/2", quiz.txtCount.text);
        Assert.Equal("小兔子给谁开了门？", quiz.txtDesc.text);
        // The question's audio clip is set when the quiz opens.
        Assert.Equal("q1", quiz.audioOutSource.clip.name);
        Func<int, Transform> option = i => quiz.testpanel.Find("Select" + i);
        Tap("UIVideoTest", "OnClickSumbit", "1");
        // A wrong answer shows its wrong mark and plays the wrong sound; after 2.2 s that option
        // is hidden.
        Assert.True(option(1).Find("wimg").gameObject.activeSelf);
        Assert.Equal("wrong", quiz.audioInSource.clip.name);
        scene.Wait(2.2f);
        Assert.False(option(1).gameObject.activeSelf);
        Assert.Equal("妈妈", option(0).Find("Info").GetComponent<Text>().text);
        Tap("UIVideoTest", "OnClickSumbit", "0");
        Assert.True(option(0).Find("rimg").gameObject.activeSelf);
        Assert.Equal("right", quiz.audioInSource.clip.name);
        // The next button appears only after a right answer; a wrong answer on the last question
        // leaves it hidden, and tapping next there reports the end.
        Assert.True(quiz.showNextBtn.activeSelf);
        Tap("UIVideoTest", "OnClickNextBtn");
        Assert.Equal("问题：2/2", quiz.txtCount.text);
        Tap("UIVideoTest", "OnClickSumbit", "1");
        Assert.False(quiz.showNextBtn.activeSelf);
        Tap("UIVideoTest", "OnClickNextBtn");
        Assert.Equal("已经是最好一题了！ [确定]", Dialog);
    }

    [Fact]
    public void J35_TeacherRecommendsCheckedVideosWithinTheDailyLimit()
    {
        // The seed's daily limit of 3 is edited to 1, so one submit uses up the day.
        Start(seedEdits: new[] { "\"rec_per_day\": 3", "\"rec_per_day\": 1" });
        Open("UIChildrenVideoList", "1");
        Tap("UIChildrenVideoList", "OnClickBTN", "1");
        Assert.Equal("UIRecommendList", Top);
        Func<string[]> names = () => Rows<UIRecommendListItem>("UIRecommendList").Select(r => r.txtName.text).ToArray();
        Assert.Equal(new[] { "数鸭子", "拔萝卜" }, names());
        Tap("UIRecommendList", "OnClickSubmitBTN");
        Assert.Equal("未选择推荐 [确定]", Dialog);
        Tap("MessageBox", "OnConfirm");
        // Checking row 0 and submitting removes that video from the list; a second submit after
        // that is refused and the list stays as it was.
        Commands.Set("UIRecommendList/scrollView/0", "toggleBox", true);
        Tap("UIRecommendList", "OnClickSubmitBTN");
        Assert.Equal("提交成功 [确定]", Dialog);
        Assert.Equal(new[] { "拔萝卜" }, names());
        Tap("MessageBox", "OnConfirm");
        Commands.Set("UIRecommendList/scrollView/0", "toggleBox", true);
        Tap("UIRecommendList", "OnClickSubmitBTN");
        Assert.Equal("今天推荐数量已用完 [确定]", Dialog);
        Assert.Equal(new[] { "拔萝卜" }, names());
        Tap("MessageBox", "OnConfirm");
        Commands.Type("UIRecommendList", "inputField", "萝");
        Tap("UIRecommendList", "OnBack");
        // After reopening with text left in the search field, the list still holds the one video
        // not yet recommended.
        Tap("UIChildrenVideoList", "OnClickBTN", "1");   // reopened with text left in the field
        Assert.Equal(new[] { "拔萝卜" }, names());
    }

    [Fact]
    public void J36_MoreVideoKindsShowBadgesUntilOpened()
    {
        Start();
        Tap("UIMain", "OnClickBTN", "MoreVideo_BTN");
        var kinds = Find<UIMoreVideoClassify>("UIMoreVideoClassify");
        Assert.True(kinds.newImg1.activeSelf && kinds.newImg2.activeSelf);
        Tap("UIMoreVideoClassify", "OnItemClicked", "1");
        Assert.Equal("UIMoreVideoList", Top);
        // Opening kind 1 clears newImg2 only; newImg1 keeps its badge.
        Assert.Equal(new[] { "恐龙时代", "海洋里的朋友", "恐龙蛋" }, Rows<UIMoreVideoListItem>("UIMoreVideoList").Select(r => r.names.text));
        Tap("UIMoreVideoList", "OnBack");
        Assert.True(kinds.newImg1.activeSelf);
        Assert.False(kinds.newImg2.activeSelf);
        Tap("UIMoreVideoClassify", "OnSearch");
        Assert.Equal("UIMoreVideoSearchList", Top);
    }

    [Fact]
    public void J37_MoreVideoDownloadIsBoughtAndSavedToTheGallery()
    {
        // The seed renames a video so its name holds a slash, which can't be part of a file name
        // in the gallery folder.
        Start(seedEdits: new[] { "\"扫一扫卡片\"", "\"扫一扫/卡片\"" });
        string saved = Utility.GUFunc.GetDCIMPath() + "/AR认字怎么玩.mp4";
        // The gallery file is deleted before the test and again in finally, so a leftover from
        // another run can't satisfy File.Exists.
        File.Delete(saved);
        try
        {
            Open("UIMoreVideoList", "0");
            var row = Rows<UIMoreVideoListItem>("UIMoreVideoList")[0];
            Assert.Equal(new[] { "AR认字怎么玩", "免费", "3" }, new[] { row.names.text, row.plays.text, row.price2.GetComponent<Text>().text });
            Assert.True(row.dlbtn.activeSelf);
            Tap("UIMoreVideoList/scrollView/0", "OnItemClicked", "1");
            Assert.Equal("3龙币，确认购买？ [确定] [取消]", Dialog);
            Commands.Tap("MessageBox", "OnConfirm", null);
            // A short settle shows the start toast; 2.5 s later the download is done, the file is
            // in the gallery and the gallery refresh is logged.
            scene.Settle(0.1f);
            Assert.Equal("开始下载视频《AR认字怎么玩》", Toast);
            scene.Wait(2.5f);
            Assert.Equal("视频《AR认字怎么玩》已下载", Toast);
            Assert.True(File.Exists(saved));
            Assert.Contains("freshenPhotos(\"" + saved + "\")", log.ToString());
            // The 3-coin purchase leaves 50 - 3 = 47 and hides the row's price.
            Assert.Equal(47, UserInfo.Balance);
            Assert.False(row.golds2.activeSelf);

            // A name with a slash can't be saved as a file there: the download ends and can be asked for again.
            Tap("UIMoreVideoList/scrollView/1", "OnItemClicked", "1");
            scene.Wait(6);
            Tap("UIMoreVideoList/scrollView/1", "OnItemClicked", "1");
            Assert.Equal("开始下载视频《扫一扫/卡片》", Toast);
        }
        finally
        {
            File.Delete(saved);
        }
    }

    [Fact]
    public void J38_MoreVideoSearchKeepsAHistoryAndPlaysWithoutLocalDeduction()
    {
        Start();
        Open("UIMoreVideoSearchList");
        Commands.Type("UIMoreVideoSearchList", "inputField", "恐龙");
        scene.Settle();
        Assert.Equal(new[] { "恐龙时代", "恐龙蛋", "太空恐龙" }, Rows<UIMoreVideoSearchListItem>("UIMoreVideoSearchList").Select(r => r.names.text));
        // The search term is saved under the list's history key at index 0.
        Assert.Equal("恐龙", PlayerPrefs.GetString("_UIMoreVideoSearchList0"));   // the chips themselves: J57
        Tap("UIMoreVideoSearchList/scrollView/0", "OnItemClicked", "0");
        Assert.Equal("4龙币，确认购买？ [确定] [取消]", Dialog);
        Tap("MessageBox", "OnConfirm");
        Assert.EndsWith("/files/video/7.mp4\")", Played);
        var row = Rows<UIMoreVideoSearchListItem>("UIMoreVideoSearchList")[0];
        Assert.Equal("播放", row.plays.text);
        Assert.True(row.newimgs.activeSelf);
        // The balance stays at 50 after a 4-coin play from this search; the app takes nothing off
        // locally.
        Assert.Equal(50, UserInfo.Balance);
    }

    /// <summary>The network check and the coin gate before a play or a download, on a balance of 2.</summary>
    [Fact]
    public void CoinGateAsksToChargeWhenShortAndChecksTheNetworkFirst()
    {
        // The balance is set to 2 coins, less than either video used here costs.
        Start(seedEdits: new[] { "\"coins\": 50", "\"coins\": 2" });
        Open("UIChildrenVideoList", "1");
        Host.InternetReachability = NetworkReachability.NotReachable;
        // With no network the first check stops before any coin check.
        Tap("UIChildrenVideoList/scrollView/0", "OnItemClicked", "0");
        Assert.Equal("当前无网络 [确定]", Dialog);
        Tap("MessageBox", "OnConfirm");
        Host.InternetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Tap("UIChildrenVideoList/scrollView/0", "OnItemClicked", "1");
        // On mobile data the player is asked to continue first; then the coin gate refuses, and
        // cancel stays on the list.
        Assert.Equal("当前网络非WIFI，是否继续？ [是] [否]", Dialog);
        Tap("MessageBox", "OnConfirm");
        Assert.Equal("您没有足够的龙币 [充值] [取消]", Dialog);
        Tap("MessageBox", "OnCancel");
        Assert.Equal("UIChildrenVideoList", Top);
        Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Over a local network, video 0 (the free one) plays with no dialog and goes on to its
        // quiz, which Back leaves.
        Tap("UIChildrenVideoList/scrollView/0", "OnItemClicked", "0");
        Assert.Null(Dialog);
        Assert.EndsWith("/files/video/1.mp4\")", Played);
        Back("UIVideoTest");
        Open("UIMoreVideoList", "0");
        Tap("UIMoreVideoList/scrollView/0", "OnItemClicked", "1");
        Assert.Equal("您没有足够的龙币 [充值] [取消]", Dialog);
        // The 3-coin download is refused on a 2-coin balance; confirming opens the charge screen
        // and the balance stays 2.
        Tap("MessageBox", "OnConfirm");
        Assert.Equal("UICharge", Top);
        Assert.Equal("2", UserInfo.Gold);
    }

    /// <summary>
    /// Each sale type (home activityFlag) picks the endpoint per tab and how UIChargeItem shows the
    /// price: plain, discounted with the original struck ("原价"), or with the bonus; cut to 2 decimals.
    /// </summary>
    [Theory]
    [InlineData(0, "￥6.00", null, null, "￥18.00", null)]
    [InlineData(1, "￥4.99", "原价 ￥6.00", null, "￥15.00", "原价 ￥18.00")]
    [InlineData(2, "￥6.00", null, null, "￥15.00", "原价 ￥18.00")]
    [InlineData(3, "￥4.99", "原价 ￥6.00", null, "￥18.00", null)]
    [InlineData(4, "￥6.00", null, "6", "￥18.00", null)]
    [InlineData(5, "￥6.00", null, "6", "￥15.00", "原价 ￥18.00")]
    public void PriceShowsPerSaleTypeAndTab(int saleType, string coin, string coinWas, string bonus, string card, string cardWas)
    {
        // The seed sets the sale type and a discount price of 4.999, which is shown cut to 4.99
        // rather than rounded to 5.00.
        Start(seedEdits: new[] { "\"activity_flag\": 0", "\"activity_flag\": " + saleType, "\"present\": \"5.00\"", "\"present\": \"4.999\"" });
        // The bar's sale mark shows for every type but 0.
        Assert.Equal(saleType != 0, Find<FastChargePnl>("FastChargePnl").saleObj.activeSelf);
        Tap("FastChargePnl", "OnCharge");
        // The struck original price and the bonus count only when their panels are active;
        // otherwise the entry is null. By the table, types 1 and 3 discount coins, 1, 2 and 5
        // discount cards, and 4 and 5 show a bonus.
        Func<UIChargeItem, string[]> shown = r => new[] { r.txtPrice.text,
            r.pnlPrice2.activeSelf ? r.txtPrice2.text : null, r.pnlPrice3.activeSelf ? r.txtPrice3.text : null };
        Assert.Equal(new[] { coin, coinWas, bonus }, shown(Rows<UIChargeItem>("UICharge")[0]));
        Commands.Set("UICharge", "toggles[1]", true);
        scene.Settle();
        Assert.Equal(new[] { card, cardWas, null }, shown(Rows<UIChargeItem>("UICharge")[0]));
    }

    /// <summary>Pulling past a list's end loads the next page; an empty page adds nothing and is asked again.</summary>
    [Fact]
    public void ListsPageOnPullAndStopAtTheEnd()
    {
        // With pages of 2, the four videos fill two pages; the third pull gets an empty page and
        // adds nothing.
        Start(seedEdits: new[] { "\"page_size\": 3", "\"page_size\": 2" });
        Open("UIMoreVideoList", "1");
        Func<string[]> more = () => Rows<UIMoreVideoListItem>("UIMoreVideoList").Select(r => r.names.text).ToArray();
        Assert.Equal(new[] { "恐龙时代", "海洋里的朋友" }, more());
        Pull("UIMoreVideoList");
        Pull("UIMoreVideoList");
        Pull("UIMoreVideoList");
        Assert.Equal(new[] { "恐龙时代", "海洋里的朋友", "恐龙蛋", "太空恐龙" }, more());

        Tap("UIMoreVideoList", "OnClickBTN", "0");
        Commands.Type("UICommonSearchList", "inputField", "恐龙");
        scene.Settle();
        // The search gets one full page of two, then a page of one; the second pull adds nothing.
        Assert.Equal(new[] { "恐龙时代", "恐龙蛋" }, Grid("UICommonSearchList"));
        Pull("UICommonSearchList");
        Pull("UICommonSearchList");
        Assert.Equal(new[] { "恐龙时代", "恐龙蛋", "太空恐龙" }, Grid("UICommonSearchList"));
        foreach (string slot in new[] { "0", "1", "2" })
        {
            Tap("UICommonSearchList/scrollView/0", "OnItemClicked", slot);
            Tap("MessageBox", "OnConfirm");
        }
        // Buying all three found videos costs 4 + 6 + 2 = 12, leaving 50 - 12 = 38.
        Assert.Equal(38, UserInfo.Balance);
        Back("UICommonSearchList");

        Tap("UIMoreVideoList", "OnRecord");
        // Records page two at a time, newest first; one pull adds the oldest, and a further pull
        // adds nothing.
        Assert.Equal(new[] { "2 太空恐龙", "6 恐龙蛋" }, Records());
        Pull("UICommonRecord");
        Pull("UICommonRecord");
        Assert.Equal(new[] { "2 太空恐龙", "6 恐龙蛋", "4 恐龙时代" }, Records());

        Back("UICommonRecord");
        Back("UIMoreVideoList");
        Open("UIMoreVideoSearchList");
        Commands.Type("UIMoreVideoSearchList", "inputField", "恐龙");
        scene.Settle();
        Pull("UIMoreVideoSearchList");
        Pull("UIMoreVideoSearchList");
        // The more-video search pages the same way, ending with all three matches.
        Assert.Equal(new[] { "恐龙时代", "恐龙蛋", "太空恐龙" }, Rows<UIMoreVideoSearchListItem>("UIMoreVideoSearchList").Select(r => r.names.text));
    }
}
