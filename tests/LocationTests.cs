/*
 * Round-trips a location through save and load in a temporary directory. The constructor clears
 * the scene and writes a local asset library of two zipped packages, a one-triangle OBJ model and
 * a PNG skybox, each with a MetaData.json. It then registers the library with
 * AssetDatabase.Instance. SaveLocation builds a House with a child Door, lets LocationSerializer
 * write its files and zips them with LocationData.json and a logic file. Load clears the scene,
 * adds Sun and StartPoint objects and runs DeserializeLocationProcess on the engine loop until it
 * finishes, and AssertLoaded checks what was rebuilt. Dispose deletes the directory.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using SkiaSharp;
using UnityEngine;
using WorldBuilder.AssetManagment;
using WorldBuilder.Core;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class LocationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own directory and its
        /// own pair of asset ids.
        /// </summary>
        private readonly string m_Directory = Directory.CreateTempSubdirectory("location-test-").FullName;
        private readonly Guid m_BoxId = Guid.NewGuid(), m_SkyId = Guid.NewGuid();

        public LocationTests()
        {
            // The scene is static and shared between tests, so objects left by an earlier test are
            // removed first.
            ClearScene();

            // a local asset library with a model and a skybox
            var library = Directory.CreateDirectory(Path.Combine(m_Directory, "library")).FullName;
            WritePackage(Path.Combine(library, "box.zip"), m_BoxId, AssetTypes.Object, "box.obj",
                Encoding.ASCII.GetBytes("o Box\nv 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n"));
            // A 4-by-3 image has the proportions of the cross layout that AssetImportTests reads
            // as a cubemap, so each face here would be one pixel.
            WritePackage(Path.Combine(library, "sky.zip"), m_SkyId, AssetTypes.Skybox, "sky.png",
                AssetImportTests.Png(4, 3, (x, y) => SKColors.Teal).ToArray());
            AssetDatabase.Instance.AddProvider(new LocalAssetsProvider(library));
        }

        public void Dispose()
        {
            Directory.Delete(m_Directory, true);
        }

        private static void ClearScene()
        {
            foreach (var transform in Object.FindObjectsOfType<Transform>())
                Object.DestroyImmediate(transform.gameObject);
        }

        private static void WritePackage(string path, Guid id, AssetTypes type, string contentName, byte[] content)
        {
            using var zipArchive = ZipFile.Open(path, ZipArchiveMode.Create);
            // The writer is disposed before the next entry is created, because a ZipArchive in
            // Create mode writes only one entry at a time.
            using (var writer = new StreamWriter(zipArchive.CreateEntry("MetaData.json").Open()))
                writer.Write(JsonConvert.SerializeObject(new AssetMetaData { Id = id, AssetType = type }));
            using (var stream = zipArchive.CreateEntry(contentName).Open())
                stream.Write(content);
        }

        /// <summary>
        /// SetParent with false leaves the local values set after it exactly as given. Identifier
        /// is the lower-cased name, so the saved file shows which of the two each field takes.
        /// </summary>
        private static ObjectIdentifierData AddObject(string name, Transform parent, Vector3 position, Vector3 euler, Vector3 scale)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent, false);
            gameObject.transform.localPosition = position;
            gameObject.transform.localEulerAngles = euler;
            gameObject.transform.localScale = scale;
            var identifier = gameObject.AddComponent<ObjectIdentifierData>();
            identifier.Identifier = name.ToLower();
            return identifier;
        }

        // Saves a house with a door on it, and zips the files into a location archive.
        private string SaveLocation(LocationData locationData)
        {
            var house = AddObject("House", null, new Vector3(1, 2, 3), new Vector3(0, 90, 0), new Vector3(2, 2, 2));
            house.gameObject.AddComponent<VisualObjectData>().AssetGuid = m_BoxId.ToString();
            AddObject("Door", house.transform, new Vector3(0, 1, 0), new Vector3(10, 20, 30), Vector3.one);
            // ??= keeps a skybox id the caller has already set, which the test with an unknown
            // skybox needs.
            locationData.SkyboxAssetId ??= m_SkyId.ToString();
            locationData.SunData.Rotation = new Vector3(50, 30, 0);

            var files = new[] { locationData.LocationFile, locationData.AssetExportListFile, locationData.AssetArchiveFile }
                .Select(name => Path.Combine(m_Directory, name)).ToArray();
            // The serializer is an enumerator, drained synchronously here. The three paths are the
            // location file, the asset export list and the asset archive.
            var save = LocationSerializer.Instance.SerializeLocation(locationData, files[0], files[1], true, files[2]);
            while (save.MoveNext())
            {
            }

            var archivePath = Path.Combine(m_Directory, "Harbour.zip");
            File.WriteAllText(Path.Combine(m_Directory, "LocationData.json"), JsonConvert.SerializeObject(locationData, new Scripts.Serialization.Vector3Converter()));
            File.WriteAllText(Path.Combine(m_Directory, locationData.LocationLogicFile), "{ \"Nodes\": [] }");
            using var zipArchive = ZipFile.Open(archivePath, ZipArchiveMode.Create);
            // Entries are stored by file name only, so the archive is flat: the three serializer
            // files, LocationData.json and a logic file with no nodes.
            foreach (var name in files.Append("LocationData.json").Append(locationData.LocationLogicFile))
                zipArchive.CreateEntryFromFile(Path.Combine(m_Directory, name), Path.GetFileName(name));
            return archivePath;
        }

        private static DeserializeLocationProcess Load(string archivePath, bool withAssets)
        {
            ClearScene();
            // The assertions after loading read the transforms of the SunComponent and
            // StartPointComponent created here.
            new GameObject("Sun").AddComponent<SunComponent>();
            new GameObject("StartPoint").AddComponent<StartPointComponent>();

            var process = new DeserializeLocationProcess(archivePath, withAssets);
            process.Start();
            Assert.True(EngineLoop.RunUntil(process.IsFinished));
            return process;
        }

        private static void AssertLoaded(DeserializeLocationProcess process)
        {
            // ToDictionary throws on a repeated name, so this also fails if House or Door was
            // loaded twice.
            var objects = Object.FindObjectsOfType<ObjectIdentifierData>().ToDictionary(o => o.name);
            var house = objects["House"].transform;
            var door = objects["Door"].transform;
            Assert.Same(house, door.parent);
            Assert.Equal(new Vector3(1, 2, 3), house.localPosition);
            Assert.Equal(new Vector3(2, 2, 2), house.localScale);
            // Euler angles are rebuilt from a stored rotation, so they are compared with a
            // tolerance instead of exactly.
            Assert.True((door.localEulerAngles - new Vector3(10, 20, 30)).magnitude < 1e-3f);
            // House sits at (1, 2, 3), turned 90° about y and scaled by 2, so Door's local (0, 1,
            // 0) becomes (0, 2, 0) and lies at world (1, 4, 3).
            Assert.Equal(house.TransformPoint(new Vector3(0, 1, 0)), door.position);
            // Door has no MeshFilter, so the single one found under House belongs to House's
            // model.
            Assert.Single(house.gameObject.GetComponentsInChildren<MeshFilter>());
            Assert.Empty(door.gameObject.GetComponentsInChildren<MeshFilter>());
            Assert.Equal("Skybox/Cubemap", RenderSettings.skybox.shader.name);
            Assert.True((Object.FindObjectOfType<SunComponent>().transform.rotation.eulerAngles - new Vector3(50, 30, 0)).magnitude < 1e-3f);
            Assert.Equal("Harbour", process.LocationData.LocationName);
        }

        [Fact]
        public void SavesObjectsAssetListAndAssetArchive()
        {
            var locationData = new WorldBuilder.Serialization.Location(m_Directory, "Harbour").LocationData;
            SaveLocation(locationData);

            var location = File.ReadAllText(Path.Combine(m_Directory, locationData.LocationFile));
            Assert.Contains("\"EntityIdentifier\": \"Door\"", location);
            Assert.Contains("\"ParentIdentifier\": \"house\"", location);
            Assert.Contains(m_BoxId.ToString(), location);
            var assetList = File.ReadAllText(Path.Combine(m_Directory, locationData.AssetExportListFile));
            Assert.Contains(m_SkyId.ToString(), assetList);
            using var assets = ZipFile.OpenRead(Path.Combine(m_Directory, locationData.AssetArchiveFile));
            // The entries are sorted because the test does not rely on their order in the archive.
            Assert.Equal(new[] { "box.zip", "sky.zip" }, assets.Entries.Select(e => e.Name).OrderBy(n => n));
        }

        [Fact]
        public void LoadsLocationWithItsOwnAssets()
        {
            var process = Load(SaveLocation(new WorldBuilder.Serialization.Location(m_Directory, "Harbour").LocationData), true);

            AssertLoaded(process);
            Assert.NotNull(Object.FindObjectOfType<LogicRunner>());
        }

        [Fact]
        public void LoadsLocationWithAssetsFromLibrary()
        {
            var locationData = new WorldBuilder.Serialization.Location(m_Directory, "Harbour").LocationData;
            locationData.StartPointData.Position = new Vector3(5, 0, -5);

            // With false, the assets are expected to come from the library provider registered in
            // the constructor.
            var process = Load(SaveLocation(locationData), false);

            AssertLoaded(process);
            Assert.Equal(new Vector3(5, 0, -5), Object.FindObjectOfType<StartPointComponent>().transform.position);
        }

        [Fact]
        public void LoadsObjectsOfLocationWhoseSkyboxIsNotInAssetDatabase()
        {
            var locationData = new WorldBuilder.Serialization.Location(m_Directory, "Harbour").LocationData;
            // A fresh id belongs to no provider, yet House and Door, the 2 objects counted below,
            // must load in both modes while the skybox stays unset.
            locationData.SkyboxAssetId = Guid.NewGuid().ToString();
            var archivePath = SaveLocation(locationData);

            foreach (var withAssets in new[] { false, true })
            {
                Load(archivePath, withAssets);
                Assert.Equal(2, Object.FindObjectsOfType<ObjectIdentifierData>().Length);
                Assert.Null(RenderSettings.skybox);
            }
        }

        public class Probe
        {
            /// <summary>
            /// The count is static, so it adds up constructions across every test; the refusal test
            /// expects none at all.
            /// </summary>
            public static int Created;
            public Probe() => Created++;
        }

        [Fact]
        public void RefusesLocationFileWhoseComponentIsNoDataComponent()
        {
            var locationData = new WorldBuilder.Serialization.Location(m_Directory, "Harbour").LocationData;
            SaveLocation(locationData);
            var locationFile = Path.Combine(m_Directory, locationData.LocationFile);
            // The swap works only if the file names the component type as its full name followed
            // by ", Assembly-CSharp". It then points at Probe, which is not a data component.
            File.WriteAllText(locationFile, File.ReadAllText(locationFile)
                .Replace(typeof(VisualObjectData).FullName + ", Assembly-CSharp", typeof(Probe).AssemblyQualifiedName));

            var load = LocationSerializer.Instance.DeserializeLocationWithoutAssets(locationData, locationFile);

            // The first step must reject the type before any Probe is constructed, since Created
            // has to stay at 0.
            Assert.Throws<JsonSerializationException>(() => load.MoveNext());
            Assert.Equal(0, Probe.Created);
        }

        [Fact]
        public void LoadsArchiveWithoutLocationDataAsNewEmptyLocation()
        {
            var archivePath = Path.Combine(m_Directory, "Empty.zip");
            using (var zipArchive = ZipFile.Open(archivePath, ZipArchiveMode.Create))
                zipArchive.CreateEntry("readme.txt");

            // With no LocationData.json in the archive, the name is expected to come from the
            // archive file name, so Empty.zip gives "Empty".
            var process = Load(archivePath, false);

            Assert.Equal("Empty", process.LocationData.LocationName);
            Assert.Empty(Object.FindObjectsOfType<ObjectIdentifierData>());
        }

        [Fact]
        public void RefusesFileNameOutsideTemporaryFolder()
        {
            var locationData = new WorldBuilder.Serialization.Location(m_Directory, "Harbour").LocationData;
            // The location name carries a parent-directory step, which the loader must refuse
            // instead of writing outside its temporary folder.
            locationData.LocationName = "../escaped";
            var archivePath = SaveLocation(locationData);
            string error = null;
            // ??= keeps the first exception message; later messages of any type leave it
            // unchanged.
            LogCallback onLog = (message, stack, type) => error ??= type == LogType.Exception ? message : null;
            Application.logMessageReceived += onLog;

            var process = new DeserializeLocationProcess(archivePath, false);
            process.Start();
            EngineLoop.RunUntil(() => error != null, 10);
            Application.logMessageReceived -= onLog;

            Assert.Contains("outside of the directory", error);
            Assert.False(process.IsFinished());
            // The directory that the name would resolve to, next to the temporary cache path, must
            // not have been created.
            Assert.False(Directory.Exists(Path.Combine(Application.temporaryCachePath, "..", "escaped")));
        }
    }
}
