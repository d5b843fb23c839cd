/*
 * Inspector attributes that show or hide a serialized field depending on another field of the same
 * object. ShowIfBool shows the field while the named bool is true, ShowIfEnum shows it while the
 * named enum field holds one of the given value names, and HideIfEnum hides it while the named
 * enum field holds the given value name. They only carry their arguments; drawing is left to an
 * editor property drawer.
 */
using UnityEngine;

namespace Galnefen
{
    public class ShowIfBool : PropertyAttribute
    {
        public string boolName { get; private set; }

        public ShowIfBool(string boolName)
        {
            this.boolName = boolName;
        }
    }

    public class ShowIfEnum : PropertyAttribute
    {
        public string enumName { get; private set; }
        public string[] enumValues { get; private set; }

        public ShowIfEnum(string enumName, params string[] enumValues)
        {
            this.enumName = enumName;
            this.enumValues = enumValues;
        }
    }

    public class HideIfEnum : PropertyAttribute
    {
        public string enumName { get; private set; }
        public string enumValue { get; private set; }

        public HideIfEnum(string enumName, string enumValue)
        {
            this.enumName = enumName;
            this.enumValue = enumValue;
        }
    }
}
