/*
 * The view for the display category. It names the state keys that the controller reads and writes,
 * turns Screen.resolutions into dropdown labels with a reduced aspect ratio, and forwards slider
 * values and dropdown picks as onSetUIScale and onSetResolution. The display mode and resolution
 * rows are shown only where the platform allows the resolution to change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Galnefen
{
    public class GraphicsCategoryView : SettingsCategoryView
    {
        public Action<float> onSetUIScale;
        public Action<int, int> onSetResolution; // (Width, Height)

        [Header("Keys")]
        public string resolutionWidthKey = "resolutionX";
        public string resolutionHeightKey = "resolutionY";
        public string displayModeKey = "displayMode";
        public string uiScaleKey = "uiScale";

        [Header("UI Scale")]
        public SliderToggleButton uiSlider;

        [Header("Options")]
        public SettingsOptionView displayModeOption;
        public SettingsOptionView resolutionOption;

        public DropdownToggleButton resolutionDropdown;

        /// <summary>
        /// Holds the sizes in the same order as the dropdown labels, so a chosen index maps
        /// straight to a width and height. It is rebuilt each time the list is set up.
        /// </summary>
        private List<(int, int)> availableResolutions;

        protected override void OnEnable()
        {
            base.OnEnable();
            uiSlider.onNewValue += OnNewUISliderValue;
            resolutionDropdown.onChoice += OnNewResolutionChoice;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            uiSlider.onNewValue -= OnNewUISliderValue;
            resolutionDropdown.onChoice -= OnNewResolutionChoice;
        }

        public override void Show()
        {
            base.Show();

            // Only show display options (resolution, display mode) if you can change them
            if (PlatformState.canChangeResolution)
            {
                displayModeOption.gameObject.SetActive(true);
                resolutionOption.gameObject.SetActive(true);
                ShowSavedResolution();
            }
            else
            {
                displayModeOption.gameObject.SetActive(false);
                resolutionOption.gameObject.SetActive(false);
            }
        }

        public void ShowSavedResolution()
        {
            int onIndex;
            var choiceList = SetupResolutionList(out onIndex);
            resolutionDropdown.SetChoices(choiceList, onIndex);
        }

        private List<string> SetupResolutionList(out int onIndex)
        {
            // Euclid's algorithm. GCD(1920, 1080) steps through (1080, 840), (840, 240), (240,
            // 120) and (120, 0), giving 120.
            int GCD(int a, int b) { return b == 0 ? a : GCD(b, a % b); }

            availableResolutions = new List<(int, int)>();

            int width = categoryState.GetInt(resolutionWidthKey);
            int height = categoryState.GetInt(resolutionHeightKey);

            var resolutions = UnityEngine.Screen.resolutions;
            // Falls back to the last entry when the stored size is not in the list, and is -1 when
            // the list is empty.
            onIndex = resolutions.Length - 1;

            var options = new List<string>();
            for (int i = 0; i < resolutions.Length; i++)
            {
                var res = resolutions[i];
                int overGCD = GCD(res.width, res.height);
                // For example, 1920 and 1080 divided by 120 give the label "1920 x 1080 (16:9)".
                string relative = string.Format("{0}:{1}", res.width / overGCD, res.height / overGCD);
                options.Add(string.Format("{0} x {1} ({2})", res.width, res.height, relative));

                availableResolutions.Add((res.width, res.height));

                // A size listed more than once, such as at several refresh rates, selects its last
                // occurrence.
                if (width == res.width && height == res.height) { onIndex = i; }
            }

            return options;
        }

        private void OnNewUISliderValue(float value)
        {
            onSetUIScale?.Invoke(value);
        }

        private void OnNewResolutionChoice(int index)
        {
            var size = availableResolutions[index];
            onSetResolution?.Invoke(size.Item1, size.Item2);
        }
    }
}
