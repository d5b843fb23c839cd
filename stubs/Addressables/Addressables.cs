// Stand-in for Unity Addressables (not Addressables itself): assets are looked up by guid in a
// table the host fills, and each operation completes on the frame after it was asked for, as a
// load would.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID;

        public AssetReference(string guid) { m_AssetGUID = guid; }

        public string AssetGUID => m_AssetGUID;

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() =>
            Addressables.ResourceManager.Schedule(() => (TObject)(object)Addressables.Find(m_AssetGUID));

        public AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null) =>
            Addressables.ResourceManager.Schedule(() => Addressables.Track(Object.Instantiate(Addressables.FindGameObject(m_AssetGUID), position, rotation, parent)));

        /// <summary>
        /// instantiateInWorldSpace is ignored in this stub, unlike Addressables, which passes it on
        /// to Object.Instantiate so that the instance keeps its world position under the parent.
        /// </summary>
        public AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) =>
            Addressables.ResourceManager.Schedule(() => Addressables.Track(Object.Instantiate(Addressables.FindGameObject(m_AssetGUID), parent)));

        public virtual bool ValidateAsset(Object obj) => true;
        public virtual bool ValidateAsset(string path) => true;
    }

    public static class Addressables
    {
        /// <summary>The addressable assets the host ships, by guid.</summary>
        public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>Instances made through InstantiateAsync and not yet released.</summary>
        public static readonly List<GameObject> instances = new List<GameObject>();

        public static ResourceManager ResourceManager { get; } = new ResourceManager();

        public static bool ReleaseInstance(GameObject instance)
        {
            if (!instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }

        /// <summary>
        /// In this stub Release only sets a flag on the handle value passed in and frees nothing,
        /// unlike Addressables, whose Release lowers the asset's reference count and can unload it.
        /// </summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => handle.released = true;

        internal static Object Find(string guid) =>
            assets.TryGetValue(guid ?? "", out Object asset) ? asset : throw new InvalidKeyException(guid);

        internal static GameObject FindGameObject(string guid) => Find(guid) as GameObject ?? throw new InvalidKeyException(guid);

        internal static GameObject Track(GameObject instance) { instances.Add(instance); return instance; }

        internal static void CompletePending() => ResourceManager.CompletePending();

        internal static void Reset() { assets.Clear(); instances.Clear(); ResourceManager.Clear(); }
    }

    public class InvalidKeyException : Exception
    {
        public InvalidKeyException(string key) : base($"No Location found for Key={key}") { }
    }
}

namespace UnityEngine.ResourceManagement
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    public class ResourceManager
    {
        readonly List<System.Action> pending = new List<System.Action>();

        /// <summary>An operation whose work runs at the start of the next frame.</summary>
        internal AsyncOperationHandle<T> Schedule<T>(Func<T> work)
        {
            var handle = new AsyncOperationHandle<T>(new AsyncOperation<T>());
            pending.Add(() => handle.operation.Finish(work));
            return handle;
        }

        public AsyncOperationHandle<TObject> CreateChainOperation<TObject, TObjectDependency>(
            AsyncOperationHandle<TObjectDependency> dependentOp,
            Func<AsyncOperationHandle<TObjectDependency>, AsyncOperationHandle<TObject>> callback)
        {
            var chained = new AsyncOperationHandle<TObject>(new AsyncOperation<TObject>());
            dependentOp.operation.whenDone += () =>
            {
                if (dependentOp.operation.error != null) { chained.operation.Fail(dependentOp.operation.error); return; }
                AsyncOperationHandle<TObject> next = callback(dependentOp);
                next.operation.whenDone += () => chained.operation.Finish(() => next.Result, next.operation.error);
            };
            return chained;
        }

        public AsyncOperationHandle<TObject> CreateCompletedOperation<TObject>(TObject result, string errorMsg)
        {
            var handle = new AsyncOperationHandle<TObject>(new AsyncOperation<TObject>());
            handle.operation.Finish(() => result, string.IsNullOrEmpty(errorMsg) ? null : new Exception(errorMsg));
            return handle;
        }

        internal void CompletePending()
        {
            System.Action[] now = pending.ToArray();
            pending.Clear();
            foreach (System.Action finish in now) finish();
        }

        internal void Clear() => pending.Clear();
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class AsyncOperation<T>
    {
        internal readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        internal T result;
        internal Exception error;
        internal bool done;
        System.Action callbacks;

        /// <summary>Runs now if the operation is already done.</summary>
        internal event System.Action whenDone
        {
            add { if (done) value(); else callbacks += value; }
            remove { callbacks -= value; }
        }

        internal void Finish(Func<T> work, Exception failure = null)
        {
            if (failure == null)
            {
                try { result = work(); }
                catch (Exception e) { failure = e; }
            }
            if (failure != null) { Fail(failure); return; }
            done = true;
            source.SetResult(result);
            callbacks?.Invoke();
        }

        internal void Fail(Exception failure)
        {
            error = failure;
            done = true;
            Debug.LogException(failure);
            source.SetException(failure);
            callbacks?.Invoke();
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly AsyncOperation<TObject> operation;
        internal bool released;

        internal AsyncOperationHandle(AsyncOperation<TObject> operation) { this.operation = operation; released = false; }

        public TObject Result => operation.result;
        public bool IsDone => operation.done;
        public Task<TObject> Task => operation.source.Task;
    }
}
