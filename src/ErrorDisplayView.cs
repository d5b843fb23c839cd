/*
 * A crash panel for one orientation. On enable it claims pending input focus at int.MaxValue
 * priority and wires its three buttons to the onEmail, onCopy and onQuit actions; on disable it
 * drops both. On the first frame after each enable, it scrolls the report to the top.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galnefen
{
    public class ErrorDisplayView : MonoBehaviour
    {
        public Action onEmail;
        public Action onCopy;
        public Action onQuit;

        public ToggleButtonGroup buttonGroup;
        public ToggleButton emailButton;
        public ToggleButton copyButton;
        public ToggleButton quitButton;
        public ScrollRect scrollRect;
        public TMP_Text errorField;
        public TMP_Text stackField;

        private bool firstFrame;

        private void OnEnable()
        {
            firstFrame = true;
            ToggleButtonGroup.RegisterPendingFocus(buttonGroup, int.MaxValue);

            // Assigning rather than adding replaces any earlier handler, so repeated enables never
            // stack calls.
            emailButton.onConfirm = () =>
            {
                onEmail?.Invoke();
            };

            copyButton.onConfirm = () =>
            {
                onCopy?.Invoke();
            };

            quitButton.onConfirm = () =>
            {
                onQuit?.Invoke();
            };
        }

        private void OnDisable()
        {
            ToggleButtonGroup.UnregisterPendingFocus(buttonGroup);

            emailButton.onConfirm = null;
            copyButton.onConfirm = null;
            quitButton.onConfirm = null;
        }

        private void Update()
        {
            if (firstFrame)
            {
                firstFrame = false;
                // Forces layout so the scroll content has its real size before the position is
                // set. A vertical normalized position of 1 is the top of a ScrollRect.
                Canvas.ForceUpdateCanvases();
                scrollRect.verticalNormalizedPosition = 1f;
                if (scrollRect.verticalScrollbar != null)
                {
                    scrollRect.verticalScrollbar.value = 1f;
                }
            }
        }

        public void ShowError(string error, string stack)
        {
            errorField.text = error;
            stackField.text = stack;
        }
    }
}
