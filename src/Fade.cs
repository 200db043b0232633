/*
 * FadeOnce stops and starts the coroutine by its string name, which is what lets StopCoroutine
 * find a fade already running and restart it from zero alpha.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades this object's Graphic in, holds it, and fades it out again. A new call starts over.
/// </summary>
public class Fade : MonoBehaviour
{
    public float fadeTime = 0.15f;
    public float holdTime = 0.5f;

    public void FadeOnce()
    {
        StopCoroutine("FadeOnceCoroutine");
        StartCoroutine("FadeOnceCoroutine");
    }

    private IEnumerator FadeOnceCoroutine()
    {
        Graphic graphic = GetComponent<Graphic>();
        // Only the colour's RGB at the start is kept; the alpha always goes 0 to 1 and back,
        // whatever it was.
        Color col = graphic.color;

        float startedLerpingTime = Time.time;
        float percentageComplete = 0f;
        while (percentageComplete < 1f)
        {
            // At 60 fps with fadeTime 0.15 the fraction grows about 0.11 a frame; Color.Lerp
            // clamps past 1, so the last step lands exactly on full alpha.
            percentageComplete = (Time.time - startedLerpingTime) / fadeTime;
            graphic.color = Color.Lerp(new Color(col.r, col.g, col.b, 0f), new Color(col.r, col.g, col.b, 1f), percentageComplete);
            yield return null;
        }

        yield return new WaitForSeconds(holdTime);

        startedLerpingTime = Time.time;
        percentageComplete = 0f;
        while (percentageComplete < 1f)
        {
            percentageComplete = (Time.time - startedLerpingTime) / fadeTime;
            graphic.color = Color.Lerp(new Color(col.r, col.g, col.b, 1f), new Color(col.r, col.g, col.b, 0f), percentageComplete);
            yield return null;
        }
    }
}
