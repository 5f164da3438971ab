/*
 * Cycles an Image through a sprite list, advancing one frame each time the accumulated time
 * reaches speed seconds and wrapping back to the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameAnimationSprite : MonoBehaviour {
	public Sprite[] sprList;
	public float speed = 1f;

	Image sprPlayer;
	/// <summary>
	/// Starting at -1 makes the first getNextSpr call return element 0.
	/// </summary>
	int currSprIdx = -1;
	float nextChangeTime;

	// Use this for initialization
	void Start () {
		this.sprPlayer = this.transform.GetComponent<Image>();
		this.sprPlayer.sprite = getNextSpr();
	}

	Sprite getNextSpr(){
		currSprIdx ++;
		if( currSprIdx >= sprList.Length ){
			currSprIdx = 0;
		}
		return sprList[currSprIdx];
	}

	// Update is called once per frame
	void Update () {
		if( sprPlayer != null ){
			nextChangeTime += Time.deltaTime;
			if( nextChangeTime >= speed ){
				nextChangeTime = 0f;
				this.sprPlayer.sprite = getNextSpr();
			}
		}
	}
}
