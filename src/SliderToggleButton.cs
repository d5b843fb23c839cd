/*
 * Drives a Unity slider with the left and right navigation buttons while the toggle is on, and
 * shows its value as a float, an int or one entry of a string list. Floats are stored in the
 * slider as scaled whole numbers, so every setting change goes through UpdateSlider, which resets
 * the range, rounds the value and rewrites the label and handle insets. Player input moves the
 * slider, and its change event re-runs UpdateSlider and then reports the value through onNewValue.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using TMPro;

namespace Galnefen {
	public class SliderToggleButton : ToggleButton {
		public enum SliderBehavior {
			Floats,
			Ints,
			Strings,
		}

		public string navScheme = "Default";

		public Action<float> onNewValue;

		public Slider slider;
		public TMP_Text labelField;
		public RectTransform handleSizeRect;
		public RectTransform handleContainer;

		[SerializeField] private SliderBehavior _sliderBehavior;
		[SerializeField, HideIfEnum("_sliderBehavior", "Strings")] private float _minValue;
		[SerializeField, HideIfEnum("_sliderBehavior", "Strings")] private float _maxValue;
		[SerializeField, ShowIfEnum("_sliderBehavior", "Floats")] private int _decimalPlaces = 2;
		[SerializeField] private string[] _options;

		private bool suppressEvents;
		/// <summary>
		/// Step added on each repeat pulse. It grows by one per pulse up to maxVelocity and drops
		/// back to 1 only when neither direction is held.
		/// </summary>
		private int velocity = 1;
		
		public SliderBehavior sliderBehavior {
			get => _sliderBehavior;
			set {
				_sliderBehavior = value;
				UpdateSlider();
			}
		}

		public float minValue {
			get => _minValue;
			set {
				_minValue = value;
				UpdateSlider();
			}
		}

		public float maxValue {
			get => _maxValue;
			set {
				_maxValue = value;
				UpdateSlider();
			}
		}

		public int decimalPlaces {
			get => _decimalPlaces;
			set {
				_decimalPlaces = value;
				UpdateSlider();
			}
		}

		public string[] options {
			get => _options;
			set {
				_options = value;
				UpdateSlider();
			}
		}

		/// <summary>
		/// In Floats mode the slider holds value times 10^decimalPlaces. With 2 places, a slider
		/// value of 150 reads as 1.5, and writing 1.257 stores 125. The setter writes slider.value
		/// outside the suppressEvents guard, so in play mode on an enabled button a changed value
		/// also reaches onNewValue.
		/// </summary>
		public float value {
			get {
				float floatValue = slider.value;

				if (sliderBehavior == SliderBehavior.Floats) {
					floatValue = GetRoundedFloatValue((int) floatValue);
				}

				return floatValue;
			}
			set {
				float sliderValue = value;

				if (sliderBehavior == SliderBehavior.Floats) {
					sliderValue = GetSliderIntValue(sliderValue);
				}

				slider.value = sliderValue;
				UpdateSlider();
			}
		}

		/// <summary>
		/// Caps the step at a twentieth of the slider's whole-number range, with a minimum of 1. A
		/// Floats slider from 0 to 1 with 2 decimals spans 0 to 100, so its step grows to 5.
		/// </summary>
		private int maxVelocity => Mathf.Max(1, (int) Mathf.Abs(slider.maxValue - slider.minValue) / 20);

		protected override void OnEnable () {
			base.OnEnable();

			UpdateSlider();

			if (Application.isPlaying) {
				slider.onValueChanged.AddListener(OnNewSliderValue);
			}
		}

		protected override void OnDisable () {
			base.OnDisable();

			if (Application.isPlaying) {
				slider.onValueChanged.RemoveListener(OnNewSliderValue);
			}
		}

		void Update () {
			if (!isOn) {
				return;
			}

			Player player = ReInput.players.GetPlayer(0);
			GalnefenInput.NavigationScheme nav = GalnefenInput.I.GetNavigation(navScheme);

			bool goingRight = player.GetButton(nav.right);
			bool goingLeft = player.GetButton(nav.left);
			bool rightPulse = player.GetButtonRepeating(nav.right);
			bool leftPulse = player.GetButtonRepeating(nav.left);

			if (leftPulse) {
				slider.value -= velocity;
				velocity = Mathf.Min(velocity + 1, maxVelocity);
			} else if (rightPulse) {
				slider.value += velocity;
				velocity = Mathf.Min(velocity + 1, maxVelocity);
			}

			if (!goingRight && !goingLeft) {
				velocity = 1;
			}
		}

		private void UpdateSlider () {
			// Writing slider.value below fires onValueChanged. The flag stops OnNewSliderValue
			// from re-entering this method or raising onNewValue for these internal writes.
			suppressEvents = true;

			switch(sliderBehavior) {
				case SliderBehavior.Floats:
				Debug.Assert(decimalPlaces >= 0, "Slider Toggle Button: Must have at least 0 decimal places!", this);

				float intMultiplier = Mathf.Pow(10f, decimalPlaces);
				slider.minValue = minValue * intMultiplier;
				slider.maxValue = maxValue * intMultiplier;
				slider.wholeNumbers = true;
				slider.value = value * intMultiplier;
				labelField.text = VoHelp.ShowDecimals(value, decimalPlaces);
				break;
				case SliderBehavior.Ints:
				slider.minValue = minValue;
				slider.maxValue = maxValue;
				slider.wholeNumbers = true;
				slider.value = value;
				labelField.text = ((int)value).ToString();
				break;
				case SliderBehavior.Strings:
				slider.minValue = 0;
				slider.maxValue = options.Length - 1;
				slider.wholeNumbers = true;
				slider.value = value;
				labelField.text = options[(int)value];
				break;
			}

			suppressEvents = false;

			// The handle is rebuilt first so its size matches the new label. The container is then
			// inset by half that width on each side, so a 40-unit handle gives offsets of 20 and
			// -20 and the whole handle stays within the track ends.
			LayoutRebuilder.ForceRebuildLayoutImmediate(handleSizeRect);
			float handleWidth = handleSizeRect.sizeDelta.x;
			handleContainer.offsetMin = new Vector2(handleWidth * 0.5f, handleContainer.offsetMin.y);
			handleContainer.offsetMax = new Vector2(-handleWidth * 0.5f, handleContainer.offsetMax.y);
		}

		// CAUTION: This can have imprecise results if passed/interpreted strangely
		private float GetRoundedFloatValue (int sliderValue) {
			float intMultiplier = Mathf.Pow(10f, decimalPlaces);
			return sliderValue / intMultiplier;
		}

		private int GetSliderIntValue (float floatValue) {
			float intMultiplier = Mathf.Pow(10f, decimalPlaces);
			return (int) (floatValue * intMultiplier);
		}

		private void OnNewSliderValue (float sliderValue) {
			if (suppressEvents) {
				return;
			}

			UpdateSlider();

			onNewValue?.Invoke(value);
		}
	}
}
