/*
 * Groups the game's audio sources and mixer behind the static handler set in Awake, letting
 * gameplay code resume or pause music, play sounds and mute everything.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using Random = UnityEngine.Random;

public class AudioHandler : MonoBehaviour
{

    public AudioSource bgm;
    public AudioSource effect;
    public AudioSource death;
    public AudioSource menuClick;
    public static AudioHandler handler;
    public AudioMixer mixer;
    public AudioClip[] piano;

    protected void Awake()
    {
        handler = this;
    }

    public void PlayBGM()
    {
        bgm.UnPause();
    }

    public void PauseBGM()
    {
        bgm.Pause();
    }

    public void PlayEffect(long score)
    {
        // Picks a piano clip by score modulo the clip count, e.g. with 7 clips a score of 9 plays
        // clip 2.
        effect.clip = piano[score % piano.Length];
        menuClick.Play();
        effect.Play();
    }
    
    public void PlayDeath()
    {
        death.Play();
    }

    public void PlayMenuClick()
    {
        menuClick.Play();
    }

    public void ToggleMute(bool mute)
    {
        if (mute)
        {
            // Mixer values are in decibels: -80 silences and 0 restores full level.
            mixer.SetFloat("MasterVolume", -80);
        }
        else
        {
            mixer.SetFloat("MasterVolume", 0);
        }
    }

}
