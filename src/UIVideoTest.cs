/*
 * Runs a multiple-choice quiz over the questions in the VideoPlayRequestMsg passed on open.
 * CreateNextTest advances currTestIdx, CreateTest copies that question's items into Answers, and
 * UpdateAnswers fills up to four choice panels that _Update_ resizes every frame. OnClickSumbit
 * checks each tap: after a right pick it waits for the next button, and a wrong pick is removed
 * two seconds later. Question voices and feedback dubs are cached separately, read from local
 * files or downloaded first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Utility;

public class UIVideoTest : UIBase {
	/// <summary>
	/// PlayInAudio falls back to index 0 after a right pick and to index 1 after a wrong one.
	/// </summary>
	private static string[] preLoadAudios = new string[]{
		"答对了.mp3",
		"请再试一次.mp3"
	};
	
	private const int maxSelectCount = 4;
	private Transform[] selectPnls = new Transform[maxSelectCount];
	private Image[]     rimgs = new Image[maxSelectCount];
	private Image[]     wimgs = new Image[maxSelectCount];
	private Text[]      txtInfos = new Text[maxSelectCount];
	private Text[]      txtIdxs = new Text[maxSelectCount];

	public Transform 	testpanel;
	// 两个 Audio
	public AudioSource  audioInSource;
	public AudioSource  audioOutSource;
	/// <summary>
	/// Question voices, keyed by file name; _Close_ destroys them, while resourceAudios keeps the
	/// feedback clips across opens.
	/// </summary>
	private Dictionary<string,AudioClip> voiceClips = new Dictionary<string, AudioClip>();
	// 内置 audio
	private Dictionary<string,AudioClip> resourceAudios = new Dictionary<string, AudioClip>();

	private int			currTestIdx;
	private bool		isWaitting;

	public Text			txtCount;
	public Text			txtDesc;
	public GameObject	showNextBtn;
	public ScrollRect	scrollRect;

	/// <summary>
	/// Panel position of the last wrong pick, which ResetCurrTest removes.
	/// </summary>
	private int lastWrongAnswerIdx = -1;

	private VideoPlayRequestMsg videoPlayRequestMsg;
	
	protected override void _Start_(){
		StartCoroutine(LoadResourceAudios());

		LoadUI();
		ClearSelects();
	}
	
	const float answerItemHeight = 40;
	const int oneLineWordCount = 15;
	// 这种加载位置和scrollview大小的方式，如果scrollview大小改变会出现问题
	protected override void _Update_(){
		// Sizes each visible panel by its wrapped lines: a preferredWidth of 500 over a width of
		// 200 gives ceil(2.5) = 3 lines, so 120 high; the scroll content gets the sum.
		float height = 0;
		for(int i=0;i<maxSelectCount;i++){
			if(i < Answers.Count) {
				RectTransform txtRect = txtInfos[i].GetComponent<RectTransform>();
				RectTransform panelRect = selectPnls[i].GetComponent<RectTransform>();
				float lineCount = Mathf.Ceil (txtInfos[i].preferredWidth / txtRect.rect.size.x);
				panelRect.sizeDelta = new Vector2(panelRect.sizeDelta.x, answerItemHeight*lineCount);
				height += panelRect.sizeDelta.y;
			}
		}
		
		scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, height);
	}
	
	void LoadUI() {
		// Both _Start_ and _Open_ call this, and the null check on slot 0 makes only the first
		// call look up the children.
		if(selectPnls[0]==null) {
			for(int pi=0; pi<maxSelectCount; ++pi) {
				selectPnls[pi] = testpanel.FindChild ("Select"+pi);
				rimgs[pi] = selectPnls[pi].FindChild("rimg").GetComponent<Image>();
				wimgs[pi] = selectPnls[pi].FindChild("wimg").GetComponent<Image>();
				txtInfos[pi] = selectPnls[pi].FindChild("Info").GetComponent<Text>();
				txtIdxs[pi] = selectPnls[pi].FindChild("Idx").GetComponent<Text>();
			}
		}
	}
	
	protected override void _Open_() { 
		BlackPanel.Show(false);
		LoadingPanel.Show(gameObject.name, false);

		LocalAudioPlayer.SetBGVolume(0.15f);

		LoadUI();
		// txtCount txtDesc
		txtCount.text = string.Empty;
		txtDesc.text = string.Empty;

		for(int pi=0; pi<maxSelectCount; ++pi) {
			selectPnls[pi].gameObject.SetActive(false);
		}
		
		// A first parameter of another type makes the cast throw InvalidCastException; setting -1
		// lets CreateNextTest start at 0.
		if(openParams != null && openParams.Length > 0) {
			videoPlayRequestMsg = (VideoPlayRequestMsg)openParams[0];
			currTestIdx = -1;
			CreateNextTest();
		}else {
		}
	}
	
	protected override void _Close_() { 
		LocalAudioPlayer.SetBGVolume(0.5f);

		foreach(var ac in voiceClips.Values) {
			Destroy(ac);
		}
		voiceClips.Clear ();
	}

	IEnumerator LoadResourceAudios() {
		LoadingPanel.Show(gameObject.name, true);
		
		for(int i=0; i<preLoadAudios.Length; ++i) {
			AudioClip ac = WebResources.Load<AudioClip>(preLoadAudios[i]);
			resourceAudios.Add(preLoadAudios[i], ac);
			yield return null;
		}
		
		LoadingPanel.Show(gameObject.name, false);
	}

	/// <summary>
	/// Skips keys that are already cached, reads a local copy at once, and otherwise downloads
	/// first; a failed download leaves PlayInAudio on its fallback.
	/// </summary>
	void LoadInAudio(string url) {
		string keyname = GUFunc.URLToFileName (url);
		if(resourceAudios.ContainsKey(keyname)) {
			return;
		}
		
		string localPath = GUFunc.URLToLocalAudioPath(url);
		if(File.Exists(localPath)) {
			StartCoroutine(LoadInAudioLocal (localPath));
		}else {
			MDLTask mdlTask = new MDLTask (MediaType.Audio, url, delegate(string text) {
				if(text == "succ") {
					StartCoroutine(LoadInAudioLocal (localPath));
				}else {
				}
			});
			MediaDownloadMgr.DoTask(mdlTask);
		}
	}
	IEnumerator LoadInAudioLocal(string localPath) {
		// PlayInAudio finds this clip only if this key equals the one it derives from the URL.
		string keyname = GUFunc.URLToFileName (localPath);
		string path = "file:///" + localPath;
		WWW www = new WWW(path);
		yield return www;
		if (www.error == null && www.audioClip != null) {
			// The same feedback file may load twice before the first finishes; the first is kept.
			if(!resourceAudios.ContainsKey(keyname)) {
				resourceAudios.Add(keyname, www.audioClip);
			}
		}
	}

	/// <summary>
	/// Plays on audioInSource and cuts off earlier feedback; if neither the dub nor its fallback is
	/// cached, nothing plays.
	/// </summary>
	void PlayInAudio(string url, bool isright=true) {
		string keyname = GUFunc.URLToFileName (url);
		
		AudioClip ac;
		if(resourceAudios.TryGetValue(keyname, out ac)) {
			if(audioInSource.isPlaying) {
				audioInSource.Stop();
			}
			audioInSource.clip = ac;
			audioInSource.Play();
		}else {
			keyname = isright ? preLoadAudios[0] : preLoadAudios[1];
			if(resourceAudios.TryGetValue(keyname, out ac)) {
				if(audioInSource.isPlaying) {
					audioInSource.Stop();
				}
				audioInSource.clip = ac;
				audioInSource.Play();
			}
		}
	}

	void ClearSelects() {
		for(int pi=0; pi<maxSelectCount; ++pi) {
			rimgs[pi].gameObject.SetActive(false);
			wimgs[pi].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Reads the panel's Idx label, which is filled from the item key, so the check stays right
	/// after removals shift items between panels.
	/// </summary>
	bool IsRightSelects(int idx) {
		if(currTestIdx>=0 && currTestIdx<videoPlayRequestMsg.data.questions.Count) {
			VideoPlayRequestMsg.Question testSheet = videoPlayRequestMsg.data.questions[currTestIdx];
			return txtIdxs[idx].text == testSheet.answer;
		}
		return false;
	}
	void ShowSumbitImgs(int idx, bool isRight) {
		rimgs[idx].gameObject.SetActive(isRight);
		wimgs[idx].gameObject.SetActive(!isRight);
	}
	
	public void OnClickSumbit(int idx) {
		if(isWaitting) {
			return;
		}

		if(audioOutSource.isPlaying) {
			audioOutSource.Stop();
		}

		if(currTestIdx>=0 && currTestIdx<videoPlayRequestMsg.data.questions.Count) {
			VideoPlayRequestMsg.Question testSheet = videoPlayRequestMsg.data.questions[currTestIdx];

			// Stays set after a right pick, so taps are ignored until the next button; after a
			// wrong pick ResetCurrTest clears it.
			isWaitting = true;

			bool isRight = IsRightSelects(idx);
			if(isRight) {
				// HasNextTest is true on the last question: with 3 questions, index 0 gives 1 >= 3
				// false and shows the button, while index 2 gives true and hides it.
				if(!HasNextTest()) {
					showNextBtn.SetActive(true);
				}
				PlayInAudio(testSheet.correct_dub, true);
			}else {
				lastWrongAnswerIdx = idx;
				Invoke("ResetCurrTest", 2);
				PlayInAudio(testSheet.wrong_dub, false);
			}
			ShowSumbitImgs(idx, isRight);
		}
	}

	/// <summary>
	/// If GetAudio still has to load the clip it returns null, and LoadedAudio calls back here once
	/// loading ends.
	/// </summary>
	public void OnClickAudio() {
		if(currTestIdx>=0 && currTestIdx<videoPlayRequestMsg.data.questions.Count) {
			VideoPlayRequestMsg.Question testSheet = videoPlayRequestMsg.data.questions[currTestIdx];

			AudioClip ac = GetAudio(testSheet.voice_uri);
			if(ac != null) {
				PlayAudio(ac);
			}
		}
	}

	void ResetCurrTest() {
		isWaitting = false;
		ClearSelects();

		for(int pi=0; pi<maxSelectCount; ++pi) {
			rimgs[pi].gameObject.SetActive(false);
			wimgs[pi].gameObject.SetActive(false);
		}

		// With four choices and a wrong pick at 1, items 2 and 3 move to panels 1 and 2 and panel
		// 3 is hidden.
		UpdateAnswers(lastWrongAnswerIdx);
	}
	
	void CreateNextTest() {
		showNextBtn.SetActive(false);

		ClearSelects();
		isWaitting = false;

		currTestIdx++;
		CreateTest (currTestIdx);
	}

	void CreateTest(int testidx) {
		if(currTestIdx>=0 && currTestIdx<videoPlayRequestMsg.data.questions.Count) {
			VideoPlayRequestMsg.Question testSheet = videoPlayRequestMsg.data.questions[currTestIdx];
			
			StopAudio();

			SetAnswers(testSheet);

			txtCount.text = string.Format("问题：{0}/{1}", currTestIdx+1, videoPlayRequestMsg.data.questions.Count);
			txtDesc.text = testSheet.content;

			UpdateAnswers();
			
			AudioClip ac = GetAudio(testSheet.voice_uri);
			if(ac != null) {
				PlayAudio(ac);
			}

			// Fetches both feedback dubs early so that PlayInAudio can find them when the user
			// answers.
			LoadInAudio (testSheet.correct_dub);
			LoadInAudio (testSheet.wrong_dub);
		}else {
			MessageBox.ShowConfirm("已经是最好一题了！", string.Empty, null, null, "确定");
		}
	}

	List<VideoPlayRequestMsg.Item> Answers = new List<VideoPlayRequestMsg.Item>();
	/// <summary>
	/// Works on a separate copy, so removing wrong picks leaves question.items untouched.
	/// </summary>
	void SetAnswers(VideoPlayRequestMsg.Question question) {
		Answers.Clear ();
		Answers.AddRange (question.items);
	}

	void UpdateAnswers(int idx=-1) {
		if(idx>=0 && idx<Answers.Count) {
			Answers.RemoveAt (idx);
		}

		// Only four panels exist: with six items, the fifth appears once an earlier one is
		// removed.
		for(int i=0; i<maxSelectCount; ++i) {
			if(i<Answers.Count) {
				selectPnls[i].gameObject.SetActive(true);
				
				txtInfos[i].text = Answers[i].val;
				
				txtIdxs[i].text = Answers[i].key;
			}else {
				selectPnls[i].gameObject.SetActive(false);
			}
		}
	}
	
	void PlayAudio(AudioClip ac) {
		// While the voice is playing, new requests are ignored rather than restarting it.
		if(ac != null && !audioOutSource.isPlaying) {
			audioOutSource.Stop();
			audioOutSource.clip = ac;
			audioOutSource.Play();
		}
	}

	void StopAudio() {
		if(audioOutSource.isPlaying) {
			audioOutSource.Stop();
		}
	}
	
	AudioClip GetAudio (string url)	{
		if(!url.Contains ("http")) {
			MessageBox.ShowOnlyText("音频地址无效");
			return null;
		}

		// An uncached clip returns null now and starts a load; calls made before that load ends
		// start extra loads, and LoadedAudio keeps the first result.
		string fileName = GUFunc.URLToFileName(url);
		AudioClip clip = null;
		if(voiceClips.TryGetValue (fileName, out clip)) {
			return clip;
		}

		string audioPath = GUFunc.URLToLocalAudioPath(url);
		if(File.Exists(audioPath)) {
			StartCoroutine(LoadAudio (fileName, audioPath));
		}else {
			MDLTask mdlTask = new MDLTask (MediaType.Audio, url, delegate(string text) {
				if(text == "succ") {
					StartCoroutine(LoadAudio (fileName, audioPath));
				}else {
				}
			});
			MediaDownloadMgr.DoTask(mdlTask);
		}
		return clip;
	}
	void LoadedAudio(string fileName, AudioClip ac) {
		if(!voiceClips.ContainsKey (fileName)) {
			voiceClips.Add(fileName, ac);
		}

		// Plays the current question's voice, which may not be this clip if the question changed
		// in the meantime.
		OnClickAudio ();
	}
	IEnumerator LoadAudio(string fileName, string audioPath ) {
		string path = "file:///" + audioPath;
		WWW www = new WWW(path);
		yield return www;
		if (www.error == null && www.audioClip != null) {
			LoadedAudio(fileName, www.audioClip);
		}
	}

	/// <summary>
	/// Polls each second until the user is logged in; a parsed status of 0 restarts at question 0,
	/// and a failed request shows the reply text.
	/// </summary>
	void getTestMsg()
	{
		if(!UserInfo.IsLogin) {
			Invoke("getTestMsg", 1);
			return ;
		}
		
		HttpTask task = new HttpTask ("/api/0/video/get", delegate(string text, bool succ) {
			if(succ) {
				videoPlayRequestMsg = JsonUtility.FromJson<VideoPlayRequestMsg>(text);
				
				if(videoPlayRequestMsg.status==0) {
					currTestIdx = -1;
					CreateNextTest ();
				}
				
				LoadingPanel.Show(gameObject.name, false);
			}else {
				MessageBox.ShowOnlyText(text);
			}
		});

		task.AddValue ("id", "1");

		HttpMgr.AddTask (task);
	}

	public void OnClickNextBtn() {
		CreateNextTest();
	}

	public bool HasNextTest() {
		return currTestIdx + 1 >= videoPlayRequestMsg.data.questions.Count;
	}
}
