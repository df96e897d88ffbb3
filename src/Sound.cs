/*
 * One configurable sound; AudioManager fills source at runtime from clip, volume and loop.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{

    public string name;

    public AudioClip clip;

    [Range(0f, 1f)]
    public float volume;

    public bool loop;

    public bool exclusive;

    [HideInInspector]
    public AudioSource source;
}
