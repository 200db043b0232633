/*
 * Flips this object's Image between sprite2 and sprite1 every swapDelay seconds, showing sprite2
 * first.
 */
using UnityEngine;

public class SwapImages : MonoBehaviour {
    [SerializeField] public Sprite sprite1;
    [SerializeField] public Sprite sprite2;
    [SerializeField] public float swapDelay = 0.5f;

    private UnityEngine.UI.Image image;
    private float leftTime;

    private bool firstSpriteActive = true;

	// Use this for initialization
	void Start () {
        image = GetComponent<UnityEngine.UI.Image>();
        leftTime = swapDelay;
    }
	
	// Update is called once per frame
	void Update () {
        leftTime -= Time.deltaTime;

        if (leftTime <= 0)
        {
            // The timer resets to the full delay and drops any overshoot, so a long frame
            // stretches that period. With 0.5, sprite2 shows near 0.5 s and sprite1 near 1.0 s.
            leftTime = swapDelay;
            firstSpriteActive = !firstSpriteActive;

            image.sprite = firstSpriteActive ? sprite1 : sprite2;
        }
	}
}
