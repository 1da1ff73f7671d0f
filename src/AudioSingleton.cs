/*
 * Holds the clip database that AudioManager reads from the same GameObject.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioSingleton : MonoSingleton<AudioSingleton>
{
    public AudioClipsDB AudioClipsDB;
}
