/*
 * Plays looping background music and one-shot effects through static methods that forward to the
 * instance Start stores in Self; with no instance, those calls do nothing except EnableSound's
 * flag change. Each channel gets its own AudioSource, added to the GameObject on first use. The
 * on/off flag is static, saved in PlayerPrefs and read back in Start. While sound is off, the
 * requested background index and volume are still recorded, so turning sound back on resumes that
 * track.
 */
using UnityEngine;

public class LocalAudioPlayer : MonoBehaviour
{
    const string SaveSoundEnabled = "_SaveSoundEnabled_";
    public static bool SoundEnabled = true;
    static LocalAudioPlayer Self = null;

    public AudioClip[] ACBGs = null;
    AudioSource _asBG = null;
    int currACBGIdx = -1;
    float lastVolume = 1;
    public AudioClip[] ACEFTs = null;
    AudioSource _asEFT = null;


    void Start()
    {
        Self = this;
        // A missing key defaults to 1, so sound stays on until EnableSound(false) has been saved.
        SoundEnabled = PlayerPrefs.GetInt(SaveSoundEnabled, 1) != 0;
    }

    void Update()
    {
    }

    AudioSource ASBG
    {
        get
        {
            if (_asBG == null)
            {
                _asBG = gameObject.AddComponent<AudioSource>();
            }
            return _asBG;
        }
    }

    void _PlayBG(int idx, float volume)
    {
        // The volume is stored before the early return, so repeating the current index changes
        // only the value used on re-enable, not the playing source; e.g. PlayBG(2, 0.8f) while
        // track 2 plays keeps the old volume audible.
        lastVolume = volume;
        if (currACBGIdx == idx)
        {
            return;
        }
        if (!SoundEnabled)
        {
            // Recording the index while muted lets _EnableSound start this track later; an
            // out-of-range index below leaves the previous index in place.
            currACBGIdx = idx;
            return;
        }

        if (ACBGs != null && idx >= 0 && idx < ACBGs.Length)
        {
            ASBG.volume = volume;
            ASBG.loop = true;
            if (ASBG.isPlaying)
            {
                ASBG.Stop();
            }
            ASBG.clip = ACBGs[idx];
            ASBG.Play();
            currACBGIdx = idx;
        }
    }
    public static void PlayBG(int idx, float volume = 0.5f)
    {

        if (Self != null)
        {
            Self._PlayBG(idx, volume);
        }
    }


    void _SetBGVolume(float volume = 1)
    {
        lastVolume = volume;
        if (ACBGs != null)
        {
            if (SoundEnabled)
            {
                ASBG.volume = volume;
            }
        }
    }

    public static void SetBGVolume(float volume = 1)
    {
        if (Self != null)
        {
            Self._SetBGVolume(volume);
        }
    }

    void _StopBG()
    {
        // Resetting to -1 makes the next PlayBG of the same index restart it and keeps
        // _EnableSound from resuming anything.
        currACBGIdx = -1;
        if (ASBG.isPlaying)
        {
            ASBG.Stop();
        }
    }
    public static void StopBG()
    {
        if (Self != null)
        {
            Self._StopBG();
        }
    }



    AudioSource ASEFT
    {
        get
        {
            if (_asEFT == null)
            {
                _asEFT = gameObject.AddComponent<AudioSource>();
            }
            return _asEFT;
        }
    }
    void _PlayEFT(int idx)
    {
        if (ACEFTs != null && idx >= 0 && idx < ACEFTs.Length)
        {
            ASEFT.loop = false;
            // One shared source means a new effect cuts off any effect still playing.
            if (ASEFT.isPlaying)
            {
                ASEFT.Stop();
            }
            ASEFT.clip = ACEFTs[idx];
            ASEFT.Play();
        }
    }
    public static void PlayEFT(int idx)
    {
        if (Self != null)
        {
            // Effects are gated here rather than in _PlayEFT, and are dropped, not queued, while
            // sound is off.
            if (SoundEnabled)
                Self._PlayEFT(idx);
        }
    }



    void _StopEFT()
    {
        if (ASEFT.isPlaying)
        {
            ASEFT.Stop();
        }
    }

    public static void StopEFT()
    {
        if (Self != null)
        {
            Self._StopEFT();
        }
    }

    void _EnableSound()
    {
        if (SoundEnabled)
        {
            if (ACBGs != null && currACBGIdx >= 0 && currACBGIdx < ACBGs.Length)
            {
                ASBG.volume = lastVolume;
                ASBG.loop = true;
                if (ASBG.isPlaying)
                {
                    ASBG.Stop();
                }
                ASBG.clip = ACBGs[currACBGIdx];
                ASBG.Play();
            }
        }
        else
        {
            if (ASBG.isPlaying)
            {
                ASBG.Stop();
            }
        }
    }
    /// <summary>
    /// The default argument is false, so EnableSound() with no argument turns sound off; the flag
    /// and PlayerPrefs change even with no instance.
    /// </summary>
    public static void EnableSound(bool enable = false)
    {
        SoundEnabled = enable;

        PlayerPrefs.SetInt(SaveSoundEnabled, enable ? 1 : 0);

        if (Self != null)
        {
            Self._EnableSound();
        }
    }
}
