/*
 * Builds and drives the prompt's visuals. Show writes the texts, respawns one pooled button per
 * label that reports its position through onChoice, and takes input focus from whatever group held
 * it; Hide despawns the buttons and gives focus back. An optional countdown reports through
 * onTimerExpire unless the close animation starts first.
 */
using System;
using TMPro;
using UnityEngine;

namespace Galnefen
{
    public class AlertMenuView : OpenCloseView
    {
        public Action<int> onChoice;
        public Action onTimerExpire;

        public ToggleButtonGroup buttonGroup;
        public PrefabPool buttonPool;
        public TMP_Text headerField;
        public TMP_Text contentField;
        public TMP_Text timerField;

        private ToggleButtonGroup savedGroup;
        private bool timerActive;
        private int timerCount;

        public void Show(string header, string content, params string[] options)
        {
            headerField.text = header;
            contentField.text = content;

            // Hide timer text if it's still going
            timerField.gameObject.SetActive(false);

            // Get rid of any prior buttons
            buttonPool.DespawnAll();

            // Create new buttons
            int index = 0;
            foreach (string option in options)
            {
                // A copy made in each pass of the loop; a lambda capturing index itself would make
                // every button report the final count.
                int saveIndex = index;

                ToggleButton button = buttonPool.Spawn<ToggleButton>();
                button.GetComponentInChildren<TMP_Text>().text = option;
                button.onConfirm = () =>
                {
                    onChoice?.Invoke(saveIndex);
                };
                button.isOn = false;
                index++;
            }

            // Clear input focus
            savedGroup = null;
            // Unfocuses the focused group repeatedly, at most 20 times, and remembers the last
            // group unfocused so Hide can refocus it.
            for (int tries = 0; ToggleButtonGroup.focusedGroup != null && tries < 20; tries++)
            {
                savedGroup = ToggleButtonGroup.focusedGroup;
                ToggleButtonGroup.focusedGroup.LoseFocus(true);
            }

            // Grab focus
            ToggleButtonGroup.RegisterPendingFocus(buttonGroup, 99999);
        }

        public void Hide()
        {
            // Despawn the buttons
            buttonPool.DespawnAll();

            // Clear input focus
            buttonGroup.LoseFocus(true);
            ToggleButtonGroup.UnregisterPendingFocus(buttonGroup);

            // Restore previous group
            if (savedGroup != null)
            {
                savedGroup.Focus(null);
            }
        }

        public async void StartTimer(int seconds)
        {
            timerActive = true;
            int timer = ++timerCount;
            timerField.gameObject.SetActive(true);

            // Shows each value from seconds down to 0 for about a second each. For example, 15
            // displays 15 through 0, and expiry fires after roughly 16 seconds.
            while (seconds >= 0)
            {
                timerField.text = seconds.ToString();
                seconds--;
                try
                {
                    await AsyncUtils.WaitForSeconds(1f, this);
                }
                catch (AsyncHaltedException) { return; }

                // timerActive is cleared by OnCloseStart, so a prompt that closed before expiry
                // returns here without reporting, and a later StartTimer ends this count. The wait
                // above halts it once play stops or the view is disabled.
                if (!timerActive || timer != timerCount) { return; }
            }
            onTimerExpire?.Invoke();
        }

        public override void OnCloseStart()
        {
            timerActive = false;
        }
    }
}
