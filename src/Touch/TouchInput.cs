/*
 * Turns per-frame pointer positions into Slide, Hold, Flick and Tap records, which are taken from
 * the factory methods on GalnefenInput.I. A Gesture is started by NewTouch for a finger or
 * FakeNewTouch for the mouse. Tick is called each frame and always emits a Slide. When the pointer
 * stays put for more than 0.2 s it emits a Hold and returns early; otherwise it tracks direction
 * and root drift and checks for a mid-gesture flick through End(false). End(true) finishes the
 * touch with either a flick or a tap. The fake-touch counter and the last-tap time, position and
 * count are shared state on GalnefenInput.I.
 */
using UnityEngine;
using System;

namespace Galnefen.Touch {
    [System.Serializable]
    public class BaseInput {
        public int touchID;
        public bool consumed;
        public bool active;
        /// <summary>
        /// A record is usable only while it is active and has not been consumed.
        /// </summary>
        public bool valid { get { return active && !consumed; } }
    }
    // Flicks are INSTANTANEOUS inputs. They do not wait for the finger to be released.
    // They do update the finger movement detection, but are not sent if touchID is consumed.
    public class Flick: BaseInput {
        public Vector2 dir;
        /// <summary>
        /// Displacement since the gesture's latest start divided by its lifetime, so it is a
        /// velocity in pixels per second.
        /// </summary>
        public Vector2 vector;
        public Vector2 startPos;
        public bool onRelease; // flick occurred simultaneously with release
    }
    // virtual tracker for untracked touches and mouse
    public class Slide: BaseInput {
        public Vector2 curPos;
        public Vector2 prevPos;
        /// <summary>
        /// rootPos is an anchor that lags behind the finger; startPos is where the touch first
        /// landed, even after a direction reversal.
        /// </summary>
        public Vector2 rootPos;
        public Vector2 startPos;
        public float lifetime;
        public bool moved;
        public bool flick;
        public bool released;
        public bool isMouse;
        public SlideState state;
    }
    
    // Taps are DELAYED inputs. They wait a short time before sending to filter out hold events.
    // Taps should be ended after being sent so they don't accumulate.
    public class Tap: BaseInput {
        public Vector2 pos;
        /// <summary>
        /// 1 for a single tap, then 2, 3 and so on for each follow-up tap that lands soon enough
        /// and close enough to the previous one.
        /// </summary>
        public int count;
        /// <summary>
        /// A null tap or an invalid one converts to false.
        /// </summary>
        public static implicit operator bool(Tap tap) { // don't have to do if(GalnefenInput.I.NewTap() != null)
            return tap != null && tap.valid;
        }
    }
    public class Hold: BaseInput {
        public Vector2 startPos;
        public Vector2 pos;
        /// <summary>
        /// Time spent within the hold radius, not the total age of the touch.
        /// </summary>
        public float lifetime;
        public bool hasMoved;
        public bool firstHold;
    }
    public enum SlideState { NEW, HELD, RELEASED }
    
    [System.Serializable]
    class Gesture {
        public bool active;
        public int touchID;
        public bool mouseControlled;
        public bool mouseKeepAround;
        public bool isMouse;
        public bool canFlick;
        public bool hasMoved;
        public bool hasHeld;
        public bool isNew;
        public float lifetime;
        public float holdTime;
        public Vector2 startPos;
        public Vector2 prevPos;
        public Vector2 rootPos;
        public Vector2 dir;
        public Vector2 holdPos;
        /// <summary>
        /// Reset leaves these fields alone, so they span the whole touch, including restarts after
        /// a direction reversal; tap detection relies on them.
        /// </summary>
        public Vector2 saveStartPos;
        public Vector2 saveCurPos;
        public float saveLifeTime;
        public bool consumed;
        
