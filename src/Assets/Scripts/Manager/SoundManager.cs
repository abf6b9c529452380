/*
 * Plays music through one looping source and short effects through a fixed pool of sources, all
 * added to this GameObject in Awake. Clips are looked up by asset name in a dictionary built from
 * audioClipList. Music changes run as coroutines that ramp volume over real time. Every public
 * play call first checks the GameManager's BGM or SFX setting and does nothing when it is off.
 * LoadSceneBGM maps scene names to tracks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : Singleton<SoundManager> {
    /// <summary>
    /// Number of effect sources; a SoundChannel value cast to int indexes them, so it must stay
    /// below this.
    /// </summary>
    readonly int audioChannel_ = 3;

    AudioSource audioSourceBGM;
    AudioSource[] audioSourceEffects;

    public List<AudioClip> audioClipList;
    AudioClip audioClipBGM;

    Queue<AudioSource> standbyAudioSource;
    Dictionary<string, AudioClip> audioClipContainer;
	
	private void Awake () {
        CreateAudioSourcePool();

        if (audioClipList != null) {
            audioClipContainer = new Dictionary<string, AudioClip>();

            for (int i = 0, max = audioClipList.Count; i < max; i++) {
                // Keys are clip asset names; two clips with the same name make Add throw.
                audioClipContainer.Add(audioClipList[i].name, audioClipList[i]);
            }
        }
    }

    private void Start() { }

    private void CreateAudioSourcePool() {
        audioSourceBGM = gameObject.AddComponent<AudioSource>();
        // Priority 0 is the highest, so music is the last source Unity drops when voices run out.
        audioSourceBGM.priority = 0;
        audioSourceBGM.loop = true;

        audioSourceEffects = new AudioSource[audioChannel_];
        for (int i = 0; i < audioChannel_; i++) {
            audioSourceEffects[i] = gameObject.AddComponent<AudioSource>();
            // Effect sources play only on request, through PlayOneShot.
            audioSourceEffects[i].playOnAwake = false;
            audioSourceEffects[i].Stop();
        }
    }

    public void LoadSceneBGM(string sceneName, bool fading) {
        if (!Singleton<GameManager>.instance.IsBGM) {
            return;
        }
        
        if (sceneName == Singleton<GameManager>.instance.SCENE_NAME_TITLE_SCENE) {
            StopBGM(0f);
        } else if (sceneName == Singleton<GameManager>.instance.SCENE_NAME_STAGE_SCENE) {
            // A fade of 1 second becomes 0.5 seconds out and 0.5 seconds in inside
            // CrossFadingPlayBGM; 0 swaps the track at once.
            if (fading) {
                CrossPlayBGM("bgm_lobby", 1f, 1f);
            } else {
                CrossPlayBGM("bgm_lobby", 1f, 0f);
            }
        } else if (sceneName == Singleton<GameManager>.instance.SCENE_NAME_GAME_SCENE) {
            if (fading) {
                CrossPlayBGM("bgm_ingame", 1f, 1f);
            } else {
                CrossPlayBGM("bgm_ingame", 1f, 0f);
            }

        } else if (sceneName == Singleton<GameManager>.instance.SCENE_NAME_LEVEL_DISIGN_SCENE) {
            StopBGM(0f);
        }
    }

    public void PlaySceneBGM(bool fading) {
        // Application.loadedLevelName is the active scene's name, so this replays the track for
        // where the game already is.
        LoadSceneBGM(Application.loadedLevelName, fading);
    }

    public bool PlayBGM(string name, float volume, float fadingTime) {
        if (!Singleton<GameManager>.instance.IsBGM) {
            return false;
        }

        // The indexer throws for a name not in the dictionary, unlike the effect lookup further
        // down.
        audioClipBGM = audioClipContainer[name];
        audioSourceBGM.clip = audioClipBGM;
        audioSourceBGM.Stop();

        // A negative fadingTime also takes the coroutine path, where the ramp is skipped and the
        // volume is set directly.
        if (fadingTime != 0f) {
            StartCoroutine(FadingPlayBGM(volume, fadingTime));
        } else {
            audioSourceBGM.Play();
            audioSourceBGM.volume = volume;
        }

        return true;
    }

    public bool CrossPlayBGM(string name, float volume, float fadingTime) {
        if (!Singleton<GameManager>.instance.IsBGM) {
            return false;
        }

        audioClipBGM = audioClipContainer[name];
        StartCoroutine(CrossFadingPlayBGM(audioClipBGM, volume, fadingTime));

        return true;
    }

    public void StopBGM(float fadingTime) {
        StartCoroutine(FadingStopBGM(fadingTime));
    }

    IEnumerator FadingPlayBGM(float volume, float fadingTime) {
        float time = 0;

        audioSourceBGM.volume = 0f;
        audioSourceBGM.loop = true;
        audioSourceBGM.Play();

        if (0 < fadingTime) {
            while(audioSourceBGM.volume < volume) {
                // Adds the real-time fraction of the fade each frame and ignores Time.timeScale,
                // so fades run while the game is paused; at 60 fps with fadingTime 1 this adds
                // about 0.017 per frame, roughly 60 frames in all.
                time += Time.unscaledDeltaTime / fadingTime;
                audioSourceBGM.volume = Mathf.Lerp(0f, volume, time);

                yield return true;
            }
        }

        // Lerp clamps t at 1, so this line only changes anything when the loop was skipped.
        audioSourceBGM.volume = volume;
    }

    IEnumerator CrossFadingPlayBGM(AudioClip clip, float volume, float fadingTime) {
        float time = 0;
        float curVolume = audioSourceBGM.volume;
        // Half the time fades the old clip out and half fades the new one in.
        fadingTime *= 0.5f;

        // A stopped source or a zero time skips the fade-out.
        if (audioSourceBGM.isPlaying && 0 < fadingTime) {
            while (0 < audioSourceBGM.volume) {
                time += Time.unscaledDeltaTime / fadingTime;
                // Starts from the volume read at entry, so the fade-out always takes the full half
                // time whatever that level was.
                audioSourceBGM.volume = Mathf.Lerp(curVolume, 0f, time);

                yield return true;
            }
        }

        audioSourceBGM.volume = 0;
        audioSourceBGM.Stop();

        time = 0;
        audioSourceBGM.clip = clip;
        audioSourceBGM.loop = true;
        audioSourceBGM.Play();

        if (0 < fadingTime) {
            while (audioSourceBGM.volume < volume) {
                time += Time.unscaledDeltaTime / fadingTime;
                audioSourceBGM.volume = Mathf.Lerp(0f, volume, time);

                yield return true;
            }
        }
        audioSourceBGM.volume = volume;
    }

    IEnumerator FadingStopBGM(float fadingTime) {
        float time = 0;
        float curVolume = audioSourceBGM.volume;

        // Like the crossfade, ramps down from the current level over fadingTime real seconds; zero
        // stops at once.
        if (0 < fadingTime) {
            while (0 < audioSourceBGM.volume) {
                time += Time.unscaledDeltaTime / fadingTime;
                audioSourceBGM.volume = Mathf.Lerp(curVolume, 0f, time);

                yield return true;
            }
        }
        audioSourceBGM.volume = 0f;
        audioSourceBGM.Stop();
    }

    /// <summary>
    /// Uses the enum member's name as the clip name, so members must match asset names exactly.
    /// </summary>
    public bool PlaySound(EnumClass.EffectSound sound, float volum = 1f, EnumClass.SoundChannel channel = EnumClass.SoundChannel.Nomal) {
        if (!Singleton<GameManager>.instance.IsSFX) {
            return false;
        }
        return PlaySound(sound.ToString(), volum, channel);
    }

    public bool PlaySound(string name, float volume, EnumClass.SoundChannel channel) {
        if (!Singleton<GameManager>.instance.IsSFX) {
            return false;
        }

        // Passes pitch 1 and no loop; success means the clip name was found.
        return PlaySound(name, volume, 1f, false, channel) != null;
    }

    public AudioSource PlaySound(string name, float volume, float picth, bool loop, EnumClass.SoundChannel channel) {
        if (!Singleton<GameManager>.instance.IsSFX) {
            return null;
        }

        if (!audioClipContainer.ContainsKey(name)) {
            return null;
        }

        AudioClip clip = audioClipContainer[name];
        // PlayOneShot lets several clips overlap on the same channel source, each at its own
        // volume.
        audioSourceEffects[(int)channel].PlayOneShot(clip, volume);

        return audioSourceEffects[(int)channel];
    }

    public void StopSound() {
        for (int i = 0; i < audioChannel_; i++) {
            audioSourceEffects[i].Stop();
        }
    }

    public void Pause() {
        PauseBGM();
        PauseSound();
    }

    public void Resume() {
        ResumeBGM();
        ResumeSound();
    }

    public void PauseBGM() {
        audioSourceBGM.Pause();
    }

    public void PauseSound() {
        for (int i = 0; i < audioChannel_; i++) {
            // Only playing sources are paused.
            if (audioSourceEffects[i].isPlaying) {
                audioSourceEffects[i].Pause();
            }
        }
    }

    public void ResumeBGM() {
        audioSourceBGM.UnPause();
    }

    public void ResumeSound() {
        for (int i = 0; i < audioChannel_; i++) {
            audioSourceEffects[i].UnPause();
        }
    }
}
