/*
 * Supplies the build version string from a ScriptableObject named BuildData in Resources; if that
 * asset is missing, it returns a fresh instance whose version tells editor runs apart from builds.
 */
using UnityEngine;

namespace Galnefen
{
    public class BuildData : ScriptableObject
    {
        public static BuildData I
        {
            get
            {
                // Loaded from Resources on every access; nothing is cached.
                var buildData = Resources.Load<BuildData>("BuildData");

                if (buildData == null)
                {
                    buildData = CreateInstance<BuildData>();

                    if (Application.isEditor)
                        buildData.buildVersion = "Running-In-Editor";
                    else
                        buildData.buildVersion = "Failed-To-Load-Version";
                }

                return buildData;
            }
        }

        public string buildVersion = "No-Assigned-Version";
    }
}
