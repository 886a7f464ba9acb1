using System.Collections.Generic;
using UnityEngine;

namespace WorldBuilderModelImport
{
    public class Mesh
    {
        public List<Vector3> Vertices = new List<Vector3>();
        public List<Vector3> Normals = new List<Vector3>();
        public List<Vector2> UVs = new List<Vector2>();
        public List<SubMesh> SubMeshes = new List<SubMesh>();
    }
}
