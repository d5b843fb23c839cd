/*
 * A pooled list of choice buttons shown on demand for a dropdown. Show spawns one button per
 * choice, takes focus from every focused ToggleButtonGroup while remembering one of them, and
 * focuses the selected button. Hide despawns the buttons and refocuses the remembered group. A
 * picked button raises onConfirmChoice with its index, and the cancel button or the list losing
 * focus raises onCancel.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Galnefen
{
    public class DropdownToggleButtonChoices : MonoBehaviour
    {
        public Action<int> onConfirmChoice;
        public Action onCancel;

        public ToggleButtonGroup buttonGroup;
        public PrefabPool buttonPool;
        public Button cancelButton;
        public ScrollToSelected scrollHelper;

        private ToggleButtonGroup savedGroup;

        List<ToggleButton> spawnedButtons = new List<ToggleButton>();

        private void OnEnable()
        {
            cancelButton.onClick.AddListener(OnClickCancel);
            buttonGroup.onLoseFocus += OnClickCancel;
        }

        private void OnDisable()
        {
            cancelButton.onClick.RemoveListener(OnClickCancel);
            buttonGroup.onLoseFocus -= OnClickCancel;
        }

        public void Show(string[] choices, int selectedIndex)
        {
            // Activating first fires OnEnable, which attaches the cancel handlers before the list
            // is built.
            gameObject.SetActive(true);
            ClearChoices();

            for (int i = 0; i < choices.Length; i++)
            {
                // A per-iteration copy, so each button's closure reports its own index rather than
                // the loop's final value.
                int index = i;

                ToggleButton btn = buttonPool.Spawn<ToggleButton>();

                btn.onConfirm = () =>
                {
                    OnConfirmChoice(index);
                };

                btn.GetComponentInChildren<TMP_Text>().text = choices[i];
                spawnedButtons.Add(btn);
            }

            savedGroup = null;

            // Need to do this loop
            // In case the focused group itself is nested in a group

            int safetyCounter = 0;

            // LoseFocus can leave another group focused, so this repeats until none is. savedGroup
            // ends as the last group to lose focus, and 20 rounds caps the loop.
            while (ToggleButtonGroup.focusedGroup != null && safetyCounter < 20)
            {
                savedGroup = ToggleButtonGroup.focusedGroup;
                ToggleButtonGroup.focusedGroup.LoseFocus(true);
                safetyCounter++;
            }

            if (safetyCounter >= 20)
            {
                Debug.LogError("ButtonToggleGroup infinite loop!", this);
            }

            buttonGroup.BuildSortedToggleList(buttonPool.GetComponent<RectTransform>());
            // selectedIndex must lie within choices, or the list indexer throws
            // ArgumentOutOfRangeException after the buttons have already been spawned.
            buttonGroup.Focus(spawnedButtons[selectedIndex]);

            scrollHelper.SnapTo(spawnedButtons[selectedIndex].GetComponent<RectTransform>());
        }

        public void Hide()
        {
            ClearChoices();
            gameObject.SetActive(false);

            if (savedGroup != null)
            {
                savedGroup.Focus(null);
            }
        }

        private void ClearChoices()
        {
            // Handlers are cleared before the buttons go back to the pool, so a reused button
            // cannot call an earlier list's closure.
            foreach (ToggleButton btn in spawnedButtons)
                btn.onConfirm = null;

            buttonPool.DespawnAll();
            spawnedButtons.Clear();
        }

        private void OnConfirmChoice(int index)
        {
            onConfirmChoice?.Invoke(index);
        }

        private void OnClickCancel()
        {
            onCancel?.Invoke();
        }
    }
}
