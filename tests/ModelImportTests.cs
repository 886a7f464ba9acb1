/*
 * Imports an OBJ with two objects and checks that each one becomes a part placed at the mean of
 * its vertices. Its mesh is shifted so the vertices sum to zero, it has one material per submesh
 * and its collider shares the mesh.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using WorldBuilder.AssetManagment;
using Xunit;

namespace Tests
{
    public class ModelImportTests
    {
        [Fact]
        public void ImportsModelAsTreeOfCentredParts()
        {
            var obj = "o Left\nv 1 0 0\nv 3 0 0\nv 2 3 0\nf 1 2 3\n" +
                      "o Right\nv -4 0 1\nv -2 0 1\nv -3 0 4\nf 4 5 6\n";

            var model = new AssetImport().ImportModel(new MemoryStream(Encoding.ASCII.GetBytes(obj)), "parts.obj");

            var parts = model.GetComponentsInChildren<Transform>().Where(t => t.name is "Left" or "Right").ToDictionary(t => t.name);
            // Left's vertices sum to (6, 3, 0), so their mean is (2, 1, 0); the centre of their
            // bounds would be (2, 1.5, 0) instead.
            Assert.Equal(new Vector3(2, 1, 0), parts["Left"].position);
            Assert.Equal(new Vector3(-3, 0, 2), parts["Right"].position);
            foreach (var part in parts.Values)
            {
                var mesh = part.GetComponent<MeshFilter>().mesh;
                Assert.Equal(Vector3.zero, mesh.vertices.Aggregate(Vector3.zero, (sum, v) => sum + v));
                Assert.Equal(mesh.subMeshCount, part.GetComponent<MeshRenderer>().materials.Length);
                Assert.Same(mesh, part.GetComponent<MeshCollider>().sharedMesh);
            }
        }
    }
}
