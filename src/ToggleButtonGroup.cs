/*
 * Moves focus and selection through a set of toggles with gamepad or keyboard navigation, and only
 * one group at a time can hold the static focusedGroup. Focus builds a position-sorted copy of the
 * group's toggles. Update then reads the directional buttons, stepping through that list for rows
 * and columns or following a nearest-neighbour map for grids, and finally handles confirm and
 * cancel. An unfocused group can focus itself once after enabling, and the highest-priority
 * pending group focuses when nothing else is focused and the intent button is pressed.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

namespace Galnefen {
	public class ToggleButtonGroup : ToggleGroup {
		public enum Axis {
			Horizontal,
			Vertical,
			Grid,
		}

		public enum ToggleBehavior {
			ToggleOnConfirm,
			ToggleOnSelect,
		}

		/// <summary>
		/// Nearest neighbour of one toggle in each direction, stored as indexes into sortedToggles
		/// and filled by BuildGridMap. A value of -1 means there is no neighbour.
		/// </summary>
		public class NavigationMap {
			public int index = 0;
			public DirData left = new DirData();
			public DirData right = new DirData();
			public DirData up = new DirData();
			public DirData down = new DirData();

			public class DirData {
				public int index = -1;
				public float dist = float.MaxValue; // Distance along primary axis
				public float delta = float.MaxValue; // Distance along secondary axis

				public void Clear () {
					index = -1;
					dist = float.MaxValue;
					delta = float.MaxValue;
				}

				/// <summary>
				/// Prefers the candidate with less offset across the movement axis and uses the
				/// distance along it only to break ties. For a move right, a toggle 100 units away
				/// in the same row (delta 0) beats one 50 units away but 10 units higher.
				/// </summary>
				public bool IsCloser (float dist, float delta) {
					if (delta < this.delta) {
						return true;
					} else if (Mathf.Approximately(delta, this.delta)) {
						if (dist < this.dist) {
							return true;
						} else {
							return false;
						}
					} else {
						return false;
					}
				}
			}
		}

		public string navScheme = "Default";

		[Header("Input")]
		public Axis axis;
		public bool wrapSelection = true;

		[Header("Behavior")]
		[Tooltip("ToggleOnConfirm: Toggles change state when they are clicked.\nToggleOnSelect: Toggles change state when they are navigated to.")]
		public ToggleBehavior toggleBehavior;
		public bool canManuallyLoseFocus = true;
		public bool onConfirmLoseFocus = true;
		public bool onGainFocusTurnOffAll = false;
		public bool onLoseFocusTurnOffAll = true;
		public bool onLoseFocusResetIndex = true;
		public bool autoFocus = false;

		// Events //

		public Action onGainFocus;
		public Action onLoseFocus;
		public Action onChangeToggle;
		public Action onConfirm;
		public Action onCancel;

		// Static //

		private static StringBuilder logStringBuilder = new StringBuilder();

		public static ToggleButtonGroup focusedGroup { get; private set; }
		public static bool isAnythingFocused => focusedGroup != null;
		public static bool isAnythingFocusedOrPending => focusedGroup != null || GetPendingFocusGroup() != null;

		// Private //

		private bool hasStarted = false;
		/// <summary>
		/// Update returns early once after this is set, at start and on every Focus. The group
		/// therefore reads no navigation or confirm input until a later frame.
		/// </summary>
		private bool firstFrame = true;
		private bool hasAutoFocused;

		// Properties //

		public int selectedIndex { get; private set; }
		public bool isFocused => focusedGroup == this;
		public List<Toggle> sortedToggles { get; private set; }
		/// <summary>
		/// Null while the group is unfocused. For this reason Focus sets focusedGroup before
		/// calling SelectToggle, which reads this property.
		/// </summary>
		public Toggle selectedToggle {
			get {
				if (!isFocused) {
					return null;
				}

				return sortedToggles[selectedIndex];
			}
		}

		public bool anyOptionsAvailable => sortedToggles != null && sortedToggles.Any(t => IsValidToggle(t));

		// Grid Info //

		public List<NavigationMap> gridMap = new List<NavigationMap>();

		// Pending Focus Queue //

		private static Dictionary<int, ToggleButtonGroup> pendingFocusGroups { get; set; }

		protected override void Awake() {
			base.Awake();

			sortedToggles = null;
		}

		protected override void OnEnable () {
			base.OnEnable();

			hasAutoFocused = false;
			// Clearing the list makes the next Focus rebuild it from the current toggles and
			// positions.
			sortedToggles = null;
		}

		protected override void OnDisable () {
			base.OnDisable();

			if (Application.isPlaying) {
				LoseFocus();
			}
		}

		void Update () {
			if (firstFrame) {
				firstFrame = false;
				return;
			}

			if (!isFocused) {
				if (autoFocus && !hasAutoFocused) {
					Focus();
					hasAutoFocused = true;
					return;
				}

				if (GetPendingFocusGroup() == this && !isAnythingFocused && GalnefenInput.I.IsIntentButtonDown(navScheme)) {
					Focus();
				}
				return;
			}

			Player player = ReInput.players.GetPlayer(0);
			GalnefenInput.NavigationScheme nav = GalnefenInput.I.GetNavigation(navScheme);

			if (axis == Axis.Grid) {
				HandleGridInput(player);
			} else {
				int positiveKey = (axis == Axis.Horizontal) ? nav.right : nav.down;
				int negativeKey = (axis == Axis.Horizontal) ? nav.left : nav.up;

				bool goingPositive = player.GetButtonDown(positiveKey);
				bool goingPositiveRepeat = player.GetButtonRepeating(positiveKey);
				bool goingNegative = player.GetButtonDown(negativeKey);
				bool goingNegativeRepeat = player.GetButtonRepeating(negativeKey);

				if (goingPositive || goingPositiveRepeat) {
					// Wrapping past an end is allowed only on a fresh press. A held key repeating
					// at the last toggle therefore does not step straight back to the first.
					int index = GetNextToggleIndex(1, goingPositive);

					if (index != selectedIndex) {
						SelectToggle(index);
					}
				} else if (goingNegative || goingNegativeRepeat) {
					int index = GetNextToggleIndex(-1, goingNegative);

					if (index != selectedIndex) {
						SelectToggle(index);
					}
				}
			}

			if (player.GetButtonDown(nav.confirm)) {
				if (toggleBehavior == ToggleBehavior.ToggleOnConfirm) {
					// Turning the toggle on lets the Unity toggle group switch off the other
					// toggles registered to it.
					selectedToggle.isOn = true;
				}
				onConfirm?.Invoke();

				if (onConfirmLoseFocus) {
					LoseFocus();
				}
			} else if (canManuallyLoseFocus && player.GetButtonDown(nav.cancel)) {
				LoseFocus();
				onCancel?.Invoke();
			}
		}

		/// <summary>
		/// Copies the toggles registered to this group and orders them by world position: left to
		/// right for Horizontal, and top to bottom for Vertical and Grid. Grid also rebuilds the
		/// neighbour map. Passing a transform forces its layout to rebuild first, so the positions
		/// read are current.
		/// </summary>
		public void BuildSortedToggleList(RectTransform forceRebuildOnTransform = null) {
			if (firstFrame && forceRebuildOnTransform == null) {
				Debug.LogWarning("ToggleButtonGroup: Trying to build toggle list on " + name + " before the first frame! This is dangerous.", this);
			}

			if (forceRebuildOnTransform != null) {
				LayoutRebuilder.ForceRebuildLayoutImmediate(forceRebuildOnTransform);
			}

			// Taken before the list is replaced, because selectedToggle indexes into the old list.
			// The toggle is then looked up again in the new order, and the index becomes -1 if it
			// has left the group.
			Toggle currentSelection = selectedToggle;
			sortedToggles = new List<Toggle>(m_Toggles);

			switch(axis) {
				case Axis.Horizontal:
				sortedToggles.Sort((a,b) => a.transform.position.x.CompareTo(b.transform.position.x));
				break;
				case Axis.Vertical:
				sortedToggles.Sort((a,b) => b.transform.position.y.CompareTo(a.transform.position.y));
				break;
				case Axis.Grid:
				sortedToggles.Sort((a,b) => b.transform.position.y.CompareTo(a.transform.position.y));
				BuildGridMap();
				break;
			}

			if (currentSelection != null) {
				selectedIndex = sortedToggles.IndexOf(currentSelection);
			}
		}

		public void Focus (Toggle onToggle = null) {
			if (!isFocused && focusedGroup != null) {
				Debug.LogError(string.Format("ToggleButtonGroup: Trying to focus on {0}, but {1} is already selected", name, focusedGroup), this);
			}

			if (sortedToggles == null) {
				BuildSortedToggleList();
			}

			if (!anyOptionsAvailable) {
				Debug.LogError("ToggleButtonGroup: " + name + " has no valid options!", this);
			}

			if (!isFocused) {
				focusedGroup = this;
				firstFrame = true;
				onGainFocus?.Invoke();
				Log("ToggleButtonGroup: " + name + " Gains Focus");

				if (onGainFocusTurnOffAll) {
					SetAllTogglesOff();
				}

				// Decrementing first makes the forward search start at the stored index itself, so
				// a valid stored toggle is kept. Index 0 becomes -1, then the search checks 0,
				// then 1, and so on.
				if (onToggle == null) {
					selectedIndex--;
					selectedIndex = GetNextToggleIndex(1);
					SelectToggle(selectedIndex);
				} else {
					SelectToggle(onToggle);
				}
			} else {
				if (onToggle != null) {
					SelectToggle(onToggle);
				}
			}
		}

		public void LoseFocus (bool fireEvent = true) {
			if (!isFocused) {
				return;
			}

			// Clears the event system's selection only when it is one of this group's toggles, so
			// selections in other UI are left as they are.
			if (EventSystem.current != null) {
				EventSystem system = EventSystem.current;
				if (system.currentSelectedGameObject != null) {
					if (sortedToggles.Contains(system.currentSelectedGameObject.GetComponent<Selectable>() as Toggle)) {
						system.SetSelectedGameObject(null);
					}
				}
			}

			// focusedGroup is cleared before onLoseFocus fires, so a handler can focus another
			// group without triggering the already-focused error.
			focusedGroup = null;
			onLoseFocus?.Invoke();
			Log("ToggleButtonGroup: " + name + " Lost Focus");
			
			if (onLoseFocusTurnOffAll) {
				SetAllTogglesOff();
			}

			if (onLoseFocusResetIndex) {
				selectedIndex = 0;
			}
		}

		public static void LoseFocusAll () {
			if (focusedGroup != null) {
				focusedGroup.LoseFocus();
			}
		}

		/// <summary>
		/// Steps once in dir, handles the list ends, then keeps stepping past toggles that are
		/// inactive or not interactable. With four toggles, index 3 and dir 1, wrapping gives 0, or
		/// 1 if 0 is invalid. Without wrapping it returns the current index, which Update treats as
		/// no move.
		/// </summary>
		private int GetNextToggleIndex (int dir, bool allowWrap = true) {
			if (dir == 0) {
				Debug.LogError("ButtonList: Next Button Index Direction cannot be Zero", this);
			}

			int nextIndex = selectedIndex + dir;
			if (nextIndex < 0) {
				if (wrapSelection && allowWrap) {
					nextIndex = sortedToggles.Count - 1;
				} else {
					return selectedIndex;
				}
			} else if (nextIndex >= sortedToggles.Count) {
				if (wrapSelection && allowWrap) {
					nextIndex = 0;
				} else {
					return selectedIndex;
				}
			}

			// Check if there is an interactable toggle on that index.
			// If not, move in direction until we find one, wrapping under the same rule, and stop
			// once the search comes back to where it began.
			int firstIndex = nextIndex;
			while (!IsValidToggle(sortedToggles[nextIndex])) {
				nextIndex += dir;
				if (dir < 0 && nextIndex < 0) {
					if (wrapSelection && allowWrap) {
						nextIndex = sortedToggles.Count - 1;
					} else {
						return selectedIndex;
					}
				} else if (dir > 0 && nextIndex >= sortedToggles.Count) {
					if (wrapSelection && allowWrap) {
						nextIndex = 0;
					} else {
						return selectedIndex;
					}
				}
				if (nextIndex == firstIndex) {
					return firstIndex;
				}
			}

			return nextIndex;
		}

		private bool IsValidToggle (Toggle toggle) {
			return toggle.interactable && toggle.gameObject.activeInHierarchy;
		}

		private void SelectToggle (Toggle toggle) {
			int index = sortedToggles.IndexOf(toggle);
			if (index == -1) {
				Debug.LogError("ToggleButtonGroup: Trying to select a toggle that is not in " + name);
			}
			SelectToggle(index);
		}

		/// <summary>
		/// Moves the event system's selection onto the toggle and turns it on under ToggleOnSelect.
		/// It then raises onChangeToggle.
		/// </summary>
		private void SelectToggle (int index) {
			selectedIndex = index;
			selectedToggle.Select();

			if (toggleBehavior == ToggleBehavior.ToggleOnSelect) {
				selectedToggle.isOn = true;
			}

			onChangeToggle?.Invoke();
		}

		/// <summary>
		/// Writes only when input debug logging is on. It reuses one static builder and adds a
		/// fixed second line to every message.
		/// </summary>
		private void Log (string text) {
			if (!GalnefenInput.I.logDebug) {
				return;
			}
			logStringBuilder.Clear();
			logStringBuilder.Append(text);
			logStringBuilder.Append("\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"Input\"}");
			Debug.Log(logStringBuilder.ToString(), this);
		}

		/// <summary>
		/// Holds one group per priority. Registering over a live entry logs an error and replaces
		/// it.
		/// </summary>
		public static void RegisterPendingFocus (ToggleButtonGroup group, int priority = 0) {
			if (pendingFocusGroups == null) {
				pendingFocusGroups = new Dictionary<int, ToggleButtonGroup>();
			} else {
				if (pendingFocusGroups.ContainsKey(priority) && pendingFocusGroups[priority] != null) {
					ToggleButtonGroup existingGroup = pendingFocusGroups[priority];
					Debug.LogError(string.Format("RegisterPendingFocus: Trying to register {0} with priority {1}, but it conflicts with {2}!", group.name, priority, existingGroup.name), existingGroup);
				}
			}

			pendingFocusGroups[priority] = group;
		}

		/// <summary>
		/// Single throws when no entry holds the group, or when more than one does. The catch turns
		/// that into a logged error, and nothing is removed.
		/// </summary>
		public static void UnregisterPendingFocus (ToggleButtonGroup group) {
			try {
				var groupEntry = pendingFocusGroups.Single(e => e.Value == group);
				pendingFocusGroups.Remove(groupEntry.Key);
			} catch (Exception) {
				Debug.LogError("UnregisterPendingFocus: Trying to unregister " + group.name + ", but it was never registered", group);
			}
		}

		/// <summary>
		/// Returns the group under the highest priority key. Entries whose group has been destroyed
		/// compare equal to null in Unity, so they are removed and the search repeats: with {0: A,
		/// 5: destroyed}, key 5 is dropped and A is returned.
		/// </summary>
		public static ToggleButtonGroup GetPendingFocusGroup () {
			if (pendingFocusGroups == null) {
				return null;
			}

			if (pendingFocusGroups.Count == 0) {
				return null;
			}

			var aggregate = pendingFocusGroups.Aggregate((e1, e2) => (e1.Key > e2.Key) ? e1 : e2);
			var group = aggregate.Value;

			if (group == null) {
				pendingFocusGroups.Remove(aggregate.Key);
				return GetPendingFocusGroup();
			}

			return group;
		}

		/// <summary>
		/// Compares every active toggle with every other active toggle and keeps the closest one in
		/// each direction, as judged by IsCloser. Inactive toggles get no neighbours and are never
		/// picked as one, but non-interactable toggles can still be picked.
		/// </summary>
		public void BuildGridMap () {
			if (firstFrame) {
				Debug.LogError("ToggleButtonGroup: Trying to build grid map on " + name + " on the first frame! That is not supported yet.", this);
			}

			if (sortedToggles == null) {
				BuildSortedToggleList();
			}

			// Build Initial Data
			gridMap =  new List<NavigationMap>();
			for (int i = 0; i < sortedToggles.Count; i++) {
				var newMap = new NavigationMap();
				newMap.index = i;
				gridMap.Add(newMap);
			}

			// Populate Map Data
			for (int i = 0; i < sortedToggles.Count; i++) {
				if (sortedToggles[i].gameObject.activeInHierarchy) {
					var map = gridMap[i];
					Vector2 togglePos = sortedToggles[i].transform.position;
					for (int j = 0; j < sortedToggles.Count; j++) {
						if (i != j && sortedToggles[j].gameObject.activeInHierarchy) {
							Vector2 testPos = sortedToggles[j].transform.position;
							float dx = testPos.x - togglePos.x;
							float ax = Mathf.Abs(dx);
							float dy = testPos.y - togglePos.y;
							float ay = Mathf.Abs(dy);

							if (ax == 0f && ay == 0f) {
								Debug.LogError("Trying to build grid with overlapping toggles: " + sortedToggles[i].name + " / " + sortedToggles[j].name);
							}

							// A diagonal toggle can count for both a horizontal and a vertical
							// direction. From (0,0), toggles at (100,0) and (50,40) compete for
							// right, and the first wins with delta 0 against 40. The second
							// becomes the up neighbour with dist 40 and delta 50.
							if (testPos.x > togglePos.x && map.right.IsCloser(dx, ay)) {
								map.right.dist = dx;
								map.right.delta = ay;
								map.right.index = j;
							} else if (testPos.x < togglePos.x && map.left.IsCloser(-dx, ay)) {
								map.left.dist = -dx;
								map.left.delta = ay;
								map.left.index = j;
							}

							if (testPos.y > togglePos.y && map.up.IsCloser(dy, ax)) {
								map.up.dist = dy;
								map.up.delta = ax;
								map.up.index = j;
							} else if (testPos.y < togglePos.y && map.down.IsCloser(-dy, ax)) {
								map.down.dist = -dy;
								map.down.delta = ax;
								map.down.index = j;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Horizontal and vertical moves are checked separately, and the vertical lookup reads the
		/// index the horizontal move may have just changed. Holding right and up together can
		/// therefore move twice in one frame. Grid moves ignore wrapSelection and stop where a
		/// direction has no neighbour.
		/// </summary>
		private void HandleGridInput (Player player) {
			if (sortedToggles.Count != gridMap.Count) {
				Debug.LogError("Grid Map was not rebuilt when button list changed!");
			}

			GalnefenInput.NavigationScheme nav = GalnefenInput.I.GetNavigation(navScheme);

			if (player.GetButtonRepeating(nav.right)) {
				var map = gridMap[selectedIndex];
				if (map.right.index != -1) {
					SelectToggle(map.right.index);
				}
			} else if (player.GetButtonRepeating(nav.left)) {
				var map = gridMap[selectedIndex];
				if (map.left.index != -1) {
					SelectToggle(map.left.index);
				}
			}

			if (player.GetButtonRepeating(nav.up)) {
				var map = gridMap[selectedIndex];
				if (map.up.index != -1) {
					SelectToggle(map.up.index);
				}
			} else if (player.GetButtonRepeating(nav.down)) {
				var map = gridMap[selectedIndex];
				if (map.down.index != -1) {
					SelectToggle(map.down.index);
				}
			}
		}
	}
}
