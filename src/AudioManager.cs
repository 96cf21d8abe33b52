/*
 * Keeps one persistent audio object that plays one-shot sound effects and holds the music and
 * sound volumes, all driven by EventManager events registered in Start. Each volume change updates
 * both a stored float and the matching AudioSource.
 */
using System;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [SerializeField] private AudioSource soundEffect;
    [SerializeField] private AudioSource musicBackground;


    /// <summary>
    /// Start assigns these to return the stored volume floats, not the AudioSource volumes.
    /// </summary>
    public static Func<float> soundVolumeReceive;
    public static Func<float> musicVolumeReceive;

    private float soundVolume =1;
    private float musicVolume = 1;

    private static AudioManager instance = null;
    private void Awake()
    {
        // The first instance wins, and a later duplicate destroys its own game object.
        if (instance == null)
            instance = this;
        else if (instance != this)
            Destroy(gameObject);

        DontDestroyOnLoad(gameObject);
    }


    // Start is called before the first frame update
    private void Start()
    {
        soundVolumeReceive = SoundVolumeReceive;
        musicVolumeReceive = MusicVolumeReceive;

        EventRegister();
    }
    private void EventRegister()
    {
        EventManager.Register(EventID.PlaySoundEffect, parameter =>
        {
            PlaySoundEffect((AudioClip)parameter);
        });

        // The payload is unboxed directly, so it must be a boxed float; a boxed int or double
        // throws InvalidCastException.
        EventManager.Register(EventID.ChangeMusicVolume,parameter =>
        {
          
            MusicVolumeChange((float)parameter);
        });

        EventManager.Register(EventID.ChangeSoundVolume, parameter =>
        {
            SoundVolumeChange((float)parameter);
        });

        
    }
    private void PlaySoundEffect(AudioClip audioClip)
    {
        soundEffect.PlayOneShot(audioClip);
    }

    private float MusicVolumeReceive()
    {
        return musicVolume;
    }
    private float SoundVolumeReceive()
    {
        return soundVolume;
    }


    private void MusicVolumeChange(float value)
    {
        musicVolume = value;
        musicBackground.volume = value;
    }

    private void SoundVolumeChange(float value)
    {
        soundVolume = value;
        soundEffect.volume = value;
    }

}
