using System;
using System.Linq;
using Rewired;
using UnityEngine;

namespace Galnefen
{
    public class GalnefenInput : MonoBehaviour
    {
        public static GalnefenInput I;

        [Header("Debug")]
        public bool logDebug = true;

        private void Reset()
        {
            // Runs when the component is added or reset in the editor. It leaves one scheme named
            // "Default" so calls using the default scheme name find it; assigning through
            // navigationSchemes[0] changes the stored struct in place because struct array
            // elements are variables.
            navigationSchemes = new NavigationScheme[1];
            navigationSchemes[0].name = "Default";
        }

        /// <summary>
        /// Disabling is counted, not toggled: each AddDisableRequest must be matched by one
        /// RemoveDisableRequest, and input stays disabled while any request is outstanding; e.g.
        /// two adds and one remove still leave isDisabled true.
        /// </summary>
        public void AddDisableRequest()
        {
            disableRequests += 1;
        }
        /// <summary>
        /// Nothing clamps the count at zero, so a remove without a matching add leaves it at -1,
        /// and the next add only brings it back to 0 with input still enabled.
        /// </summary>
        public void RemoveDisableRequest()
        {
            disableRequests -= 1;
        }

        [RewiredAction("VoRewired")]
        public int exitAction;

        /// <summary>
        /// One named set of Rewired action IDs; every Is*ButtonDown method reads its action through
        /// the set chosen by name.
        /// </summary>
        [Serializable]
        public struct NavigationScheme
        {
            public string name;
            [RewiredAction("VoRewired")]
            public int confirm;
            [RewiredAction("VoRewired")]
            public int cancel;
            [RewiredAction("VoRewired")]
            public int left;
            [RewiredAction("VoRewired")]
            public int right;
            [RewiredAction("VoRewired")]
            public int up;
            [RewiredAction("VoRewired")]
            public int down;
        }

        public NavigationScheme[] navigationSchemes;

        private int disableRequests;
        public bool isDisabled { get { return disableRequests > 0; } }

        public NavigationScheme GetNavigation(string schemeName = "Default")
        {
            // SingleOrDefault throws InvalidOperationException when two schemes share the name,
            // and an unknown name yields a default struct with a null name and every action ID 0.
            return navigationSchemes.SingleOrDefault(ns => ns.name == schemeName);
        }

        // HACK - External systems might detect player input for navigation
        //        even while GalnefenInput is disabled. This is used to gate out that possibility.
        public bool IsIntentButtonDown(string schemeName = "Default", int playerIndex = 0)
        {
            // True when confirm or any of the four directions went down this frame; cancel is not
            // counted. While disabled it returns before Rewired is read at all.
            if (isDisabled)
                return false;
            var nav = GetNavigation(schemeName);
            var player = ReInput.players.GetPlayer(playerIndex);
            return player.GetButtonDown(nav.confirm) || player.GetButtonDown(nav.up) || player.GetButtonDown(nav.down) || player.GetButtonDown(nav.left) || player.GetButtonDown(nav.right);
        }

        public bool IsConfirmButtonDown(string schemeName = "Default", int playerIndex = 0)
        {
            // Like the other single-button checks below, this reports only the frame the mapped
            // button went down, and reports false without reading Rewired while any disable
            // request is outstanding.
            if (isDisabled)
                return false;
            var nav = GetNavigation(schemeName);
            return ReInput.players.GetPlayer(playerIndex).GetButtonDown(nav.confirm);
        }

        public bool IsCancelButtonDown(string schemeName = "Default", int playerIndex = 0)
        {
            if (isDisabled)
                return false;
            var nav = GetNavigation(schemeName);
            return ReInput.players.GetPlayer(playerIndex).GetButtonDown(nav.cancel);
        }

        public bool IsLeftButtonDown(string schemeName = "Default", int playerIndex = 0)
        {
            if (isDisabled)
                return false;
            var nav = GetNavigation(schemeName);
            return ReInput.players.GetPlayer(playerIndex).GetButtonDown(nav.left);
        }

