/*
 * Keeps a static list of enabled canvases and reports whether a screen point hits any of their
 * graphics. RaycastScreenPos runs each canvas's GraphicRaycaster, which is cached on first use,
 * and returns true at the first canvas with a hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Galnefen {
	[RequireComponent(typeof(Canvas))]
	public class GalnefenCanvas : MonoBehaviour {
		public static List<GalnefenCanvas> allCanvases = new List<GalnefenCanvas>();

		private GraphicRaycaster _raycaster;
		protected GraphicRaycaster raycaster {
			get {
				if (_raycaster == null) {
					_raycaster = GetComponent<GraphicRaycaster>();
				}
				return _raycaster;
			}
		}

		void OnEnable () {
			allCanvases.Add(this);
		}

		void OnDisable () {
			allCanvases.Remove(this);
		}

		public static bool RaycastScreenPos (Vector2 screenPos) {
			// With no canvases enabled, no raycast runs and the result is false.
			if (allCanvases.Count > 0) {
				PointerEventData pointer = new PointerEventData(EventSystem.current);
				pointer.position = screenPos;

				foreach (GalnefenCanvas canvas in allCanvases) {
					List<RaycastResult> results = new List<RaycastResult>();
					canvas.raycaster.Raycast(pointer, results);
					if (results.Count > 0) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
