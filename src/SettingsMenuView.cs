/*
 * Menu view that pages between settings categories and forwards its buttons and Rewired input
 * outward as actions; it applies no settings itself. SetupView takes the categories, wires each
 * header toggle and the four buttons to the actions, and shows category 0. After that, Update
 * reads input each frame and raises onGotoCategory or onComplete, and the owner is left to call
 * ShowCategory. ClearView drops the categories and unhooks everything. It must run before
 * SetupView is called again, because the button handlers are added with +=.
 */
using UnityEngine;

namespace Galnefen
{
    public class SettingsMenuView : OpenCloseView
    {
        public System.Action onComplete;
        public System.Action<int> onGotoCategory;
        public System.Action onCancelChanges;
        public System.Action onApplyChanges;
        public System.Action onApplyDefaults;

        public ToggleButton backButton;
        public ToggleButton cancelChangesButton;
        public ToggleButton applyChangesButton;
        public ToggleButton applyDefaultsButton;
        public SettingsOptionView applyOptionGroup;

        public SettingsCategoryController[] categories { get; private set; }
        /// <summary>
        /// Reads categories[onIndex], so it only works between SetupView and ClearView; Update
        /// depends on it as well.
        /// </summary>
        public SettingsCategoryController currentCategory { get { return categories[onIndex]; } }

        [Header("Input")]
        [RewiredAction("VoRewired")]
        public int leftAction;
        [RewiredAction("VoRewired")]
        public int rightAction;
        [RewiredAction("VoRewired")]
        public int closeAction;

        public void SetupView(SettingsCategoryController[] categories)
        {
            this.categories = categories;

            for (int i = 0; i < categories.Length; i++)
            {
                // Copied into a local so each lambda keeps its own index instead of sharing the
                // loop variable.
                int index = i;
                // Assignment replaces any earlier handler on the header toggle, unlike the += used
                // for the four buttons below.
                categories[i].headerToggle.onConfirm = () => { onGotoCategory?.Invoke(index); };
            }

            backButton.onConfirm += () => onComplete?.Invoke();
            cancelChangesButton.onConfirm += () => onCancelChanges?.Invoke();
            applyChangesButton.onConfirm += () => onApplyChanges?.Invoke();
            applyDefaultsButton.onConfirm += () => onApplyDefaults?.Invoke();

            ShowCategory(0);
        }

        public void ClearView()
        {
            for (int i = 0; i < categories.Length; i++)
                categories[i].headerToggle.onConfirm = null;

            this.categories = null;

            backButton.onConfirm = null;
            cancelChangesButton.onConfirm = null;
            applyChangesButton.onConfirm = null;
            applyDefaultsButton.onConfirm = null;
        }

        int onIndex;

        void Update()
        {
            // Apply and cancel are only clickable while the shown category's state is dirty; a
            // category without a state leaves them as they were.
            if(currentCategory.categoryState != null)
            {
                applyChangesButton.interactable = currentCategory.categoryState.isDirty;
                cancelChangesButton.interactable = currentCategory.categoryState.isDirty;
            }

            var player = Rewired.ReInput.players.GetPlayer(0);

            if (player.GetButtonDown(leftAction))
            {
                // Only requests the move; onIndex changes when the owner responds by calling
                // ShowCategory. The early return handles at most one input per frame.
                onGotoCategory?.Invoke(VoHelp.WrapCount(onIndex - 1, categories.Length));
                return;
            }

            if (player.GetButtonDown(rightAction))
            {
                onGotoCategory?.Invoke(VoHelp.WrapCount(onIndex + 1, categories.Length));
                return;
            }


            if (player.GetButtonDown(closeAction))
            {
                // While any toggle group is focused or an alert is open, the close press is
                // consumed without closing the menu.
                if(!(ToggleButtonGroup.isAnythingFocused || AlertMenuController.isActive))
                    onComplete?.Invoke();
                return;
            }
        }

        public void ShowCategory(int gotoIndex)
        {
            // Clears focus first so that no option from the outgoing category stays focused.
            ToggleButtonGroup.LoseFocusAll();

            for (int i = 0; i < categories.Length; i++)
            {
                if(i != gotoIndex)
                    categories[i].Hide();
            }

            onIndex = gotoIndex;
            // Points the shared apply option's toggle at the incoming category's option group
            // before that category is shown.
            applyOptionGroup.groupToggle.group = categories[onIndex].view.optionGroup;
            categories[onIndex].Show();
        }
    }
}
