/*
 * Lets a UI event play a named clip through AudioManager, with NeedTranslate choosing the
 * localized lookup.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioClipChoose : MonoBehaviour
{
    public string ChoosedAudioClip;
    public bool NeedTranslate;

    public void PlayAudio()
    {
        AudioManager.I.PlayAudio(ChoosedAudioClip, NeedTranslate);
    }
}
