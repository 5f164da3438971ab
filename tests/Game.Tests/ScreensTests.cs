using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The screens of issue 5 (UILogin, UICommonSearchList, UIImageViewer) as the start builds them, on the game server stand-in.</summary>
[Collection("Host")]
public class ScreensTests : SceneTest
{
    public ScreensTests()
    {
        StartScene();
    }

    [Fact]
    public void UILoginRefusesEmptyFieldsAndAWrongPasswordThenARegisteredPhoneLandsOnUIMain()
    {
        Assert.Contains("-- dialog: 请输入手机号 [确定]", Login("", "123456"));
        Tap("MessageBox", "OnConfirm");
        Assert.Contains("-- dialog: 请输入密码 [确定]", Login("13800000001", ""));
        Tap("MessageBox", "OnConfirm");
        Assert.Contains("-- toast: 账号或密码错误", Login("13800000001", "000000"));
        Assert.Equal("UILogin", UIManager.GetCurrShowUIName());

        string seen = Login("13800000001", "123456");
        Assert.StartsWith("== UIMain", seen);
        Assert.Contains("FastChargePnl/txtGold: 50", seen);
        Assert.Equal("Phone", UserInfo.Self.AccountType);
    }

    [Fact]
    public void SearchFindsAVideoByAWordOfItsNameAndPlaysItAfterTheCoinCheck()
    {
        Login("13800000001", "123456");
        Open("UIChildrenVideoClassify");
        Tap("UIChildrenVideoClassify", "OnSearch");
        Commands.Type("UICommonSearchList", "inputField", "老虎");
        scene.Settle();
        string seen = Show();
        Assert.Contains("oneItem0/names0: 两只老虎", seen);
        Assert.DoesNotContain("names1", seen);

        Assert.Contains("-- dialog: 5龙币，确认购买？ [确定] [取消]", Tap("UICommonSearchList/scrollView/0", "OnItemClicked", "0"));
        Tap("MessageBox", "OnConfirm");
        Assert.Contains("[Android] PlayLocalMedia(\"LocalMediaPlayerLibary\", \"" + scene.Server.Url + "/files/video/2.mp4\")", log.ToString());
        Assert.Equal(45, UserInfo.Balance);
    }

    [Fact]
    public void ANewsArticlesImageOpensUIImageViewerAtTheTappedIndex()
    {
        Login("13800000001", "123456");
        Open("UINewsList");
        Assert.Contains("== UINewsFullInfo", Tap("UINewsList/scrollView/0", "OnItemClicked"));
        Tap("UINewsFullInfo/scrollRect/Viewport/Content/pageView/1", "OnItemClicked");

        Assert.Equal("UIImageViewer", UIManager.GetCurrShowUIName());
        UIImageViewer viewer = Commands.Resolve("UIImageViewer").GetComponent<UIImageViewer>();
        PageView pages = viewer.pageView;
        Assert.Equal(2, pages.Items.Count(p => p.gameObject.activeSelf));
        Assert.EndsWith("/files/img/n2.png", ((UIImageViewerItem)pages.Items[1]).img.URL);
        Assert.Equal(-pages.TempItem.sizeDelta.x, pages.GetComponent<ScrollRect>().content.anchoredPosition.x);
        Assert.Equal(new[] { true, false }, viewer.imgPageIdxPanel.GetComponentsInChildren<ImgPageIdx>().OrderBy(d => d.RealIndex).Select(d => d.btnCheck.interactable));
    }
}
