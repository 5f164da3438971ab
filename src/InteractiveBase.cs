/*
 * Base behaviour for a tappable model. On Start it fits a box collider around all its renderers if
 * it has none, then shifts and turns itself by fixed offsets. A click plays currAC. If no clip is
 * loaded yet, the click instead loads mp3Name.mp3 from the folder extracted from the zip named by
 * Arword_zip_url.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Utility;

public class InteractiveBase : MonoBehaviour
{
	public bool isNeedcurrACAutoPlay = false;
    public Animation Anim;
    private AudioSource sound;

	string arword_zip_url = string.Empty;
	/// <summary>
	/// Looks up the AudioSource on first use and tries again on each access while none exists; a
	/// null result makes OnClicked skip audio.
	/// </summary>
	public AudioSource Sound
    {
        get {
            if (sound == null) {
                sound = GetComponent<AudioSource>();
            }

            return sound;
        }
    }

    public AudioClip currAC;
    public string mp3Name;

	[HideInInspector]
	public Vector3 initPositionOff = new Vector3(-0.3f, 0.0f, 0.0f); 
	[HideInInspector]
	public Vector3 initRotaion = new Vector3(0, 10.0f, 0);

	public string Arword_zip_url {
		get {
			return arword_zip_url;
		}
		set {
			arword_zip_url = value;
		}
	}

	void Start()
    {
        if (transform.GetComponent<BoxCollider>() == null)
        {
            AddPerfectBoxCollider();
        }

		// The offsets are added once, on top of the local pose the object already had; the
		// defaults shift it by -0.3 on x and turn it 10 degrees about y.
		transform.localPosition += initPositionOff;
		transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + initRotaion);
    }

    void AddPerfectBoxCollider()
    {
        Transform refsTr = transform;
        Vector3 originalPosition = refsTr.position;
        Quaternion originalRotation = refsTr.rotation;
        Vector3 originalScale = refsTr.localScale;
        // The object is moved to the origin with no rotation and unit scale so that the
        // world-space renderer bounds line up with its local space; the original pose is restored
        // at the end.
        refsTr.position = Vector3.zero;
        refsTr.rotation = Quaternion.Euler(Vector3.zero);
        refsTr.localScale = Vector3.one;
 
        // Every collider on the object and its children is destroyed, so only the fitted box
        // remains.
        Collider[] cols = refsTr.GetComponentsInChildren<Collider>();
        foreach (Collider c in cols)
        {
            DestroyImmediate(c);
        }
 
        Vector3 center = Vector3.zero;
        Renderer[] renderers = refsTr.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            center += r.bounds.center;
        }
        center /= renderers.Length;
 
        // Starting from the average centre with zero size, encapsulating each renderer's bounds
        // gives one box that covers them all.
        var bounds = new Bounds(center, Vector3.zero);
        foreach (Renderer r in renderers)
        {
            bounds.Encapsulate(r.bounds);
        }
 
        BoxCollider bc = refsTr.gameObject.AddComponent<BoxCollider>();
        bc.center = bounds.center - refsTr.position;
	    bc.size = bounds.size;
 
        refsTr.position = originalPosition;
        refsTr.rotation = originalRotation;
        refsTr.localScale = originalScale;
	}

	public virtual void OnClicked()
    {
        if (Sound != null) {
			PlayAudio();
        }

        SkinnedMeshRenderer _smr = GetComponentInChildren<SkinnedMeshRenderer>();
        if(_smr)
        {
        }
    }

    void PlayAudio()
    {
        // With no clip cached, a click only starts loading; LoadAudio stores currAC, so sound
        // first plays on a later click.
        if (currAC != null) {
            RealPlay();
        }else {            
            GetAudio();
        }
    }

	void RealPlay()
    {
        Sound.loop = false;

        // A click while sound is already playing is ignored rather than restarting it.
        if (!Sound.isPlaying) {
            Sound.Stop();
            Sound.clip = currAC;
            Sound.Play();
        }
    }

    public void GetAudio()
    {
        if (!IsActived)
            return;

        // Only an address containing http is accepted; any other address shows a message and loads
        // nothing.
        if (!Arword_zip_url.Contains("http"))
        {
            MessageBox.ShowOnlyText("音频地址无效");
            return;
        }

        // For example, a URL ending in /pack.zip?x=1 gives pack.zip and the folder pack, so the
        // file looked for is ZipFilePath/pack/mp3Name.mp3.
        string zipFileName = GUFunc.URLToFileName(Arword_zip_url);
        string extractFolderName = zipFileName.Replace(".zip", string.Empty);
        string mp3filename = string.Format("{0}/{1}/{2}.mp3", AppConfig.ZipFilePath, extractFolderName, mp3Name);
        
        if (File.Exists(mp3filename))
        {
            if(IsActived)
                StartCoroutine(LoadAudio(mp3filename));
        }else{
            if(IsActived)
                MessageBox.ShowOnlyText(mp3Name + ".mp3未找到");
        }
    }

    IEnumerator LoadAudio(string mp3filename)
    {
        string path = "file:///"+mp3filename;
        WWW www = new WWW(path);
        yield return www;
        // On any load error currAC stays null, so the next click tries loading again.
        if (www.isDone && www.error == null && www.audioClip != null)
        {
            currAC = www.audioClip;
        }
        www.Dispose();
    }

    protected bool IsActived
    {
        get {
            return this.gameObject.activeSelf;
        }
    }
}
