/*
 * Static, polled view of display and input state, advanced by each call to Update. Update checks
 * for a changed screen size and a changed last-active controller of player 0, firing the matching
 * events. It then sets cursor visibility and sleep timeout from whether the mouse or a gamepad was
 * used last. It also converts between DisplayMode and Unity's FullScreenMode and answers
 * orientation and device-presence queries, all from static fields shared for the whole session.
 */
using UnityEngine;
using System;
using System.Linq;
using Rewired;
using Rewired.Data.Mapping;
using System.Text;

namespace Galnefen
{
    public static class PlatformState
    {
        // MARK: - Actions ------------------------------------------------------
        
        public static Action onChangeScreenSize;
        /// <summary>
        /// Start at zero, so the first poll with a non-zero screen size fires onChangeScreenSize
        /// once.
        /// </summary>
        private static int oldWidth;
        private static int oldHeight;

        public static Action onChangeController;
        public static Action onChangeMouse;
       
        // MARK: - State --------------------------------------------------------
        
        public static bool isTablet { get; private set; }


        // MARK: - Update -------------------------------------------------------

        public static void Update()
        {
            PollDisplay();
            PollInput();

            // Set on every call, not only on change, each behind the controller's own flag: the
            // cursor shows exactly while isUsingMouse is true, and sleep is blocked while the
            // active controller is a connected joystick.
            if (PlatformController.I.controllersHideMouse)
                Cursor.visible = isUsingMouse;
            if (PlatformController.I.controllersDisableSleep)
                Screen.sleepTimeout = isUsingGamepad ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
        }

        /// <summary>
        /// Shared builder reused by each Log call and cleared first, so earlier text never carries
        /// over.
        /// </summary>
        private static StringBuilder logStringBuilder = new StringBuilder();

