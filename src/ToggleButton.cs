/*
 * Extends the Unity toggle so that turning it on raises onConfirm and can mirror its state into an
 * Animator bool. In Button mode it drops back to off right after confirming, so it acts as a
 * one-shot press. Selection and deselection are tracked in isSelected and raised as events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

namespace Galnefen {
	public class ToggleButton : Toggle {
		public enum Behavior {
			Toggle,
			Button,
		}
		
		public string animatorBool = "ToggleOn";

		public Animator animator { get; private set; }
		public bool useAnimator => transition == Transition.Animation;

		public bool isSelected { get; private set; }

		public Action onConfirm;
		public Action onSelect;
		public Action onDeselect;

		public Behavior behavior;

		/// <summary>
		/// Frame in which the component was last enabled. A turn-on in that same frame does not
		/// raise onConfirm.
		/// </summary>
		private int enabledFrame;

		protected override void OnEnable () {
			base.OnEnable();

			if (Application.isPlaying) {
				enabledFrame = Time.frameCount;
				onValueChanged.AddListener(OnToggleChanged);

				if (useAnimator) {
					animator = GetComponent<Animator>();
					if (animator == null) {
						Debug.LogError(name + " is set to use an animator, but none is present!", this);
					} else {
						animator.SetBool(animatorBool, isOn);
					}
				}
			}
		}

		protected override void OnDisable () {
			base.OnDisable();

			if (Application.isPlaying) {
				onValueChanged.RemoveListener(OnToggleChanged);
			}
		}

		private void OnToggleChanged (bool toggleOn) {
			if (Application.isPlaying) {
				if (useAnimator && animator != null) {
					animator.SetBool(animatorBool, toggleOn);
				}

				if (toggleOn) {
					if (Time.frameCount != enabledFrame) {
						onConfirm?.Invoke();

						if (behavior == Behavior.Button) {
							// Setting isOn to false re-enters this handler, which clears the
							// animator bool and fires the normal trigger.
							isOn = false;
							return;
						}
					}
				} else if (useAnimator) {
					animator.SetTrigger(animationTriggers.normalTrigger);
				}
			}
		}

		public override void OnSelect (BaseEventData eventData) {
			base.OnSelect(eventData);
			isSelected = true;
			onSelect?.Invoke();
		}

		public override void OnDeselect (BaseEventData eventData) {
			base.OnDeselect(eventData);
			isSelected = false;
			onDeselect?.Invoke();
		}
    }
}
