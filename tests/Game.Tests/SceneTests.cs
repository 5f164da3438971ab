using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests : SceneTest
{
    static T Msg<T>(string json) { return JsonUtility.FromJson<T>(json); }

    /// <summary>
    /// The start's scene with the game server stand-in boots to UILogin over UIMain; after a login
    /// every registered prefab opens on top, with the parameters its callers pass, and logs no exception.
    /// </summary>
    [Fact]
    public void EveryPrefabOpensOnTopOfTheStartedScene()
    {
        var failures = new List<string>();
        StartScene();
        Assert.Equal("UILogin", UIManager.GetCurrShowUIName());
        Login();
        Assert.Equal("UIMain", UIManager.GetCurrShowUIName());

        string files = scene.Server.Url + "/files/";
        STCamDeviceController.t2dPhoto = new Texture2D(8, 8);
        var args = new Dictionary<string, object[]>
        {
            ["UICharge"] = null, ["UISetup"] = null, ["UISavePhoto"] = null, ["UIBindPhone"] = null,
            ["UIPostnews"] = null, ["UIUserInfo"] = null, ["UIAboutUs"] = null, ["UILogin"] = null,
            ["UIGoldInstruction"] = null, ["UILocalVideoList"] = null, ["PopUIParentalControl"] = null, ["PopUIResttime"] = null,
            ["UIVideoTest"] = new object[] { Msg<VideoPlayRequestMsg>("{\"data\":{\"id\":\"1\",\"cid\":\"1\",\"video_name\":\"小兔子乖乖\",\"questions\":[{\"id\":\"1\",\"vid\":\"1\",\"content\":\"小兔子给谁开了门？\",\"answer\":\"A\",\"voice_uri\":\"" + files + "audio/q1.wav\",\"correct_dub\":\"" + files + "audio/right.wav\",\"wrong_dub\":\"" + files + "audio/wrong.wav\",\"items\":[{\"key\":\"A\",\"val\":\"妈妈\"},{\"key\":\"B\",\"val\":\"大灰狼\"}]}]}}") },
            ["UICommonRecord"] = new object[] { "ARWordRecord" },
            ["UIARWordsList"] = new object[] { "1" },
            ["UIChildrenVideoList"] = new object[] { "1", "1" },
            ["UIRecommendList"] = new object[] { CommonSearchType.Video, "/api/0/video/bp/rec_select", "1" },
            ["UICommonSearchList"] = new object[] { CommonSearchType.Video, "/api/0/video/list", "1" },
            ["UIPay"] = new object[] { "100龙币", Msg<ReadyToPayMsg>("{\"data\":{\"pay_balance\":\"50\",\"param\":{\"p_price\":\"10.00\",\"product_id\":\"1\",\"salt\":\"s\",\"sign\":\"x\"}}}"), "1", 10 },
            ["UIMoreVideoList"] = new object[] { "0" },
            ["UINewsFullInfo"] = new object[] { "1" },
            ["UIImageViewer"] = new object[] { 1, new[] { files + "a.png", files + "b.png" } },
            ["UIResetPassword"] = new object[] { 1 },
            ["ARWordModule"] = new object[] { files + "arw/101.zip", files + "w101.png" },
            ["PopUINoticeboard"] = new object[] { "作为新用户，您获得了20龙币！" },
            ["PopUISignin"] = new object[] { Msg<SigninMsg>("{\"data\":{\"giveCoin\":5,\"signDays\":3,\"signCount\":1,\"todayFlag\":false}}") },
            ["PopUIShare"] = new object[] { Msg<UIShareMsg>("{\"data\":{\"todayShareCoin\":0,\"shareTotalCoin\":10}}") },
        };
        Assert.Contains("UIRegister", scene.Registered);
        foreach (string name in scene.Registered)
        {
            object[] a;
            if (!args.TryGetValue(name, out a)) a = new object[0];
            int seen = log.ToString().Length;
            if (name == "PopUIMessageList")
                PopUIMessageList.PopUI(new PopMessageListMsg.DataItem { id = "1", title = "通知", summary = "新视频上线了", link = "http://example.com/a", popupStyle = "1" });
            else if (name.StartsWith("PopUI"))
                PopUIManager.PopUI(name, a);
            else
                UIManager.OpenUI(name, a);
            GameObject pop = null;
            string top = null;
            for (int frame = 0; frame < 30 && top != name && top != name + "(Clone)"; frame++)
            {
                scene.Frame();
                pop = PopUIManager.Self.Layer.GetComponentsInChildren<PopUIBase>().Select(p => p.gameObject).FirstOrDefault();
                top = name.StartsWith("PopUI") ? (pop ? pop.name : null) : UIManager.GetCurrShowUIName();
            }
            if (top != name && top != name + "(Clone)") failures.Add(name + ": on top is " + top);
            scene.Settle();
            failures.AddRange(log.ToString().Substring(seen).Split('\n').Where(l => l.Contains("Exception")).Select(l => name + ": " + l));
            if (pop) pop.GetComponent<PopUIBase>().ForceClose();
        }
        Assert.True(failures.Count == 0, string.Join("\n", failures));
    }
}
