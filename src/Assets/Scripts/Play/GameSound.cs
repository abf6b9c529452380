/*
 * Plays the play scene's background music and effects through two AudioSources, reached via the
 * static SP. The win and lose clips go through PlayEffectSound, which silences both sources before
 * playing its clip on the effect source.
 */
using UnityEngine;

public class GameSound : MonoBehaviour {

	public static GameSound SP = null;
	void Awake()
	{
		SP = this;
	}

     // < Manager >
    [SerializeField]
    private AudioClip winSound, loseSound;
    
    // < Sound >
    public AudioSource bgmSource, effectSource;
      
    public void PlayBgm()
    {
        if (bgmSource == null)
        {
            return;
        }

        bgmSource.Play();
    }

    public void StopBgm()
    {
        if (bgmSource == null)
        {
            return;
        }

        bgmSource.Stop();
    }

    public void PlayEffect()
    {
        if (effectSource == null)
        {
            return;
        }

        effectSource.Play();
    }

    public void StopEffect()
    {
        if (effectSource == null)
        {
            return;
        }

        effectSource.Stop();
    }
    
    public void PlayWinSound()
    {
        PlayEffectSound(winSound);
    }

    public void PlayLoseSound()
    {
        PlayEffectSound(loseSound);
    }
    
    public void PlayEffectSound(AudioClip clip)
    {
        // Both sources are stopped even when the clip is null, so a null clip just silences them.
        StopBgm();
        StopEffect();
        
        if (clip == null)
        {
            return;
        }
        
        effectSource.clip = clip;
        effectSource.Play();
    }
}
