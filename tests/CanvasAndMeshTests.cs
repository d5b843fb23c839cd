/*
 * Checks two pieces of UI geometry. The first is how the main menu canvas scale follows the screen
 * height, within bounds, multiplied by the shared RelativeCanvasScale factor. The second is how
 * MeshGenerator turns a 2D outline into a flat mesh, checked through triangle count, winding,
 * covered area, normals, UVs, colours and material. The mesh tests also cover reuse of an existing
 * generator and the warning given for an outline too short to fill.
 */
using System.Collections.Generic;
using System.Linq;
using Galnefen.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Galnefen.Tests.Session;

namespace Galnefen.Tests
{
    public class CanvasAndMeshTests
    {
        /// <summary>
        /// By the rows, height 1080 gives 0.625, 2160 and 2880 both give 1, and 480 gives 0.5, so
        /// the scale is clamped at both ends. 1440 gives 0.75, which the factor of 2 doubles to
        /// 1.5.
        /// </summary>
        [Theory]
        [InlineData(1920, 1080, 1f, 0.625f)]
        [InlineData(3840, 2160, 1f, 1f)]
        [InlineData(5120, 2880, 1f, 1f)]
        [InlineData(800, 480, 1f, 0.5f)]
        [InlineData(2560, 1440, 2f, 1.5f)]
        public void CanvasScaleFollowsTheScreenHeightBetweenItsBoundsTimesTheSharedFactor(int width, int height, float factor, float expected)
        {
            Scenes.Boot();
            Run($"screen {width} {height}");
            RelativeCanvasScale.scaleFactor = factor;
            Assert.Equal(expected, Named<CanvasScaler>("MainMenuCanvas").scaleFactor, 4);
        }

        /// <summary>
        /// This is the signed shoelace area of a triangle in x and y, which is negative when the
        /// three points run clockwise.
        /// </summary>
        static float Area(IList<Vector3> p, int a, int b, int c) =>
            ((p[b].x - p[a].x) * (p[c].y - p[a].y) - (p[b].y - p[a].y) * (p[c].x - p[a].x)) / 2f;

        /// <summary>
        /// The square covers 4 square units and the L-shape covers 3; the square row also shows
        /// that generating works on an inactive object.
        /// </summary>
        [Theory]
        [InlineData(false, 4f, true)]
        [InlineData(true, 3f, false)]
        public void OutlineBecomesAFlatMeshThatCoversItExactly(bool concave, float area, bool active)
        {
            Engine.Reset();
            var outline = concave
                ? new List<Vector2> { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) }
                : new List<Vector2> { new Vector2(0, 0), new Vector2(0, 2), new Vector2(2, 2), new Vector2(2, 0) };
            var go = Engine.AddToScene(new GameObject("Shape"));
            go.SetActive(active);
            var material = new Material();
            MeshGenerator generator = MeshGenerator.CreateGenerator(go, outline, material);
            generator.colorVertexes = true;
            generator.color = new Color(1f, 0f, 0f, 1f);
            Assert.True(generator.Generate());

            Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
            int[] t = mesh.triangles;
            // A fan or ear split of n points gives n - 2 triangles: 6 indices for the square and
            // 12 for the six-point L.
            Assert.Equal((outline.Count - 2) * 3, t.Length);
            var areas = Enumerable.Range(0, t.Length / 3).Select(i => Area(mesh.vertices, t[3 * i], t[3 * i + 1], t[3 * i + 2])).ToArray();
            // Every triangle comes out clockwise, and together their areas add up to the outline's
            // area.
            Assert.All(areas, a => Assert.True(a < 0f));
            Assert.Equal(area, -areas.Sum(), 4);
            Assert.All(mesh.normals, n => Assert.Equal(Vector3.back, n));
            // Here the first two UVs equal the outline points halved, so (0,0) maps to zero and
            // (2,0) or (0,2) maps to half of itself.
            Assert.Equal(new[] { Vector2.zero, outline[1] / 2f }, mesh.uv.Take(2));
            Assert.All(mesh.colors, c => Assert.Equal(new Color(1f, 0f, 0f, 1f), c));
            Assert.Same(material, go.GetComponent<MeshRenderer>().sharedMaterial);

            // Calling CreateGenerator again on the same object returns the existing component
            // instead of adding a second one.
            Assert.Same(generator, MeshGenerator.CreateGenerator(go, outline, material));
            Assert.Single(go.GetComponents<MeshGenerator>());
        }

        [Fact]
        public void OutlineOfFewerThanThreePointsWarnsAndClearsTheMesh()
        {
            Engine.Reset();
            var go = Engine.AddToScene(new GameObject("Shape"));
            MeshGenerator generator = MeshGenerator.CreateGenerator(go, new List<Vector2> { Vector2.zero, new Vector2(1, 1), new Vector2(1, 0) }, null);
            var warnings = new List<string>();
            // The listener is attached after CreateGenerator, so only the warning raised by
            // Generate is collected.
            Application.logMessageReceived += (text, stack, type) => warnings.Add(type + " " + text);
            // This drops the outline from three points to two, below the minimum needed for a
            // triangle.
            generator.outline.RemoveAt(0);

            Assert.False(generator.Generate());
            Assert.Null(go.GetComponent<MeshFilter>().sharedMesh);
            Assert.StartsWith("Warning Trying to build outline on Shape", Assert.Single(warnings));
        }
    }
}
