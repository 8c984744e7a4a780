/*
 * Keeps the attached audio source's pitch equal to Time.timeScale times Pitch, so sound slows with
 * time. Subclasses overriding Awake or Update must call the base versions.
 */
using UnityEngine;

public class TimeScaleDependedAudio  : MonoBehaviour {

    private AudioSource normalSource;

    public AudioSource NormalSource
    {
        get { return normalSource; }
    }

    public float Pitch = 1f;

    protected virtual void Awake()
    {
        normalSource = GetComponent<AudioSource>();
    }

    protected virtual void Update()
    {
        if (NormalSource.pitch == Time.timeScale * Pitch)
            return;

        NormalSource.pitch = Time.timeScale * Pitch;
    }
}
