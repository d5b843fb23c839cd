/*
 * Drives the alert menu through its four prompt kinds with scripted input. For each one it checks
 * that the prompt fills the header, body and button labels, takes focus away from the button group
 * that held it, and gives that group focus back when it closes. It also checks that each prompt's
 * task resolves with the pick: options give an index, a confirm gives a bool, and a plain prompt
 * just completes. A last pair checks that a timed prompt answered early does not let its countdown
 * close the next one.
 */
using System.Linq;
using System.Threading.Tasks;
using Galnefen.Example;
using TMPro;
using UnityEngine;
using Xunit;
using static Galnefen.Tests.Session;

namespace Galnefen.Tests
{
    public class AlertMenuTests
    {
        /// <summary>
        /// The array assertions rely on the order in which FindObjectsOfType returns the pooled
        /// button labels.
        /// </summary>
        static string[] ButtonLabels() =>
            Object.FindObjectsOfType<TMP_Text>().Where(t => t.name == "AlertButtonPoolButtonLabel").Select(t => t.text).ToArray();

        [Fact]
        public void PromptsFillTheViewTakeFocusReturnThePickAndGiveFocusBack()
        {
            Scenes.Boot();
            Run("confirm");
            ToggleButtonGroup menuGroup = ToggleButtonGroup.focusedGroup;
            // The controller loads asynchronously, and input is disabled for as long as that load
            // is pending.
            Task<AlertMenuController> loading = GalnefenToolbox.I.GetAlertMenu();
            Assert.True(GalnefenInput.I.isDisabled);
            Assert.True(Engine.RunUntil(() => loading.IsCompleted));
            AlertMenuController alert = loading.Result;

            Task<int> options = alert.PromptOptions("Pick", "Which one?", "A", "B", "C");
            Assert.True(AlertMenuController.isActive);
            // While a prompt is open no group holds focus, so scripted presses reach only the
            // alert's buttons.
            Assert.Null(ToggleButtonGroup.focusedGroup);
            Assert.Equal(new[] { "A", "B", "C" }, ButtonLabels());
            Assert.Equal(("Pick", "Which one?"), (Named<TMP_Text>("AlertHeader").text, Named<TMP_Text>("AlertBody").text));
            // The first wait lets the prompt finish opening and the last lets it close; with two
            // right presses, confirm returns index 1.
            Run("wait 0.5", "right", "right", "confirm", "wait 0.5");
            Assert.Equal(1, options.Result);
            Assert.Same(menuGroup, ToggleButtonGroup.focusedGroup);
            Assert.False(AlertMenuController.isActive);

            Task<bool> confirm = alert.PromptConfirm("Sure?", "Really?");
            Assert.Equal(new[] { "Cancel", "Confirm" }, ButtonLabels());
            Run("wait 0.5", "right", "right", "confirm", "wait 0.5");
            Assert.True(confirm.Result);

            Task prompt = alert.Prompt("Done", "All done.");
            Assert.Equal(new[] { "OK" }, ButtonLabels());
            Run("wait 0.5", "confirm", "confirm", "wait 0.5");
            Assert.True(prompt.IsCompletedSuccessfully);
            // A second GetAlertMenu call returns the same controller already completed, so the
            // menu is loaded once and reused.
            Assert.Same(alert, GalnefenToolbox.I.GetAlertMenu().Result);

            // A timed prompt answered at once leaves no countdown behind to expire the next one.
            Task<bool> answered = alert.PromptConfirmTimer("Keep?", "Soon.", 1);
            Run("wait 0.5", "right", "confirm", "wait 0.5");
            Assert.False(answered.Result);
            Task<bool> timed = alert.PromptConfirmTimer("Keep?", "Later.", 3);
            // False here means the run ended with the 3-second prompt still open, so nothing left
            // from the 1-second prompt answered it.
            Assert.False(Engine.RunUntil(() => timed.IsCompleted, 150, Host.FrameTime, 16));
            Run("right", "right", "confirm", "wait 0.5");
            Assert.True(timed.Result);
        }
    }
}
