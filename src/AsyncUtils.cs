/*
 * Task-based wait helpers that stop an async chain by throwing AsyncHaltedException once play mode
 * has ended or the optional context behaviour is no longer active and enabled. HandleException
 * ignores that exception type and logs any other.
 */
using System;
using UnityEngine;
using System.Threading.Tasks;

namespace Galnefen
{
    public class AsyncUtils
    {
        public static async Task WaitForSeconds(float seconds, MonoBehaviour context = null)
        {
            // The play-mode and context checks happen only after the full delay, not during it.
            await Task.Delay(TimeSpan.FromSeconds(seconds));

            if (!Application.isPlaying)
                throw new AsyncHaltedException();

            if(context != null)
                if (!context.isActiveAndEnabled)
                    throw new AsyncHaltedException();
        }

        public static async Task WaitUntil(Func<bool> condition, MonoBehaviour context = null)
        {
            // A condition that is already true returns at once, without checking play mode or the
            // context.
            while(condition() == false)
            {
                await Task.Yield();

                if (!Application.isPlaying)
                    throw new AsyncHaltedException();

                if (context != null)
                    if (!context.isActiveAndEnabled)
                        throw new AsyncHaltedException();
            }
        }

        public static void HandleException(Exception e)
        {
            if (e is AsyncHaltedException) return;
            Debug.LogError(e);
        }
    }

    public class AsyncHaltedException : Exception
    {

    }
}
