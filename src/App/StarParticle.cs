/*
 * Drives one pooled UI star: it jumps to a random point in one of its sector rectangles, fades in,
 * holds, fades out and then hands itself back to UIParticles. FadeOnce restarts the whole fade
 * from transparent. StopFade cancels the fade without calling Free, so in that case the caller
 * keeps the pool lists right.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace App
{
    public class StarParticle : MonoBehaviour
    {
        /// <summary>
        /// UIParticles.Free matches stars by this id, so each pooled star needs its own value.
        /// </summary>
        public string id;
        private UnityEngine.UI.Graphic graphic;

        public float oneDirectionFadeTime = 0.1f;
        public float fadedInDelay = 0.5f;
        public List<RectTransform> sectors = new List<RectTransform>();

        void Awake()
        {
            graphic = GetComponent<UnityEngine.UI.Graphic>();
        }

        public void FadeOnce()
        {
            // sectors must not be empty; the integer Random.Range excludes its upper bound, so any
            // index it returns is valid.
            int index = Random.Range(0, sectors.Count);
            float x = sectors[index].sizeDelta.x / 2f;
            float y = sectors[index].sizeDelta.y / 2f;
            GetComponent<RectTransform>().SetParent(sectors[index]);
            // The point spans the sector's anchoredPosition plus or minus half its size; a 100x40
            // sector at (10,0) gives x in [-40,60] and y in [-20,20].
            GetComponent<RectTransform>().anchoredPosition = new Vector2(Random.Range(sectors[index].anchoredPosition.x - x, sectors[index].anchoredPosition.x + x), 
                                                                        Random.Range(sectors[index].anchoredPosition.y - y, sectors[index].anchoredPosition.y + y));
            // Stopping first means a repeated call restarts the fade rather than running two fades
            // on one graphic.
            StopCoroutine("FadeOnceCoroutine");
            graphic.color = new Color(1f, 1f, 1f, 0f);
            StartCoroutine("FadeOnceCoroutine");
        }

        public void StopFade()
        {
            GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
            graphic.color = new Color(1f, 1f, 1f, 0f);
            StopAllCoroutines();
        }

        private IEnumerator FadeOnceCoroutine()
        {
            float startedLerpingTime = Time.time;
            float percentageComplete = 0.0f;

            while (percentageComplete < 1.0f)
            {
                float timeSinceStarted = Time.time - startedLerpingTime;
                // The last frame can push this past 1; Color.Lerp clamps it, so the fade ends
                // exactly opaque, about six frames at 60 fps for 0.1 s.
                percentageComplete = timeSinceStarted / oneDirectionFadeTime;

                graphic.color = Color.Lerp(new Color(1, 1, 1, 0f), new Color(1, 1, 1, 1), percentageComplete);

                yield return null;
            }

            yield return new WaitForSeconds(fadedInDelay);

            startedLerpingTime = Time.time;
            percentageComplete = 0.0f;

            while (percentageComplete < 1.0f)
            {
                float timeSinceStarted = Time.time - startedLerpingTime;
                percentageComplete = timeSinceStarted / oneDirectionFadeTime;

                graphic.color = Color.Lerp(new Color(1, 1, 1, 1f), new Color(1, 1, 1, 0f), percentageComplete);

                yield return null;
            }

            // This moves the star from the in-use list back to the free list.
            UIParticles.instance.Free(this);
        }
    }
}