        public bool IsRightButtonDown(string schemeName = "Default", int playerIndex = 0)
        {
            if (isDisabled)
                return false;
            var nav = GetNavigation(schemeName);
            return ReInput.players.GetPlayer(playerIndex).GetButtonDown(nav.right);
        }

        public bool IsUpButtonDown(string schemeName = "Default", int playerIndex = 0)
        {
            if (isDisabled)
                return false;
            var nav = GetNavigation(schemeName);
            return ReInput.players.GetPlayer(playerIndex).GetButtonDown(nav.up);
        }

        public bool IsDownButtonDown(string schemeName = "Default", int playerIndex = 0)
        {
            if (isDisabled)
                return false;
            var nav = GetNavigation(schemeName);
            return ReInput.players.GetPlayer(playerIndex).GetButtonDown(nav.down);
        }

        public int lastTapCount { get; set; }
        public float lastTapTime { get; set; }
        public Vector2 lastTapPos { get; set; }
        public int numFakeTouches { get; set; }

        /// <summary>
        /// Mouse emulation runs in the editor whatever the platform, and in every non-mobile
        /// player.
        /// </summary>
        private bool useMouseInput { get { return !Application.isMobilePlatform || Application.isEditor; } }

        public Touch.Slide[] GetSlides()
        {
            // Results come in pool order and exclude mouse-driven slides; unlike taps and flicks,
            // slides are still returned while input is disabled.
            return slides.Where(s => s.valid && !s.isMouse).ToArray();
        }
        public Touch.Slide GetSlide()
        {
            // SingleOrDefault throws InvalidOperationException when more than one valid non-mouse
            // slide exists, so this suits single-finger use; GetSlides handles several fingers.
            return slides.SingleOrDefault(s => s.valid && !s.isMouse);
        }
        public Touch.Slide GetSlide(int touchID)
        {
            // Unlike GetSlide(), this also matches mouse slides, and returns the lowest pool entry
            // when several share the ID.
            return slides.FirstOrDefault(s => s.valid && s.touchID == touchID);
        }
        public Touch.Slide GetMouse()
        {
            // Also throws InvalidOperationException if two valid mouse slides exist at once.
            return slides.SingleOrDefault(s => s.valid && s.isMouse);
        }
        public Touch.Slide GetSlideOrMouse()
        {
            // Takes the lowest valid pool entry, touch or mouse, so the winner is whichever took
            // the lower slot in AddTouch.
            return slides.FirstOrDefault(s => s.valid);
        }

        // We can have multiple "true" flicks and taps in a single touch
        public Touch.Flick[] GetFlicks()
        {
            // While disabled, a fresh empty array is returned rather than null, so callers can
            // iterate without a check; GetFlick and GetTap return null instead.
            return isDisabled ? new Touch.Flick[0] : flicks.Where(f => f.valid).ToArray();
        }
        public Touch.Flick GetFlick()
        {
            return isDisabled ? null : flicks.FirstOrDefault(f => f.valid);
        }
        public Touch.Hold[] GetHolds()
        {
            // Holds are not gated by isDisabled.
            return holds.Where(h => h.valid).ToArray();
        }
        public Touch.Hold GetHold()
        {
            return holds.FirstOrDefault(h => h.valid);
        }
        public Touch.Tap[] GetTaps()
        {
            return isDisabled ? new Touch.Tap[0] : taps.Where(t => t.valid).ToArray();
        }
        public Touch.Tap GetTap()
        {
            return isDisabled ? null : taps.FirstOrDefault(t => t.valid);
        }

        /// <summary>
        /// Sizes every pool and the gesture array allocated in OnEnable, and bounds every slot
        /// search.
        /// </summary>
        public const int MaxTouches = 16;

