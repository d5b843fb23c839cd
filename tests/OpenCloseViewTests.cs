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
            go.GetComponent<Animator>().behaviours.Add(ScriptableObject.CreateInstance<SignalAnimationComplete>());
            Engine.AddToScene(go);
            var view = go.GetComponent<OpenCloseView>();

            var open = view.Open();
            Assert.True(view.isOpening);
            Assert.True(Engine.RunUntil(() => open.IsCompleted, 120));
            Assert.True(view.isOpen);
        }
    }
}
