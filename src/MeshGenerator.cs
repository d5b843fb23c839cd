/*
 * Builds a flat mesh from a 2D outline and assigns it, together with a material, to the object's
 * MeshFilter and MeshRenderer, optionally painting every vertex one colour. Awake caches both
 * components and generates when generateOnAwake is set and the outline has at least three points;
 * this also runs in edit mode. CreateGenerator adds or reuses the component on a GameObject, sets
 * the outline and material, and generates at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Galnefen
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    [DisallowMultipleComponent()]
    
    [ExecuteInEditMode]
    public class MeshGenerator : MonoBehaviour
    {
        public List<Vector2> outline;
        public Material material;

        public bool colorVertexes = false;

        [ColorUsage(true, true)]
        [ShowIfBool("colorVertexes")]
        public Color color;

        public MeshFilter meshFilter { get; private set; }
        public MeshRenderer meshRenderer { get; private set; }

        public bool generateOnAwake = true;

        public bool isOutlineValid
        {
            get
            {
                return outline != null && outline.Count >= 3;
            }
        }

        void Awake()
        {
            // Generate uses these two properties, so it relies on Awake or CreateGenerator having
            // set them first.
            meshFilter = GetComponent<MeshFilter>();
            meshRenderer = GetComponent<MeshRenderer>();

            if (generateOnAwake && isOutlineValid)
                Generate();
        }

        [ContextMenu("Force Regenerate")]
        public bool Generate()
        {
            if(!isOutlineValid)
            {
                Debug.LogWarning($"Trying to build outline on {name}, but it has less than three points", this);
                // An invalid outline clears the existing mesh instead of leaving the old one in
                // place.
                meshFilter.sharedMesh = null;
                return false;
            }

            VoHelp2D.ShapeToMesh(outline, out var positions, out var normals, out var triangles, out var uv);

            // A new Mesh is created on each call and replaces the shared mesh.
            var mesh = new Mesh();
            mesh.vertices = positions;
            mesh.normals = normals;
            mesh.triangles = triangles;
            mesh.uv = uv;

            if(colorVertexes)
            {
                var colors = new Color[positions.Length];
                for (int i = 0; i < positions.Length; i++)
                {
                    colors[i] = this.color;
                }
                mesh.colors = colors;
            }

            mesh.RecalculateBounds();

            meshFilter.sharedMesh = mesh;
            meshRenderer.sharedMaterial = material;

            return true;
        }

        public static MeshGenerator CreateGenerator(GameObject gameObject, List<Vector2> path, Material material)
        {
            var meshGen = gameObject.GetComponent<MeshGenerator>();

            if(meshGen == null)
                meshGen = gameObject.AddComponent<MeshGenerator>();

            meshGen.outline = path;
            meshGen.material = material;
            // An inactive object has not run Awake, so the components are looked up here too.
            meshGen.meshFilter = gameObject.GetComponent<MeshFilter>();
            meshGen.meshRenderer = gameObject.GetComponent<MeshRenderer>();

            // The result is not checked: an outline with fewer than three points leaves a
            // generator with no mesh.
            meshGen.Generate();
            return meshGen;
        }
    }
}
