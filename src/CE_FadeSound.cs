/*
 * Fades the volume of an AudioSource on another GameObject, either up to maxVolume or down to 0,
 * by one step of speed every delay seconds. Each starter stops the stored coroutine before
 * starting a new one, so only the latest fade runs. sCoroutine lets CE_Fade stop this fade before
 * starting its own. The static core keeps the first instance that awakens.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class CE_FadeSound : MonoBehaviour
{
    public static CE_FadeSound core;

    public GameObject AudioSourceObject;
    public bool fadeOnStart;
    public float maxVolume = 1f;
    public float delay = 0.1f;
    public float speed = 0.01f;

    [HideInInspector]
    public Coroutine soundCoroutine;


    void Start()
    {
        if (fadeOnStart)
            FadeAudioIn();
    }

    void Awake()
    {
        if (core == null)
            core = this;
    }

    public void FadeAudioIn()
    {
        AudioSource ACS = AudioSourceObject.GetComponent<AudioSource>();
        // Starts from silence so the fade-in covers the full range from 0 to maxVolume.
        ACS.volume = 0;

        if (soundCoroutine != null)
            StopCoroutine(soundCoroutine);
        soundCoroutine = StartCoroutine(VolumeManager(true));
    }

    public void FadeAudioOut()
    {
        if (soundCoroutine != null)
            StopCoroutine(soundCoroutine);
        soundCoroutine = StartCoroutine(VolumeManager(false));
    }


    IEnumerator VolumeManager(bool up)
    {
        AudioSource audio = AudioSourceObject.GetComponent<AudioSource>();

        if (up)
            while (audio.volume < maxVolume)
            {
                audio.volume += speed;
                yield return new WaitForSeconds(delay);
            }
        else
            while (audio.volume > 0)
            {
                audio.volume -= speed;
                yield return new WaitForSeconds(delay);
            }
    }


    /// <summary>
    /// Stops the fade without resetting the volume, which stays wherever the fade had reached.
    /// </summary>
    public void sCoroutine()
    {
        if (soundCoroutine != null)
            StopCoroutine(soundCoroutine);
    }


}
