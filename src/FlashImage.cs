/*
 * Briefly swaps an Image to a second sprite: FlashOnce starts a coroutine that shows sprite2 for
 * flashDuration seconds of real time, then restores sprite1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FlashImage : MonoBehaviour
{
    public Sprite sprite1;
    public Sprite sprite2;
    private Image image;
    public float flashDuration = 1.0f;

    void Start()
    {
        image = GetComponent<Image>();
    }

    public void FlashOnce() {
        StartCoroutine("FlashImageCoroutine");
    }

    IEnumerator FlashImageCoroutine()
    {
        image.sprite = sprite2;
        yield return new WaitForSecondsRealtime(flashDuration);
        image.sprite = sprite1; 
    }
}
