/*
 * Part of a mesh: an index array and the Material paired with it.
 */
namespace WorldBuilderModelImport
{
    public class SubMesh
    {
        public int[] Indices;
        public Material Material;
    }
}
