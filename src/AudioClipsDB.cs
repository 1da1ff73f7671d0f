/*
 * A ScriptableObject asset holding the clips that AudioManager looks up by name.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "AudioClipsDB/Create")]
public class AudioClipsDB : ScriptableObject
{
    public List<AudioClip> AllClips = new List<AudioClip>();
}
