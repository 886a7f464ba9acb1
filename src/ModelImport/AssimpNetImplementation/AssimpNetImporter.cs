using System;
using System.IO;

namespace WorldBuilderModelImport.AssimpNetImplementation
{
    public class AssimpNetImporter
    {
        public Model LoadMesh3D(Stream stream, string path)
        {
            throw new NotImplementedException("3D model import works");
        }
    }
}
