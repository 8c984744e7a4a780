/*
 * Plays a randomly picked clip once through the inherited source at the given volume, unless sound
 * is off.
 */
using UnityEngine;

public class RandomAudio : TimeScaleDependedAudio {

    public AudioClip[] clips;

    public void Play(float vol = 1f)
    {

        if (!GameConfig.Instance.Sound)
        {

            return;
        }
        NormalSource.PlayOneShot((clips[Random.Range(0, clips.Length)]),vol);

        
        
    }
}
