using UnityEngine;

/// <summary>
/// Plays the clips under Resources/Audio: effects once, background music looped.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    public bool isPlay = true;

    private AudioSource effectSource;
    private AudioSource bgSource;

    void Awake()
    {
        effectSource = gameObject.AddComponent<AudioSource>();
        bgSource = gameObject.AddComponent<AudioSource>();
        bgSource.loop = true;
    }

    public void PlayEffectAudio(string name)
    {
        if (!isPlay)
        {
            return;
        }
        AudioClip clip = Resources.Load<AudioClip>("Audio/" + name);
        if (clip != null)
        {
            effectSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// "" stops the music; the clip already playing is left alone, so calling it every frame is fine.
    /// </summary>
    public void PlayBgAudio(string name)
    {
        if (name == "" || !isPlay)
        {
            bgSource.Stop();
            return;
        }
        if (bgSource.isPlaying && bgSource.clip != null && bgSource.clip.name == name)
        {
            return;
        }
        bgSource.clip = Resources.Load<AudioClip>("Audio/" + name);
        if (bgSource.clip != null)
        {
            bgSource.Play();
        }
    }

    /// <summary>
    /// Turns music and effects off or back on.
    /// </summary>
    public void OpenVoice()
    {
        isPlay = !isPlay;
        if (!isPlay)
        {
            bgSource.Stop();
        }
    }
}
