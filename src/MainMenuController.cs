/*
 * Handles the main menu actions raised by its view. Start loads a named scene in place of the
 * current ones, settings awaits the shared settings menu until it closes, quit goes through the
 * platform layer, and the social choices open fixed web links. While enabled, it also registers
 * the menu's buttons for input focus, and a separate error button throws on purpose to reach the
 * crash screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Galnefen
{
    public class MainMenuController : MonoBehaviour
    {
        public MainMenuView view;
        public string startSceneName;

        public ToggleButton errorButton;

        public virtual void OnEnable()
        {
            ToggleButtonGroup.RegisterPendingFocus(view.buttonGroup, 0);
            view.onClickStart += OnClickStart;
            view.onClickSettings += OnClickSettings;
            view.onClickQuit += OnClickQuit;
            view.onClickSocial += OnClickSocial;

            errorButton.onConfirm += OnCauseError;
        }

        public virtual void OnDisable()
        {
            ToggleButtonGroup.UnregisterPendingFocus(view.buttonGroup);
            view.onClickStart -= OnClickStart;
            view.onClickSettings -= OnClickSettings;
            view.onClickQuit -= OnClickQuit;
            view.onClickSocial -= OnClickSocial;

            errorButton.onConfirm -= OnCauseError;
        }

        public virtual void OnClickStart()
        {
            SceneManager.LoadScene(startSceneName, LoadSceneMode.Single);
        }

        public virtual async void OnClickSettings()
        {
            await (await GalnefenToolbox.I.GetSettingsMenu()).Resolve();
        }

        public virtual void OnClickQuit()
        {
            GalnefenToolbox.I.platform.Quit();
        }

        public virtual void OnClickSocial(SocialLink social)
        {
            // Any other SocialLink value does nothing.
            switch (social)
            {
                case SocialLink.Twitter:
                    Application.OpenURL("http://game-studio.example/twitter");
                    break;
                case SocialLink.Discord:
                    Application.OpenURL("http://game-studio.example/discord");
                    break;
            }
        }

        private void OnCauseError()
        {
            // Deliberately trigger an exception to exercise the error display
            MainMenuController nullController = null;
            // The call goes through a null reference, so it throws a NullReferenceException from
            // inside the confirm handler.
            nullController.OnClickQuit();
        }
    }
}