        private static void Log(string text, string tag, UnityEngine.Object context = null)
        {
            logStringBuilder.Clear();
            logStringBuilder.Append(text);
            // Adds a second line carrying a filter command with the tag; text "Controller
            // disconnected." with tag "Input" logs that text, then CPAPI:{"cmd":"Filter"
            // "name":"Input"}.
            logStringBuilder.Append("\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"");
            logStringBuilder.Append(tag);
            logStringBuilder.Append("\"}");
            Debug.Log(logStringBuilder.ToString(), context);
        }

        // MARK: - Orientation --------------------------------------------------
        
        public static bool isLandscape
        {
            // A square screen counts as landscape; isPortrait is its exact complement.
            get { return Screen.width >= Screen.height; }
        }

        public static bool isPortrait
        {
            get { return Screen.height > Screen.width; }
        }

        // MARK: - Display ------------------------------------------------------

        public static DisplayMode displayMode
        {
            get { return GetDisplayMode(Screen.fullScreenMode); }
        }

        public static FullScreenMode GetFullScreenMode(DisplayMode displayMode)
        {
            switch (displayMode)
            {
                case DisplayMode.Windowed:
                    return FullScreenMode.Windowed;
                case DisplayMode.Borderless:
                    return FullScreenMode.FullScreenWindow;
                case DisplayMode.Fullscreen:
                    return FullScreenMode.ExclusiveFullScreen;
                default:
                    // Unknown values log an error and fall back to exclusive fullscreen.
                    Debug.LogError("Unsupported DisplayMode");
                    return FullScreenMode.ExclusiveFullScreen;
            }
        }

        public static DisplayMode GetDisplayMode(FullScreenMode fullScreenMode)
        {
            switch (fullScreenMode)
            {
                case FullScreenMode.Windowed:
                    return DisplayMode.Windowed;
                case FullScreenMode.FullScreenWindow:
                    return DisplayMode.Borderless;
                // MaximizedWindow and ExclusiveFullScreen both map to Fullscreen, so converting
                // back through GetFullScreenMode gives ExclusiveFullScreen for either.
                case FullScreenMode.MaximizedWindow:
                    return DisplayMode.Fullscreen;
                case FullScreenMode.ExclusiveFullScreen:
                    return DisplayMode.Fullscreen;
                default:
                    Debug.LogError("Unsupported FullScreenMode");
                    // Unknown modes return DisplayMode.Unsupported after logging, rather than
                    // throwing.
                    return DisplayMode.Unsupported;
            }
        }

        public static bool canChangeResolution
        {   
            get{return true;}
        }

        private static void PollDisplay()
        {
            // The event fires before the stored size is updated; once stored, the same size does
            // not fire again.
            if ((Screen.width != oldWidth) || (Screen.height != oldHeight))
            {
                onChangeScreenSize?.Invoke();
                oldWidth = Screen.width;
                oldHeight = Screen.height;
            }
        }

        // MARK: - Input --------------------------------------------------------

        public static bool hasTouch
        {
            get { return Input.touchSupported; }
        }

        public static bool hasMouse
        {
            // Presence only: true when Rewired exposes a mouse, whether or not it has been used.
            get { return ReInput.controllers.Mouse != null; }
        }
        
        public static Controller activeController { get; private set; }

        public static bool hasKeyboard
        {
            get { return ReInput.controllers.Keyboard != null; }
        }
        
        public static bool isUsingMouse { get; private set; }

        public static bool isUsingGamepad
        {
            get
            {
                // Follows the last active controller, so a connected but idle gamepad does not
                // count here; isGamepadConnected covers that case.
                return IsValidGamepad(activeController);
            }
        }

        public static bool isGamepadConnected
        {
            get
            {
                // True if any connected joystick is assigned to player 0, used or not.
                return ReInput.players.GetPlayer(0).controllers.Controllers.Any(c => IsValidGamepad(c));
            }
        }
        
        /// <summary>
        /// Only connected Joystick-type controllers pass; keyboard, mouse and other types are
        /// rejected.
        /// </summary>
        private static bool IsValidGamepad(Controller controller)
        {
            if (controller == null) return false;
            if (!controller.isConnected) return false;
            if (controller.type != ControllerType.Joystick) return false;
            return true;
        }
        
        private static void PollInput()
        {
            // Until Rewired is ready nothing is polled, mouse movement included, so isUsingMouse
            // stays false.
            if (!ReInput.isReady) return;

            Player p = ReInput.players.GetPlayer(0);
            Controller newActiveController = p.controllers.GetLastActiveController();
            // A last-active controller that has since disconnected counts as none, so unplugging
            // it fires onChangeController with activeController null.
            if (newActiveController != null && !newActiveController.isConnected)
            {
                newActiveController = null;
            }
            
            //New controller found
            if (newActiveController != activeController)
            {
                if (newActiveController != null)
                {
                    Log($"New active controller: {newActiveController.hardwareName} [ {newActiveController.hardwareTypeGuid} ]", "Input");
                }
                else
                {
                    Log("Controller disconnected.", "Input");
                }
                
                // Assigned before the event, so handlers see the new value through
                // activeController and isUsingGamepad.
                activeController = newActiveController;
                onChangeController?.Invoke();
            }
            
            if (!isUsingMouse)
            {
                // Any non-zero Mouse X or Mouse Y axis from the legacy input system switches to
                // mouse mode.
                float mouseAxisX = Input.GetAxis("Mouse X");
                float mouseAxisY = Input.GetAxis("Mouse Y");
                if ((mouseAxisX != 0) || (mouseAxisY != 0))
                {
                    isUsingMouse = true;
                    onChangeMouse?.Invoke();
                }
            }
            else
            {
                // Mouse mode ends only when the last active controller is a connected gamepad and
                // player 0 presses any button in this frame.
                if (isUsingGamepad)
                {
                    if (p.GetAnyButtonDown())
                    {
                        isUsingMouse = false;
                        onChangeMouse?.Invoke();
                    }
                }
            }
        }
    }
}
