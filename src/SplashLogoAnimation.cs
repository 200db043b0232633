/*
 * Plays the splash sequence. This object's Image fades in over 1.15 s, a sound plays, and the
 * Image fades out again. A second coroutine runs in parallel with no shared state: after 2 s it
 * fades img1 out, darkens loadingBg to black and then loads MainMenu. The logo finishes near 2.3 s
 * and the scene loads near 3.5 s, plus frame time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashLogoAnimation : MonoBehaviour {
    [SerializeField] public Sprite[] sprites;
    [SerializeField] public Image img1;
    [SerializeField] public Image loadingBg;
    [SerializeField] public AudioClip diamondSfx;

    private Image img;

    void Start()
    {
        // This object needs an Image here and, later, an AudioSource.
        img = GetComponent<Image>();
        // Transparent at first, so the scene stays visible until the final darkening.
        loadingBg.color = new Color(0, 0, 0, 0);
        StartCoroutine("SplashCoroutine");
        StartCoroutine("SplashCoroutine2");
    }

    private IEnumerator SplashCoroutine()
    {
        float startedLerpingTime = Time.time;
        float percentageComplete = 0.0f;

        while (percentageComplete < 1.0f)
        {
            float timeSinceStarted = Time.time - startedLerpingTime;
            // Divides by 1.15 s; Color.Lerp clamps the overshoot on the last frame, so alpha lands
            // exactly on 1.
            percentageComplete = timeSinceStarted / 1.15f;

            img.color = Color.Lerp(new Color(1, 1, 1, 0), new Color(1, 1, 1, 1), percentageComplete);

            yield return null;
        }
        // The sound plays at the logo's full opacity, between the two fades.
        GetComponent<AudioSource>().PlayOneShot(diamondSfx);

        startedLerpingTime = Time.time;
        percentageComplete = 0.0f;
        while (percentageComplete < 1.0f)
        {
            float timeSinceStarted = Time.time - startedLerpingTime;
            percentageComplete = timeSinceStarted / 1.15f;

            img.color = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), percentageComplete);

            yield return null;
        }
    }

    private IEnumerator SplashCoroutine2()
    {
        // img1 starts fading at 2 s while the logo is still fading out, which it does until about
        // 2.3 s.
        yield return new WaitForSeconds(2f);

        float startedLerpingTime = Time.time;
        float percentageComplete = 0.0f;

        while (percentageComplete < 1.0f)
        {
            float timeSinceStarted = Time.time - startedLerpingTime;
            percentageComplete = timeSinceStarted / 1.0f;

            img1.color = Color.Lerp(new Color(1, 1, 1, 1), new Color(1, 1, 1, 0), percentageComplete);

            yield return null;
        }

        startedLerpingTime = Time.time;
        percentageComplete = 0.0f;
        while (percentageComplete < 1.0f)
        {
            float timeSinceStarted = Time.time - startedLerpingTime;
            percentageComplete = timeSinceStarted / 0.5f;

            // Black reaches full opacity near 3.5 s, which hides the cut to the next scene.
            loadingBg.color = Color.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 0, 1), percentageComplete);

            yield return null;
        }

        // Loading by name needs a scene called MainMenu in the build.
        SceneManager.LoadScene("MainMenu");
    }
}
