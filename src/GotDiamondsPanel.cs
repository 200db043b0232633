using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the diamonds just won, such as "+20", and hides itself again after showTime seconds.
/// </summary>
public class GotDiamondsPanel : MonoBehaviour
{
    public Text text;
    public float showTime = 1.5f;

    public void Show(string value)
    {
        text.text = value;
        gameObject.SetActive(true);
        CancelInvoke("Hide");
        Invoke("Hide", showTime);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}
