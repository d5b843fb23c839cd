/*
 * A settings category for display options. Setup seeds the category state from the live screen
 * size, display mode and UI scale. The view's resolution events write into that state and mark it
 * dirty, while UI scale changes take effect straight away. ApplyChanges applies a changed
 * resolution or display mode at once and asks the player to keep it, with a 15-second timeout; on
 * refusal or timeout it restores and reapplies the snapshot, and otherwise it falls through to the
 * base save.
 */
using System.Threading.Tasks;

namespace Galnefen
{
    public class GraphicsCategoryController : SettingsCategoryController
    {
        public GraphicsCategoryView graphicsView
        {
            get => view as GraphicsCategoryView;
        }

        public override void Setup()
        {
            categoryState.SetInt(graphicsView.resolutionWidthKey, UnityEngine.Screen.width);
            categoryState.SetInt(graphicsView.resolutionHeightKey, UnityEngine.Screen.height);
            categoryState.SetInt(graphicsView.displayModeKey, (int)PlatformState.GetDisplayMode(UnityEngine.Screen.fullScreenMode));
            categoryState.SetFloat(graphicsView.uiScaleKey, RelativeCanvasScale.scaleFactor);

            // Seeding from the live screen is not a player edit, so the dirty flag is cleared
            // before the base class pushes the state to the view.
            categoryState.isDirty = false;
            base.Setup();
        }

        protected virtual void OnEnable()
        {
            graphicsView.onSetUIScale += OnSetUIScale;
            graphicsView.onSetResolution += OnSetResolution;
        }

        protected virtual void OnDisable()
        {
            graphicsView.onSetUIScale -= OnSetUIScale;
            graphicsView.onSetResolution -= OnSetResolution;
        }

        protected override void ShowCurrentSettings()
        {
            base.ShowCurrentSettings();
            // Also rebuilds the resolution dropdown so its selection follows the state, for
            // example after a cancel.
            graphicsView.ShowSavedResolution();
        }

        public override async Task<bool> ApplyChanges()
        {
            if (PlatformState.canChangeResolution)
            {
                // Compare the current settings to the settings stored in the category's state
                var originalState = SerializableState.FromJson(savedState, savedType) as SettingsState;
                int originalWidth = originalState.GetInt(graphicsView.resolutionWidthKey);
                int originalHeight = originalState.GetInt(graphicsView.resolutionHeightKey);
                int originalDisplayMode = originalState.GetInt(graphicsView.displayModeKey);

                int newWidth = categoryState.GetInt(graphicsView.resolutionWidthKey);
                int newHeight = categoryState.GetInt(graphicsView.resolutionHeightKey);
                int newDisplayMode = categoryState.GetInt(graphicsView.displayModeKey);

                // If the resolution settings have changed, prompt for confirmation
                if (newDisplayMode != originalDisplayMode ||
                    newWidth != originalWidth ||
                    newHeight != originalHeight)
                {
                    // Applied before asking, so the player sees the new mode while deciding.
                    ApplyResolutionSettings();

                    if (!await (await GalnefenToolbox.I.GetAlertMenu()).PromptConfirmTimer("Display Change",
                        "Keep new display settings?", 15))
                    {
                        // Player cancelled.
                        CancelChanges();
                        // CancelChanges has swapped categoryState back to the snapshot, so this
                        // call reapplies the original resolution and mode, and the category stays
                        // unsaved.
                        ApplyResolutionSettings();
                        return false;
                    }
                }
            }

            return await base.ApplyChanges();
        }

        private void ApplyResolutionSettings()
        {
            var displayMode = (DisplayMode)categoryState.GetInt(graphicsView.displayModeKey);
            UnityEngine.Screen.SetResolution(categoryState.GetInt(graphicsView.resolutionWidthKey),
                categoryState.GetInt(graphicsView.resolutionHeightKey),
                PlatformState.GetFullScreenMode(displayMode));
        }

        private void OnSetResolution(int width, int height)
        {
            categoryState.SetInt(graphicsView.resolutionWidthKey, width);
            categoryState.SetInt(graphicsView.resolutionHeightKey, height);
            categoryState.isDirty = true;
        }

        private void OnSetUIScale(float value)
        {
            // Takes effect immediately and touches neither categoryState nor the dirty flag.
            RelativeCanvasScale.scaleFactor = value;
        }
    }
}
