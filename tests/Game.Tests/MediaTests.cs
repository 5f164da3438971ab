using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The image, AR, photo and audio jobs, through the scripts in the started scene on what the game server stand-in serves.</summary>
[Collection("Host")]
public class MediaTests : SceneTest
{
    string files;

    void Start(RuntimePlatform platform = RuntimePlatform.Android)
    {
        StartScene(platform: platform);
        files = scene.Server.Url + "/files/";
    }

    static StbImageSharp.ImageResult Decode(string path)
    {
        return StbImageSharp.ImageResult.FromMemory(File.ReadAllBytes(path), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
    }

    [Fact]
    public void WebImageShowsADownloadedPngAtItsSizeAndImageCloudKeepsItOnDisk()
    {
        Start();
        Login();
        UIManager.OpenUI("UIChildrenVideoClassify", null);
        scene.Settle();
        WebImage image = Commands.Resolve("UIChildrenVideoClassify").GetComponentsInChildren<WebImage>(false).First(w => w.URL.Length > 4);
        Assert.Equal(new Vector2(24, 24), image.GetNativeSize());
        Assert.Equal(24, Decode(Path.Combine(AppConfig.ImageSavePath, ImageCloud.URLToImageName(image.URL))).Width);
    }

    [Fact]
    public void ARWordModuleShowsTheWordOfItsPackageAndATapOnTheModelPlaysWordMp3()
    {
        Start();
        UIManager.OpenUI("ARWordModule", new object[] { files + "arw/101.zip", files + "w101.png" });
        scene.Settle(4);
        var module = Find<ARWordModule>("ARWordModule");
        InteractiveModel model = module.opObj.GetComponentInChildren<InteractiveModel>();
        Assert.Equal("word(Clone)", model.name);
        Assert.Equal("兔子 rabbit", module.txtCNEN.text);
        Vector3 at = module.ARCamera.WorldToScreenPoint(model.transform.position);
        Host.Tap(at.x, at.y);
        scene.Frame();
        scene.Frame();
        AudioSource sound = model.GetComponent<AudioSource>();
        Assert.True(sound.isPlaying);
        Assert.Equal("word", sound.clip.name);
    }

    [Fact]
    public void APhotoTakenInTheARWordModuleIsSavedAsAJpgOfTheScreen()
    {
        Start(RuntimePlatform.WindowsPlayer);
        UIManager.OpenUI("ARWordModule", new object[] { files + "arw/101.zip", files + "w101.png" });
        scene.Settle();
        Find<ARWordModule>("ARWordModule").TakePhoto();
        scene.Settle();
        Assert.Equal("UISavePhoto", UIManager.GetCurrShowUIName());
        Commands.Tap("UISavePhoto", "OnClickBTN", "Save_BTN");
        scene.Settle();
        StbImageSharp.ImageResult photo = Decode(Directory.GetFiles(data, "*.jpg").Single());
        Assert.Equal(new[] { Host.ScreenWidth, Host.ScreenHeight }, new[] { photo.Width, photo.Height });
    }

    [Fact]
    public void UIVideoTestDownloadsAndPlaysTheVoiceOfItsQuestion()
    {
        Start();
        var msg = JsonUtility.FromJson<VideoPlayRequestMsg>("{\"data\":{\"id\":\"1\",\"questions\":[{\"id\":\"1\",\"content\":\"小兔子给谁开了门？\",\"answer\":\"A\",\"voice_uri\":\""
            + files + "audio/q1.wav\",\"correct_dub\":\"" + files + "audio/right.wav\",\"wrong_dub\":\"" + files + "audio/wrong.wav\",\"items\":[{\"key\":\"A\",\"val\":\"妈妈\"}]}]}}");
        UIManager.OpenUI("UIVideoTest", new object[] { msg });
        scene.Frame();
        AudioSource voice = Find<UIVideoTest>("UIVideoTest").audioOutSource;
        for (int i = 0; i < 300 && !voice.isPlaying; i++) scene.Frame();
        Assert.True(voice.isPlaying);
        Assert.Equal("q1", voice.clip.name);
        Assert.True(File.Exists(Path.Combine(AppConfig.AudioSavePath, "q1.wav")));
    }
}
