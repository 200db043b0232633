using UnityEngine;

/// <summary>
/// Sits on the mesh of a cut slice. Keeps the streak count of the cut that made it; a perfect cut
/// (a count above 0) plays the slice's particles.
/// </summary>
public class CutSliceControl : MonoBehaviour
{
    public int perfectCutCount;

    public void SetPerfectCut(int count)
    {
        perfectCutCount = count;
        if (count > 0)
        {
            GetComponent<ParticleSystem>().Play();
        }
    }
}
