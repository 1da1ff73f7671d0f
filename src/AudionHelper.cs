/*
 * Picks one of three pop clips at random and plays it through the shared AudioManager.
 */
using UnityEngine;

public class AudionHelper
{
    public static void PlaySoundSetBubble()
    {
        string[] audioNames = new string[] { 
            "pop_1",
            "pop_2",
            "pop_3",
        };

        // The integer overload of Random.Range excludes its upper bound, so the index is 0, 1 or
        // 2.
        int randomAudio = Random.Range(0, audioNames.Length);

        AudioManager.I.PlayAudio(audioNames[randomAudio], false);
    }
}
