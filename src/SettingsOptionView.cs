/*
 * Binds one settings row to a key in a SettingsState: control changes are written into the state
 * and mark it dirty, and stored values are pushed back into the row's toggles or slider. Clicking
 * the row's own ToggleButton focuses its inner group and snapshots the current dirty flag.
 * Confirming the group re-reads the state, cancelling restores the last-read values and dirty
 * flag, and losing focus hands focus back to the group that had it before. OnEnable wires the
 * child toggles and slider, but saved values appear only once SetState has supplied a state. Only
 * IntToggleList, IntSlider and FloatSlider move values; BoolToggle and IntDropdown only log a
 * warning when shown.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Galnefen
{
    [RequireComponent(typeof(ToggleButton))]
    public class SettingsOptionView : MonoBehaviour
    {
        /// <summary>
        /// Every value except Custom makes the row a standard option bound to optionKey; Custom
        /// rows get only the focus behaviour.
        /// </summary>
        public enum OptionType
        {
            Custom, BoolToggle, IntToggleList, IntSlider, IntDropdown, FloatSlider,
        }

        public System.Action<string, int> onChangeBool;
        public System.Action<string, int> onChangeInt;
        public System.Action<string, float> onChangeFloat;

        public ToggleButtonGroup group;
        public OptionType optionType;

        [HideIfEnum("optionType", "Custom")]
        public string optionKey;

        [Tooltip("Use this field if you want to offset the int value that you are saving/setting. (For example, if you are setting an enum where the 0 value is invalid)")]
        [ShowIfEnum("optionType", new string[] { "IntToggleList", "IntSlider", "IntDropdown" })]
        public int intOffset;


        /// <summary>
        /// Fetched with GetComponent on every access; RequireComponent ensures the component
        /// exists.
        /// </summary>
        public ToggleButton groupToggle
        {
            get
            {
                return GetComponent<ToggleButton>();
            }
        }

        public SettingsState saveState { get; private set; }

        public bool isStandardOption { get { return optionType != OptionType.Custom; } }
        public bool isBool { get { return optionType == OptionType.BoolToggle; } }
        public bool isInt { get { return optionType == OptionType.IntToggleList || optionType == OptionType.IntSlider || optionType == OptionType.IntDropdown; } }
        public bool isFloat { get { return optionType == OptionType.FloatSlider; } }
        /// <summary>
        /// Only these two types subscribe to a child SliderToggleButton.
        /// </summary>
        bool isSlider { get { return optionType == OptionType.IntSlider || optionType == OptionType.FloatSlider; } }

        void OnEnable()
        {
            groupToggle.onConfirm += FocusGroup;
            group.onLoseFocus += OnGroupLoseFocus;
            group.onConfirm += OnGroupConfirm;
            group.onCancel += OnGroupCancel;

            if (isStandardOption)
            {
                watchingToggles = GetChildToggleButtons();
                // Each child toggle's onConfirm is overwritten rather than added to, and OnDisable
                // sets it back to null.
                foreach (var toggle in watchingToggles)
                    toggle.onConfirm = () => { OnClick(toggle); };

                if (isSlider)
                {
                    watchingSlider = GetComponentInChildren<SliderToggleButton>();
                    watchingSlider.onNewValue += OnNewSliderValue;
                }

                // The refresh waits one frame in ShowSavedValueNextFrame; with no state yet,
                // SetState does the refresh when the state arrives.
                if (saveState != null) StartCoroutine(ShowSavedValueNextFrame());
            }
        }

        void OnDisable()
        {
            groupToggle.onConfirm -= FocusGroup;
            group.onLoseFocus -= OnGroupLoseFocus;
            group.onConfirm -= OnGroupConfirm;
            group.onCancel -= OnGroupCancel;

            if (isStandardOption)
            {
                foreach (var toggle in watchingToggles)
                    toggle.onConfirm = null;

                if (isSlider)
                {
                    watchingSlider.onNewValue -= OnNewSliderValue;
                    watchingSlider = null;
                }
            }
        }

        /// <summary>
        /// Records whether groupToggle was already selected last frame, so left/right input is
        /// ignored on the frame the row becomes selected.
        /// </summary>
        bool wasSelected;

        void Update()
        {
            if (group.isFocused)
            {
                // Vertical input while editing drops focus, which OnGroupLoseFocus turns into a
                // return to the previously focused group.
                if (GalnefenInput.I.IsUpButtonDown() || GalnefenInput.I.IsDownButtonDown())
                    group.LoseFocus();
            }

            if (groupToggle.isSelected == false)
            {
                wasSelected = false;
                return;
            }
            else
            {
                // On the first selected frame, wasSelected flips to true and Update returns; from
                // the next frame on, a left or right press reaches the check below and turns the
                // row's toggle on.
                if (wasSelected == false)
                {
                    wasSelected = true;
                    return;
                }
            }


            if (GalnefenInput.I.IsLeftButtonDown() || GalnefenInput.I.IsRightButtonDown())
                groupToggle.isOn = true;
        }

        /// <summary>
        /// Group that was focused before this row took focus; OnGroupLoseFocus restores it and then
        /// clears this field.
        /// </summary>
        ToggleButtonGroup saveGroup;
        List<ToggleButton> watchingToggles;
        SliderToggleButton watchingSlider;

        /// <summary>
        /// Dirty flag captured in FocusGroup and written back on cancel.
        /// </summary>
        bool savedDirty;

        /// <summary>
        /// Values last read by ShowSavedValue; they form the baseline that OnGroupCancel writes
        /// back.
        /// </summary>
        bool savedBool;
        int savedInt;
        float savedFloat;

        void FocusGroup()
        {
            saveGroup = ToggleButtonGroup.focusedGroup;
            ToggleButtonGroup.LoseFocusAll();

            if (optionType == OptionType.IntToggleList)
            {
                // Starts focus on the toggle that is already on, or passes null when none is on.
                group.Focus(group.sortedToggles.FirstOrDefault(t => t.isOn));
            }
            else
            {
                group.Focus();
            }

            if(saveState != null)
                savedDirty = saveState.isDirty;
        }

        void OnGroupLoseFocus()
        {
            // Ignores focus-loss callbacks raised outside play mode.
            if (!Application.isPlaying) return;

            if (saveGroup != null)
            {
                saveGroup.Focus();
                saveGroup = null;
            }
        }

        void OnGroupConfirm()
        {
            // Re-reading the state makes the confirmed values the new baseline for a later cancel.
            if (saveState != null)
                ShowSavedValue();
        }

        void OnGroupCancel()
        {
            if (saveState != null)
            {
                if (isInt)
                {
                    // Writes back the last-read value under the same key. The dirty flag is then
                    // reset to its value from before focus, and that assignment raises onDirty or
                    // onClean.
                    saveState.SetInt(optionKey, savedInt);
                }
                else if (isBool)
                {
                    saveState.SetBool(optionKey, savedBool);
                }
                else if (isFloat)
                {
                    saveState.SetFloat(optionKey, savedFloat);
                }

                saveState.isDirty = savedDirty;

                ShowSavedValue();
            }
        }

        public void SetState(SettingsState saveState)
        {
            this.saveState = saveState;

            // After logging, it still stores the state and goes on.
            if (string.IsNullOrEmpty(optionKey))
                Debug.LogError(name + ": setting a state, but no SettingKey has been assigned.");

            // If the row is disabled, the refresh happens later in OnEnable instead.
            if (isActiveAndEnabled)
                ShowSavedValue();
        }

        public void ClearState()
        {
            // Only drops the reference: the controls keep their values, and later edits still
            // raise the change actions but store nothing.
            this.saveState = null;
        }

        /// <summary>
        /// True while ShowSavedValue sets the controls, so change callbacks raised during that are
        /// not treated as user edits.
        /// </summary>
        bool suppressEvents = false;

        void OnClick(ToggleButton toggleButton)
        {
            if(suppressEvents)
                return;

            switch (optionType)
            {
                case OptionType.IntToggleList:

                    // Rebuilt on every click so the index follows the toggles' current layout
                    // order.
                    group.BuildSortedToggleList(group.GetComponent<RectTransform>());
                    // Example: with intOffset 1, the third toggle in sorted order gives 2 + 1 = 3.
                    var optionValue = group.sortedToggles.IndexOf(toggleButton) + intOffset;

                    onChangeInt?.Invoke(optionKey, optionValue);
                    saveState?.SetInt(optionKey, optionValue);
                    break;
                default:
                    break;
            }

            // Any click on a standard option marks the state dirty, including types that store
            // nothing here.
            if (saveState != null)
                saveState.isDirty = true;
        }

        void OnNewSliderValue(float value)
        {
            if(suppressEvents)
                return;

            if (isFloat)
            {
                onChangeFloat?.Invoke(optionKey, value);
                saveState?.SetFloat(optionKey, value);
            }
            else if (isInt)
            {
                // The cast truncates: a slider value of 2.7 with intOffset 1 gives 2 + 1 = 3.
                var optionValue = (int)value + intOffset;

                onChangeInt?.Invoke(optionKey, optionValue);
                saveState?.SetInt(optionKey, optionValue);
            }

            if (saveState != null)
                saveState.isDirty = true;
        }

        List<ToggleButton> GetChildToggleButtons()
        {
            // Keeps only the toggles that belong to this row's group, leaving out nested toggles
            // that belong to other groups.
            return GetComponentsInChildren<ToggleButton>().Where(tb => tb.group == group).ToList();
        }

        IEnumerator ShowSavedValueNextFrame()
        {
            yield return null;
            ShowSavedValue();
        }

        void ShowSavedValue()
        {
            if(saveState == null)
            {
                Debug.LogError(name + ": Trying to update save value, but we have not been assigned a dictionary.");
            }

            suppressEvents = true;

            // The typed getters unbox, so the key's property must have exactly the matching type.
            if(isInt)
            {
                savedInt = saveState.GetInt(optionKey);
            }
            else if(isBool)
            {
                savedBool = saveState.GetBool(optionKey);
            }
            else if(isFloat)
            {
                savedFloat = saveState.GetFloat(optionKey);
            }

            switch (optionType)
            {
                case OptionType.Custom:
                    Debug.LogWarning(name + ": Trying to set a dictionary, but the OptionType is set to Custom", this);
                    break;
                case OptionType.BoolToggle:
                    Debug.LogWarning("BoolToggle not implemented");
                    break;
                case OptionType.IntSlider:
                    var intSlider = GetComponentInChildren<SliderToggleButton>();
                    // Undoes the offset applied when saving: a stored 3 with intOffset 1 puts the
                    // slider at 2.
                    intSlider.value = savedInt - intOffset;
                    break;
                case OptionType.FloatSlider:
                    var floatSlider = GetComponentInChildren<SliderToggleButton>();
                    floatSlider.value = savedFloat;
                    break;
                case OptionType.IntToggleList:

                    // Built here only if no click has built the list yet.
                    if(group.sortedToggles == null)
                    {
                        group.BuildSortedToggleList(group.GetComponent<RectTransform>());
                    }

                    try
                    {
                        // Example: a stored 3 with intOffset 1 turns on sortedToggles[2]; an index
                        // outside the list is caught and logged instead.
                        group.sortedToggles[savedInt - intOffset].isOn = true;
                    }
                    catch
                    {
                        Debug.LogError($"SettingsOptionView {name}: ToggleList index mismatch. Index: {savedInt - intOffset}. Array Length: {group.sortedToggles.Count}.", this);
                    }

                    break;
                case OptionType.IntDropdown:
                    Debug.LogWarning("IntDropdown not implemented");
                    break;
                default:
                    break;
            }

            // Cleared only after every control has been set.
            suppressEvents = false;
        }
    }
}
