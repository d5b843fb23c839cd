/*
 * The main menu buttons. Each button's confirm is forwarded to a parameterless action, except for
 * the two social buttons, which share onClickSocial and pass their own SocialLink value. Awake
 * writes the build version into the version text once.
 */
using System;
using TMPro;
using UnityEngine;

namespace Galnefen
{
    public class MainMenuView : MonoBehaviour
    {
        public Action onClickStart;
        public Action onClickSettings;
        public Action onClickQuit;
        public Action<SocialLink> onClickSocial;

        public ToggleButtonGroup buttonGroup;
        public ToggleButton startButton;
        public ToggleButton settingsButton;
        public ToggleButton quitButton;
        public ToggleButton twitterButton;
        public ToggleButton discordButton;
        public TMP_Text versionField;

        protected virtual void Awake()
        {
            versionField.text = BuildData.I.buildVersion;
        }

        protected virtual void OnEnable()
        {
            // Handlers are added with += and removed in OnDisable, so each enable and disable pair
            // leaves the buttons as they were.
            startButton.onConfirm += OnClickStart;
            settingsButton.onConfirm += OnClickSettings;
            quitButton.onConfirm += OnClickQuit;
            twitterButton.onConfirm += OnClickTwitter;
            discordButton.onConfirm += OnClickDiscord;
        }

        protected virtual void OnDisable()
        {
            startButton.onConfirm -= OnClickStart;
            settingsButton.onConfirm -= OnClickSettings;
            quitButton.onConfirm -= OnClickQuit;
            twitterButton.onConfirm -= OnClickTwitter;
            discordButton.onConfirm -= OnClickDiscord;
        }

        private void OnClickStart()
        {
            // The null-conditional invoke lets the view run with no controller subscribed; a click
            // then does nothing.
            onClickStart?.Invoke();
        }

        private void OnClickSettings()
        {
            onClickSettings?.Invoke();
        }

        private void OnClickQuit()
        {
            onClickQuit?.Invoke();
        }

        private void OnClickTwitter()
        {
            onClickSocial?.Invoke(SocialLink.Twitter);
        }

        private void OnClickDiscord()
        {
            onClickSocial?.Invoke(SocialLink.Discord);
        }
    }
}
