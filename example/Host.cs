// The host's input and display: typed commands become Rewired action presses, mouse, touch and
// screen changes on the stand-in engine, and "show" prints what the screen holds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Action = VoRewired.Action;

namespace Galnefen.Example
{
    /// <summary>
    /// Execute turns each command into input changes and then calls Step, which advances Engine by
    /// whole frames and prints the gestures GalnefenInput reported during each one.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// One frame is 1/60 s, about 0.01667 s. Every Engine.Frame gets this delta, and "wait"
        /// divides by it: "wait 0.5" gives Math.Round(0.5 / 0.01667) = 30 frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>When set, frames are paced at 60 per second of real time, as a player runs.</summary>
        public static bool realTime;

        /// <summary>
        /// Execute checks this table before its switch, so a word listed here is always taken as an
        /// action press. Lookup uses the default string comparer, so it is case-sensitive.
        /// </summary>
        static readonly Dictionary<string, int> actions = new Dictionary<string, int>
        {
            ["confirm"] = Action.Confirm, ["cancel"] = Action.Cancel, ["menu"] = Action.Menu,
            ["up"] = Action.Menu_Up, ["down"] = Action.Menu_Down, ["left"] = Action.Menu_Left, ["right"] = Action.Menu_Right,
            ["prev"] = Action.Category_Left, ["next"] = Action.Category_Right,
        };

        /// <summary>
        /// Created once for the life of the process. Only "use gamepad" selects it, and Boot does
        /// not replace it the way it replaces the keyboard and mouse.
        /// </summary>
        static readonly Controller gamepad = new Controller { type = ControllerType.Joystick, hardwareName = "Gamepad" };
        /// <summary>
        /// The controller that action presses are credited to. It stays null until the first action
        /// or "use" command; an action sent while it is null picks the keyboard.
        /// </summary>
        static Controller source;
        /// <summary>
        /// Touch ids of holds already printed. PrintGestures uses it so each hold is announced once
        /// rather than on every frame it lasts.
        /// </summary>
        static readonly HashSet<int> holding = new HashSet<int>();

        /// <summary>
        /// Looked up on every access rather than cached.
        /// </summary>
        static Player player => ReInput.players.GetPlayer(0);

        /// <summary>Runs one command line; false once the program should end.</summary>
        public static bool Execute(string line)
        {
            // Only spaces separate words, and runs of spaces collapse, so "  up   " is the same as
            // "up".
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            if (actions.TryGetValue(words[0], out int action))
            {
                // ??= keeps whatever controller "use" or an earlier action chose.
                source ??= ReInput.controllers.Keyboard;
                // The button is down for exactly one frame and up on the next. The six frames
                // after the release (0.1 s) keep this press apart from whatever the next command
                // does.
                player.SetButton(action, true, source);
                Step(1);
                player.SetButton(action, false, source);
                Step(6);
            }
            else switch (words[0])
            {
                case "use":
                    // Any word other than "gamepad" or "mouse" selects the keyboard. Later action
                    // presses are credited to this controller until "use" changes it.
                    source = words[1] == "gamepad" ? gamepad : words[1] == "mouse" ? ReInput.controllers.Mouse : ReInput.controllers.Keyboard;
                    player.Use(source);
                    Step(1);
                    break;
                case "mouse":
                    // Coordinates are screen pixels in Unity's convention, with the origin at the
                    // bottom left. The button changes only when a fourth word is given: "down"
                    // presses it and any other word releases it. Without a fourth word the mouse
                    // moves with the button as it was, which allows drags.
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
                    player.Use(ReInput.controllers.Mouse);
                    if (words.Length > 3) Input.SetMouseButton(0, words[3] == "down");
                    Step(1);
                    break;
                case "click":
                    // Press and release at one point, with the same one-frame press and six-frame
                    // gap as an action.
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
                    player.Use(ReInput.controllers.Mouse);
                    Input.SetMouseButton(0, true);
                    Step(1);
                    Input.SetMouseButton(0, false);
                    Step(6);
                    break;
                case "touch":
                    // The touch stays down at this position, across later commands, until
                    // "release" with the same id.
                    Input.SetTouch(int.Parse(words[1]), new Vector2(Number(words[2]), Number(words[3])));
                    Step(1);
                    break;
                case "release":
                    Input.ReleaseTouch(int.Parse(words[1]));
                    Step(1);
                    break;
                case "screen":
                    Screen.width = int.Parse(words[1]);
                    Screen.height = int.Parse(words[2]);
                    Step(1);
                    break;
                case "wait":
                    // A wait shorter than half a frame rounds to zero frames, so no frame runs.
                    Step((int)Math.Round(Number(words[1]) / FrameTime));
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("Unknown command: " + words[0]);
                    break;
            }
            // Every command other than "quit" ends here. The loop also stops when the frames just
            // run set Application.quitRequested, for example through a quit button.
            return !Application.quitRequested;
        }

        /// <summary>
        /// InvariantCulture reads "1.5" the same way whatever the system locale is; "1,5" fails to
        /// parse.
        /// </summary>
        static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

