/*
 * Drives the example's main menu the way a player would: each test calls Scenes.Boot, feeds typed
 * commands through Session.Run, and then checks scene objects, the toolbox singleton,
 * Application's recorded URLs and quit flag, and the copy buffer. The navigation test shows that
 * the first intent press only focuses the menu on Start. Each move after that steps from there,
 * and any confirm drops focus again. Reading the traces together gives the button order from top
 * to bottom: the two link buttons, Error, Start, Settings, Quit.
 */
using System.Linq;
using Galnefen.Example;
using TMPro;
using UnityEngine;
using Xunit;
using static Galnefen.Tests.Session;

namespace Galnefen.Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void ToolboxCreatesTheManagersOnceAndSurvivesTheSceneLoad()
        {
            Scenes.Boot();
            GalnefenToolbox box = GalnefenToolbox.I;
            // The manager names are compared in this exact order, so the toolbox fields must hold
            // errorManager, platform, input and settings in that sequence.
            Assert.Equal(new[] { "ErrorManager", "PlatformManager", "InputManager", "SettingsManager" },
                new Object[] { box.errorManager, box.platform, box.input, box.settings }.Select(m => m.name));
            // Fresh boot settings are a BaseSettings at 1920x1080 fullscreen with master level 1.
            var state = Assert.IsType<BaseSettings>(GameSettings.I.state);
            Assert.Equal((1920, 1080, DisplayMode.Fullscreen, 1f),
                (state.graphics.resolutionX, state.graphics.resolutionY, state.graphics.displayMode, state.audio.masterLevel));

            // "down" focuses the menu on Start and "confirm" presses it, which loads the start
            // scene.
            Run("down", "confirm");

            Assert.Equal(Scenes.StartScene, Engine.activeScene);
            Assert.Null(Find<MainMenuView>());
            Assert.Same(box, GalnefenToolbox.I);
            // The toolbox must survive the load as the same single instance, with no second copy
            // created by the new scene.
            Assert.Single(Object.FindObjectsOfType<GalnefenToolbox>());
            // Take(5) depends on FindObjectsOfType listing the toolbox transform first and then
            // its four managers.
            Assert.Equal(new[] { "Toolbox", "ErrorManager", "PlatformManager", "InputManager", "SettingsManager" },
                Object.FindObjectsOfType<Transform>().Select(t => t.name).Take(5));
        }

        [Fact]
        public void MenuShowsTheVersionAndItsButtonsQuitAndOpenLinks()
        {
            Scenes.Boot();
            Assert.Equal("1.0.0", Named<TMP_Text>("Version").text);

            // down focuses Start, then up, up reaches the first link and confirm opens it. The
            // confirm drops focus, so the next down refocuses Start and three ups reach the second
            // link.
            Run("down", "up", "up", "confirm", "down", "up", "up", "up", "confirm");
            Assert.Equal(new[] { "http://game-studio.example/discord", "http://game-studio.example/twitter" }, Application.openedURLs);
            Assert.False(Application.quitRequested);

            // down focuses Start, and two more downs pass Settings to reach Quit.
            Run("down", "down", "down", "confirm");
            Assert.True(Application.quitRequested);
        }

        [Fact]
        public void BuildDataFallsBackWhenTheResourceIsMissing()
        {
            Scenes.Boot();
            Resources.table.Clear();
            Assert.Equal("Failed-To-Load-Version", BuildData.I.buildVersion);
        }

        [Fact]
        public void NavigationFocusesOnIntentAndWrapsOverTheButtons()
        {
            Scenes.Boot();
            // Even confirm only focuses here. The group is still focused afterwards, while a real
            // press would have dropped focus.
            Run("confirm");
            var group = ToggleButtonGroup.focusedGroup;
            Assert.Equal("Start", group.selectedToggle.name);
            Run("up");
            Assert.Equal("Error", group.selectedToggle.name);
            Run("down", "down");
            Assert.Equal("Settings", group.selectedToggle.name);
        }

        [Fact]
        public void ErrorButtonShowsTheCrashReportAndItsButtonsWork()
        {
            Scenes.Boot();
            // The product name carries &, #, ? and spaces so that the mail subject must
            // percent-encode each of them.
            Application.productName = "Q&A #1?";
            // up focuses Start, the second up reaches Error, and confirm raises the exception. The
            // wait gives the crash report time to load.
            Run("up", "up", "confirm", "wait 0.2");

            var report = Find<ErrorDisplayController>();
            Assert.NotNull(report);
            // Time is frozen while the crash report is up.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("1.0.0", Named<TMP_Text>("LandscapeViewError").text);
            string stack = Named<TMP_Text>("LandscapeViewStack").text;
            Assert.StartsWith("NullReferenceException", stack);
            Assert.Contains("MainMenuController.OnCauseError", stack);
            Assert.Equal("LandscapeView", Find<ErrorDisplayView>().name);

            // Two rights reach the copy button. The buffer must hold the version, a newline, the
            // stack and a trailing newline, and both sides drop \r so line endings don't matter.
            Run("right", "right", "confirm");
            Assert.Equal("1.0.0\n" + stack.Replace("\r", "") + "\n", GUIUtility.systemCopyBuffer.Replace("\r", ""));
            Run("left", "confirm");
            string mail = Assert.Single(Application.openedURLs);
            Assert.StartsWith("mailto:bugs@game-studio.example?subject=Q%26A%20%231%3F%20Crash%20%281.0.0%29&body=Please%20describe", mail);
            Assert.DoesNotContain(" ", mail);

            // A 1080x1920 screen is portrait, and the short wait lets the report swap to its
            // portrait view.
            Run("screen 1080 1920", "wait 0.1");
            Assert.Equal("PortraitView", Find<ErrorDisplayView>().name);
            // The first confirm only refocuses the report's buttons, and two rights then reach
            // quit.
            Run("confirm", "right", "right", "confirm");
            Assert.True(Application.quitRequested);
        }

        [Fact]
        public void OnlyTheFirstErrorOpensAMenuAndInputWaitsForItsLoad()
        {
            Scenes.Boot();
            // The booted error manager is replaced by a new instance of its prefab before any
            // error is logged.
            Object.Destroy(GalnefenToolbox.I.errorManager.gameObject);
            Object.Instantiate(GalnefenToolbox.I.errorManagerPrefab);

            Debug.LogError("Boom\nat Foo()");
            Debug.LogError("Second");
            // Input is switched off at once, before the report has loaded.
            Assert.True(GalnefenInput.I.isDisabled);
            Run("wait 0.1");

            Assert.False(GalnefenInput.I.isDisabled);
            // The second logged error neither opens a second report nor replaces the first one's
            // text.
            Assert.Single(Object.FindObjectsOfType<ErrorDisplayController>());
            Assert.StartsWith("Boom\n", Named<TMP_Text>("LandscapeViewStack").text.Replace("\r", ""));
        }
    }
}
