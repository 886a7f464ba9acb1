/*
 * Turns streams of file data into Unity assets, picking the loader from the file name's extension:
 * images become lists of texture frames, audio is written to a temporary file and read back with
 * UnityWebRequest, text and JSON materials are decoded from bytes, and 3D models are built through
 * AssimpNetImporter. The instance methods forward to static counterparts. Model import stores the
 * loaded model in a static field, builds a GameObject tree from its nodes with URP Lit materials,
 * and then Cleanup recenters mesh pivots, adds colliders and removes nodes whose names contain
 * "$AssimpFbx$". Cubemap import either projects an equirectangular HDR onto six faces or cuts the
 * faces out of a 4x3 cross layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Scripts.Serialization;
using Superla.RadianceHDR;
using UnityEngine;
using UnityEngine.Networking;
using WorldBuilderModelImport;
using WorldBuilderModelImport.AssimpNetImplementation;
using Material = UnityEngine.Material;
using Object = UnityEngine.Object;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;
using Vector4 = UnityEngine.Vector4;

namespace WorldBuilder.AssetManagment
{
    public partial class AssetImport : IAssetImporter
    {
        /// <summary>
        /// One importer instance is shared by every load and by all instances of this class.
        /// </summary>
        private static AssimpNetImporter m_AssimpNetImporter = new AssimpNetImporter();
        /// <summary>
        /// Holds the most recently loaded model; GenerateGameObject reads its Textures, so
        /// LoadModel must assign it before the tree is built.
        /// </summary>
        private static Model m_Model;

        public IEnumerator ImportAudioFromMemoryStream(MemoryStream ms, Action<AudioClip> callback, string filename)
        {
            // Only returns the enumerator; the caller has to run it as a coroutine before any work
            // happens or the callback fires.
            return ImportAudioFromMemoryStreamStatic(ms, callback, filename);
        }

        public List<TextureFrame> ImportImage(Stream stream, string path)
        {
            return ImportImageStatic(stream, path);
        }

        public string ImportVideoFileUrl(string path)
        {
            return ImportVideoFileUrlStatic(path);
        }

        public GameObject ImportModel(Stream stream, string path)
        {
            return ImportModelStatic(stream, path);
        }

        public string ImportText(Stream stream)
        {
            return ImportTextStatic(stream);
        }

        public static List<TextureFrame> ImportImageStatic(Stream stream, string path)
        {
            // The extension is uppercased and stripped of its dot, so "photo.Jpeg" matches "JPEG";
            // unlisted extensions and paths with no extension fall through to null.
            switch (Path.GetExtension(path).ToUpper().TrimStart('.'))
            {
                case "HDR":
                    return LoadHDRImage(stream);

                case "JPG":
                case "JPEG":
                case "PNG":
                    // JPG, JPEG and PNG share one path because Texture2D.LoadImage decodes all
                    // three.
                    return LoadImage(stream);

                case "WEBP":
                    return LoadWEBP(stream);
            }

            return null;
        }

        public static IEnumerator ImportAudioFromMemoryStreamStatic(MemoryStream ms, Action<AudioClip> callback, string filename)
        {
            // The extension test is case-insensitive and picks both the AudioType and the temp
            // file suffix; the Guid keeps concurrent imports from writing to the same file.
            string tempFilePath = "";
            AudioType audioType;
            if (filename.ToLower().EndsWith(".wav"))
            {
                tempFilePath = Path.Combine(Application.temporaryCachePath, "tempaudio" + Guid.NewGuid() + ".wav");
                audioType = AudioType.WAV;
            }
            else if (filename.ToLower().EndsWith(".mp3"))
            {
                tempFilePath = Path.Combine(Application.temporaryCachePath, "tempaudio" + Guid.NewGuid() + ".mp3");
                audioType = AudioType.MPEG;
            }
            else if (filename.ToLower().EndsWith(".ogg"))
            {
                tempFilePath = Path.Combine(Application.temporaryCachePath, "tempaudio" + Guid.NewGuid() + ".ogg");
                audioType = AudioType.OGGVORBIS;
            }
            else
            {
                // Unsupported formats still invoke the callback, with null, and end before any
                // file is written.
                Debug.LogError("Couldn't import audio file " + filename);
                callback.Invoke(null);
                yield break;
            }

            // MemoryStream.ToArray copies the whole buffer whatever the stream's Position is.
            File.WriteAllBytes(tempFilePath, ms.ToArray());
            string fileUrl = "file://" + tempFilePath;

            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(fileUrl, audioType))
            {
                // Suspends the coroutine until the request has finished.
                yield return www.SendWebRequest();

                // Only connection and protocol errors take the null path; any other result is
                // handed to GetContent.
                if (www.result is UnityWebRequest.Result.ConnectionError or UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogError(www.error);
                    callback.Invoke(null);
                }
                else
                {
                    callback.Invoke(DownloadHandlerAudioClip.GetContent(www));
                }
            }

            // Runs after the request is disposed, on both the success and the error path.
            File.Delete(tempFilePath);
        }


        public static string ImportVideoFileUrlStatic(string path)
        {
            // Returns the path unchanged; no data is read.
            return path;
        }

        public static GameObject ImportModelStatic(Stream stream, string path)
        {
            return LoadModel(stream, path);
        }

        public static string ImportTextStatic(Stream stream)
        {
            var bytes = GetBytesFromStream(stream);
            // Decodes with Encoding.Default, so the result depends on what that encoding is on the
            // running platform.
            return System.Text.Encoding.Default.GetString(bytes);
        }

        public Material ImportCubemapMaterial(Stream stream, string path)
        {
            var textureFrames = ImportImage(stream, path);
            // Null means ImportImage did not recognise the extension.
            if (textureFrames == null)
                return null;
            // Remove(0, 1) strips the dot; it cannot fail here because a non-null result means the
            // extension was one of the recognised ones.
            var extension = Path.GetExtension(path).ToUpper().Remove(0, 1 /* removes the dot */);
            
            if (extension == "HDR")
            {
                // HDR images are treated as equirectangular maps with faces half the image height,
                // for example a 2048x1024 image gives 512-pixel faces.
                return CreateCubemapMaterial(ConvertEquirectangularToCubemap(textureFrames[0].Texture,
                    textureFrames[0].Texture.height / 2));
            }

            // Any other recognised format is read as a horizontal cross of six faces.
            return CreateCubemapMaterial(ConvertCubemapTextureToCubemap(textureFrames[0].Texture));
        }

        public WBMaterial ImportMaterial(Stream stream, string path)
        {
            // The bytes are turned into a string by AssetFileHandler.DecodeString before they are
            // parsed as JSON.
            string jsonString = AssetFileHandler.DecodeString(GetBytesFromStream(stream));

            JsonSerializerSettings settings = new JsonSerializerSettings();

            // With TypeNameHandling.Auto, $type names are read only where the declared type
            // differs from the actual one; ProjectTypesBinder resolves those names to types.
            settings.TypeNameHandling = TypeNameHandling.Auto;
            settings.SerializationBinder = new ProjectTypesBinder();

            // These converters take over deserialization of WBMaterial, Material and Color values.
            settings.Converters.Add(new WBMaterialConverter());
            settings.Converters.Add(new MaterialConverter());
            settings.Converters.Add(new ColorConverter());

            return JsonConvert.DeserializeObject<WBMaterial>(jsonString, settings);
        }

        private static List<TextureFrame> LoadHDRImage(Stream dataStream)
        {
            RadianceHDRTexture hdrTexture = null;

            using (var ms = new MemoryStream())
            {
                // Copies from the stream's current position to its end; the decoder needs the full
                // byte array.
                dataStream.CopyTo(ms);
                hdrTexture = new RadianceHDRTexture(ms.ToArray());
            }

            List<TextureFrame> textureList = new List<TextureFrame>();
            TextureFrame textureFrame = new TextureFrame();
            textureFrame.Texture = hdrTexture.texture;
            // The HDR and PNG/JPEG loaders both build a single frame with TimeStampMS set to -1.
            textureFrame.TimeStampMS = -1;
            textureList.Add(textureFrame);

            return textureList;
        }

        private static List<TextureFrame> LoadImage(Stream stream)
        {
            var bytes = GetBytesFromStream(stream);
            var textureList = new List<TextureFrame>();
            textureList.Add(LoadPNGFromBytes(bytes));
            return textureList;
        }

        // Helper method to load an image from bytes
        private static TextureFrame LoadPNGFromBytes(byte[] bytes)
        {
            // The 1x1 size is a placeholder; LoadImage replaces the size and format with those of
            // the decoded image.
            var texture = new Texture2D(1, 1);
            texture.LoadImage(bytes);
            return new TextureFrame() { Texture = texture, TimeStampMS = -1 };
        }

        public static byte[] GetBytesFromStream(Stream stream)
        {
            // A MemoryStream returns its whole buffer, while other streams are copied only from
            // their current position onward.
            if (stream is MemoryStream memoryStream)
                return memoryStream.ToArray();

            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }

        private static List<TextureFrame> LoadWEBP(Stream stream)
        {
            // Reads the stream to bytes and leaves the decoding to LoadWEBPFromBytes.
            return LoadWEBPFromBytes(GetBytesFromStream(stream));
        }

        #region AssimpLoader

        private static GameObject LoadModel(Stream stream,string path, float scaleFactor = 1)
        {
            // Overwrites the shared m_Model, which the whole GenerateGameObject recursion then
            // reads.
            m_Model = m_AssimpNetImporter.LoadMesh3D(stream, path);

            // This is applied to compensate for the incoming transformation matrix of each nested child.
            float scaling = m_Model.ScaleFactor * scaleFactor * .01f;

            // With a model ScaleFactor of 100 and the default scaleFactor of 1, scaling is 100 * 1
            // * 0.01 = 1, so positions and vertices keep their values.
            GameObject obj = GenerateGameObject(m_Model.Node, null, scaling, m_Model.MeshCount == 1);
            // Cleanup runs only after the whole tree exists, because it works from world positions
            // and reparents nodes.
            Cleanup(obj.transform);
            return obj;
        }

        /// <summary>
        /// Creates one GameObject per node, depth first; the parent is set before the local
        /// transform is written, so local values are relative to that parent.
        /// </summary>
        private static GameObject GenerateGameObject(Node node, Transform parent, float scaling, bool singleObject)
        {
            var gameObject = new GameObject();
            gameObject.name = node.Name;
            gameObject.transform.parent = parent;

            Matrix4x4 matrix = ConvertToUnityMatrix4x4(node.Transform);

            // The scale is the length of each basis column, which takes rotation out of it.
            var lScale = new Vector3(matrix.GetColumn(0).magnitude, matrix.GetColumn(1).magnitude,
                matrix.GetColumn(2).magnitude);

            // If X cross Y does not point along Z, the basis is mirrored, and the mirror is
            // expressed as a negative X scale.
            if (Vector3.Cross(matrix.GetColumn(0), matrix.GetColumn(1)).normalized !=
                matrix.GetColumn(2).normalized)
                lScale.x *= -1;

            Vector3 lPosition = matrix.GetColumn(3);
            // Only the translation is scaled, with X and Z negated: (10, 5, 20) at scaling 0.01
            // becomes (-0.1, 0.05, -0.2).
            lPosition.x *= -scaling;
            lPosition.y *= scaling;
            lPosition.z *= -scaling;

            // The rotation uses column 2 as forward and column 1 as up; the X and Z Euler angles
            // are negated to match the sign flips on position.
            Vector3 lRot = Quaternion.LookRotation(matrix.GetColumn(2), matrix.GetColumn(1)).eulerAngles;
            lRot = new Vector3(-lRot.x, lRot.y, -lRot.z);

            gameObject.transform.localEulerAngles = lRot;
            gameObject.transform.localPosition = lPosition;
            gameObject.transform.localScale = lScale;


            // A node without a mesh stays an empty transform that only groups its children.
            if (node.Mesh != null)
            {
                var mesh = node.Mesh;

                // Vertices get the same scaling as node positions; normals and UVs are copied as
                // they are.
                Vector3[] vertices = mesh.Vertices.ToArray();
                for (int j = 0; j < vertices.Length; j++)
                {
                    vertices[j] = vertices[j] * scaling;
                }

                var unityMesh = new UnityEngine.Mesh();
                unityMesh.vertices = vertices;
                unityMesh.normals = mesh.Normals.ToArray();
                unityMesh.uv = mesh.UVs.ToArray();
                // The submesh count has to be set before SetIndices writes to submesh slot j.
                unityMesh.subMeshCount = mesh.SubMeshes.Count;

                var materials = new List<Material>();

                for (int j = 0; j < mesh.SubMeshes.Count; j++)
                {
                    var subMesh = mesh.SubMeshes[j];
                    // Recalculates bounds and uses base vertex 0, so indices refer directly into
                    // the shared vertex array.
                    unityMesh.SetIndices(subMesh.Indices, MeshTopology.Triangles, j, true, 0);
                    var modelMaterial = subMesh.Material;

                    // Each submesh gets its own new URP Lit material, so no two submeshes share
                    // one.
                    var material = new Material(
                        Shader.Find("Universal Render Pipeline/Lit"));

                    // Albedo alpha is not carried over; the three-argument Color has alpha 1.
                    material.SetColor("_BaseColor",
                        new Color(modelMaterial.AlbedoColor.x, modelMaterial.AlbedoColor.y,
                            modelMaterial.AlbedoColor.z));
                    material.SetFloat("_Smoothness", modelMaterial.Smoothness);
                    material.SetFloat("_Metallic", modelMaterial.Metalness);
                    material.SetFloat("_BumpScale", modelMaterial.NormalFactor);

                    // Each texture slot is filled only when the path is non-empty and the model's
                    // Textures map has that key; otherwise the slot keeps the shader default.
                    if (!String.IsNullOrEmpty(modelMaterial.AlbedoTexturePath) && m_Model.Textures.ContainsKey(modelMaterial.AlbedoTexturePath))
                        material.SetTexture("_BaseMap", m_Model.Textures[modelMaterial.AlbedoTexturePath]);
                    if (!String.IsNullOrEmpty(modelMaterial.MetallicTexturePath) && m_Model.Textures.ContainsKey(modelMaterial.MetallicTexturePath))
                        material.SetTexture("_MetallicGlossMap", m_Model.Textures[modelMaterial.MetallicTexturePath]);
                    if (!String.IsNullOrEmpty(modelMaterial.NormalTexturePath) && m_Model.Textures.ContainsKey(modelMaterial.NormalTexturePath))
                        material.SetTexture("_BumpMap", m_Model.Textures[modelMaterial.NormalTexturePath]);
                    if (!String.IsNullOrEmpty(modelMaterial.HeightTexturePath) && m_Model.Textures.ContainsKey(modelMaterial.HeightTexturePath))
                        material.SetTexture("_ParallaxMap", m_Model.Textures[modelMaterial.HeightTexturePath]);
                    if (!String.IsNullOrEmpty(modelMaterial.OcclusionTexturePath) && m_Model.Textures.ContainsKey(modelMaterial.OcclusionTexturePath))
                        material.SetTexture("_OcclusionMap", m_Model.Textures[modelMaterial.OcclusionTexturePath]);
                    if (!String.IsNullOrEmpty(modelMaterial.EmissionTexturePath) && m_Model.Textures.ContainsKey(modelMaterial.EmissionTexturePath))
                        material.SetTexture("_EmissionMap", m_Model.Textures[modelMaterial.EmissionTexturePath]);

                    materials.Add(material);
                }

                // The materials are in submesh order, so material j renders submesh j.
                gameObject.AddComponent<MeshRenderer>().materials = materials.ToArray();
                gameObject.AddComponent<MeshFilter>().mesh = unityMesh;
            }


            // Children are built under this object's transform; the recursion returns only the
            // root.
            foreach (var child in node.Children)
            {
                GenerateGameObject(child, gameObject.transform, scaling, false);
            }

            return gameObject;
        }

        /// <summary>
        /// Copies Assimp rows A to D straight into Unity rows 0 to 3 without transposing, so A4, B4
        /// and C4 land in column 3, which GenerateGameObject reads as translation.
        /// </summary>
        private static Matrix4x4 ConvertToUnityMatrix4x4(Assimp.Matrix4x4 matrixToConvert)
        {
            Matrix4x4 loadMatrix = new Matrix4x4();

            var firstRow = new Vector4(matrixToConvert.A1, matrixToConvert.A2, matrixToConvert.A3, matrixToConvert.A4);
            var secondRow = new Vector4(matrixToConvert.B1, matrixToConvert.B2, matrixToConvert.B3, matrixToConvert.B4);
            var thirdRow = new Vector4(matrixToConvert.C1, matrixToConvert.C2, matrixToConvert.C3, matrixToConvert.C4);
            var fourthRow = new Vector4(matrixToConvert.D1, matrixToConvert.D2, matrixToConvert.D3, matrixToConvert.D4);

            loadMatrix.SetRow(0, firstRow);
            loadMatrix.SetRow(1, secondRow);
            loadMatrix.SetRow(2, thirdRow);
            loadMatrix.SetRow(3, fourthRow);

            return loadMatrix;
        }

        public static void Cleanup(Transform node)
        {
            // Recenters this node's mesh before its children are visited, so their compensating
            // shift is made before they recenter themselves.
            CenterMeshPivot(node);

            // Iterates from the last child because cleaning a child that is a helper node appends
            // its own children to this node; going backward skips those already-cleaned additions,
            // and the destroyed helper stays in the list until the frame ends.
            for (int i = node.childCount - 1; i >= 0; --i)
            {
                Cleanup(node.GetChild(i));
            }

            // Does this object need to go?
            if (!node.name.Contains("$AssimpFbx$")) return;

            // Set parent as parent for all the child
            Transform parent = node.parent;
            // Each SetParent removes child 0 from this node, so the loop runs until all children
            // have moved.
            while (node.childCount > 0)
            {
                Transform child = node.GetChild(0);
                // The world pose is saved because SetParent with false keeps local values;
                // position and rotation are written back afterwards.
                Vector3 position = child.position;
                Quaternion rotation = child.rotation;
                Vector3 scale = child.lossyScale;

                child.SetParent(parent, false);

                child.position = position;
                child.rotation = rotation;
                // Local scale is world scale divided by the new parent's world scale per axis: a
                // child of world scale 2 under a parent of 0.5 gets 4.
                child.localScale =
                    new Vector3(scale.x / parent.lossyScale.x, scale.y / parent.lossyScale.y, scale.z / parent.lossyScale.z);
            }

            // Object.Destroy is deferred to the end of the frame, so the emptied node stays in the
            // hierarchy until then.
            Object.Destroy(node.gameObject);
        }

        /// <summary>
        /// Moves the pivot to the mean of the vertices without changing where the mesh appears; for
        /// vertices (0,0,0), (2,0,0), (2,2,0) and (0,2,0) the center is (1,1,0).
        /// </summary>
        private static void CenterMeshPivot(Transform obj)
        {
            var meshFilter = obj.GetComponent<MeshFilter>();
            if (meshFilter != null && meshFilter.mesh != null)
            {
                var unityMesh = meshFilter.mesh;
                var oldVertices = unityMesh.vertices;
                var center = Vector3.zero;

                for (int i = 0; i < oldVertices.Length; i++)
                {
                    center += oldVertices[i];
                }

                center /= oldVertices.Length;

                for (int i = 0; i < oldVertices.Length; i++)
                {
                    oldVertices[i] -= center;
                }

                unityMesh.vertices = oldVertices;
                unityMesh.RecalculateBounds();

                // The object moves to the world position of the old center, which cancels the
                // -center offset applied to the vertices.
                Vector3 globalPivot = obj.TransformPoint(center);
                obj.position = globalPivot;

                for (int i = 0; i < obj.childCount; i++)
                {
                    // Children are shifted back by the same world offset so they keep their world
                    // positions when the parent moves.
                    obj.GetChild(i).position += obj.TransformVector(-center);
                }

                // Every node with a mesh ends up with a MeshCollider that uses the recentered
                // mesh.
                var meshCollider = obj.GetComponent<MeshCollider>();
                if (meshCollider == null)
                {
                    meshCollider = obj.gameObject.AddComponent<MeshCollider>();
                }

                meshCollider.sharedMesh = unityMesh;
            }
        }
        #endregion

        #region cubeMap
        
        static Cubemap ConvertEquirectangularToCubemap(Texture2D equirectangularTexture, int cubemapSize)
        {
            // RGBAFloat keeps the HDR range, and no mipmaps are created.
            Cubemap cubemap = new Cubemap(cubemapSize, TextureFormat.RGBAFloat, false);

            // Casting 0 to 5 walks through the six CubemapFace values.
            for (int i = 0; i < 6; i++)
            {
                CubemapFace face = (CubemapFace)i;
                Color[] facePixels = GetCubeMapFacePixels(equirectangularTexture, face, cubemapSize);
                cubemap.SetPixels(facePixels, face);
            }

            cubemap.Apply();

            return cubemap;
        }
        
        static Color[] GetCubeMapFacePixels(Texture2D texture, CubemapFace face, int faceSize)
        {
            // Pixels are stored row-major, at index y * faceSize + x.
            Color[] pixels = new Color[faceSize * faceSize];

            // For each pixel in the face, calculate the direction in the cubemap and sample the equirectangular texture.
            for (int y = 0; y < faceSize; y++)
            {
                for (int x = 0; x < faceSize; x++)
                {
                    Vector3 direction = CubeMapFaceCoordinatesToDirection(face, x, y, faceSize);
                    Vector2 uv = DirectionToEquirectangularUV(direction);
                    // Bilinear sampling takes normalized UVs, so the face size need not match the
                    // source resolution.
                    Color pixel = texture.GetPixelBilinear(uv.x, uv.y);

                    int pixelIndex = y * faceSize + x;
                    pixels[pixelIndex] = pixel;
                }
            }

            return pixels;
        }
        
        static Vector3 CubeMapFaceCoordinatesToDirection(CubemapFace face, int x, int y, int faceSize)
        {
            // Maps pixel centers to the range -1 to 1: with faceSize 4, x = 0 gives 0.5 / 4 * 2 -
            // 1 = -0.75.
            float u = (x + 0.5f) / faceSize * 2.0f - 1.0f;
            float v = (y + 0.5f) / faceSize * 2.0f - 1.0f;

            // Each face fixes one axis at plus or minus 1, spreads u and v across the other two
            // with face-specific signs, and normalizes the result.
            switch (face)
            {
                case CubemapFace.PositiveX:
                    return new Vector3(1.0f, -v, -u).normalized;
                case CubemapFace.NegativeX:
                    return new Vector3(-1.0f, -v, u).normalized;
                case CubemapFace.PositiveY:
                    return new Vector3(u, 1.0f, v).normalized;
                case CubemapFace.NegativeY:
                    return new Vector3(u, -1.0f, -v).normalized;
                case CubemapFace.PositiveZ:
                    return new Vector3(u, -v, 1.0f).normalized;
                case CubemapFace.NegativeZ:
                    return new Vector3(-u, -v, -1.0f).normalized;
                default:
                    // Only reached for values outside the six faces, which the loop never passes.
                    return Vector3.zero;
            }
        }
        
        static Vector2 DirectionToEquirectangularUV(Vector3 dir)
        {
            // Longitude atan2(z, x) and latitude asin(y) are mapped to 0 to 1: direction (1,0,0)
            // gives (0.5, 0.5) and straight up gives v = 1.
            return new Vector2
            {
                x = Mathf.Atan2(dir.z, dir.x) / (2.0f * Mathf.PI) + 0.5f,
                y = Mathf.Asin(dir.y) / Mathf.PI + 0.5f
            };
        }

        Cubemap ConvertCubemapTextureToCubemap(Texture2D texture2D)
        {
            // The face size comes from a quarter of the width, so a 1024x768 cross gives 256-pixel
            // faces; ARGB32 keeps 8 bits per channel.
            Cubemap cubemap = new Cubemap(texture2D.width / 4, TextureFormat.ARGB32, false);

            for (int i = 0; i < 6; i++)
            {
                CubemapFace cubemapFace = (CubemapFace)i;

                int faceWidth = texture2D.width / 4;
                int faceHeight = texture2D.height / 3;

                // GetPixels counts y from the bottom row, so a rect at 2 * height reads the top
                // row of the cross.
                Rect faceRect = GetFaceRect(cubemapFace, faceWidth, faceHeight);

                Color[] facePixels = texture2D.GetPixels(Mathf.FloorToInt(faceRect.x), Mathf.FloorToInt(faceRect.y),
                    Mathf.FloorToInt(faceRect.width), Mathf.FloorToInt(faceRect.height));
                
                // The temporary texture exists only so the face can be flipped, and it is
                // destroyed right after its pixels are copied.
                Texture2D faceTexture = new Texture2D(faceWidth, faceHeight, TextureFormat.ARGB32, false);
                faceTexture.SetPixels(facePixels);
                faceTexture.Apply();
                
                // Reverses the row order before the pixels go into the cubemap face.
                FlipTextureVertically(faceTexture);
                cubemap.SetPixels(faceTexture.GetPixels(), cubemapFace);
                Object.DestroyImmediate(faceTexture);
            }

            cubemap.Apply();

            return cubemap;
        }
        
        Rect GetFaceRect(CubemapFace face, int width, int height)
        {
            // The middle row of the cross holds -X, +Z, +X and -Z from left to right, with +Y
            // above +Z and -Y below it.
            switch (face)
            {
                case CubemapFace.PositiveX:
                    return new Rect(2 * width, height, width, height);
			
                case CubemapFace.NegativeX:
                    return new Rect(0, height, width, height);
			
                case CubemapFace.PositiveY:
                    return new Rect(width, 2 * height, width, height);
			
                case CubemapFace.NegativeY:
                    return new Rect(width, 0, width, height);
			
                case CubemapFace.PositiveZ:
                    return new Rect(width, height, width, height);
			
                case CubemapFace.NegativeZ:
                    return new Rect(3 * width, height, width, height);
			
                default:
                    // Values outside the six faces throw rather than return an empty rect.
                    throw new ArgumentOutOfRangeException("face", string.Format("Invalid cubemap face: {0}",face));
            }
        }
        
        void FlipTextureVertically(Texture2D texture)
        {
            int width = texture.width;
            int height = texture.height;

            Color[] pixels = texture.GetPixels();
            Color[] flippedPixels = new Color[pixels.Length];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Output row y takes source row height - 1 - y; with height 4, row 0 receives
                    // row 3.
                    flippedPixels[x + y * width] = pixels[x + (height - y - 1) * width];
                }
            }

            texture.SetPixels(flippedPixels);
            texture.Apply();
        }
        
        Material CreateCubemapMaterial(Cubemap cubemap)
        {
            // The Skybox/Cubemap shader reads its cubemap from the _Tex property.
            Material material = new Material(Shader.Find("Skybox/Cubemap"));
            material.SetTexture("_Tex", cubemap);
            return material;
        }
        #endregion
    }
}
