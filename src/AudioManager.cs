/*
 * Plays sound effects and looping background music, and keeps the music and effects on/off state
 * in step with saved volumes. One frame after Start, Initialization reads the saved MusicVolume
 * and EffectsVolume. It sets the On/Off indicator objects from them, pushes them to the mixer and
 * saves. The toggle methods flip the On indicator, choose either the on level or _volumeOff, apply
 * it to the mixer and persist it. Clips are found by name in the AudioSingleton clip list on the
 * same GameObject, or through LocalizationManager when translation is requested.
 */
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Audio;
using UnityEngine.UI;
using System.Collections;

public class AudioManager : MonoBehaviour
{
    public static AudioManager I { get; set; }

    public AudioMixer AudioMixerMain;
    public AudioSource EffectsAudioSource;
    public AudioSource MusicAudioSource;

    #region Values
    [Header("Volume sliders")]
    public GameObject SoundOn;
    public GameObject SoundOff;
    public GameObject MusicOn;
    public GameObject MusicOff;

    /// <summary>
    /// Never assigned here, so both stay 0; a saved volume of 0 or more counts as on.
    /// </summary>
    private float _volumeSoundOn;
    private float _volumeMusicOn;
    private float _volumeOff = -80f;
    #endregion

    private void Awake()
    {
        I = this;
    }

    private void Start()
    {
        StartCoroutine(Initialization());
    }

    public IEnumerator Initialization()
    {
        // Yields one frame, so saved volumes are read and applied on the next frame rather than
        // inside Start.
        yield return null;

        if (Application.isPlaying)
        {
            SetDefaultVolumes();
        }
    }

    public void PlayAudio(string audioName, bool needTranslate = false)
    {
        AudioClip choosedClip;
        AudioSource choosedAudioSource = EffectsAudioSource;

        if (needTranslate)
        {
            choosedClip = LocalizationManager.I.GetAudioClip(audioName);
        }
        else
            choosedClip = GetComponent<AudioSingleton>().AudioClipsDB.AllClips.Single(s => s.name == audioName);
        if (choosedClip == null || choosedAudioSource == null)
            return;
        choosedAudioSource.clip = choosedClip;
        choosedAudioSource.Play();
    }

    public void PlayMusic()// backgroud music
    {
        string audioName = "background-music";


        AudioClip choosedClip;
        AudioSource choosedAudioSource = MusicAudioSource;


        choosedClip = GetComponent<AudioSingleton>().AudioClipsDB.AllClips.Single(s => s.name == audioName);

        if (choosedClip == null)
            return;
        choosedAudioSource.clip = choosedClip;
        choosedAudioSource.loop = true;
        choosedAudioSource.Play();
    }


    public void CheckMasterVolume()
    {
    }

    public void CheckMusicVolume()
    {
        float value = DataManager.I.GameDB.MusicVolume;
        // Example: with _volumeMusicOn at 0, a saved 0 shows On and starts the music, while a
        // saved -80 shows Off.
        MusicOn.SetActive(value >= _volumeMusicOn);
        MusicOff.SetActive(!MusicOn.activeSelf);

        if (MusicOn.activeSelf)
        {
            PlayMusic();
        }

        AudioMixerMain.SetFloat("MusicVolume", value);
    }

    public void CheckEffectsVolume()
    {
        float value = DataManager.I.GameDB.EffectsVolume;
        SoundOn.SetActive(value >= _volumeSoundOn);
        SoundOff.SetActive(!SoundOn.activeSelf);

        AudioMixerMain.SetFloat("EffectsVolume", value);
    }
    public void ToggleAudioEffects()
    {
        SoundOn.SetActive(!SoundOn.activeSelf);
        // Turning on uses _volumeSoundOn and turning off uses -80; the chosen value is saved so
        // CheckEffectsVolume restores it on the next launch.
        float value = SoundOn.activeSelf ? _volumeSoundOn : _volumeOff;
        SoundOff.SetActive(!SoundOn.activeSelf);
        AudioMixerMain.SetFloat("EffectsVolume", value);
        DataManager.I.GameDB.EffectsVolume = value;
        DataManager.I.SaveData();
    }
    public void ToggleMusicEffects()
    {
        MusicOn.SetActive(!MusicOn.activeSelf);
        float value = MusicOn.activeSelf ? _volumeMusicOn : _volumeOff;
        MusicOff.SetActive(!MusicOn.activeSelf);
        

        // PlayMusic reassigns the clip and calls Play, so turning music on restarts the track from
        // the beginning.
        if (MusicOn.activeSelf)
        {
            PlayMusic();
        }


        AudioMixerMain.SetFloat("MusicVolume", value);
        DataManager.I.GameDB.MusicVolume = value;
        DataManager.I.SaveData();
    }
    public void SetDefaultVolumes()
    {
        CheckMasterVolume();
        CheckMusicVolume();
        CheckEffectsVolume();

        DataManager.I.SaveData();
    }
}
