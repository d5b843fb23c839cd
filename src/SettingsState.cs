/*
 * Base for settings groups that can be serialized and reset to defaults.
 */
using System.Runtime.CompilerServices;

namespace Galnefen
{
    public abstract class SettingsState : SerializableState
    {
        public abstract void ResetToDefaults();
    }
}