        public const float TapTime = 0.500f; // Seconds
        public const float TapDist = 0.040f; // % of screen

        public const float DoubleTapTime = 0.350f;
        public const float DoubleTapDist = 0.080f;

        public const float HoldTime = 0.200f;
        public const float HoldDist = 0.020f;

        /// <summary>
        /// The cleanup in Update only checks gestures whose touch ID is zero or more, so gestures
        /// with negative IDs are never ended there.
        /// </summary>
        public const int InvalidTouchId = int.MinValue;

        /// <summary>
        /// One slot per tracked pointer, found again by touch ID through GetGestureIndex. Slots are
        /// reused once inactive, and Clear does not reset them.
        /// </summary>
        private Touch.Gesture[] gestures;

        // Pass 1 - ignorant of all other touches
        private Touch.Flick[] flicks;
        /// <summary>
        /// Like flicks, these pools are deactivated at the start of every Update, so an entry
        /// handed out by the New methods stays active only until the next frame.
        /// </summary>
        private Touch.Slide[] slides;
        private Touch.Hold[] holds;
        private Touch.Tap[] taps;

        private void Awake()
        {
            I = this;
            DontDestroyOnLoad(gameObject);
        }

        public void OnEnable()
        {
            // Each enable allocates fresh pools and gestures, so anything tracked before a disable
            // is dropped rather than resumed.
            flicks = new Touch.Flick[MaxTouches];
            slides = new Touch.Slide[MaxTouches];
            holds = new Touch.Hold[MaxTouches];
            taps = new Touch.Tap[MaxTouches];

            gestures = new Touch.Gesture[MaxTouches];

            for (int i = 0; i < MaxTouches; ++i)
            {
                flicks[i] = new Touch.Flick();
                slides[i] = new Touch.Slide();
                holds[i] = new Touch.Hold();
                taps[i] = new Touch.Tap();

                gestures[i] = new Touch.Gesture();
            }

            // Leaves every pool entry inactive and unconsumed, the same state each Update starts
            // from.
            Clear();
        }

        private void Clear()
        {
            // Only the four per-frame pools are reset. Gestures carry over between frames and keep
            // their touchID, which is how GetGestureIndex finds the same finger next frame.
            for (int i = 0; i < MaxTouches; ++i)
            {
                flicks[i].active = false;
                flicks[i].consumed = false;

                slides[i].active = false;
                slides[i].consumed = false;

                holds[i].active = false;
                holds[i].consumed = false;

                taps[i].active = false;
                taps[i].consumed = false;
            }
        }

