/*
 * Plays looping background music at a volume read from PlayerPrefs (0.5 if unset) and exposes a
 * static instance that other scripts use to play one-shot effects.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public  static AudioManager instance;
    private float volume;
    [SerializeField]private AudioSource musicSource;
    [SerializeField] private AudioSource soundsEffetSource;
    public AudioClip background;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        volume = PlayerPrefs.GetFloat("SoundVolume", 0.5f);

        musicSource.clip = background;
        musicSource.volume = volume;
        musicSource.Play();
    }
    

    public void PlaySoundEffect(AudioClip clip,float vol)
    {
        // Effects scale by the stored music volume. For example, a stored 0.5 and a vol of 0.2
        // play the clip at 0.1.
        soundsEffetSource.PlayOneShot(clip, volume * vol);
    }


   
}
