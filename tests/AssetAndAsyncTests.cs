/*
 * Covers three areas: asset references, the async wait helpers and the platform binding calls. A
 * component reference loads the alert menu prefab, instantiates it under a parent or at a pose,
 * and releases instances again, with Addressables.instances checked after each step. The wait
 * helpers are run with one halting condition per test row, to check whether they succeed or fault.
 * The last tests read the log and check which messages HandleException and the binding calls
 * write.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Galnefen.AssetManagement;
using Galnefen.Example;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using static Galnefen.Tests.Session;

namespace Galnefen.Tests
{
    public class AssetAndAsyncTests
    {
        [Fact]
        public void ComponentReferenceLoadsInstantiatesBothWaysAndReleases()
        {
            Scenes.Boot();
            var reference = new AssetReferenceAlertMenu(Scenes.AlertMenuGuid);
            var prefab = (GameObject)Addressables.assets[Scenes.AlertMenuGuid];

            // Loading is asynchronous: the handle is not done when the call returns, only after
            // some engine frames have run.
            var load = reference.LoadAssetAsync();
            Assert.False(load.IsDone);
            Assert.True(Engine.RunUntil(() => load.IsDone, 5));
            // The loaded result is the component on the registered prefab itself, not on a copy.
            Assert.Same(prefab.GetComponent<AlertMenuController>(), load.Result);

            var parent = Engine.AddToScene(new GameObject("Parent")).transform;
            var underParent = reference.InstantiateAsync(parent);
            var placed = reference.InstantiateAsync(new Vector3(1, 2, 3), Quaternion.identity);
            Assert.True(Engine.RunUntil(() => underParent.IsDone && placed.IsDone, 5));
            Assert.Same(parent, underParent.Result.transform.parent);
            // Instantiating gives a new component distinct from the loaded prefab's, and each
            // InstantiateAsync adds one entry to Addressables.instances, hence the count of 2.
            Assert.NotSame(load.Result, underParent.Result);
            Assert.Equal(new Vector3(1, 2, 3), placed.Result.transform.position);
            Assert.Equal(2, Addressables.instances.Count);

            GameObject instance = underParent.Result.gameObject;
            reference.ReleaseInstance(underParent);
            // ReleaseInstance destroys the object, and the destroyed object then compares equal to
            // null; its entry leaves the instances list, so one is left.
            Assert.True(instance == null);
            Assert.Single(Addressables.instances);

            // Validation accepts the prefab carrying AlertMenuController and rejects both a plain
            // GameObject and a path string.
            Assert.True(reference.ValidateAsset(prefab));
            Assert.False(reference.ValidateAsset(new GameObject("Plain")));
            Assert.False(reference.ValidateAsset("Assets/AlertMenu.prefab"));
        }

        class Context : MonoBehaviour { }

        /// <summary>
        /// Each row changes exactly one thing after the first frame: it satisfies the condition,
        /// stops play, or disables the context component. Both waits must finish in every row, but
        /// they succeed only in the first row; otherwise they fault with AsyncHaltedException.
        /// </summary>
        [Theory]
        [InlineData(true, false, false)]
        [InlineData(false, true, false)]
        [InlineData(false, false, true)]
        public void WaitsHaltWhenPlayStopsOrTheContextIsDisabled(bool finish, bool stopPlay, bool disable)
        {
            Engine.Reset();
            var context = Engine.AddToScene(new GameObject("Context", typeof(Context))).GetComponent<Context>();
            bool ready = false;
            Task until = AsyncUtils.WaitUntil(() => ready, context);
            Task seconds = AsyncUtils.WaitForSeconds(0.05f, context);
            // One frame passes with both waits pending before the row's change is applied.
            Engine.Frame(1f / 60f);
            ready = finish;
            Application.isPlaying = !stopPlay;
            context.enabled = !disable;

            // At 1/60 s per frame, the 0.05 s wait needs about three frames to elapse when nothing
            // halts it.
            Assert.True(Engine.RunUntil(() => until.IsCompleted && seconds.IsCompleted, 60, 1f / 60f, 5));
            Assert.Equal(finish, until.IsCompletedSuccessfully);
            Assert.Equal(finish, seconds.IsCompletedSuccessfully);
            if (!finish) Assert.IsType<AsyncHaltedException>(until.Exception.InnerException);
        }

        [Fact]
        public void HandleExceptionLogsAllButHalts()
        {
            Engine.Reset();
            List<string> errors = Logs(LogType.Error);
            // A halt is swallowed without logging, while any other exception produces exactly one
            // error whose text contains its message.
            AsyncUtils.HandleException(new AsyncHaltedException());
            AsyncUtils.HandleException(new InvalidOperationException("Broken"));
            Assert.Contains("Broken", Assert.Single(errors));
        }

        /// <summary>
        /// On this platform each action call logs a warning of the form "&lt;name&gt; is not
        /// implemented on this platform.", in call order, and each query returns a fixed value.
        /// </summary>
        [Fact]
        public void BindingCallsWarnOrReturnTheirFixedValues()
        {
            Engine.Reset();
            List<string> warnings = Logs(LogType.Warning);
            GalnefenBinding.OpenAffiliate("http://example.com");
            GalnefenBinding.LeaveReview();
            GalnefenBinding.StartRecording();
            GalnefenBinding.StopRecording(new Rect(0, 0, 1, 1));
            GalnefenBinding.SetStatusBar(1);
            GalnefenBinding.ShowShareSheet("text", "image.png", 0, 0);
            Assert.Equal(new[] { "OpenAffiliate", "LeaveReview", "StartRecording", "StopRecording", "SetStatusBar", "ShowShareSheet" },
                warnings.ConvertAll(w => w.Replace(" is not implemented on this platform.", "")));
            Assert.Equal((false, true, ""), (GalnefenBinding.IsMusicPlaying(), GalnefenBinding.HasCameraPermission(), GalnefenBinding.GetCurrentLocaleData()));
        }
    }
}
