using System.IO;
using System.Linq;
using System.Net.Http;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The jobs that reach the phone, through the scripts' own bridges to the Android device stand-in.</summary>
[Collection("Host")]
public class DeviceTests : SceneTest
{
    public DeviceTests()
    {
        StartScene();
    }

    [Fact]
    public void AVideoPlaysAndItsQuizOpensAfterIt()
    {
        Assert.StartsWith("== UIMain", Login());
        Open("UIChildrenVideoList", "1");
        string seen = Tap("UIChildrenVideoList/scrollView/0", "OnItemClicked", "0");
        Assert.Contains("[Android] PlayLocalMedia(\"LocalMediaPlayerLibary\", \"" + scene.Server.Url + "/files/video/1.mp4\")", log.ToString());
        Assert.StartsWith("== UIVideoTest", seen);
        Assert.Contains("txtDesc: 小兔子给谁开了门？", seen);
    }

    [Fact]
    public void AWeChatLoginSaysWeChatIsNotInstalled()
    {
        string seen = Tap("UILogin", "OnThirdPlatformLogin", "WX");
        Assert.StartsWith("== UILogin", seen);
        Assert.Contains("-- dialog: 您未安装微信客户端！ [确定]", seen);
    }

    /// <summary>To UIPay for the 60-coin product and a tap on Alipay; returns what a person sees.</summary>
    string PayWithAlipay()
    {
        Assert.StartsWith("== UIMain", Login());
        Open("UICharge");
        Assert.StartsWith("== UIPay", Tap("UICharge/scrollView/0", "OnItemClicked"));
        return Tap("UIPay", "OnClickBTN", "0");
    }

    [Fact]
    public void AnAlipayPaymentEndsUnpaidWithNoCoinsAdded()
    {
        string seen = PayWithAlipay();
        Assert.NotNull(scene.Server.LastOrderId);
        Assert.DoesNotContain("充值成功", seen);
        Back();
        Assert.Contains("FastChargePnl/txtGold: 50", Back());
        Assert.Contains("FastChargePnl/txtGold: 50", Open("UICharge"));
    }

    [Fact]
    public void CoinsArriveOnlyWhenATestPaysThePaymentAndTheBillingSideMarksTheOrderPaid()
    {
        AndroidDevice.PayNextPayment();
        Assert.Contains("-- dialog: 充值成功，5分钟之内到账！", PayWithAlipay());
        Tap("MessageBox", "OnConfirm");
        Back();
        Assert.Contains("FastChargePnl/txtGold: 50", Open("UICharge"));
        Assert.True(scene.Server.MarkPaid(scene.Server.LastOrderId));
        Assert.False(scene.Server.MarkPaid(scene.Server.LastOrderId));
        Back();
        Assert.Contains("FastChargePnl/txtGold: 110", Open("UICharge"));
    }

    [Fact]
    public void TheQRScanOfAnARCardsIdOpensItsWord()
    {
        AndroidDevice.QRCodeText = "102";
        Assert.StartsWith("== UIMain", Login());
        Assert.Contains("-- dialog: 2龙币，确认购买？", Tap("UIMain", "OnClickBTN", "ScanQR_BTN"));
        Tap("MessageBox", "OnConfirm");
        scene.Settle(4);
        Assert.Equal("ARWordModule", UIManager.GetCurrShowUIName());
        Assert.Equal("小猫 cat", Commands.Resolve("ARWordModule").GetComponent<ARWordModule>().txtCNEN.text);
    }

    [Fact]
    public void ASchoolMessagePostedWithAnAlbumPhotoIsReadBackWithThatPhoto()
    {
        string album = Path.Combine(data, "album");
        Directory.CreateDirectory(album);
        var noise = new byte[40 * 30 * 3];
        new System.Random(7).NextBytes(noise);
        string photo = Path.Combine(album, "photo.png");
        using (FileStream f = File.Create(photo))
            new StbImageWriteSharp.ImageWriter().WritePng(noise, 40, 30, StbImageWriteSharp.ColorComponents.RedGreenBlue, f);
        AndroidDevice.AlbumFolder = album;
        Assert.StartsWith("== UIMain", Login());
        Open("UIPostnews");
        Tap("UIPostnews", "OnClickAddImg", "0");
        Tap("UIPostnews", "selectformBtnClick", "1");
        Commands.Type("UIPostnews", "Title_InputField", "运动会");
        Commands.Type("UIPostnews", "Info_InputField", "明天开运动会，请穿运动鞋。");
        Assert.Contains("-- dialog: 发送成功", Tap("UIPostnews", "OnClickPost"));
        for (int i = 0; i < 300 && AndroidDevice.UploadsInFlight > 0; i++) scene.Frame();
        Tap("MessageBox", "OnConfirm");

        Assert.Contains("== UINewsFullInfo", Tap("UINewsList/scrollView/0", "OnItemClicked"));
        Assert.Contains("txtTile: 运动会", Show());
        var page = (UIImageViewerItem)Commands.Resolve("UINewsFullInfo").GetComponent<UINewsFullInfo>().pageView.Items[0];
        Assert.Equal(new Vector2(40, 30), page.img.GetNativeSize());
        using (var http = new HttpClient())
            Assert.Equal(File.ReadAllBytes(photo), http.GetByteArrayAsync(page.img.URL).Result);
    }
}
