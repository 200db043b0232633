using System.Collections;
using UnityEngine;

/// <summary>
/// A platform under the candy. color is its palette colour and linkedCutSlice the slice cut from it,
/// which sinks away with it.
/// </summary>
public class Base : MonoBehaviour
{
    public string color;
    public GameObject linkedCutSlice;
    public float moveTime = 0.3f;
    public float depth = 150f;

    /// <summary>
    /// Drops the platform out of sight at once; after the delay it rises back into place.
    /// </summary>
    public void Grow(float delay)
    {
        transform.position = new Vector3(transform.position.x, transform.position.y - depth, transform.position.z);
        StartCoroutine(MoveCoroutine(delay, depth));
    }

    public void Shrink(float delay)
    {
        StartCoroutine(MoveCoroutine(delay, -depth));
    }

    private IEnumerator MoveCoroutine(float delay, float distance)
    {
        yield return new WaitForSeconds(delay);

        float startY = transform.position.y;
        float sliceStartY = linkedCutSlice != null ? linkedCutSlice.transform.position.y : 0f;
        float startedLerpingTime = Time.time;
        float percentageComplete = 0f;
        while (percentageComplete < 1f)
        {
            percentageComplete = (Time.time - startedLerpingTime) / moveTime;
            float offset = Mathf.Lerp(0f, distance, percentageComplete);
            transform.position = new Vector3(transform.position.x, startY + offset, transform.position.z);
            if (linkedCutSlice != null)
            {
                linkedCutSlice.transform.position = new Vector3(linkedCutSlice.transform.position.x, sliceStartY + offset, linkedCutSlice.transform.position.z);
            }
            yield return null;
        }
    }
}
