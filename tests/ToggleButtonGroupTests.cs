/*
 * Tests ToggleButtonGroup navigation on buttons placed on a fresh canvas. A horizontal row steps
 * in x order, and a grid moves to the nearest neighbour. Other tests cover pending focus by
 * priority and what confirm and cancel do. Build boots the example first, so the main menu's own
 * group also exists while these groups are tested.
 */
using System.Linq;
using Galnefen.Example;
using UnityEngine;
using Xunit;
using static Galnefen.Tests.Session;
using Axis = Galnefen.ToggleButtonGroup.Axis;

namespace Galnefen.Tests
{
    public class ToggleButtonGroupTests
    {
        static ToggleButtonGroup Build(Axis axis, out ToggleButton[] buttons, params (float x, float y)[] places)
        {
            Scenes.Boot();
            GameObject canvas = Scenes.CanvasRoot("Groups");
            ToggleButtonGroup group = Scenes.Group("Group", canvas.transform, axis);
            // Each button is named B plus its index and is placed at the given point in the group.
            buttons = places.Select((p, i) => Scenes.Button("B" + i, canvas.transform, p.x, p.y, group, "B" + i)).ToArray();
            Engine.AddToScene(canvas);
            Run("wait 0.1");
            return group;
        }

        static ToggleButtonGroup Row(out ToggleButton[] buttons) =>
            Build(Axis.Horizontal, out buttons, (700, 500), (100, 500), (300, 500), (500, 500));

        [Theory]
        [InlineData(true, "", "left", "B0")]
        [InlineData(false, "", "left", "B1")]
        [InlineData(false, "", "right right right right", "B0")]
        [InlineData(true, "", "right right right right", "B1")]
        [InlineData(true, "2", "right", "B3")]
        [InlineData(true, "0", "left", "B3")]
        [InlineData(true, "1 0", "right right", "B2")]
        public void RowStepsInPositionOrderSkipInvalidTogglesAndWrapOnlyWhenAllowed(bool wrap, string disabled, string moves, string expected)
        {
            ToggleButtonGroup group = Row(out ToggleButton[] buttons);
            group.wrapSelection = wrap;
            foreach (string index in disabled.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
                buttons[int.Parse(index)].interactable = false;
            group.Focus();
            Run("wait 0.1");
            Run(moves.Split(' '));
            Assert.Equal(expected, group.selectedToggle.name);
        }

        [Fact]
        public void GridMovesToTheNearestNeighbourAcrossTheAxisAndStopsAtTheEdge()
        {
            ToggleButtonGroup group = Build(Axis.Grid, out ToggleButton[] buttons, (100, 100), (300, 100), (100, 300), (300, 300), (200, 140));
            group.Focus(buttons[0]);
            Run("wait 0.1");
            // Select is lazy, so the moves only run, in order, when ToArray enumerates them.
            var visited = new[] { "right", "up", "left", "down", "left" }.Select(move => { Run(move); return group.selectedToggle.name; });
            // From B0: right to B1, up to B3, left to B2, and down back to B0. A further left has
            // no neighbour and stays on B0, and B4 is never chosen.
            Assert.Equal(new[] { "B1", "B3", "B2", "B0", "B0" }, visited.ToArray());
        }

        [Fact]
        public void PendingFocusGoesToTheHighestLivePriorityOnAnIntentPress()
        {
            Scenes.Boot();
            ToggleButtonGroup menu = Named<ToggleButtonGroup>("MainMenuButtons");
            GameObject canvas = Scenes.CanvasRoot("High");
            ToggleButtonGroup high = Scenes.Group("High", canvas.transform, Axis.Vertical);
            Scenes.Button("Only", canvas.transform, 100, 100, high, "Only");
            Engine.AddToScene(canvas);
            ToggleButtonGroup.RegisterPendingFocus(high, 5);
            Run("wait 0.1");
            // A registered pending group gets no focus until an intent press.
            Assert.Null(ToggleButtonGroup.focusedGroup);

            Run("down");
            Assert.Same(high, ToggleButtonGroup.focusedGroup);
            high.LoseFocus();
            Object.Destroy(canvas);
            // Once the high group has lost focus and its canvas is gone, the main menu group is
            // the best remaining pending candidate.
            Assert.Same(menu, ToggleButtonGroup.GetPendingFocusGroup());
            Run("down");
            Assert.Same(menu, ToggleButtonGroup.focusedGroup);
        }

        [Fact]
        public void ConfirmTurnsTheSelectionOnAndLosesFocusAndCancelOnlyLosesFocus()
        {
            ToggleButtonGroup group = Row(out ToggleButton[] buttons);
            // This keeps toggled buttons on after the group loses focus.
            group.onLoseFocusTurnOffAll = false;
            buttons[2].behavior = ToggleButton.Behavior.Toggle;
            int presses = 0, confirms = 0, cancels = 0;
            buttons[1].onConfirm += () => presses++;
            group.onConfirm += () => confirms++;
            group.onCancel += () => cancels++;

            group.Focus();
            Run("wait 0.1", "confirm");
            // Confirm on B1 fires both the button's and the group's confirm once and drops focus.
            // B1 has its default behaviour, so it is not left on.
            Assert.Equal((1, 1, 0), (presses, confirms, cancels));
            Assert.False(buttons[1].isOn);
            Assert.Null(ToggleButtonGroup.focusedGroup);

            group.Focus(buttons[2]);
            Run("wait 0.1", "confirm");
            // B2 has Toggle behaviour, so confirm leaves it on.
            Assert.True(buttons[2].isOn);

            group.Focus();
            Run("wait 0.1", "cancel");
            // Cancel fires only the group's cancel event and drops focus.
            Assert.Equal((2, 1), (confirms, cancels));
            Assert.Null(ToggleButtonGroup.focusedGroup);
        }
    }
}
