/*
 * One node of an imported model's tree: name, Assimp transform, mesh and child nodes.
 */
using System.Collections.Generic;

namespace WorldBuilderModelImport
{
    public class Node
    {
        public string Name;
        public Assimp.Matrix4x4 Transform;
        public Mesh Mesh;
        public List<Node> Children = new List<Node>();
    }
}
