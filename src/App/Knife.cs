/*
 * Shows only the chosen knife model: the element of knifes at the active knife id minus one is
 * enabled and every other element is disabled.
 */
using UnityEngine;

namespace App
{
    public class Knife : MonoBehaviour
    {
        public static Knife instance = null;

        public GameObject[] knifes;

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        public void SetActivePlayerKnife()
        {
            var val = System.Convert.ToInt32(GameManager.instance.activeKnife);
            for (var i = 0; i < knifes.Length; i++)
            {
                // For example, activeKnife "3" enables knifes[2], and an id beyond the array
                // leaves every knife hidden.
                if (i == (val - 1))
                {
                    knifes[i].SetActive(true);
                }
                else
                {
                    knifes[i].SetActive(false);
                }
            }
        }
    }
}
