/*
 * Turns the first error, assert or exception logged in the session into an on-screen error menu.
 * Awake keeps the object across scene loads, starts loading the menu asset and hooks Unity's log
 * callback. Player input stays disabled until that load finishes, then the menu is created and
 * shown with the stack trace.
 */
using System.Threading.Tasks;
using UnityEngine;
using Galnefen.AssetManagement;

namespace Galnefen
{
    public class ErrorManager : MonoBehaviour
    {
        public AssetReferenceErrorMenu errorMenuReference;
        private Task<ErrorDisplayController> loadingErrorMenu;

        private bool errorOccurred = false;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject); 
            loadingErrorMenu = errorMenuReference.LoadAssetAsync().Task;
            Application.logMessageReceived += Log;
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= Log;
        }

        public async void Log(string logString, string stackTrace, LogType type)
        {
            if (errorOccurred)
            { return; }

            //Trigger if type is exception, assert or error
            if ((type == LogType.Assert) || (type == LogType.Error) || (type == LogType.Exception))
            {
                // Set before the await, so logs arriving during the load never queue a second
                // menu.
                errorOccurred = true;
                GalnefenInput.I.AddDisableRequest();
                await loadingErrorMenu;
                GalnefenInput.I.RemoveDisableRequest();
                ErrorDisplayController menuInstance = Instantiate(loadingErrorMenu.Result);
                // Only the first line becomes the banner: "Boom\nat Foo()" shows "Boom".
                string bannerString = logString.Split('\n')[0];
                menuInstance.ShowError(bannerString, stackTrace);
            }
        }
    }
}
