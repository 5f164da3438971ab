/*
 * Opens the AR word module on a zip package and an image served by the scene's game server. It
 * checks the cloned model and the word text, then taps the model on screen and expects its own
 * audio clip to play.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The AR word module on a package that the game server stand-in serves, through the scripts in the started scene.</summary>
[Collection("Host")]
public class MediaTests : SceneTest
{
    string files;

    void Start(RuntimePlatform platform = RuntimePlatform.Android)
    {
        StartScene(platform: platform);
        // Both module URLs are built on this prefix, so Start must run before a test body uses
        // files.
        files = scene.Server.Url + "/files/";
    }

    [Fact]
    public void ARWordModuleShowsTheWordOfItsPackageAndATapOnTheModelPlaysWordMp3()
    {
        Start();
        UIManager.OpenUI("ARWordModule", new object[] { files + "arw/101.zip", files + "img/w101.png" });
        scene.Settle(4);
        var module = Find<ARWordModule>("ARWordModule");
        InteractiveModel model = module.opObj.GetComponentInChildren<InteractiveModel>();
        Assert.Equal("word(Clone)", model.name);
        Assert.Equal("兔子 rabbit", module.txtCNEN.text);
        // The tap goes where the AR camera projects the model's world position, so it lands on the
        // model; the two frames after it let the tap be handled before the sound is checked.
        Vector3 at = module.ARCamera.WorldToScreenPoint(model.transform.position);
        Host.Tap(at.x, at.y);
        scene.Frame();
        scene.Frame();
        AudioSource sound = model.GetComponent<AudioSource>();
        Assert.True(sound.isPlaying);
        Assert.Equal("word", sound.clip.name);
    }
}
