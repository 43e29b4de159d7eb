/*
 * Runs an end-credits sequence. Start fades the transition overlay from opaque to clear while
 * scrolling this object upward. Once the scroll reaches endPositionY, it fades the manager's audio
 * through CE_FadeSound, fades the overlay back to opaque and then loads the scene with build index
 * lvl.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CE_ClosingCredits : MonoBehaviour {
    public float speed = 1f;
    public float delay = 0.01f;
    public float endPositionY;
    public GameObject manager;
    public GameObject transitionObject;
    public int lvl;


    void Start()
    {
        StartCoroutine(fade_in());
        StartCoroutine(roll());
    }
    IEnumerator roll()
    {
        float curX = transform.localPosition.x;
        float curY = transform.localPosition.y;
        while (transform.localPosition.y < endPositionY)
        {
            // The object moves speed units every delay seconds, so speed 1 and delay 0.01 give at
            // most about 100 units per second, because each wait lasts at least one frame.
            curY = curY + speed;
            transform.localPosition = new Vector2(curX,curY);
            yield return new WaitForSeconds(delay);
        }

        if(transform.localPosition.y >= endPositionY - 500) // can be different depending on characters
        {
            manager.GetComponent<CE_FadeSound>().FadeAudioOut();
            StartCoroutine(fade_out());
        }
    }

    IEnumerator fade_in()
    {
        Color c = transitionObject.GetComponent<Image>().color;
        c.a = 1;
        transitionObject.GetComponent<Image>().color = c;
        while(transitionObject.GetComponent<Image>().color.a > 0)
        {
            Color t = transitionObject.GetComponent<Image>().color;
            // Alpha drops by 0.01 every 0.1 seconds, so a full fade takes about 10 seconds;
            // fade_out runs the same steps upward.
            t.a = t.a - 0.01f;
            transitionObject.GetComponent<Image>().color = t;
            yield return new WaitForSeconds(0.1f);
        }
    }
    IEnumerator fade_out()
    {
        Color c = transitionObject.GetComponent<Image>().color;
        c.a = 0;
        transitionObject.GetComponent<Image>().color = c;
        while (transitionObject.GetComponent<Image>().color.a < 1)
        {
            Color t = transitionObject.GetComponent<Image>().color;
            t.a = t.a + 0.01f;
            transitionObject.GetComponent<Image>().color = t;
            yield return new WaitForSeconds(0.1f);
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene(lvl);
    }

}
