using System.Collections.Generic;
using Rewired;
using UnityEngine;
using Xunit;

namespace Galnefen.Tests
{
    public class PlatformTests
    {
        static void Start()
        {
            Engine.Reset();
            PlatformController.I = null;
            Screen.width = 1920; Screen.height = 1080;
            Engine.AddToScene(new GameObject("PlatformManager", typeof(PlatformController)));
            Engine.Frame(1f / 60f);
        }

        [Fact]
        public void PlatformFollowsScreenAndLastActiveController()
        {
            Start();
            // After its first frame the controller applies its default target of 60.
            Assert.Equal(60, Application.targetFrameRate);
            int resized = 0;
            System.Action onSize = () => resized++;
            PlatformState.onChangeScreenSize += onSize;
            Screen.width = 1080; Screen.height = 1920;
            Engine.Frame(1f / 60f);
            // Two frames pass after the resize, yet the event must fire once, only on the frame
            // the size changes.
            Engine.Frame(1f / 60f);
            PlatformState.onChangeScreenSize -= onSize;
            Assert.Equal(1, resized);
            Assert.True(PlatformState.isPortrait);

            // Moving the mouse makes it the active input, which shows the cursor and restores the
            // system sleep setting.
            Input.mousePosition = new Vector3(300, 200, 0);
            Engine.Frame(1f / 60f);
            Assert.True(Cursor.visible);
            Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);

            var pad = new Controller { type = ControllerType.Joystick };
            // A joystick button press makes that pad the active controller, hides the cursor and
            // keeps the screen awake.
            ReInput.players.GetPlayer(0).SetButton(VoRewired.Action.Confirm, true, pad);
            Engine.Frame(1f / 60f);
            Assert.Same(pad, PlatformState.activeController);
            Assert.False(Cursor.visible);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

            // With both flags off, going back to the mouse leaves the cursor and sleep alone.
            PlatformController.I.controllersHideMouse = false;
            PlatformController.I.controllersDisableSleep = false;
            Input.mousePosition = new Vector3(310, 200, 0);
            Engine.Frame(1f / 60f);
            Assert.True(PlatformState.isUsingMouse);
            Assert.False(Cursor.visible);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        }

        // Only a connected joystick takes the session out of mouse mode and keeps the device awake;
        // unplugging it counts as no controller and fires the change event.
        [Theory]
        [InlineData(ControllerType.Joystick, true, false, SleepTimeout.NeverSleep)]
        [InlineData(ControllerType.Joystick, false, true, SleepTimeout.SystemSetting)]
        [InlineData(ControllerType.Keyboard, true, true, SleepTimeout.SystemSetting)]
        [InlineData(ControllerType.Custom, true, true, SleepTimeout.SystemSetting)]
        public void OnlyAConnectedGamepadHidesCursorAndBlocksSleep(ControllerType type, bool connected, bool cursor, int sleep)
        {
            Start();
            // The mouse is moved first, so every case starts in mouse mode.
            Input.mousePosition = new Vector3(500, 500, 0);
            Engine.Frame(1f / 60f);
            var c = new Controller { type = type, isConnected = connected };
            var changes = new List<Controller>();
            System.Action onChange = () => changes.Add(PlatformState.activeController);
            PlatformState.onChangeController += onChange;
            ReInput.players.GetPlayer(0).SetButton(VoRewired.Action.Cancel, true, c);
            Engine.Frame(1f / 60f);
            Assert.Equal(cursor, Cursor.visible);
            Assert.Equal(sleep, Screen.sleepTimeout);

            c.isConnected = false;
            Engine.Frame(1f / 60f);
            PlatformState.onChangeController -= onChange;
            // Any connected controller, keyboard included, becomes active and reports a change,
            // then reports null when unplugged. An already disconnected one never becomes active,
            // so no event fires.
            Assert.Equal(connected ? new[] { c, null } : new Controller[0], changes);
            Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
        }

        [Theory]
        [InlineData(FullScreenMode.Windowed, DisplayMode.Windowed, FullScreenMode.Windowed)]
        [InlineData(FullScreenMode.FullScreenWindow, DisplayMode.Borderless, FullScreenMode.FullScreenWindow)]
        [InlineData(FullScreenMode.MaximizedWindow, DisplayMode.Fullscreen, FullScreenMode.ExclusiveFullScreen)]
        [InlineData(FullScreenMode.ExclusiveFullScreen, DisplayMode.Fullscreen, FullScreenMode.ExclusiveFullScreen)]
        public void DisplayModeConvertsBothWays(FullScreenMode screen, DisplayMode mode, FullScreenMode back)
        {
            Engine.Reset();
            // MaximizedWindow reads as Fullscreen, and Fullscreen converts back to
            // ExclusiveFullScreen, so that round trip does not return the starting mode.
            Screen.fullScreenMode = screen;
            Assert.Equal(mode, PlatformState.displayMode);
            Assert.Equal(back, PlatformState.GetFullScreenMode(mode));
        }

        [Fact]
        public void UnknownDisplayModesLogAnErrorAndFallBack()
        {
            Engine.Reset();
            List<string> errors = Session.Logs(LogType.Error);
            // An undefined value such as 99 maps to Unsupported, and mapping Unsupported back
            // falls to ExclusiveFullScreen. Each direction logs one error.
            Assert.Equal(DisplayMode.Unsupported, PlatformState.GetDisplayMode((FullScreenMode)99));
            Assert.Equal(FullScreenMode.ExclusiveFullScreen, PlatformState.GetFullScreenMode(DisplayMode.Unsupported));
            Assert.Equal(2, errors.Count);
        }

        [Theory]
        [InlineData(1920, 1080, true)]
        [InlineData(1000, 1000, true)]
        [InlineData(1080, 1920, false)]
        public void SquareScreenCountsAsLandscape(int w, int h, bool landscape)
        {
            // Engine.Reset is not needed because the orientation properties are read straight from
            // the screen size. The 1000x1000 case pins that a square screen is landscape.
            Screen.width = w; Screen.height = h;
            Assert.Equal(landscape, PlatformState.isLandscape);
            Assert.Equal(!landscape, PlatformState.isPortrait);
        }

        [Fact]
        public void DuplicateControllerIsDestroyedAndKeepsFirstFrameRate()
        {
            Start();
            var second = new GameObject("PlatformManager", typeof(PlatformController));
            second.GetComponent<PlatformController>().targetFramerate = 30;
            // The second controller is destroyed when added, so its 30 is never applied. The null
            // check uses Unity's equality, which treats a destroyed object as null.
            Engine.AddToScene(second);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.True(second == null);
        }
    }
}
