/*
 * Exercises OpenCloseView on a bare GameObject whose Animator carries a SignalAnimationComplete
 * behaviour. Engine.RunUntil steps frames until the returned task finishes, up to a frame limit.
 * The tests cover an animated open, instant switches, a call interrupted by the opposite call, and
 * calls made just before the object is deactivated.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galnefen.Tests
{
    public class OpenCloseViewTests
    {
        [Fact]
        public void OpenFinishesWhenTheAnimatorSignalsCompletion()
        {
            Engine.Reset();
            var go = new GameObject("View", typeof(Animator), typeof(OpenCloseView));
            // This behaviour is what must report the end of the animation for Open's task to
            // finish.
            go.GetComponent<Animator>().behaviours.Add(ScriptableObject.CreateInstance<SignalAnimationComplete>());
            Engine.AddToScene(go);
            var view = go.GetComponent<OpenCloseView>();

            var open = view.Open();
            Assert.True(view.isOpening);
            // 120 is the frame limit. RunUntil returns false if the task has not completed by
            // then.
            Assert.True(Engine.RunUntil(() => open.IsCompleted, 120));
            Assert.True(view.isOpen);
        }

        [Fact]
        public void InstantCallsSwitchAtOnceAndInterruptedCallsEndWithoutTheirState()
        {
            Engine.Reset();
            var go = new GameObject("View", typeof(Animator), typeof(OpenCloseView));
            var animator = go.GetComponent<Animator>();
            animator.behaviours.Add(ScriptableObject.CreateInstance<SignalAnimationComplete>());
            Engine.AddToScene(go);
            var view = go.GetComponent<OpenCloseView>();
            view.deactivateOnClose = true;

            view.OpenInstantly();
            Assert.True(view.isOpen);
            // An instant open drives the animator's ManualTime parameter straight to its end value
            // of 1.
            Assert.Equal(1f, animator.GetFloat("ManualTime"));

            // Close is interrupted by Open at once. Both tasks must still complete, and the later
            // call decides the final state.
            var open = view.Close();
            var close = view.Open();
            Assert.True(Engine.RunUntil(() => open.IsCompleted && close.IsCompleted, 120));
            Assert.True(view.isOpen);

            view.CloseInstantly();
            Assert.True(view.isClosed);
            // With deactivateOnClose set, an instant close also deactivates the object.
            Assert.False(go.activeSelf);

            view.deactivateOnClose = false;
            go.SetActive(true);
            var opening = view.Open();
            // The object is deactivated right after the call. The pending call must still finish
            // within 10 frames and leave the view in the requested state.
            go.SetActive(false);
            Assert.True(Engine.RunUntil(() => opening.IsCompleted, 10));
            Assert.True(view.isOpen);

            go.SetActive(true);
            var closing = view.Close();
            go.SetActive(false);
            Assert.True(Engine.RunUntil(() => closing.IsCompleted, 10));
            Assert.True(view.isClosed);
        }
    }
}
