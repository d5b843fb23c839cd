/*
 * Tests SettingsOptionView rows in two ways. One test uses the full settings menu for a
 * toggle-list row, and the others use a standalone row built by Row and bound to the small Flags
 * state. They check that rows write their key into the state, mark it dirty, and restore both the
 * value and the dirty flag on cancel. BoolToggle and IntDropdown rows only log a warning.
 */
using System.Collections.Generic;
using Galnefen.Example;
using UnityEngine;
using Xunit;
using static Galnefen.Tests.Session;
using Option = Galnefen.SettingsOptionView.OptionType;

namespace Galnefen.Tests
{
    public class SettingsOptionTests
    {
        /// <summary>
        /// A minimal state whose property names vsync and count are the keys the rows are given. It
        /// has nothing to reset.
        /// </summary>
        class Flags : SettingsState
        {
            public bool vsync { get; set; }
            public int count { get; set; }
            public override void ResetToDefaults() { }
        }

        /// <summary>
        /// Builds one option row inside a vertical group on a new canvas, with a slider ranging
        /// from 0 to 10. The short wait lets the canvas settle before the test drives it.
        /// </summary>
        static SettingsOptionView Row(Option type, string key, out SliderToggleButton slider)
        {
            Scenes.Boot();
            GameObject canvas = Scenes.CanvasRoot("Rows");
            var options = Scenes.Group("Options", canvas.transform, ToggleButtonGroup.Axis.Vertical);
            SettingsOptionView row = Scenes.OptionRow("Row", canvas.transform, 500, options, type, key, "Row");
            slider = Scenes.SliderButton("Slider", row, 0f, 10f);
            Engine.AddToScene(canvas);
            Run("wait 0.1");
            return row;
        }

        [Fact]
        public void ToggleListRowWritesItsKeyAndCancelRestoresTheValueAndDirtyFlag()
        {
            Scenes.Boot();
            SettingsCategoryController graphics = OpenSettings().categories[0];
            // down focuses the graphics options and confirm enters the display-mode list. The
            // click lands on its Windowed toggle.
            Run("down", "confirm", "click 760 800");
            Assert.Equal(DisplayMode.Windowed, State.graphics.displayMode);
            Assert.True(graphics.isDirty);

            Run("cancel");
            Assert.Equal(DisplayMode.Fullscreen, State.graphics.displayMode);
            Assert.False(graphics.isDirty);
            Assert.True(Named<ToggleButton>("Fullscreen").isOn);
            // Cancel also hands focus back to the graphics options group.
            Assert.Equal("GraphicsOptions", ToggleButtonGroup.focusedGroup.name);
        }

        [Fact]
        public void SliderRowsWriteTheOffsetValueShowStoredValuesAndCancelRestoresThem()
        {
            SettingsOptionView row = Row(Option.IntSlider, "count", out SliderToggleButton slider);
            slider.sliderBehavior = SliderToggleButton.SliderBehavior.Ints;
            row.intOffset = 2;
            var state = new Flags { count = 7 };
            row.SetState(state);
            // The slider shows the stored value minus intOffset: 7 − 2 = 5.
            Assert.Equal(5f, slider.value);

            row.groupToggle.isOn = true;
            Run("right");
            // right moves the slider from 5 to 6, which is written back as 6 + 2 = 8 and marks the
            // state dirty.
            Assert.Equal((8, true), (state.count, state.isDirty));
            Run("cancel");
            Assert.Equal(7, state.count);
            Assert.Equal(5f, slider.value);
        }

        [Theory]
        [InlineData(Option.BoolToggle, "vsync", "BoolToggle not implemented")]
        [InlineData(Option.IntDropdown, "count", "IntDropdown not implemented")]
        public void BoolToggleAndIntDropdownRowsOnlyWarn(Option type, string key, string warning)
        {
            SettingsOptionView row = Row(type, key, out _);
            List<string> warnings = Logs(LogType.Warning);
            var state = new Flags { vsync = true, count = 3 };
            row.SetState(state);
            // Binding logs exactly one warning for these types and leaves the state untouched and
            // clean.
            Assert.Equal(new[] { warning }, warnings);
            Assert.False(state.isDirty);
        }
    }
}
