/*
 * Fades in the volume of the attached AudioSource from 0 to 1 at fadeSpeed per second, rising by
 * one step each frame. Without an AudioSource, nothing happens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeInOnAwake : MonoBehaviour
{
   
    AudioSource audioSource;
    public float fadeSpeed = 1.0f;
    
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        if( null == audioSource ) return;

        audioSource.volume = 0;
        StartCoroutine(FadIn());
    }
        
    IEnumerator FadIn()
    {
        while (audioSource.volume < 1)
        {
            // At fadeSpeed 1 and 60 fps, each step adds about 0.0167, so the fade lasts about one
            // second. The clamp keeps the last step from overshooting 1.
            float vol = audioSource.volume + Time.deltaTime * fadeSpeed;
            if (1 < vol) vol = 1;
            audioSource.volume = vol;
            yield return null;
        }
    }
}
