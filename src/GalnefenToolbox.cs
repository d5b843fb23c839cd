/*
 * Single persistent root that creates the session's managers and lazily loads shared menus. Awake
 * keeps the first instance, destroys any other, and instantiates the error, platform, input and
 * settings managers from prefabs in that order, naming each and exposing it as a property. The
 * alert and settings menus load through Addressables on first request, are instantiated under this
 * object and cached, and player input is disabled while each load runs.
 */
using System.Threading.Tasks;
using UnityEngine;
using Galnefen.AssetManagement;

namespace Galnefen
{
    public class GalnefenToolbox : MonoBehaviour
    {
        public static GalnefenToolbox I;

        [Header("Managers")]
        public GalnefenInput inputManagerPrefab;
        public PlatformController platformManagerPrefab;
        public GameSettings settingsPrefab;
        public ErrorManager errorManagerPrefab;
        
        [Header("Menus")]
        public AssetReferenceAlertMenu alertMenuReference;
        private AlertMenuController alertMenu;
        public AssetReferenceSettingsMenu settingsMenuReference;
        private SettingsMenuController settingsMenu;
        
        public GalnefenInput input { get; private set; }
        public PlatformController platform { get; private set; }
        public GameSettings settings { get; private set; }
        public ErrorManager errorManager { get; private set; }

        protected virtual void Awake()
        {
            // Only a different existing instance triggers destruction, so Awake running again on
            // the same instance is harmless.
            if ((I != null) && (I != this))
            {
                Destroy(gameObject);
                return;
            }

            I = this;
            DontDestroyOnLoad(gameObject);
            // Created first, so its log hook is in place before the other managers wake inside
            // their Instantiate calls.
            errorManager = Instantiate(errorManagerPrefab);
            errorManager.name = "ErrorManager";
            platform = Instantiate(platformManagerPrefab);
            platform.name = "PlatformManager";
            input = Instantiate(inputManagerPrefab);
            input.name = "InputManager";
            settings = Instantiate(settingsPrefab);
            settings.name = "SettingsManager";
        }

        public async Task<AlertMenuController> GetAlertMenu()
        {
            // A destroyed menu compares equal to null under Unity's equality, so it is loaded and
            // instantiated again.
            if (alertMenu != null) return alertMenu;
            
            // Input is re-enabled once the asset arrives and before instantiating, so the new menu
            // receives input right away.
            GalnefenInput.I.AddDisableRequest();
            AlertMenuController loadedMenu = await alertMenuReference.LoadAssetAsync().Task;
            GalnefenInput.I.RemoveDisableRequest();
            alertMenu = Instantiate(loadedMenu, transform);
            return alertMenu;
        }
        
        public async Task<SettingsMenuController> GetSettingsMenu()
        {
            // Same load, instantiate and cache steps as GetAlertMenu, using the settings menu
            // reference.
            if (settingsMenu != null) return settingsMenu;
            
            GalnefenInput.I.AddDisableRequest();
            SettingsMenuController loadedMenu = await settingsMenuReference.LoadAssetAsync().Task;
            GalnefenInput.I.RemoveDisableRequest();
            settingsMenu = Instantiate(loadedMenu, transform);
            return settingsMenu;
        }
    }
}
