/*
 * Builds a BaseSettings reset to its defaults and installs it as the shared GameSettings state.
 */
using UnityEngine;

namespace Galnefen
{
	public class InitializeSettings : MonoBehaviour
	{
		private void Awake()
		{
	        BaseSettings defaultState = new BaseSettings();
	        defaultState.ResetToDefaults();
	        // Needs GameSettings.I already set, so the GameSettings object must have woken before
	        // this Awake runs.
	        GameSettings.I.state = defaultState;
		}
	}
}