        // Phase 1 - Update gestures[] to represent the current state each touch.
        private void Update()
        {
            // Clearing first means that last frame's flick, slide, hold and tap entries are gone
            // before any gesture is ticked.
            Clear();

            // Clean the previous gesture list, making sure each gesture still has a touch
            for (int i = 0; i < MaxTouches; ++i)
            {
                Touch.Gesture gesture = gestures[i];
                // A gesture whose finger no longer appears among the current touches is ticked
                // once more at its saved position and then ended. This covers touches that
                // disappear without an Ended or Canceled phase.
                if (gesture.active && gesture.touchID >= 0 && !TouchExists(gesture.touchID))
                {
                    gesture.Tick(gesture.saveCurPos, true);
                    gesture.End(true);
                }
            }

            for (int ii = 0; ii < Input.touchCount; ++ii)
            {
                var touch = Input.GetTouch(ii);
                // GetGestureIndex also searches inactive slots, so a finger whose ID still sits in
                // an old slot is put back there; NewTouch is rerun only when the phase is Began.
                int idx = GetGestureIndex(touch.fingerId);

                if (touch.phase == TouchPhase.Ended ||
                    touch.phase == TouchPhase.Canceled)
                {
                    // Process end of touch
                    if (idx != -1)
                    {
                        // The lift position goes through Tick with the end flag set before End is
                        // called; an ended touch that never got a slot is ignored.
                        gestures[idx].Tick(touch.position, true);
                        gestures[idx].End(true);
                    }
                    continue;
                }

                // A finger with no slot starts a gesture in the first inactive slot only when it
                // is not over a UI canvas. A finger that starts on UI is skipped and rechecked
                // every frame, so once it slides off the UI it starts a gesture there.
                if (idx == -1)
                {
                    // Process new touch

                    // Gestures do not count as a touch
                    if (IsOverlappingCanvas(touch.position))
                    {
                        continue;
                    }

                    // Add new gesture
                    for (int jj = 0; jj < MaxTouches; ++jj)
                    {
                        if (gestures[jj].active == false)
                        {
                            gestures[jj].NewTouch(touch);
                            idx = jj;
                            break;
                        }
                    }
                }
                else if (touch.phase == TouchPhase.Began)
                {
                    gestures[idx].NewTouch(touch);
                }

                // Every live touch is marked active and ticked with its current position and no
                // end flag, whatever its phase, including stationary frames.
                gestures[idx].active = true;
                gestures[idx].Tick(touch.position, false);
            }

            if (useMouseInput)
            {
                // Both the hover gesture and mouse clicks need the pointer inside the screen
                // bounds and off any UI canvas.
                bool validMousePos = (IsOnScreen(Input.mousePosition) && !GalnefenCanvas.RaycastScreenPos(Input.mousePosition));

                // Mouse start
                if (mouseGesture == null && validMousePos)
                {
                    // When the pointer is valid and no hover gesture exists, one takes the first
                    // free slot. It is flagged isMouse and kept in mouseGesture, so the click
                    // handling below skips it.
                    for (int ii = 0; ii < MaxTouches; ++ii)
                    {
                        if (gestures[ii].active == false)
                        {
                            gestures[ii].FakeNewTouch();

                            gestures[ii].isMouse = true;
                            mouseGesture = gestures[ii];
                            break;
                        }
                    }
                }
                else if (mouseGesture != null && !validMousePos)
                {
                    // When the pointer leaves the screen or moves onto UI, the hover gesture is
                    // ended without the end flag and its slot is freed; a new one starts when the
                    // pointer returns.
                    mouseGesture.mouseControlled = false;
                    mouseGesture.isMouse = false;
                    mouseGesture.End(false);
                    mouseGesture.active = false;
                    mouseGesture = null;
                }

                // A press outside the valid area returns from Update at once, so that frame also
                // skips ticking mouse-driven gestures and the editor keys.
                if (Input.GetMouseButtonDown(0))
                {
                    // Make sure mouse click is within gameplay area
                    if (!validMousePos)
                        return;

                    // A click takes a free slot separate from the hover gesture, so one pointer
                    // can run both at once.
                    for (int ii = 0; ii < MaxTouches; ++ii)
                    {
                        if (gestures[ii].active == false)
                        {
                            gestures[ii].FakeNewTouch();
                            break;
                        }
                    }
                }

                for (int ii = 0; ii < MaxTouches; ++ii)
                {
                    if (gestures[ii].active)
                    {
                        // On the release frame, every mouse-controlled gesture except the hover
                        // one gets its tick with the end flag; only mouse-controlled gestures
                        // follow the pointer.
                        bool end = Input.GetMouseButtonUp(0) && gestures[ii] != mouseGesture;
                        if (gestures[ii].mouseControlled)
                        {
                            gestures[ii].Tick(Input.mousePosition, end);
                        }
                    }
                }
                if (Input.GetMouseButtonUp(0))
                {
                    for (int ii = 0; ii < MaxTouches; ++ii)
                    {
                        // Only the first mouse-controlled click gesture in slot order is released
                        // per mouse-up. With mouseKeepAround set, it loses mouse control but stays
                        // active instead of ending.
                        if (gestures[ii].mouseControlled && gestures[ii] != mouseGesture)
                        {
                            gestures[ii].mouseControlled = false;
                            if (gestures[ii].mouseKeepAround) break;
                            gestures[ii].End(true);
                            break;
                        }
                    }
                }

                if (Application.isEditor)
                {
                    // In the editor, Down Arrow marks the first active mouse-controlled click
                    // gesture to stay after release. Up Arrow ends the first active gesture that
                    // is neither under mouse control nor the hover gesture, so one mouse can hold
                    // extra touches.
                    if (Input.GetKeyDown(KeyCode.DownArrow))
                    {
                        for (int ii = 0; ii < MaxTouches; ++ii)
                        {
                            if (gestures[ii].active && gestures[ii].mouseControlled && gestures[ii] != mouseGesture)
                            {
                                gestures[ii].mouseKeepAround = true;
                                break;
                            }
                        }
                    }
                    if (Input.GetKeyDown(KeyCode.UpArrow))
                    {
                        for (int ii = 0; ii < MaxTouches; ++ii)
                        {
                            if (gestures[ii].active && !gestures[ii].mouseControlled && gestures[ii] != mouseGesture)
                            {
                                gestures[ii].mouseKeepAround = false;
                                gestures[ii].End(true);
                                return;
                            }
                        }
                    }
                }

            }
        }

