using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

namespace App {
	public static class AppHelper {
		/// <summary>
		/// Parses "RRGGBBAA", or "RRGGBB" with alpha 1, without a leading '#'.
		/// </summary>
		public static Color HexToColor(string hex) {
			float r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
			float g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
			float b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
			float a = hex.Length >= 8 ? int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f : 1f;
			return new Color(r, g, b, a);
		}

		/// <summary>
		/// True while the pointer is over a UI object, so that a button click is not also a chop.
		/// </summary>
		public static bool IsPointerOverUIObject() {
			return EventSystem.current.IsPointerOverGameObject();
		}
	}
}
