/*
 * Runs modal prompts on a view. Each Prompt method fills the view with a header, body and button
 * labels, then awaits GetAlertResult. That method opens the view, waits for a button or the
 * countdown to report an index through the view's callbacks, closes and hides the view, and
 * returns the index. The two-choice prompts pass the "no" label first and the "yes" label second,
 * so index 1 means yes and index 0 means no.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Galnefen
{
    public class AlertMenuController : MonoBehaviour
    {
        /// <summary>
        /// Shared by every instance. It is true from the moment a prompt is requested until
        /// GetAlertResult returns, even when that ends in a handled exception.
        /// </summary>
        public static bool isActive { get; private set; } = false;

        public AlertMenuView view;

        public string defaultYes = "Confirm";
        public string defaultNo = "Cancel";
        public string defaultOk = "OK";

        /// <summary>
        /// The index reported by the view, or -1 while no answer has arrived.
        /// </summary>
        private int choiceIndex;

        private void OnEnable()
        {
            view.onChoice += OnChoice;
            view.onTimerExpire += OnTimerExpire;
        }

        private void OnDisable()
        {
            view.onChoice -= OnChoice;
            view.onTimerExpire -= OnTimerExpire;
        }

        // Show a menu with multiple choices. Returns with the index of the selected option.
        public async Task<int> PromptOptions(string header, string content, params string[] options)
        {
            isActive = true;
            view.Show(header, content, options);
            return await GetAlertResult();
        }

        // Show a menu with two choices. Returns true if the player said "yes".
        public async Task<bool> PromptConfirm(string header, string content, string yesOption = null, string noOption = null)
        {
            isActive = true;
            if (yesOption == null) { yesOption = defaultYes; }
            if (noOption == null) { noOption = defaultNo; }
            view.Show(header, content, noOption, yesOption);
            int choice = await GetAlertResult();
            return choice == 1;
        }

        // Show a menu with two choices, with a timed expiry that counts as "no."
        // Returns true if the player said "yes," and false otherwise (if "no" or the timer expired).
        public async Task<bool> PromptConfirmTimer(string header, string content, int seconds, string yesOption = null, string noOption = null)
        {
            isActive = true;
            if (yesOption == null) { yesOption = defaultYes; }
            if (noOption == null) { noOption = defaultNo; }
            view.Show(header, content, noOption, yesOption);
            // The countdown runs on its own. If the player answers first, closing the view stops
            // it before it can report expiry.
            view.StartTimer(seconds);
            int choice = await GetAlertResult();
            return choice == 1;
        }

        // Show a menu with one choice. Does not return anything.
        public async Task Prompt(string header, string content, string buttonText = null)
        {
            isActive = true;
            if (buttonText == null) { buttonText = defaultOk; }
            view.Show(header, content, buttonText);
            await GetAlertResult();
        }

        public async Task<int> GetAlertResult()
        {
            try
            {
                // Wait for menu to open
                await view.Open();

                // Wait for user selection
                choiceIndex = -1;
                // The index is reset only after the open animation has finished, so a choice made
                // while the view is still opening is overwritten and only answers given once it is
                // open count.
                await AsyncUtils.WaitUntil(() => choiceIndex != -1, this);

                // Wait for menu to close
                await view.Close();
                view.Hide();
            }
            catch (Exception inputException)
            {
                AsyncUtils.HandleException(inputException);
            }

            // If opening, waiting or closing threw, the handler deals with it and the method still
            // returns, with -1 when no choice was made.
            isActive = false;
            return choiceIndex;
        }

        private void OnChoice(int index)
        {
            choiceIndex = index;
        }

        private void OnTimerExpire()
        {
            // Index 0 is the first button, which is the "no" label in both confirm prompts, so an
            // expired timer reads as a refusal.
            choiceIndex = 0;
        }
    }
}
