/*
 * Sets a CanvasScaler's scale factor from the screen height, multiplied by a static factor shared
 * by every instance. It recomputes on enable, when the screen size changes, and whenever the
 * shared factor is set.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Galnefen
{
    [RequireComponent(typeof(CanvasScaler))]
    public class RelativeCanvasScale : MonoBehaviour
    {
        public CanvasScaler canvasScaler { get; private set; }

        public float maxHeight = 2160f;
        public float minHeight = 720;

        public float maxHeightScale = 1.0f;
        public float minHeightScale = 0.5f;

        void Awake()
        {
            // Awake runs before OnEnable, so UpdateScale always has the scaler.
            canvasScaler = GetComponent<CanvasScaler>();
        }

        void OnEnable()
        {
            PlatformState.onChangeScreenSize += UpdateScale;
            onScaleFactorChange += UpdateScale;
            UpdateScale();
        }

        void OnDisable()
        {
            PlatformState.onChangeScreenSize -= UpdateScale;
            onScaleFactorChange -= UpdateScale;
        }

        IEnumerator WaitOneFrameCo()
        {
            yield return null;
            UpdateScale();
        }

        void UpdateScale()
        {
            // t is clamped to 0..1, so heights outside the range use the end scales; with the
            // default fields and a shared factor of 1, t 0 gives 0.5 and t 1 gives 1.0.
            float t = Mathf.Clamp01(VoHelp.Delerp(minHeight, maxHeight, Screen.height));

            canvasScaler.scaleFactor = scaleFactor * Mathf.Lerp(minHeightScale, maxHeightScale, t);
        }

        static float _scaleFactor = 1.0f;
        /// <summary>
        /// Setting the value invokes onScaleFactorChange, so every enabled instance recomputes
        /// immediately.
        /// </summary>
        public static float scaleFactor { get { return _scaleFactor; } set { _scaleFactor = value; onScaleFactorChange?.Invoke(); } }
        public static Action onScaleFactorChange;
    }
}
