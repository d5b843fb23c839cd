/*
 * Runs the settings menu as an awaitable session. On enable, every category is bound to the global
 * settings state and set up, and the view receives them. Resolve opens the view, waits until the
 * player completes, closes it and returns the global state. Switching category or completing with
 * unsaved changes goes through a three-way prompt, and choosing apply or discard lets the move go
 * ahead. The apply, cancel and reset buttons act on the view's current category.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Galnefen
{
    public class SettingsMenuController : MonoBehaviour
    {
        public SettingsMenuView view;
        public SettingsCategoryController[] categories;

        private bool isDone;
        private bool resolvingGoto;

        private void OnEnable()
        {
            foreach (var category in categories)
            {
                category.SetupState(GameSettings.I.state);
            }

            // A second pass, so that every category has its state before any of them sets up its
            // view.
            foreach (var category in categories)
            {
                category.Setup();
            }

            view.SetupView(categories);
            view.onComplete += OnComplete;
            view.onGotoCategory += OnGotoCategory;
            view.onCancelChanges += OnCancelChanges;
            view.onApplyChanges += OnApplyChanges;
            view.onApplyDefaults += OnApplyDefaults;
        }

        private void OnDisable()
        {
            view.ClearView();
            view.onComplete -= OnComplete;
            view.onGotoCategory -= OnGotoCategory;
            view.onCancelChanges -= OnCancelChanges;
            view.onApplyChanges -= OnApplyChanges;
            view.onApplyDefaults -= OnApplyDefaults;
        }

        private void OnCancelChanges()
        {
            view.currentCategory.CancelChanges();
        }

        private void OnApplyChanges()
        {
            view.currentCategory.ApplyChanges();
        }

        private void OnApplyDefaults()
        {
            view.currentCategory.ResetToDefaults();
        }

        private async Task<bool> ConfirmChanges()
        {
            // The option indices are 0 for Cancel, 1 for Apply Changes and 2 for Lose Changes.
            // Index 0, or -1 from a failed prompt, keeps the player where they are.
            int result = await (await GalnefenToolbox.I.GetAlertMenu()).PromptOptions("Unsaved Changes", "This category has unsaved changes.", "Cancel", "Apply Changes", "Lose Changes");
            switch (result)
            {
                case 1:
                    {
                        await view.currentCategory.ApplyChanges();
                        return true;
                    }
                case 2:
                    {
                        view.currentCategory.CancelChanges();
                        return true;
                    }
            }

            return false;
        }

        private async void OnGotoCategory(int index)
        {
            // Ignores further category clicks while a prompt from an earlier click is still open.
            if (resolvingGoto) { return; }
            resolvingGoto = true;

            if (view.currentCategory.isDirty)
            {
                // Keeps the current category's header shown as selected while the prompt is up.
                view.currentCategory.headerToggle.isOn = true;
                if (!await ConfirmChanges())
                {
                    resolvingGoto = false;
                    return;
                }
            }

            view.ShowCategory(index);
            resolvingGoto = false;
        }

        private async void OnComplete()
        {
            if (view.currentCategory.isDirty)
            {
                if (!await ConfirmChanges()) { return; }
            }
            // Picked up by the wait in Resolve.
            isDone = true;
        }

        public async Task<SettingsState> Resolve()
        {
            try
            {
                // Prevent gameplay input while settings are open
                GalnefenInput.I.AddDisableRequest();

                // Wait for view to show
                await view.Open();
                // Input is blocked only during the open animation; it is re-enabled while the
                // player uses the menu.
                GalnefenInput.I.RemoveDisableRequest();

                // Wait until complete
                isDone = false;
                await AsyncUtils.WaitUntil(() => isDone, this);

                // Block input until view is closed
                GalnefenInput.I.AddDisableRequest();

                // Wait for view to hide
                await view.Close();

                // Re-enable gameplay input
                GalnefenInput.I.RemoveDisableRequest();
            }
            catch (Exception ex)
            {
                AsyncUtils.HandleException(ex);
            }

            // Returned even when an exception was handled.
            return GameSettings.I.state;
        }
    }
}