        public static Vector3 ScreenPos(Vector3 pos, Camera cam = null)
        {
            // Camera.main is used when no camera is passed.
            if (cam == null)
                cam = Camera.main;
            return cam.WorldToScreenPoint(pos);
        }

        public static Vector3 WorldPos(Vector3 pos, Camera cam = null)
        {
            if (cam == null)
                cam = Camera.main;
            // Adding Vector3.forward raises the screen z by 1, and ScreenToWorldPoint treats z as
            // distance from the camera, so a screen point with z 0 maps to a world point 1 unit in
            // front of the camera.
            return cam.ScreenToWorldPoint(pos + Vector3.forward);
        }

        /// <summary>
        /// Converts a delta of 1 screen pixel to world scale.
        /// </summary>
        /// <param name="pos">Pixel to convert.</param>
        /// <param name="cam">Camera, do not pass NULL (unnecessary overhead)</param>
        public static Vector3 WorldScale(Vector3 pos, Camera cam = null)
        {
            if (cam == null)
                cam = Camera.main;

            // Subtracting the world point of the screen origin at the same depth turns a position
            // into an offset; e.g. pos (1,0,0) gives the world width of one pixel at 1 unit in
            // front.
            return WorldPos(pos, cam) - cam.ScreenToWorldPoint(Vector3.forward);
        }

        public static Vector3 WorldPos(Vector3 pos, Vector3 planeNormal, Vector3 planeOrigin, Camera cam = null)
        {
            if (cam == null)
                cam = Camera.main;
            Ray ray = cam.ScreenPointToRay(pos);
            Plane plane = new Plane(planeNormal, planeOrigin);
            float dist;
            // The result of Plane.Raycast is not checked. A ray parallel to the plane leaves dist
            // 0, giving the ray origin, and a plane behind the camera gives a negative dist and a
            // point behind it.
            plane.Raycast(ray, out dist);
            return ray.GetPoint(dist);
        }

        public static bool IsOverlappingCanvas(Vector3 pos)
        {
            return GalnefenCanvas.RaycastScreenPos(pos);
        }

        public static bool IsOnScreen(Vector3 pos)
        {
            // Bounds are inclusive: 0 and Screen.width or Screen.height themselves count as on
            // screen, while ValidPos excludes the edges.
            if (pos.x < 0 || pos.y < 0)
                return false;
            if (pos.x > Screen.width || pos.y > Screen.height)
                return false;
            return true;
        }