        /// <summary>Runs frames, printing the gestures each one produced.</summary>
        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                var clock = Stopwatch.StartNew();
                Engine.Frame(FrameTime);
                PrintGestures();
                // Both terms are truncated to whole milliseconds, so the target is 16 ms. A frame
                // that took 5 ms sleeps 11. A frame over 16 ms does not sleep, and later frames do
                // not make up the lost time.
                int rest = (int)(FrameTime * 1000f) - (int)clock.ElapsedMilliseconds;
                if (realTime && rest > 0) System.Threading.Thread.Sleep(rest);
            }
        }

        static void PrintGestures()
        {
            GalnefenInput input = GalnefenInput.I;
            // Nothing prints until a GalnefenInput instance exists.
            if (input == null) return;
            foreach (var tap in input.GetTaps())
                Console.WriteLine($"[Tap] count {tap.count} at {tap.pos}");
            foreach (var flick in input.GetFlicks())
                Console.WriteLine($"[Flick] direction {flick.dir} from {flick.startPos}");
            // Holds with touchID >= 0 are touches and are always kept. A negative id is kept only
            // while mouse button 0 is still down.
            var holds = input.GetHolds().Where(h => h.touchID >= 0 || Input.GetMouseButton(0)).ToArray();
            // HashSet.Add returns true only for an id not yet present, so a hold prints on the
            // first frame it appears.
            foreach (var hold in holds.Where(h => holding.Add(h.touchID)))
                Console.WriteLine($"[Hold] at {hold.pos}");
            // Ids no longer held are removed, so a later hold that reuses an id is printed again.
            holding.IntersectWith(holds.Select(h => h.touchID));
            // A slide prints once, on the frame it is released, and only if it moved; unmoved
            // touches show up as taps instead.
            foreach (var slide in input.GetSlides().Where(s => s.state == Touch.SlideState.RELEASED && s.moved))
                Console.WriteLine($"[Slide] from {slide.startPos} to {slide.curPos}");
        }

        /// <summary>Whether no view above the object is closed or not yet opened.</summary>
        static bool Visible(Component part)
        {
            // Walks from the object itself up to the root. Any OpenCloseView on the way that is
            // closed, or still in state None, hides everything below it.
            for (Transform at = part.transform; at != null; at = at.parent)
                if (at.GetComponent<OpenCloseView>() is OpenCloseView view && (view.isClosed || view.viewState == OpenCloseView.ViewState.None))
                    return false;
            return true;
        }

        /// <summary>The scene, each open view and its texts, focus, settings and clipboard.</summary>
        public static string Show()
        {
            var text = new System.Text.StringBuilder();
            // Scaler factors are joined with "/" and printed with at most three decimals, so 1.5
            // shows as "1.5" and 0.66666 as "0.667".
            text.AppendLine($"scene: {Engine.activeScene}; screen {Screen.width}x{Screen.height} {Screen.fullScreenMode}; " +
                $"ui scale {RelativeCanvasScale.scaleFactor.ToString(CultureInfo.InvariantCulture)}, canvas " +
                string.Join("/", UnityEngine.Object.FindObjectsOfType<CanvasScaler>().Select(c => c.scaleFactor.ToString("0.###", CultureInfo.InvariantCulture))) +
                $"; cursor {(Cursor.visible ? "shown" : "hidden")}; sleep {(Screen.sleepTimeout == SleepTimeout.NeverSleep ? "never" : "system")}; " +
                $"frame rate {Application.targetFrameRate}");
            // Only root objects, the ones whose parent is null, are listed.
            text.AppendLine("objects: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.name)));
            // Every view is listed with its state, whether or not it is visible; labels below are
            // filtered by Visible.
            foreach (var view in UnityEngine.Object.FindObjectsOfType<OpenCloseView>())
                text.AppendLine($"view {view.name}: {view.viewState}");
            // Only the first error view found is named.
            if (UnityEngine.Object.FindObjectsOfType<ErrorDisplayView>().FirstOrDefault() is ErrorDisplayView error)
                text.AppendLine($"error view: {error.name}");
            foreach (var label in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.text != "" && Visible(t)))
                text.AppendLine($"  {label.name}: {label.text}");
            // Slider toggles are left out of the "on" list.
            var on = UnityEngine.Object.FindObjectsOfType<Toggle>().Where(t => t.isOn && !(t is SliderToggleButton)).Select(t => t.name);
            text.AppendLine("on: " + string.Join(", ", on));
            ToggleButtonGroup focused = ToggleButtonGroup.focusedGroup;
            // If the focused group has no selected toggle, "?." yields null and the name after ">"
            // prints empty.
            text.AppendLine(focused == null ? "focus: none" : $"focus: {focused.name} > {focused.selectedToggle?.name}");
            // One line of compact JSON, and only once both GameSettings.I and its state exist.
            if (GameSettings.I != null && GameSettings.I.state != null)
                text.AppendLine("settings: " + GameSettings.I.state.ToJson(Newtonsoft.Json.Formatting.None));
            // Trailing whitespace is trimmed, and an empty clipboard prints no line.
            if (GUIUtility.systemCopyBuffer != "")
                text.AppendLine("clipboard: " + GUIUtility.systemCopyBuffer.TrimEnd());
            return text.ToString();
        }
    }
}
