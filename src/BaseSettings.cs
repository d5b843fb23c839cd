/*
 * Holds default graphics and audio values as two nested settings groups, and resetting the top
 * level resets each group in turn. Graphics defaults to a UI scale of 1, fullscreen mode and the
 * last entry of Screen.resolutions, while every audio level defaults to 1.
 */
using UnityEngine;

namespace Galnefen
{
    public class BaseSettings : SettingsState
    {
        /// <summary>
        /// Both groups are created by initializers, so they exist even before ResetToDefaults is
        /// called.
        /// </summary>
        public Graphics graphics { get; set; } = new Graphics();
        public class Graphics : SettingsState
        {
            public float uiScale { get; set; }
            public DisplayMode displayMode { get; set; }
            public int resolutionX { get; set; }
            public int resolutionY { get; set; }
            public override void ResetToDefaults()
            {
                uiScale = 1f;
                displayMode = DisplayMode.Fullscreen;
                // Reads index Length - 1, so an empty resolutions array throws here.
                Resolution resolution = Screen.resolutions[Screen.resolutions.Length - 1];
                resolutionX = resolution.width;
                resolutionY = resolution.height;
            }
        }

        public Audio audio { get; set; } = new Audio();
        public class Audio : SettingsState
        {
            public float masterLevel { get; set; }
            public float sfxLevel { get; set; }
            public float musicLevel { get; set; }
            public override void ResetToDefaults()
            {
                masterLevel = 1f;
                sfxLevel = 1f;
                musicLevel = 1f;
            }
        }

        public override void ResetToDefaults()
        {
            this.graphics.ResetToDefaults();
            this.audio.ResetToDefaults();
        }
    }
}
