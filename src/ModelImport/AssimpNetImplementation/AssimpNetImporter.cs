using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Assimp;
using UnityEngine;

namespace WorldBuilderModelImport.AssimpNetImplementation
{
    // Reads any file that Assimp reads into a Model.
    public class AssimpNetImporter
    {
        static AssimpNetImporter()
        {
            // AssimpNet asks for "libdl.so", which glibc no longer ships under that name.
            NativeLibrary.SetDllImportResolver(typeof(AssimpContext).Assembly, (name, assembly, path) =>
                name == "libdl.so" ? NativeLibrary.Load("libdl.so.2") : IntPtr.Zero);
        }

        public Model LoadMesh3D(Stream stream, string path)
        {
            using var context = new AssimpContext();
            var scene = context.ImportFileFromStream(stream, PostProcessSteps.Triangulate | PostProcessSteps.GenerateNormals,
                Path.GetExtension(path).TrimStart('.'));

            var model = new Model { MeshCount = scene.MeshCount };
            if (scene.RootNode.Metadata.TryGetValue("UnitScaleFactor", out var unitScaleFactor))
                model.ScaleFactor = Convert.ToSingle(unitScaleFactor.Data);

            for (int i = 0; i < scene.TextureCount; i++)
            {
                if (!scene.Textures[i].IsCompressed)
                    continue;
                var texture = new Texture2D(1, 1);
                texture.LoadImage(scene.Textures[i].CompressedData);
                model.Textures["*" + i] = texture;
            }

            model.Node = LoadNode(scene, scene.RootNode);
            return model;
        }

        private static Node LoadNode(Scene scene, Assimp.Node assimpNode)
        {
            var node = new Node { Name = assimpNode.Name, Transform = assimpNode.Transform };

            if (assimpNode.HasMeshes)
            {
                // the node's meshes become one mesh with one sub-mesh each
                node.Mesh = new Mesh();
                foreach (var assimpMesh in assimpNode.MeshIndices.Select(index => scene.Meshes[index]))
                {
                    int offset = node.Mesh.Vertices.Count;
                    node.Mesh.Vertices.AddRange(assimpMesh.Vertices.Select(ToVector3));
                    node.Mesh.Normals.AddRange(assimpMesh.HasNormals
                        ? assimpMesh.Normals.Select(ToVector3)
                        : Enumerable.Repeat(Vector3.zero, assimpMesh.VertexCount));
                    node.Mesh.UVs.AddRange(assimpMesh.HasTextureCoords(0)
                        ? assimpMesh.TextureCoordinateChannels[0].Select(uv => new Vector2(uv.X, uv.Y))
                        : Enumerable.Repeat(new Vector2(0, 0), assimpMesh.VertexCount));
                    node.Mesh.SubMeshes.Add(new SubMesh
                    {
                        Indices = assimpMesh.GetIndices().Select(index => index + offset).ToArray(),
                        Material = LoadMaterial(scene.Materials[assimpMesh.MaterialIndex])
                    });
                }
            }

            foreach (var child in assimpNode.Children)
                node.Children.Add(LoadNode(scene, child));

            return node;
        }

        private static Material LoadMaterial(Assimp.Material assimpMaterial)
        {
            var color = assimpMaterial.HasColorDiffuse ? assimpMaterial.ColorDiffuse : new Color4D(1, 1, 1, 1);
            return new Material
            {
                AlbedoColor = new Vector4(color.R, color.G, color.B, color.A),
                // shininess is a Phong exponent of up to 1000
                Smoothness = Math.Clamp(assimpMaterial.Shininess / 1000f, 0, 1),
                Metalness = Math.Clamp(assimpMaterial.Reflectivity, 0, 1),
                NormalFactor = assimpMaterial.HasBumpScaling ? Math.Clamp(assimpMaterial.BumpScaling, 0, 1) : 1,
                AlbedoTexturePath = TexturePath(assimpMaterial, TextureType.Diffuse),
                MetallicTexturePath = TexturePath(assimpMaterial, TextureType.Specular),
                NormalTexturePath = TexturePath(assimpMaterial, TextureType.Normals),
                HeightTexturePath = TexturePath(assimpMaterial, TextureType.Height),
                OcclusionTexturePath = TexturePath(assimpMaterial, TextureType.Lightmap),
                EmissionTexturePath = TexturePath(assimpMaterial, TextureType.Emissive)
            };
        }

        private static string TexturePath(Assimp.Material assimpMaterial, TextureType type)
        {
            return assimpMaterial.GetMaterialTexture(type, 0, out var slot) ? slot.FilePath : null;
        }

        private static Vector3 ToVector3(Vector3D vector)
        {
            return new Vector3(vector.X, vector.Y, vector.Z);
        }
    }
}
