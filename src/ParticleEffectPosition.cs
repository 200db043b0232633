/*
 * On start, moves this object to the logo's position, offset +2 x, -4 y, with z fixed at -130.
 */
using UnityEngine;

public class ParticleEffectPosition : MonoBehaviour
{
    [SerializeField]
    private GameObject gameLogo;

    void Start()
    {
        this.transform.position = gameLogo.GetComponent<RectTransform>().transform.position;
        this.transform.position = new Vector3(this.transform.position.x +2,this.transform.position.y -4,-130);
    }
}
