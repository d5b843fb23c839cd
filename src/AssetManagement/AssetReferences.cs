/*
 * Extends the Addressables AssetReference so that loading or instantiating a prefab returns a
 * component of type T instead of the GameObject. Each load or instantiate chains the GameObject
 * operation into GameObjectReady, which wraps the result of GetComponent<T> in a completed handle.
 * ReleaseInstance undoes both steps.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Galnefen.AssetManagement {
    public class AssetReferenceComponent<T> : AssetReference {
        public AssetReferenceComponent(string guid) : base(guid) { }

        /// <summary>
        /// The base instantiate yields a GameObject handle, and the chain maps it to T once it
        /// finishes.
        /// </summary>
        public AsyncOperationHandle<T> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null) {
            return Addressables.ResourceManager.CreateChainOperation(
                base.InstantiateAsync(position, rotation, parent),
                GameObjectReady);
        }

        public AsyncOperationHandle<T> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) {
            return Addressables.ResourceManager.CreateChainOperation(
                base.InstantiateAsync(parent, instantiateInWorldSpace),
                GameObjectReady);
        }

        public AsyncOperationHandle<T> LoadAssetAsync() {
            return Addressables.ResourceManager.CreateChainOperation(
                base.LoadAssetAsync<GameObject>(),
                GameObjectReady);
        }

        /// <summary>
        /// If the root object has no T, GetComponent returns null and the completed handle carries
        /// that null.
        /// </summary>
        private AsyncOperationHandle<T> GameObjectReady(AsyncOperationHandle<GameObject> arg) {
            var comp = arg.Result.GetComponent<T>();
            return Addressables.ResourceManager.CreateCompletedOperation(comp, string.Empty);
        }

        /// <summary>
        /// Only a GameObject that has a T on its root counts as a valid asset for this reference.
        /// </summary>
        public override bool ValidateAsset(UnityEngine.Object obj) {
            var go = obj as GameObject;
            return go != null && go.GetComponent<T>() != null;
        }

        /// <summary>
        /// Validation by path rejects every path.
        /// </summary>
        public override bool ValidateAsset(string path) {
            return false;
        }

        /// <summary>
        /// If the result is a Component, its GameObject instance is released through Addressables;
        /// the chained handle itself is then released in every case.
        /// </summary>
        public void ReleaseInstance(AsyncOperationHandle<T> op) {
            var component = op.Result as Component;
            if (component != null) {
                Addressables.ReleaseInstance(component.gameObject);
            }
            Addressables.Release(op);
        }
    }

    /// <summary>
    /// These subclasses fix T to a particular menu controller, so fields can use a non-generic
    /// type.
    /// </summary>
    [System.Serializable]
    public class AssetReferenceAlertMenu : AssetReferenceComponent<AlertMenuController> {
        public AssetReferenceAlertMenu(string guid) : base(guid) { }
    }

    [System.Serializable]
    public class AssetReferenceErrorMenu : AssetReferenceComponent<ErrorDisplayController> {
        public AssetReferenceErrorMenu(string guid) : base(guid) { }
    }

    [System.Serializable]
    public class AssetReferenceSettingsMenu : AssetReferenceComponent<SettingsMenuController> {
        public AssetReferenceSettingsMenu(string guid) : base(guid) { }
    }
}
