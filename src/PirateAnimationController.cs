/*
 * Plays and stops the animation on the pirate armature.
 */
using UnityEngine;

using DragonBones;

public class PirateAnimationController : MonoBehaviour
{
    public UnityArmatureComponent Pirate;
    
	void Start ()
    {
        
    }

    void Update ()
    {

    }

    public void StartAnimation()
    {
        Pirate.animation.Play();
    }

    public void StopAnimation()
    {
        Pirate.animation.Stop(null);
    }
}
