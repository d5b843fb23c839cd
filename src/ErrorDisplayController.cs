/*
 * Shows a crash report. Awake freezes game time and strips input focus. ShowError joins the error
 * and the stack into one text and hands it, with the build version, to both a landscape view and a
 * portrait view, and Update keeps active only the view that matches the screen's shape. The
 * buttons of both views route to the same handlers, which open a mail link, copy the report to the
 * clipboard or quit through the platform layer.
 */
using System;
using UnityEngine;

namespace Galnefen
{
    public class ErrorDisplayController : MonoBehaviour
    {
        public ErrorDisplayView landscapeView;
        public ErrorDisplayView portraitView;

        /// <summary>
        /// The error and stack joined by ShowError. The email and copy actions send this text, so
        /// ShowError must have run first.
        /// </summary>
        private string fullError;

        public ErrorDisplayView[] views
        {
            // Builds a new array on every access. The OnEnable and OnDisable loops still reach the
            // same two views.
            get => new[] { landscapeView, portraitView };
        }

        private void Awake()
        {
            // Pause our processing
            Time.timeScale = 0;

            // Clear focus on the game stuff (so player can't interact with it)
            ToggleButtonGroup.LoseFocusAll();
        }

        private void OnEnable()
        {
            foreach (var view in views)
            {
                view.onEmail += OnSendEmail;
                view.onCopy += OnCopyStack;
                view.onQuit += OnQuit;
            }
        }

        private void OnDisable()
        {
            foreach (var view in views)
            {
                view.onEmail -= OnSendEmail;
                view.onCopy -= OnCopyStack;
                view.onQuit -= OnQuit;
            }
        }

        private void Update()
        {
            // Poll this because we don't have any other hook for detecting the device rotating
            if (Screen.width > Screen.height)
            {
                // A square screen counts as portrait.
                portraitView.gameObject.SetActive(false);
                landscapeView.gameObject.SetActive(true);
            }
            else
            {
                landscapeView.gameObject.SetActive(false);
                portraitView.gameObject.SetActive(true);
            }
        }

        public void ShowError(string error, string stack)
        {
            var builder = new System.Text.StringBuilder();
            builder.AppendLine(error);
            builder.AppendLine(stack);
            fullError = builder.ToString();

            foreach (var view in views)
            {
                // The view's first field gets the build version, and its second field gets the
                // combined report.
                view.ShowError(BuildData.I.buildVersion, fullError);
            }
        }

        private void OnSendEmail()
        {
            var builder = new System.Text.StringBuilder();
            builder.Append("mailto:bugs@game-studio.example");

            builder.Append("?subject=");
            // The subject and body are escaped as data so that spaces, newlines and the report's
            // symbols, & # ? included, survive inside the mail link.
            builder.Append(Uri.EscapeDataString(Application.productName + " Crash (" + BuildData.I.buildVersion + ")"));
            
            builder.Append("&body=");
            builder.Append(Uri.EscapeDataString("Please describe what you were doing when the crash occurred:\n\n\n\nDebug Output:\n"));
            builder.Append(Uri.EscapeDataString(fullError));
            
            Application.OpenURL(builder.ToString());
        }

        private void OnCopyStack()
        {
            var builder = new System.Text.StringBuilder();
            builder.AppendLine(BuildData.I.buildVersion);
            builder.AppendLine(fullError);
            GUIUtility.systemCopyBuffer = builder.ToString();
        }

        private void OnQuit()
        {
            GalnefenToolbox.I.platform.Quit();
        }
    }
}
