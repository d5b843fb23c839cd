/*
 * Stands in for native platform features with static calls that each either log a warning naming
 * the missing feature or return a fixed value.
 */
using UnityEngine;

namespace Galnefen
{
    public class GalnefenBinding
    {
        public static void OpenAffiliate(string url)
        {
            Debug.LogWarning("OpenAffiliate is not implemented on this platform.");
        }

        public static bool IsMusicPlaying()
        {
            // Always returns false, whatever audio is playing.
            return false;
        }

        public static void LeaveReview()
        {
            Debug.LogWarning("LeaveReview is not implemented on this platform.");
        }

        public static void StartRecording()
        {
            Debug.LogWarning("StartRecording is not implemented on this platform.");
        }

        public static void StopRecording(Rect buttonRect)
        {
            Debug.LogWarning("StopRecording is not implemented on this platform.");
        }

        public static void SetStatusBar(int state)
        {
            Debug.LogWarning("SetStatusBar is not implemented on this platform.");
        }

        public static void ShowShareSheet(string text, string imagePath, float x, float y)
        {
            Debug.LogWarning("ShowShareSheet is not implemented on this platform.");
        }

        public static bool HasCameraPermission()
        {
            // Reports permission as granted without performing any check.
            return true;
        }

        public static string GetCurrentLocaleData()
        {
            // Returns an empty string rather than null, so callers get no locale data.
            return string.Empty;
        }
    }
}
