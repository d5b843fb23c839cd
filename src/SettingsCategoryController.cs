/*
 * Owns one settings category. SetupState picks the category's child state out of the root settings
 * by categoryKey, Setup binds the view and syncs the option views, and Show snapshots the state as
 * JSON before showing. ApplyChanges replaces the snapshot with the current values and clears the
 * dirty flag, CancelChanges rebuilds the state from the snapshot and rebinds it, and
 * ResetToDefaults asks first. The snapshot is written only by Show and ApplyChanges.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace Galnefen
{
    public class SettingsCategoryController : MonoBehaviour
    {
        public SettingsCategoryView view;
        public ToggleButton headerToggle;

        [Tooltip("The key in the main SettingsState that references this category's child SettingState")]
        public string categoryKey;

        public SettingsState settingsState { get; private set; }
        public SettingsState categoryState { get; private set; }
        public virtual bool isDirty
        {
            get
            {
                if (categoryState == null) { return false; }
                return categoryState.isDirty;
            }
        }

        // When data for the categories is saving, it stores the full JSON data at save-time.
        // Upon cancellation, the original data is reloaded
        protected string savedState;
        /// <summary>
        /// The runtime type of the state when it was saved, so FromJson rebuilds the same subclass.
        /// </summary>
        protected System.Type savedType;

        public void SetupState(SettingsState settingsState)
        {
            this.settingsState = settingsState;
            // With no key, the category has no state: isDirty reports false and
            // ShowCurrentSettings does nothing.
            if (string.IsNullOrEmpty(categoryKey))
            {
                categoryState = null;
                return;
            }
            categoryState = settingsState.GetState(categoryKey) as SettingsState;
        }

        public virtual void Setup()
        {
            view.SetState(categoryState);
            ShowCurrentSettings();
        }

        public virtual void Show()
        {
            SaveCurrentState();
            view.Show();
            headerToggle.isOn = true;
        }

        public virtual void Hide()
        {
            headerToggle.isOn = false;
            view.Hide();
        }

        protected void SaveCurrentState()
        {
            if (categoryState != null)
            {
                savedState = categoryState.ToJson(Newtonsoft.Json.Formatting.Indented);
                savedType = categoryState.GetType();
            }
        }

        // Called right before this category menu is shown
        protected virtual void ShowCurrentSettings()
        {
            if (categoryState == null) { return; }

            // Synchronize option views with this category's state
            var options = GetComponentsInChildren<SettingsOptionView>(true);
            // Includes inactive children, so hidden options are synced too; only standard options
            // take the category state directly.
            foreach (var option in options)
            {
                if (option.isStandardOption) { option.SetState(categoryState); }
            }
        }

        // Called when the player wants to save the data from this category
        public virtual async Task<bool> ApplyChanges()
        {
            categoryState.isDirty = false;
            SaveCurrentState();
            return true;
        }

        // Called when the player wants to cancel the changes and exit the menu
        public virtual void CancelChanges()
        {
            // Creates a new state object from the snapshot, so the root settings, the view and the
            // option views are rebound to it.
            categoryState = SerializableState.FromJson(savedState, savedType) as SettingsState;
            settingsState.SetState(categoryKey, categoryState);
            view.SetState(categoryState);
            ShowCurrentSettings();
        }

        // Called when the player wants to reset values to default
        public virtual async void ResetToDefaults()
        {
            var result = await (await GalnefenToolbox.I.GetAlertMenu()).PromptConfirm("Reset to Defaults",
                "Are you sure you want to reset this category to its default settings? This will discard your changes.");
            if (result)
            {
                categoryState.ResetToDefaults();
                // Treats the defaults as unchanged values, so switching to another category
                // afterwards does not prompt.
                categoryState.isDirty = false;
                ShowCurrentSettings();
            }
        }
    }
}