        public Touch.Slide NewSlide()
        {
            return AddTouch(slides) as Touch.Slide;
        }
        public Touch.Flick NewFlick()
        {
            return AddTouch(flicks) as Touch.Flick;
        }
        public Touch.Hold NewHold()
        {
            return AddTouch(holds) as Touch.Hold;
        }
        public Touch.Tap NewTap()
        {
            return AddTouch(taps) as Touch.Tap;
        }
        /// <summary>
        /// Hands out the first inactive entry and only sets its active flag, leaving its other
        /// fields as last written. Returns null once all MaxTouches entries are in use this frame,
        /// so every New method can return null.
        /// </summary>
        private Touch.BaseInput AddTouch(Touch.BaseInput[] array)
        {
            for (int i = 0; i < MaxTouches; ++i)
            {
                if (!array[i].active)
                {
                    array[i].active = true;
                    return array[i];
                }
            }
            return null;
        }

        private int GetGestureIndex(int touchID)
        {
            // Checks every slot, active or not, returning the lowest match or -1.
            for (int i = 0; i < MaxTouches; ++i)
            {
                if (gestures[i].touchID == touchID)
                {
                    return i;
                }
            }
            return -1;
        }

        public bool TouchExists(int fingerId)
        {
            // Scans all current touches on each call, so the cost grows with the touch count.
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (Input.GetTouch(i).fingerId == fingerId)
                {
                    return true;
                }
            }
            return false;
        }

        public UnityEngine.Touch GetTouch(int fingerId)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                UnityEngine.Touch t = Input.GetTouch(i);
                if (t.fingerId == fingerId)
                {
                    return t;
                }
            }

            // A finger that is not found yields a default Touch with every field zeroed, including
            // fingerId 0, so its ID alone does not tell it apart from a real finger 0.
            return new UnityEngine.Touch();
        }

        public bool ValidPos(Vector2 pos)
        {
            // Rejects (0,0) and any point on or outside a screen edge; e.g. on a 1920-pixel-wide
            // screen, x must be above 0 and below 1920.
            if (pos.sqrMagnitude == 0.0f) return false;

            if (pos[0] <= 0.0f || pos[0] >= Screen.width) return false;
            if (pos[1] <= 0.0f || pos[1] >= Screen.height) return false;

            return true;
        }

        public void Consume(Touch.BaseInput input)
        {
            // Matching by touch ID reaches every gesture and pool entry with that ID, active or
            // not, so consuming one tap also consumes that finger's slide, flick and hold. The
            // gesture's consumed flag is not reset by Clear.
            input.consumed = true;
            Consume(input.touchID);
        }
        public void Consume(int touchID)
        {
            for (int i = 0; i < MaxTouches; ++i)
            {
                if (gestures[i].touchID == touchID)
                {
                    gestures[i].consumed = true;
                }
                if (taps[i].touchID == touchID)
                {
                    taps[i].consumed = true;
                }
                if (flicks[i].touchID == touchID)
                {
                    flicks[i].consumed = true;
                }
                if (slides[i].touchID == touchID)
                {
                    slides[i].consumed = true;
                }

                if (holds[i].touchID == touchID)
                {
                    holds[i].consumed = true;
                }
            }
        }
        public void ConsumeAll()
        {
            // Consumes every slide, active or not, and through their touch IDs marks every
            // matching gesture and pool entry.
            foreach (Touch.Slide t in slides)
            {
                Consume(t);
            }
        }

        // Mouse Emulation

        private Touch.Gesture mouseGesture = null;

        public void OnDrawGizmos()
        {
            // Each active gesture is drawn as a flat 100-unit square at half its previous screen
            // position, with pixels read as world units.
            Vector3 size = Vector3.one * 100.0f;
            size.z = 0.0f;
            Vector3 origin = Vector3.zero;
            Gizmos.color = Color.cyan;
            if (gestures == null) { return; }
            foreach (Touch.Gesture g in gestures)
            {
                if (g.active)
                {
                    Gizmos.DrawWireCube(origin + (Vector3)g.prevPos * 0.5f, size);
                }
            }

        }
    }
}
