/*
 * Keeps one session-wide GameSettings in I, destroying later copies, and holds the current
 * settings state.
 */
using UnityEngine;
using Galnefen.AssetManagement;

namespace Galnefen
{
	public class GameSettings : MonoBehaviour
	{
		public static GameSettings I;
		public SettingsState state { get; set; }

		private void Awake()
		{
			if (I != null)
			{
				Destroy(gameObject);
				return;
			}
			I = this;
            DontDestroyOnLoad(gameObject);
		}
	}
}
