/*
 * Fades bgimage's alpha from 1 to 0 over one second, one step per frame, and leaves its RGB
 * unchanged.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BgFog : MonoBehaviour {
	public Image bgimage;

	public void FadeOut () {
		StartCoroutine ("FadeOutCoroutine");
	}

	private IEnumerator FadeOutCoroutine () {
		float startedLerpingTime = Time.time;
		float percentageComplete = 0.0f;

		while (percentageComplete < 1.0f) {
			var timeSinceStarted = Time.time - startedLerpingTime;
			// Example: 0.5 s after the start the alpha is 0.5. Color.Lerp clamps values past 1, so
			// the last frame ends fully transparent.
			percentageComplete = timeSinceStarted / 1;

			bgimage.color = Color.Lerp(new Color(bgimage.color.r, bgimage.color.g, bgimage.color.b, 1), new Color(bgimage.color.r, bgimage.color.g, bgimage.color.b, 0), percentageComplete);

			yield return null; //wait for next frame
		}
	}
}
