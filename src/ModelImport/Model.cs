using System.Collections.Generic;
using UnityEngine;

namespace WorldBuilderModelImport
{
    public class Model
    {
        public Node Node;
        public int MeshCount;

        // centimetres per unit of the file
        public float ScaleFactor = 100;

        // embedded textures by the path that the materials use ("*0", "*1", ...)
        public Dictionary<string, Texture2D> Textures = new Dictionary<string, Texture2D>();
    }
}
