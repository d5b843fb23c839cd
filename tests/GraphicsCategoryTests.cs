/*
 * Checks the graphics settings category end to end. ApplyNewResolution picks a new resolution in
 * the dropdown, applies it, and finds the screen already resized with a keep prompt showing. From
 * there the tests check that refusing the prompt or letting it time out restores 1920 x 1080 in
 * both the screen and the saved state, while keeping it retains 1280 x 1024. A separate test
 * checks that the settings open seeded from the current screen mode, and that moving the UI scale
 * slider rescales the canvas at once.
 */
using Galnefen.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Galnefen.Tests.Session;

namespace Galnefen.Tests
{
    public class GraphicsCategoryTests
    {
        /// <summary>Picks 1280 x 1024 in the resolution dropdown and presses Apply.</summary>
        static SettingsMenuController ApplyNewResolution()
        {
            Scenes.Boot();
            OpenSettings();
            var dropdown = Find<DropdownToggleButton>();
            Assert.Equal(new[] { "1280 x 720 (16:9)", "1280 x 1024 (5:4)", "1920 x 1080 (16:9)" }, dropdown.choiceList);
            Assert.Equal(2, dropdown.currentIndex);

            // The first two confirms open the dropdown, then up and confirm pick index 1; the
            // saved state takes the new width before anything is applied.
            Run("down", "down", "confirm", "confirm", "up", "confirm");
            Assert.Equal("1280 x 1024 (5:4)", dropdown.textField.text);
            Assert.Equal(1280, State.graphics.resolutionX);
            // These presses reach Apply and confirm it; the screen changes at once, before the
            // user has answered the keep prompt.
            Run("up", "confirm", "right", "right", "confirm", "wait 0.5");
            Assert.Equal((1280, 1024), (Screen.width, Screen.height));
            Assert.Equal("Keep new display settings?", Named<TMP_Text>("AlertBody").text);
            return Find<SettingsMenuController>();
        }

        [Theory]
        [InlineData(false, 1920, 1080)]
        [InlineData(true, 1280, 1024)]
        public void ApplyingAResolutionAsksToKeepItAndRefusalRestoresTheOldOne(bool keep, int width, int height)
        {
            SettingsMenuController menu = ApplyNewResolution();
            // One right press leaves the refusing choice selected and a second selects keep;
            // either way the category ends up not dirty.
            Run("right");
            if (keep) Run("right");
            Run("confirm", "wait 0.5");

            Assert.Equal((width, height), (Screen.width, Screen.height));
            Assert.Equal(width, State.graphics.resolutionX);
            Assert.False(menu.categories[0].isDirty);
        }

        [Fact]
        public void TheKeepPromptCountsDownAndItsTimeoutRestoresTheOldResolution()
        {
            ApplyNewResolution();
            // The prompt starts its countdown at 15 seconds, and it may run for up to 1800 frames
            // before the old width comes back.
            Assert.Equal("15", Named<TMP_Text>("AlertTimer").text);
            Assert.True(Engine.RunUntil(() => Screen.width == 1920, 1800, Host.FrameTime, 16));
            Assert.Equal(1080, State.graphics.resolutionY);
        }

        [Fact]
        public void GraphicsSeedsFromTheScreenAndTheScaleSliderScalesTheCanvasAtOnce()
        {
            Scenes.Boot();
            Screen.fullScreenMode = FullScreenMode.Windowed;
            var scaler = OpenSettings().GetComponent<CanvasScaler>();
            Assert.Equal(DisplayMode.Windowed, State.graphics.displayMode);
            Assert.True(Named<ToggleButton>("Windowed").isOn);
            // The starting canvas scale is 0.625, the value for a 1080-pixel-high screen.
            Assert.Equal(0.625f, scaler.scaleFactor, 3);

            // One right press on the UI scale slider raises the shared factor from 1 to 1.1. The
            // canvas becomes 1.1 × 0.625 = 0.6875 at once, and the value is saved as uiScale.
            Run("down", "down", "down", "confirm", "right");
            Assert.Equal(1.1f, RelativeCanvasScale.scaleFactor, 3);
            Assert.Equal(1.1f * 0.625f, scaler.scaleFactor, 3);
            Assert.Equal(1.1f, State.graphics.uiScale, 3);
        }
    }
}
