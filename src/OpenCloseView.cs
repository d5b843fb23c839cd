/*
 * A view whose opening and closing play through an Animator. Open and Close set the "Open" bool,
 * then wait until Signal_OnAnimationComplete is called or another call changes the state; only
 * then is the view marked Open or Closed. The instant variants set the same bool, set ManualTime
 * to 1 instead of 0, and switch state at once. Subclasses hook the four OnOpen and OnClose
 * methods, which run on every open or close attempt, including interrupted ones.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Galnefen
{
    [RequireComponent(typeof(Animator))]
    public class OpenCloseView : MonoBehaviour
    {
        public enum ViewState
        {
            None,
            Opening,
            Open,
            Closing,
            Closed
        }

        /// <summary>
        /// Lets Open and OpenInstantly activate the GameObject without OnEnable snapping its state.
        /// </summary>
        public bool activateOnOpen;
        /// <summary>
        /// Deactivates the GameObject on CloseInstantly, or when Close ends with the completion
        /// signal rather than being interrupted.
        /// </summary>
        public bool deactivateOnClose;

        /// <summary>
        /// Starts as None, which OnEnable leaves alone.
        /// </summary>
        public ViewState viewState { get; private set; }
        public Animator animator { get; private set; } = null;

        public bool isOpening { get => viewState == ViewState.Opening; }
        public bool isClosing { get => viewState == ViewState.Closing; }
        public bool isAnimating { get => isOpening || isClosing; }

        public bool isOpen { get => viewState == ViewState.Open; }
        public bool isClosed { get => viewState == ViewState.Closed; }

        private bool receivedSignal = false;
        /// <summary>
        /// Set around the SetActive calls in Open and OpenInstantly so that OnEnable does not
        /// replay the current state.
        /// </summary>
        private bool skipEnableActions;

        protected virtual void Awake()
        {
            animator = GetComponent<Animator>();
        }

        protected virtual void OnEnable()
        {
            // Re-enabling an Open or Closed view reapplies its finished pose through the instant
            // methods. With deactivateOnClose set, a Closed view switches itself straight back
            // off.
            if (skipEnableActions) { return; }
            switch (viewState)
            {
                case ViewState.Open:
                    OpenInstantly();
                    break;
                case ViewState.Closed:
                    CloseInstantly();
                    break;
            }
        }

        protected virtual void OnDisable()
        {
            switch (viewState)
            {
                case ViewState.Opening:
                    viewState = ViewState.Open;
                    break;
                case ViewState.Closing:
                    viewState = ViewState.Closed;
                    break;
            }
        }

        public async Task Open()
        {
            if (isOpen) { return; }
            OnOpenStart();

            if (activateOnOpen)
            {
                skipEnableActions = true;
                gameObject.SetActive(true);
                skipEnableActions = false;
            }

            viewState = ViewState.Opening;
            animator.SetBool("Open", true);
            animator.SetFloat("ManualTime", 0);
            // Cleared just before the wait, so a signal left over from an earlier animation cannot
            // end it.
            receivedSignal = false;

            try
            {
                // Ends early when a Close call moves the state away from Opening; the view is then
                // not marked Open.
                await AsyncUtils.WaitUntil(() => receivedSignal || !isOpening);
            }
            catch (Exception ex)
            {
                AsyncUtils.HandleException(ex);
            }

            if (isOpening && receivedSignal)
            {
                viewState = ViewState.Open;
            }

            OnOpenFinish();
        }

        public async Task Close()
        {
            if (isClosed) { return; }
            OnCloseStart();

            viewState = ViewState.Closing;
            animator.SetBool("Open", false);
            animator.SetFloat("ManualTime", 0);
            receivedSignal = false;

            try
            {
                await AsyncUtils.WaitUntil(() => receivedSignal || !isClosing);
            }
            catch (Exception ex)
            {
                AsyncUtils.HandleException(ex);
            }

            if (isClosing && receivedSignal)
            {
                viewState = ViewState.Closed;
                if (deactivateOnClose)
                {
                    gameObject.SetActive(false);
                }
            }

            OnCloseFinish();
        }

        public void OpenInstantly()
        {
            OnOpenStart();

            animator.SetBool("Open", true);
            animator.SetFloat("ManualTime", 1);
            viewState = ViewState.Open;

            if (activateOnOpen)
            {
                skipEnableActions = true;
                gameObject.SetActive(true);
                skipEnableActions = false;
            }

            OnOpenFinish();
        }

        public void CloseInstantly()
        {
            OnCloseStart();

            animator.SetBool("Open", false);
            animator.SetFloat("ManualTime", 1);
            viewState = ViewState.Closed;

            if (deactivateOnClose)
            {
                gameObject.SetActive(false);
            }

            OnCloseFinish();
        }

        public virtual void OnOpenStart() { }
        public virtual void OnOpenFinish() { }
        public virtual void OnCloseStart() { }
        public virtual void OnCloseFinish() { }

        public void Signal_OnAnimationComplete()
        {
            receivedSignal = true;
        }
    }
}
