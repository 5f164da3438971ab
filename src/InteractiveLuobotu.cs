/*
 * Adds an intro to the base click. PlayInAudio plays inClip and the animation, then after 7
 * seconds runs a normal click if the object is still active. Any call still pending is cancelled
 * first, so calling it again restarts the timer.
 */
using UnityEngine;

public class InteractiveLuobotu : InteractiveBase
{
    public AudioClip inClip;
    public void PlayInAudio()
    {
        if(Sound != null)
        {
            if(Sound.isPlaying)
                Sound.Stop();
            Sound.clip = inClip;
            Sound.Play();
        }
        if(Anim)
        {
            Anim.Play();
        }

        if (IsInvoking("CheckPlayWord"))
            CancelInvoke("CheckPlayWord");
        
        Invoke("CheckPlayWord", 7.0f);
    }
    
    void CheckPlayWord()
    {
        if (Sound != null && IsActived)
        {
            OnClicked();
        }
    }

	public override void OnClicked()
	{
        base.OnClicked();
        
        if (Anim && !Anim.isPlaying) {
            Anim.Play();
        }
    }

    Vector2 first = Vector2.zero;
    Vector2 second = Vector2.zero;
}
