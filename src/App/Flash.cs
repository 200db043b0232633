/*
 * Flashes a mesh between red and the colour it started with. StartFlash saves that starting
 * colour, then a coroutine swaps the colour every 0.25 s and restarts itself by name. StopFlash
 * stops the coroutine by that name and restores the saved colour.
 */
using System.Collections;
using UnityEngine;

namespace App {
	public class Flash : MonoBehaviour {
		private Material mat;
		private bool isColored = false;
		Color startColor;

		public void StartFlash() {
			mat = GetComponent<MeshRenderer>().materials[0];
			// While red is showing, the colour kept from the first start stays the start colour.
			if (isColored == false)
				startColor = mat.GetColor("_Color");
			StartCoroutine ("FlashCoroutine");
		}

		private IEnumerator FlashCoroutine () {
			if (isColored == false) {
				isColored = true;
				mat.SetColor("_Color", AppHelper.HexToColor("FF0000"));
			} else {
				isColored = false;
				mat.SetColor("_Color", startColor);
			}

			yield return new WaitForSeconds(0.25f);
			StartCoroutine ("FlashCoroutine");
		}

		public void StopFlash () {
			StopCoroutine ("FlashCoroutine");
			mat.SetColor("_Color", startColor);
		}
	}
}