        //***** SLIGHTLY TIMED FUNCTIONS
        public void NewTouch(UnityEngine.Touch t) {
            touchID = t.fingerId;
            Reset(t.position);
            NewTouchFinish();
        }
        /// <summary>
        /// Fake ids count downward: the first mouse touch gets -1 and the second -2. End(true)
        /// decrements the counter again.
        /// </summary>
        public void FakeNewTouch() {
            GalnefenInput input = GalnefenInput.I;
            input.numFakeTouches++;
            touchID = -input.numFakeTouches;
            mouseControlled = true;
            mouseKeepAround = false;
            Reset(Input.mousePosition);
            NewTouchFinish();
        }
        /// <summary>
        /// This must run after Reset because it copies the startPos that Reset has just set.
        /// </summary>
        public void NewTouchFinish() {
            prevPos = startPos;
            saveCurPos = startPos;
            saveStartPos = startPos;
            saveLifeTime = 0;
            isNew = true;
            consumed = false;
        }
        public void Reset(Vector2 curPos) {
            active = true;
            holdPos = curPos;
            startPos = curPos;
            rootPos = curPos;
            canFlick = false;
            hasMoved = false;
            hasHeld = false;
            lifetime = 0;
            holdTime = 0;
            dir = Vector2.zero;
        }
        // very slightly delayed
        public void Tick(Vector2 curPos, bool released = false) {
            if (consumed) return;
            float maxDim = Mathf.Max(Screen.width, Screen.height);
            Vector2 difCur = curPos - prevPos; // currentPosition that leads to the right and makes the old position trail behind
            Vector2 difRootCur = rootPos - curPos;
            Vector2 savRootPos = rootPos;
            bool savHeld = hasHeld;
            // update save position data
            saveCurPos = curPos;
            saveLifeTime += Time.deltaTime;
            //send off info
            lifetime += Time.deltaTime;
            
            var sl = GalnefenInput.I.NewSlide();
                sl.touchID = touchID;
                sl.curPos = curPos;
                sl.prevPos = prevPos;
                sl.rootPos = rootPos;
                sl.startPos = saveStartPos;
                sl.lifetime = lifetime;
                sl.moved = hasMoved;
                sl.isMouse = isMouse;
                sl.flick = DoesPassFlickThreshold();
                // NEW appears only on the first tick after a touch starts, because isNew is
                // cleared just below.
                sl.state = released ? SlideState.RELEASED : isNew ? SlideState.NEW : SlideState.HELD ;
            
            prevPos = curPos;
            isNew = false;
            
            // dif from current position to last moved position
            Vector2 holdDif = curPos - holdPos;
            // if the current position is within 2% of the edge of the screen from the last moved position, track held time
            if (holdDif.magnitude <= GalnefenInput.HoldDist * maxDim) {
                holdTime += Time.deltaTime;
                // and if the touch is setup to hold for a while...
                if (holdTime > GalnefenInput.HoldTime) {
                    // While the pointer is held, a Hold is emitted every tick and the method
                    // returns before the direction, root and flick logic. firstHold stays true
                    // until a movement ends a hold of at least 0.2 s.
                    var hld = GalnefenInput.I.NewHold();
                        hld.touchID = touchID;
                        hld.pos = curPos;
                        hld.startPos = saveStartPos;
                        hld.lifetime = holdTime;
                        hld.hasMoved = hasMoved;
                        hld.firstHold = !hasHeld;
                    return;
                }
            // if the position has moved enough to register...
            } else {
                if (holdTime >= GalnefenInput.HoldTime) hasHeld = true; // if this movement ended a momentarily held position, call it officially held
                holdPos = curPos;
                holdTime = 0;
                hasMoved = true;
            // and if is far enough from start to flick...
                if ((curPos - rootPos).magnitude > 0.20f * maxDim) {
                    canFlick = true;
                }
            }
            //if it was released, no need to reset or set new direction or anything
            if(released) {
                return;
            }
            if (dir.sqrMagnitude == 0) { // set starting direction (can't flick before then)
                // If the first tick has no movement, normalizing the zero vector leaves dir at
                // zero, and the direction is set on a later tick.
                dir = difCur.normalized;
            } else if (Vector2.Dot(difCur, dir) < 0) { // back the other way before flicking
                // On a reversal, End(false) may emit a flick for the leg just finished. Reset then
                // restarts the gesture at the turn point; it clears dir so the next step sets the
                // new direction. The root, hasMoved and hasHeld values are restored, and canFlick
                // is set so the next leg can flick.
                End(false);
                Reset(curPos);
                canFlick = true;
                rootPos = savRootPos;
                hasMoved = true; hasHeld = savHeld;
                return;
            }
            // update root only if traveling along root-finger direction
            if (Mathf.Sign(difCur[0]) == Mathf.Sign(difRootCur[0]) && Mathf.Abs(difCur[0]) > 0) {
                rootPos[0] = Mathf.Lerp(rootPos[0], curPos[0], 6 * Time.deltaTime);
            }
            if (Mathf.Sign(difCur[1]) == Mathf.Sign(difRootCur[1]) && Mathf.Abs(difCur[1]) > 0) {
                rootPos[1] = Mathf.Lerp(rootPos[1], curPos[1], 6 * Time.deltaTime);
            }
            // and store it for "canceled" gestures
            End(false);
        }
        // ALWAYS should be called right after input has been consumed to reset "tap" timer
        // that way multiple touchs can't have the same tap count
        public void ReTick() { Tick(prevPos); }
        
