/*
 * Keeps one persistent audio manager and plays named sounds through one AudioSource per Sound.
 * Awake destroys any later copy before configuring sources; PlaySound defers a request while any
 * exclusive sound is playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{

    public Sound[] sounds;

    public static AudioManager instance;
    private void Awake()
    {
        if (instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.loop = s.loop;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public void PlaySound(string name) {
        Debug.Log("Playing " + name);
        // Array.Find returns the first Sound with this name, or null.
        Sound sound = Array.Find(sounds, sound => sound.name == name);
        if (sound == null)
        {
            Debug.Log("Sound " + name + " cant play!");
            return;
        }
        // If an exclusive sound is playing, the request waits until that one stops, e.g. a click
        // requested during an exclusive alarm plays after it.
        Sound blockingSound = Array.Find(sounds, sound => sound.source.isPlaying && sound.exclusive);
        if (blockingSound != null)
        {
            StartCoroutine(WaitToPlaySound(blockingSound, sound));
            return;
        }
        sound.source.Play();
    }

    private IEnumerator WaitToPlaySound(Sound blockingSound, Sound soundToPlay)
    {
        yield return new WaitWhile(() => blockingSound.source.isPlaying);
        soundToPlay.source.Play();
    }
}
