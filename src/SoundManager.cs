using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sound effects on numbered channels, one AudioSource each, so a new sound
/// replaces what its channel was playing while other channels go on. Clips are loaded by name
/// from Resources/Sounds. Nothing is played while the "sound_effect" setting is off.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private const string SOUNDS_PATH = "Sounds/";

    public enum AudioType
    {
        Effect = 0,
    }

    private static SoundManager sInstance;

    private Dictionary<int, AudioSource> mChannels = new Dictionary<int, AudioSource>();

    public static SoundManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = FindObjectOfType<SoundManager>();
            if (sInstance == null)
            {
                sInstance = new GameObject("SoundManager").AddComponent<SoundManager>();
            }
        }
        return sInstance;
    }

    private void Awake()
    {
        if (sInstance == null)
        {
            sInstance = this;
        }
        Prefs.Instance.AddOnValueChangeListener("sound_effect", OnSoundEffectChange);
    }

    private void OnDestroy()
    {
        Prefs.Instance.RemoveOnValueChangeListener("sound_effect", OnSoundEffectChange);
    }

    /// <summary>
    /// Turning the setting off also silences the sounds still playing, looped ones included.
    /// </summary>
    private void OnSoundEffectChange(string key)
    {
        if (!Prefs.Instance.GetBool(key))
        {
            foreach (AudioSource source in mChannels.Values)
            {
                source.Stop();
            }
        }
    }

    public void PlayAudio(AudioType type, string clipName, bool loop = false)
    {
        PlayAudio((int)type, clipName, loop);
    }

    /// <summary>
    /// Plays the clip named clipName on the channel, from the start, looping if asked.
    /// </summary>
    public void PlayAudio(int channel, string clipName, bool loop = false)
    {
        if (!Prefs.Instance.GetBool("sound_effect"))
        {
            return;
        }
        AudioSource source = GetChannel(channel);
        source.Stop();
        source.clip = Resources.Load<AudioClip>(SOUNDS_PATH + clipName);
        source.loop = loop;
        source.Play();
    }

    public void StopAudio(int channel)
    {
        AudioSource source;
        if (mChannels.TryGetValue(channel, out source))
        {
            source.Stop();
        }
    }

    private AudioSource GetChannel(int channel)
    {
        AudioSource source;
        if (!mChannels.TryGetValue(channel, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            mChannels[channel] = source;
        }
        return source;
    }
}
