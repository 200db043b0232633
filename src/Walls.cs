/*
 * Slides this object from x=300 to the origin after a short delay and then shows the play scene's
 * cut lines. BringWallsOut hides the lines and slides the object back out. Each slide takes about
 * 0.7 s, and both need PlaySceneManager.instance to be set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Walls : MonoBehaviour {
    /// <summary>
    /// The first Awake sets this and later ones leave it alone.
    /// </summary>
    public static Walls instance;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start () {
        // Setting this before the delayed coroutine keeps the walls at x=300 until the slide
        // begins.
        transform.position = new Vector3(300, 0, 0);
        StartCoroutine("BringInWalls");
    }

    public void BringWallsOut()
    {
        // A slide-in still running would move the walls too and show the cut lines again.
        StopCoroutine("BringInWalls");
        StartCoroutine("BringWallsOutCoroutine");
    }

    private IEnumerator BringInWalls()
    {
        // A 0.7 s wait and a 0.7 s slide, so the cut lines appear about 1.4 s after Start.
        yield return new WaitForSeconds(0.7f);

        float startedLerpingTime = Time.time;
        float percentageComplete = 0.0f;

        while (percentageComplete < 1.0f)
        {
            float timeSinceStarted = Time.time - startedLerpingTime;
            percentageComplete = timeSinceStarted / 0.7f;

            // Vector3.Lerp clamps the overshoot, so the walls end exactly at the origin.
            transform.position = Vector3.Lerp(new Vector3(300, 0, 0), new Vector3(0, 0, 0), percentageComplete);

            yield return null;
        }

        PlaySceneManager.instance.cutLine.SetActive(true);
        PlaySceneManager.instance.cutLineMax.SetActive(true);
    }

    private IEnumerator BringWallsOutCoroutine()
    {
        // The lines go at the start of the exit slide, not at its end.
        PlaySceneManager.instance.cutLine.SetActive(false);
        PlaySceneManager.instance.cutLineMax.SetActive(false);

        float startedLerpingTime = Time.time;
        float percentageComplete = 0.0f;

        while (percentageComplete < 1.0f)
        {
            float timeSinceStarted = Time.time - startedLerpingTime;
            percentageComplete = timeSinceStarted / 0.7f;

            transform.position = Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(300, 0, 0), percentageComplete);

            yield return null;
        }
    }
}
