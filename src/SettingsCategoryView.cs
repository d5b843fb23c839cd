/*
 * The base view for a settings category. Showing or hiding it activates or deactivates the
 * GameObject, which in turn registers or withdraws its option group for input focus at
 * focusGroupPriority. SetState only stores the category state for subclasses to read.
 */
using System;
using UnityEngine;

namespace Galnefen
{
    public class SettingsCategoryView : MonoBehaviour
    {
        /// <summary>
        /// Passed as the pending-focus priority each time the view is enabled.
        /// </summary>
        public int focusGroupPriority = 100;

        public Action onApply;
        public Action onCancel;
        public Action onResetToDefaults;

        public ToggleButtonGroup optionGroup;
        public SettingsState categoryState { get; private set; }

        protected virtual void OnEnable()
        {
            ToggleButtonGroup.RegisterPendingFocus(optionGroup, focusGroupPriority);
        }

        protected virtual void OnDisable()
        {
            ToggleButtonGroup.UnregisterPendingFocus(optionGroup);
        }

        public virtual void SetState(SettingsState categoryState)
        {
            this.categoryState = categoryState;
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
