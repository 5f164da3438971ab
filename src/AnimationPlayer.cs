using UnityEngine;

public class AnimationPlayer : MonoBehaviour {
	public Animation Anim;

	// Use this for initialization
	void Start () {
		// Plays the default clip once on start; Anim must be assigned.
		Anim.Play();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
