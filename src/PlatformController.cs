/*
 * Keeps a single instance across scenes, sets the frame rate target once and drives PlatformState
 * polling every frame. It reacts to PlatformState events by keeping the screen awake while a
 * gamepad is active and showing the cursor only while the mouse is in use, each behind its own
 * flag.
 */
using Rewired;
using UnityEngine;

namespace Galnefen
{
    public class PlatformController : MonoBehaviour
    {   
        public static PlatformController I;
        
        public int targetFramerate = 60;

        [Header("Controller Behavior")] 
        public bool controllersHideMouse = true;
        public bool controllersDisableSleep = true;

        private void Awake()
        {
            // A duplicate is destroyed before the frame rate is set, so only the first instance's
            // targetFramerate is applied.
            if (I != null)
            {
                Destroy(gameObject);
                return;
            }
            I = this;
            DontDestroyOnLoad(gameObject);
            
            // Applied once here; changing targetFramerate afterwards has no effect.
            Application.targetFrameRate = targetFramerate;
        }

        private void OnEnable()
        {
            // While this component is disabled both the handlers and Update stop, so PlatformState
            // is no longer polled either.
            PlatformState.onChangeController += OnChangeController;
            PlatformState.onChangeMouse += OnChangeMouse;
        }

        private void OnDisable()
        {
            PlatformState.onChangeController -= OnChangeController;
            PlatformState.onChangeMouse -= OnChangeMouse;
        }

        void Update()
        {
            PlatformState.Update();
        }

        void OnChangeController()
        {
            if (controllersDisableSleep)
            {
                Screen.sleepTimeout = PlatformState.isUsingGamepad ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
            }
        }

        void OnChangeMouse()
        {
            if (controllersHideMouse)
            {
                Cursor.visible = PlatformState.isUsingMouse;
            }
        }

        public void Quit()
        {
            Debug.Log("Quit!");
            Application.Quit();
        }
    }
}
