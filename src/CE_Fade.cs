/*
 * Drives a full-screen fade by stepping the alpha of the Image on transition_obj by 0.1 per wait,
 * and loads a scene by build index once a fade-out completes. Awake sets a static reference so
 * other scripts can start fades. Each starter stops the stored fade coroutine first, so a new fade
 * replaces the one in progress and continues from the current alpha. When sound fading is on,
 * fade_out also starts fade_out_sound. If ChoiceEngineCore.core asks for sound fading, the shared
 * transition flag makes whichever of the two finishes second load the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System.Collections;

public class CE_Fade : MonoBehaviour
{
    /// <summary>
    /// Every instance's Awake overwrites this, so the last one awakened is the one others reach.
    /// </summary>
    public static CE_Fade fade;

    public GameObject transition_obj;
    public float fade_out_delay = 0.05f;
    public float fade_in_delay = 0.05f;
    public bool fadeInOnStart;

    public float fade_out_audio_delay = 0.01f;
    public float fade_out_audio_speed = 0.1f;

    public bool fadeSoundOnTransition;

    /// <summary>
    /// These handles to the running coroutines let a new request stop the previous one before
    /// starting its own.
    /// </summary>
    Coroutine fadeRoutine;
    Coroutine soundRoutine;

    /// <summary>
    /// Rendezvous flag between fade_out and fade_out_sound: the first to finish sets it, and the
    /// second clears it and loads the scene.
    /// </summary>
    bool transition;

    void Awake()
    {
        fade = this;
    }

    void Start()
    {
        if (fadeInOnStart && ChoiceEngineCore.core == null)       //If we start the level from the debug mode, fadeInOnStart should be false
        {
            if (fadeRoutine != null)
                StopCoroutine(fadeRoutine);
            fadeRoutine = StartCoroutine(fade_in());
        }
    }

    public void fadeOutStarter(int i)   //If fadeRoutine is already running, make it stop. This allows a smooth fade out in case fadeInStarter is being called
    {
        if (fadeRoutine != null)
            StopCoroutine(fadeRoutine);
        fadeRoutine = StartCoroutine(fade_out(i));
    }

    public void fadeInStarter()      //Same as above
    {
        if (fadeRoutine != null)
            StopCoroutine(fadeRoutine);
        fadeRoutine = StartCoroutine(fade_in());
    }


    public IEnumerator fade_out(int id)  //Sets the alpha of transtion_obj's image from 0 to 1
    {
        // Sound fades if either this component or the core enables it, but only the core's flag
        // decides below whether the load waits for the sound.
        if (fadeSoundOnTransition || (ChoiceEngineCore.core != null && ChoiceEngineCore.core.fadeSoundOnTransition))
        {
            if (soundRoutine != null)
                StopCoroutine(soundRoutine);
            soundRoutine = StartCoroutine(fade_out_sound(id));
        }

        // Starts from the current alpha, so an interrupted fade-in carries on upward from where it
        // stopped. From 0, ten steps of 0.1 at the default 0.05 s delay take about half a second.
        while (transition_obj.GetComponent<Image>().color.a < 1)
        {
            Color c = transition_obj.GetComponent<Image>().color;
            c.a += 0.1f;
            transition_obj.GetComponent<Image>().color = c;

            yield return new WaitForSeconds(fade_out_delay);
        }


        if (ChoiceEngineCore.core == null || !ChoiceEngineCore.core.fadeSoundOnTransition)  //Admittedly pretty ugly code
            SceneManager.LoadScene(id);
        else if (transition == true)
        {
            transition = false;
            SceneManager.LoadScene(id);
        }
        else
            transition = true;

    }


    IEnumerator fade_out_sound(int id)    //Lowers the volume of the AudioSource down to 0
    {
        // The AudioSource must sit on this same GameObject.
        AudioSource audio = GetComponent<AudioSource>();

        // Asks the core, or failing that CE_FadeSound, to stop its own sound coroutine before this
        // loop lowers the volume.
        if (ChoiceEngineCore.core != null)
            ChoiceEngineCore.core.sCoroutine();
        else if (CE_FadeSound.core != null)
            CE_FadeSound.core.sCoroutine();

        while (audio.volume > 0)
        {
            // With the default speed 0.1 and delay 0.01 s, a volume of 1 takes ten steps, roughly
            // 0.1 s, to reach 0.
            audio.volume -= fade_out_audio_speed;

            yield return new WaitForSeconds(fade_out_audio_delay);
        }

        // Same rendezvous as in fade_out: whichever finishes later loads scene id.
        if (transition == true)
        {
            transition = false;
            SceneManager.LoadScene(id);
        }
        else
            transition = true;

    }


    public IEnumerator fade_in()            //Fades from 1 to 0
    {
        // Snaps to fully opaque first, so a fade-in starts from full cover whatever the current
        // alpha is.
        Color c = transition_obj.GetComponent<Image>().color;
        c.a = 1;
        transition_obj.GetComponent<Image>().color = c;

        while (transition_obj.GetComponent<Image>().color.a > 0)
        {
            Color c_b = transition_obj.GetComponent<Image>().color;
            c_b.a -= 0.1f;
            transition_obj.GetComponent<Image>().color = c_b;
            yield return new WaitForSeconds(fade_in_delay);
        }
    }
}
