// Stand-in for the Unity engine (not Unity itself): camera, meshes, canvas and animator. Nothing
// is drawn; the animator plays each state for stateLength seconds so state behaviours run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking along +z from its position; orthographicSize is half
    /// the screen height in world units.</summary>
    public class Camera : Behaviour
    {
        public static Camera main { get; set; }
        public float orthographicSize = 5f;

        float UnitsPerPixel => 2f * orthographicSize / Math.Max(1, Screen.height);

        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position
            + new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            return new Vector3(d.x / UnitsPerPixel + Screen.width / 2f, d.y / UnitsPerPixel + Screen.height / 2f, d.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class Material : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Vector3 boundsMin { get; private set; }
        public Vector3 boundsMax { get; private set; }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { boundsMin = boundsMax = Vector3.zero; return; }
            boundsMin = new Vector3(vertices.Min(v => v.x), vertices.Min(v => v.y), vertices.Min(v => v.z));
            boundsMax = new Vector3(vertices.Max(v => v.x), vertices.Max(v => v.y), vertices.Max(v => v.z));
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public class Canvas : Behaviour
    {
        /// <summary>Layout is set by the host, so there is nothing to recompute.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Each set of bool values is a state, and a trigger replays it. A changed state is
    /// entered on the next frame with normalizedTime starting at the "ManualTime" float, which then
    /// rises by deltaTime / stateLength each frame.</summary>
    public class Animator : Behaviour
    {
        /// <summary>The state behaviours the controller asset would hold; each animator plays its own copies.</summary>
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public float stateLength = 0.25f;

        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] readonly List<string> triggers = new List<string>();
        [NonSerialized] string state;
        [NonSerialized] AnimatorStateInfo info;
        [NonSerialized] bool ownCopies;

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetTrigger(string name) => triggers.Add(name);

        internal void Tick(float deltaTime)
        {
            if (!ownCopies)
            {
                behaviours = behaviours.Select(b => (StateMachineBehaviour)Cloner.CloneLoose(b)).ToList();
                ownCopies = true;
            }
            string next = string.Join(",", bools.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value));
            if (next != state || triggers.Count > 0)
            {
                if (state != null) foreach (var b in behaviours) b.OnStateExit(this, info, 0);
                triggers.Clear();
                state = next;
                info.normalizedTime = GetFloat("ManualTime");
                foreach (var b in behaviours) b.OnStateEnter(this, info, 0);
                return;
            }
            info.normalizedTime += deltaTime / stateLength;
            foreach (var b in behaviours) b.OnStateUpdate(this, info, 0);
        }
    }
}
