/*
 * A toggle button that shows its current choice as text and, when confirmed, opens a
 * DropdownToggleButtonChoices list. The picked index updates the label and is reported through
 * onChoice, while cancelling reports onDismissed. SetChoices must be called before confirming, or
 * confirming only logs a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Galnefen
{
    public class DropdownToggleButton : ToggleButton
    {
        public Action<int> onChoice;
        public Action onDismissed;
        public DropdownToggleButtonChoices choiceView;
        public TMP_Text textField;

        public string[] choiceList { get; private set; }
        public int currentIndex { get; private set; }

        override protected void OnEnable()
        {
            base.OnEnable();
            // Handlers are attached only in play mode and detached in OnDisable, so repeated
            // enables never stack them.
            if (Application.isPlaying)
            {
                if (choiceList == null)
                {
                    textField.text = "SetChoices() not called";
                }

                onConfirm += OnConfirm;
                choiceView.onConfirmChoice += OnChoiceConfirmed;
                choiceView.onCancel += OnCanceled;
            }
        }

        override protected void OnDisable()
        {
            base.OnDisable();
            if (Application.isPlaying)
            {
                onConfirm -= OnConfirm;
                choiceView.onConfirmChoice -= OnChoiceConfirmed;
                choiceView.onCancel -= OnCanceled;
            }
        }

        public void SetChoices(List<string> choices, int selectedIndex = 0)
        {
            choiceList = choices.ToArray(); // To prevent C# array covariance weirdness
            currentIndex = selectedIndex;
            // An empty list or an out-of-range index throws ArgumentOutOfRangeException here,
            // after currentIndex has already been set.
            textField.text = choices[currentIndex];
        }

        private void OnConfirm()
        {
            if (choiceList == null || choiceList.Length == 0)
            {
                Debug.LogWarning("DropdownToggleButton: No choices to show", this);
                return;
            }

            choiceView.Show(choiceList, currentIndex);
        }

        private void OnChoiceConfirmed(int index)
        {
            choiceView.Hide();
            // The list is hidden and isOn cleared before listeners hear of the choice.
            this.isOn = false;

            currentIndex = index;
            // The index comes from the buttons built from choiceList in OnConfirm, so it indexes
            // the same array.
            textField.text = choiceList[currentIndex];

            onChoice?.Invoke(index);
        }

        private void OnCanceled()
        {
            choiceView.Hide();
            this.isOn = false;

            onDismissed?.Invoke();
        }
    }
}
