/*
 * Opens the settings menu from the main menu with OpenSettings and drives it with typed commands.
 * The tests check category switching with wrap, the cached menu on reopen, and the unsaved-changes
 * alert. They also check the changes row: Cancel Changes, Apply and Defaults. The settings values
 * are read back through State.
 */
using System.Linq;
using Galnefen.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Galnefen.Tests.Session;

namespace Galnefen.Tests
{
    public class SettingsMenuTests
    {
        [Fact]
        public void SettingsOpenFromTheMainMenuSwitchCategoriesWithWrapAndCloseOnceCached()
        {
            Scenes.Boot();
            SettingsMenuController menu = OpenSettings();
            SettingsMenuView view = menu.view;
            Assert.True(view.isOpen);
            // The menu is parented under the toolbox, which outlives scene loads.
            Assert.Same(GalnefenToolbox.I.transform, menu.transform.parent);

            // prev from category 0 wraps to category 1, and next brings it back to 0.
            Run("prev");
            Assert.Same(menu.categories[1], view.currentCategory);
            Assert.True(menu.categories[1].headerToggle.isOn);
            Run("next");
            Assert.Same(menu.categories[0], view.currentCategory);
            Run("menu", "wait 0.5");
            Assert.True(view.isClosed);
            Assert.False(view.gameObject.activeSelf);

            // Reopening reuses the cached controller instead of building a second one.
            Assert.Same(menu, OpenSettings());
            Assert.True(view.isOpen);
            Assert.Single(Object.FindObjectsOfType<SettingsMenuController>());
        }

        [Theory]
        [InlineData(0, 1, 0.9f, true)]
        [InlineData(1, 0, 0.9f, false)]
        [InlineData(2, 0, 1.0f, false)]
        public void LeavingWithUnsavedChangesAsksToCancelApplyOrLoseThem(int choice, int category, float master, bool dirty)
        {
            Scenes.Boot();
            SettingsMenuController menu = OpenSettings();
            // next goes to category 1, down focuses its options, confirm enters the master slider,
            // and left lowers it from 1.0 to 0.9.
            Run("next", "down", "confirm", "left", "confirm");
            Assert.Equal(0.9f, State.audio.masterLevel);

            Run("next", "wait 0.5", "right");
            Assert.Equal("Unsaved Changes", Named<TMP_Text>("AlertHeader").text);
            // choice counts extra rights in the alert. 0 stays in category 1 and keeps the change
            // unsaved, 1 leaves and keeps 0.9 as applied, and 2 leaves and drops the change back
            // to 1.0.
            for (int i = 0; i < choice; i++) Run("right");
            Run("confirm", "wait 0.5");

            Assert.Same(menu.categories[category], menu.view.currentCategory);
            Assert.Equal(master, State.audio.masterLevel);
            Assert.Equal(dirty, menu.categories[1].isDirty);
        }

        [Fact]
        public void ApplyCancelAndResetButtonsActOnTheCurrentCategory()
        {
            Scenes.Boot();
            SettingsMenuController menu = OpenSettings();
            Run("next", "down", "confirm", "left", "confirm");
            // The changes row: Back, Cancel Changes, Apply, Defaults.
            Run("up", "confirm", "right", "confirm");
            // The cancel button restores the last stored 1.0 and clears the dirty flag.
            Assert.Equal(1.0f, State.audio.masterLevel);
            Assert.False(menu.categories[1].isDirty);

            // The slider is lowered twice from 1.0 and then applied, so 0.8 is kept and nothing is
            // left dirty. The last argument is the decimal precision of the comparison.
            Run("confirm", "left", "left", "confirm", "up", "confirm", "right", "right", "confirm");
            Assert.Equal(0.8f, State.audio.masterLevel, 3);
            Assert.False(menu.categories[1].isDirty);

            Run("up", "confirm", "left", "confirm", "wait 0.5");
            // Defaults asks for confirmation first, and two rights then confirm reset master to
            // 1.0 and refresh the value label.
            Assert.Equal("Reset to Defaults", Named<TMP_Text>("AlertHeader").text);
            Run("right", "right", "confirm", "wait 0.5");
            Assert.Equal(1.0f, State.audio.masterLevel);
            Assert.Equal("1.0", Named<TMP_Text>("MasterSliderValue").text);

            Run("up", "confirm", "confirm");
            // No wait follows the back button, so the view may still be mid-close.
            Assert.True(menu.view.isClosing || menu.view.isClosed);
        }
    }
}
