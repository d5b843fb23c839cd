/*
 * Checks how GalnefenInput turns raw touches, mouse clicks and controller buttons into gestures
 * and button queries. Start resets the engine, fixes the screen at 1920 x 1080 and registers two
 * navigation schemes: "Default", bound to action ids 20 to 25 that no test presses, and "Menu",
 * bound to the named actions. Each test then advances one frame at a time and reads the input's
 * per-frame results. Between them the tests cover taps, holds, flicks and slides, as well as
 * presses over UI, consumed touches, disable requests and camera coordinate conversions.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using A = VoRewired.Action;

namespace Galnefen.Tests
{
    public class InputTests
    {
        const float Dt = 1f / 60f;

        static GalnefenInput Start(bool mobile = true)
        {
            Engine.Reset();
            // allCanvases outlives Engine.Reset, so it is cleared here to keep canvases from
            // earlier tests out of the raycast checks.
            GalnefenCanvas.allCanvases.Clear();
            Screen.width = 1920; Screen.height = 1080;
            Application.isMobilePlatform = mobile;
            var go = new GameObject("InputManager", typeof(GalnefenInput));
            go.GetComponent<GalnefenInput>().navigationSchemes = new[]
            {
                new GalnefenInput.NavigationScheme { name = "Default", confirm = 20, cancel = 21, left = 22, right = 23, up = 24, down = 25 },
                new GalnefenInput.NavigationScheme { name = "Menu", confirm = A.Confirm, cancel = A.Cancel, left = A.Menu_Left, right = A.Menu_Right, up = A.Menu_Up, down = A.Menu_Down },
            };
            Engine.AddToScene(go);
            return GalnefenInput.I;
        }

        /// <summary>
        /// The finger is down for exactly one frame and released on the next, which gives the
        /// shortest possible touch.
        /// </summary>
        static void Tap(int finger, Vector2 at)
        {
            Input.SetTouch(finger, at);
            Engine.Frame(Dt);
            Input.ReleaseTouch(finger);
            Engine.Frame(Dt);
        }

        [Fact]
        public void TwoQuickTapsCountAsDoubleTap()
        {
            var input = Start();
            Tap(0, new Vector2(900, 500));
            Assert.Equal(1, input.GetTap().count);
            // The second tap comes two frames after the first and lands 10 px away from it, so it
            // counts as the second tap of a double tap.
            Tap(0, new Vector2(910, 505));
            Assert.Equal(2, input.GetTap().count);
        }

        // Down, still for some frames, one step of dx pixels, then up: small drift is still a tap,
        // a long press is a hold (no tap after 0.5 s), a slow 5% drift is no tap, a fast step is a
        // flick and not a tap.
        [Theory]
        [InlineData(0, 1, true, false, false)]
        [InlineData(30, 1, true, false, false)]
        [InlineData(0, 40, false, true, false)]
        [InlineData(100, 20, false, true, false)]
        [InlineData(200, 1, false, false, true)]
        public void TouchBecomesTapHoldOrFlick(int dx, int stillFrames, bool tap, bool hold, bool flick)
        {
            var input = Start();
            bool sawTap = false, sawHold = false, sawFlick = false;
            // Each query reflects only the current frame, so the flags collect results across
            // frames; a release is sent before its frame so that frame sees the touch end.
            void Step(bool release = false)
            {
                if (release) Input.ReleaseTouch(3);
                Engine.Frame(Dt);
                sawTap |= input.GetTap(); sawHold |= input.GetHold() != null; sawFlick |= input.GetFlick() != null;
            }
            Input.SetTouch(3, new Vector2(600, 540));
            for (int i = 0; i <= stillFrames; i++) Step();
            Input.SetTouch(3, new Vector2(600 + dx, 540));
            Step();
            Step(true);
            Assert.Equal((tap, hold, flick), (sawTap, sawHold, sawFlick));
        }

        [Fact]
        public void LongFastSlideFlicksBeforeRelease()
        {
            var input = Start();
            Input.SetTouch(1, new Vector2(400, 540));
            Engine.Frame(Dt);
            Input.SetTouch(1, new Vector2(900, 540));
            Engine.Frame(Dt);
            var flick = input.GetFlick();
            Assert.False(flick.onRelease);
            // A 500 px jump in one frame flicks while the finger is still down, which is why
            // onRelease is false; dir is the unit vector along +x.
            Assert.Equal(new Vector2(1, 0), flick.dir);
            Assert.Equal(900f, input.GetSlide().curPos.x);
        }

        [Fact]
        public void MouseClickIsATapWithAFakeTouchId()
        {
            var input = Start(mobile: false);
            Input.mousePosition = new Vector3(700, 400, 0);
            Input.SetMouseButton(0, true);
            Engine.Frame(Dt);
            Input.SetMouseButton(0, false);
            Engine.Frame(Dt);
            var tap = input.GetTaps().Single();
            // Mouse taps get a negative touch id so they cannot clash with real finger ids, which
            // start at 0.
            Assert.True(tap.touchID < 0);
            Assert.Equal(new Vector2(700, 400), tap.pos);
            Assert.Equal(new Vector2(700, 400), input.GetMouse().curPos);
        }

        // A press that lands on a UI graphic under a GalnefenCanvas starts no gesture.
        [Theory]
        [InlineData(false, 1000f, false)]
        [InlineData(false, 1300f, true)]
        [InlineData(true, 1000f, false)]
        [InlineData(true, 1300f, true)]
        public void PressOverCanvasIsNotAGesture(bool mouse, float x, bool tapped)
        {
            var input = Start(mobile: !mouse);
            var canvas = new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster), typeof(GalnefenCanvas));
            var panel = new GameObject("Panel", typeof(RectTransform), typeof(Image));
            panel.transform.SetParent(canvas.transform);
            panel.transform.position = new Vector3(960, 540, 0);
            ((RectTransform)panel.transform).sizeDelta = new Vector2(200, 200);
            Engine.AddToScene(canvas);

            var at = new Vector2(x, 540);
            if (mouse)
            {
                Input.mousePosition = at;
                Input.SetMouseButton(0, true);
                Engine.Frame(Dt);
                Input.SetMouseButton(0, false);
                Engine.Frame(Dt);
            }
            else Tap(2, at);
            Assert.Equal(tapped, (bool)input.GetTap());
        }

        [Fact]
        public void ConsumedTouchGivesNoTap()
        {
            var input = Start();
            Input.SetTouch(4, new Vector2(800, 300));
            Engine.Frame(Dt);
            // After Consume, that finger no longer reports a slide, and releasing it produces no
            // tap.
            input.Consume(input.GetSlide());
            Assert.Null(input.GetSlide(4));
            Input.ReleaseTouch(4);
            Engine.Frame(Dt);
            Assert.Null(input.GetTap());
        }

        [Theory]
        [InlineData(A.Confirm, "confirm", true)]
        [InlineData(A.Cancel, "cancel", false)]
        [InlineData(A.Menu_Left, "left", true)]
        [InlineData(A.Menu_Down, "down", true)]
        public void NamedSchemeMapsEachButton(int action, string button, bool intent)
        {
            var input = Start();
            ReInput.players.GetPlayer(0).SetButton(action, true);
            Engine.Frame(Dt);
            var down = new[]
            {
                ("confirm", input.IsConfirmButtonDown("Menu")), ("cancel", input.IsCancelButtonDown("Menu")),
                ("left", input.IsLeftButtonDown("Menu")), ("right", input.IsRightButtonDown("Menu")),
                ("up", input.IsUpButtonDown("Menu")), ("down", input.IsDownButtonDown("Menu")),
            };
            Assert.Equal(new[] { button }, down.Where(d => d.Item2).Select(d => d.Item1));
            Assert.Equal(intent, input.IsIntentButtonDown("Menu"));
            Assert.False(input.IsConfirmButtonDown() || input.IsCancelButtonDown() || input.IsIntentButtonDown());
        }

        [Fact]
        public void InputStaysDisabledWhileAnyRequestIsOutstanding()
        {
            var input = Start();
            ReInput.players.GetPlayer(0).SetButton(A.Confirm, true);
            Input.SetTouch(0, new Vector2(900, 500));
            Engine.Frame(Dt);
            input.AddDisableRequest();
            input.AddDisableRequest();
            // Requests are counted: two adds and one remove still leave input disabled.
            input.RemoveDisableRequest();
            Assert.False(input.IsConfirmButtonDown("Menu") || input.IsIntentButtonDown("Menu"));
            input.RemoveDisableRequest();
            // Clearing the last request shows the confirm held all along, so disabling hides
            // button state rather than dropping it.
            Assert.True(input.IsConfirmButtonDown("Menu"));

            input.AddDisableRequest();
            Input.ReleaseTouch(0);
            Engine.Frame(Dt);
            // A tap that ends while input is disabled is hidden, not lost: it appears once the
            // request is removed.
            Assert.Empty(input.GetTaps());
            input.RemoveDisableRequest();
            Assert.Equal(1, input.GetTap().count);
        }

        [Fact]
        public void ScreenAndWorldPositionsConvert()
        {
            Engine.Reset();
            Screen.width = 1920; Screen.height = 1080;
            var camGo = new GameObject("Camera", typeof(Camera));
            camGo.transform.position = new Vector3(0, 0, -10);
            Engine.AddToScene(camGo);
            Camera.main = camGo.GetComponent<Camera>();

            Vector3 screen = GalnefenInput.ScreenPos(new Vector3(2, 1, 0));
            // With the camera at z -10, world (2, 1, 0) maps to (1176, 648) at depth 10, i.e. 108
            // px per unit along both x and y from the screen centre (960, 540).
            Assert.True((screen - new Vector3(1176, 648, 10)).magnitude < 1e-3f);
            Assert.True((GalnefenInput.WorldPos(new Vector3(960, 540, 0)) - new Vector3(0, 0, -9)).magnitude < 1e-3f);
            // Passing a plane normal and point maps the screen point back onto the z = 0 plane,
            // recovering the original world point.
            Assert.True((GalnefenInput.WorldPos(screen, Vector3.back, Vector3.zero) - new Vector3(2, 1, 0)).magnitude < 1e-3f);

            var other = new GameObject("Other", typeof(Camera));
            other.transform.position = new Vector3(5, 0, -10);
            Engine.AddToScene(other);
            Vector3 pixel = GalnefenInput.WorldScale(new Vector3(1, 0, 0));
            Assert.True(pixel.x > 0f);
            // The other camera differs only by an x offset at the same depth, so it gives the same
            // scale as Camera.main.
            Assert.True((GalnefenInput.WorldScale(new Vector3(1, 0, 0), other.GetComponent<Camera>()) - pixel).magnitude < 1e-3f);
        }
    }
}