        public void End(bool released) {
            // save a pointer to old touch id because we reset right here
            int myId = touchID;
            // Release bookkeeping happens before the consumed check, so even a consumed touch is
            // deactivated and gives back its fake id.
            if (released) {
                if (touchID < 0) {
                    GalnefenInput.I.numFakeTouches--;
                }
                active = false;
                touchID = 0; // reset touch pointer so we don't consume something else accidentally
            }
            if (consumed) return;
            float maxDim = Mathf.Max(Screen.width, Screen.height);
            // A flick needs a known direction, plus either armed flicking or a release. The return
            // below stops one gesture from producing both a flick and a tap.
            if ((canFlick || released) && dir.sqrMagnitude > 0) { //only flick if has passed initial direction
                if (DoesPassFlickThreshold()) {
                    Vector2 dif = saveCurPos - startPos;
                    var fl = GalnefenInput.I.NewFlick();
                        // If lifetime is zero, dividing by at least one frame time keeps the
                        // vector finite.
                        fl.vector = dif / Mathf.Max(lifetime, Time.deltaTime); // avoids NaN
                        fl.dir = dif.normalized;
                        fl.onRelease = released;
                        fl.startPos = startPos;
                        fl.touchID = myId;
                    canFlick = false; // can't flick anymore
                    return;
                }
            }
            // A tap requires a release within 0.5 s of touch-down and net movement under 4% of the
            // larger dimension, which is 76.8 px on 1920x1080.
            if (released && saveLifeTime < GalnefenInput.TapTime) {
                // NOT a flick. Consider a tap if...
                float totalMovement = (saveStartPos - saveCurPos).magnitude / maxDim; // not much movement between touches
                float dt = Time.time - GalnefenInput.I.lastTapTime; // was recent
                float dTapPos = (saveCurPos - GalnefenInput.I.lastTapPos).magnitude / maxDim; // was close
                // failure to meet any of these means this is a new tap
                if (totalMovement < GalnefenInput.TapDist) {
                    var n = GalnefenInput.I.NewTap();
                        n.touchID = myId;
                        n.pos = saveCurPos;
                    // Example: the previous tap was 0.2 s ago and 100 px away on a 1920-wide
                    // screen, giving 0.052, which is under 0.08. The count therefore becomes
                    // lastTapCount + 1.
                    if (dt < GalnefenInput.DoubleTapTime && dTapPos < GalnefenInput.DoubleTapDist) {
                        n.count = GalnefenInput.I.lastTapCount + 1; // multi tap
                    } else {
                        n.count = 1; // new tap
                    }
                    // The last-tap time, position and count are recorded so that the next tap can
                    // continue the chain.
                    GalnefenInput.I.lastTapTime = Time.time;
                    GalnefenInput.I.lastTapPos = n.pos;
                    GalnefenInput.I.lastTapCount = n.count;
                }
            }
        }
        
        /// <summary>
        /// dist is displacement as a fraction of the larger screen dimension, and speed is that
        /// distance per second. A flick needs dist of at least 0.02 and a speed of at least 1.739 *
        /// dist + 0.1. Example: 0.1 in 0.2 s gives 0.5 against a required 0.274, which passes. 0.3
        /// in 0.5 s gives 0.6 against a required 0.622, which fails.
        /// </summary>
        public bool DoesPassFlickThreshold() {
            // invalid data
            if (dir.sqrMagnitude == 0) return false;
            
            float maxDim = Mathf.Max(Screen.width, Screen.height);
            // flick need velocity and min dist
            Vector2 dif = (saveCurPos - startPos) / maxDim;
            float dist = dif.magnitude;
            float speed = dist / lifetime;
            float minDist = 0.0200f;
            // easier flick threshold gives readied crispness (higher threshold = flick called at start of gesture)
            float minSpeed = 1.739f * dist + 0.1f;
            return (dist >= minDist && speed >= minSpeed);
        }
    }
}
