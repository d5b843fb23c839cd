/*
 * Checks the dropdown and slider option buttons by driving them with named button presses. Opening
 * the dropdown focuses its choice list on the current entry at the top of the scroll view.
 * Cancelling closes the list, leaves the label and category unchanged, and refocuses the options
 * group. The slider theory builds a single row to show that a right press moves the value only
 * while the slider is on. It also checks how each behaviour labels the value and that onNewValue
 * reports only real moves.
 */
using System.Collections.Generic;
using Galnefen.Example;
using UnityEngine;
using Xunit;
using static Galnefen.Tests.Session;
using Behavior = Galnefen.SliderToggleButton.SliderBehavior;

namespace Galnefen.Tests
{
    public class DropdownAndSliderTests
    {
        [Fact]
        public void DropdownOpensOnTheCurrentChoiceAndCancelDismissesAndRefocuses()
        {
            Scenes.Boot();
            OpenSettings();
            Run("down", "down", "confirm", "confirm");
            var choices = Find<DropdownToggleButtonChoices>();
            Assert.Same(choices.buttonGroup, ToggleButtonGroup.focusedGroup);
            // Index 2 is the current 1920 x 1080 entry, so the list opens on the choice already in
            // effect.
            Assert.Equal(2, choices.buttonGroup.selectedIndex);
            // A vertical normalized position of 1 puts the scroll view at its top.
            Assert.Equal(1f, choices.scrollHelper.scrollRect.verticalNormalizedPosition);

            Run("cancel");
            Assert.Null(Find<DropdownToggleButtonChoices>());
            var dropdown = Find<DropdownToggleButton>();
            Assert.False(dropdown.isOn);
            Assert.Equal("1920 x 1080 (16:9)", dropdown.textField.text);
            Assert.Equal("GraphicsOptions", ToggleButtonGroup.focusedGroup.name);
            // Cancelling picks nothing, so the graphics category stays clean.
            Assert.False(Find<SettingsMenuController>().categories[0].isDirty);
        }

        /// <summary>
        /// Rows: Floats steps 5 to 5.1, Ints steps 5 to 6, Strings steps index 1 to 2 and shows
        /// "High", and with the slider off the value stays at 5 and nothing is reported.
        /// </summary>
        [Theory]
        [InlineData(Behavior.Floats, true, 5.1f, "5.1")]
        [InlineData(Behavior.Ints, true, 6f, "6")]
        [InlineData(Behavior.Strings, true, 2f, "High")]
        [InlineData(Behavior.Ints, false, 5f, "5")]
        public void SliderToggleMovesOnlyWhileOnAndLabelsItsValue(Behavior behavior, bool on, float value, string label)
        {
            Scenes.Boot();
            GameObject canvas = Scenes.CanvasRoot("Sliders");
            var group = Scenes.Group("Options", canvas.transform, ToggleButtonGroup.Axis.Vertical);
            var row = Scenes.OptionRow("Row", canvas.transform, 500, group, SettingsOptionView.OptionType.Custom, "", "Row");
            SliderToggleButton slider = Scenes.SliderButton("Slider", row, 0f, 10f);
            slider.options = new[] { "Low", "Mid", "High" };
            slider.sliderBehavior = behavior;
            slider.value = behavior == Behavior.Strings ? 1f : 5f;
            var reported = new List<float>();
            slider.onNewValue += reported.Add;
            Engine.AddToScene(canvas);
            // The short wait lets the newly added canvas set itself up before any input is sent.
            Run("wait 0.1");

            slider.isOn = on;
            Run("right");
            Assert.Equal(value, slider.value, 3);
            Assert.Equal(label, slider.labelField.text);
            Assert.Equal(on ? new[] { value } : new float[0], reported);
        }
    }
}
