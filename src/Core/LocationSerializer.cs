/*
 * Saves a scene's registered objects to JSON and rebuilds them later. Saving turns each
 * ObjectManager object's DataComponentBase components into an ExportEntity and writes the entities
 * to a location file with full type names. It also writes an asset export list of every referenced
 * asset id plus the skybox, and can zip the asset files. Loading has two paths: one reads that
 * list and archive into memory and builds each object from the loaded assets; the other resolves
 * references through AssetDatabase. Both paths call ReconstructParents on every registered object
 * only after all entities exist. The three public instance methods are coroutines and must be
 * driven by StartCoroutine or another enumerator runner.
 */
using System.Collections;
using UnityEngine;
using Scripts.Serialization;
using WorldBuilder.Plugins;
using WorldBuilder.Plugins.Serialization;
using WorldBuilder.AssetManagment;
using System.IO;
using System.Collections.Generic;
using System.IO.Compression;
using System;
using System.Linq;
using Newtonsoft.Json;
using Daltavio.VRWeb.Core.Avatar;
using WorldBuilder.Nodes;
using WorldBuilder.Core.Components;

namespace WorldBuilder.Core
{
    public class LocationSerializer : MonoBehaviour
    {
        /// <summary>
        /// Lazily filled cache behind Instance.
        /// </summary>
        private static LocationSerializer s_Instance;
        /// <summary>
        /// Compared against the provider plugin's Name() so built-in assets are kept out of the
        /// asset archive; at load time they come from the Resources catalog instead.
        /// </summary>
        private const string BUILTIN_ASSET_PROVIDER_NAME = "DaltavioWorldBuilderPlugins.AssetManagment.BuiltInAssetsProvider";

        /// <summary>
        /// Lookup order is cached instance, then any instance already in the scene, then a new host
        /// object. Unity's overloaded == also treats a destroyed instance as null, so a destroyed
        /// singleton is replaced on next access.
        /// </summary>
        public static LocationSerializer Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<LocationSerializer>();

                    if (s_Instance == null)
                    {
                        var gameObject = new GameObject();

                        s_Instance = gameObject.AddComponent<LocationSerializer>();

                        gameObject.name = typeof(LocationSerializer).ToString() + " (Singleton)";

                        // Keeps the host object alive across scene loads, so the same instance is
                        // found by later calls.
                        DontDestroyOnLoad(gameObject);
                    }
                }

                return s_Instance;
            }
        }

        /// <summary>
        /// Copies each exported asset's local file into the archive as an entry named by its bare
        /// file name. That is the same Path.GetFileName value GenerateAssetExportList stores as
        /// AssetFilename, which is how the loader finds the entry again. Assets missing from the
        /// database, lacking a local path, or coming from the built-in provider are skipped. A
        /// malformed Guid string makes Guid.Parse throw.
        /// </summary>
        public static void AddAssetsToLocationFile(AssetExportList assetExportList, ZipArchive zipArchive)
        {
            foreach (var assetExport in assetExportList.Assets)
            {
                var asset = AssetDatabase.Instance.Search(Guid.Parse(assetExport.Guid));

                // The provider is cast to PluginBase to read its name; a provider of another type
                // would throw InvalidCastException here.
                if (asset != null && !string.IsNullOrEmpty(asset.LocalAssetPath) && ((PluginBase)asset.Provider).Name() != BUILTIN_ASSET_PROVIDER_NAME)
                {                    
                    var title = Path.GetFileName(asset.LocalAssetPath);
                    
                    var zipEntry = zipArchive.CreateEntry(title);
                    // The whole file is read into memory before being copied into the zip entry.
                    using (var memoryStream = new MemoryStream(File.ReadAllBytes(asset.LocalAssetPath)))
                    {
                        using (var entryStream = zipEntry.Open())
                        {
                            memoryStream.CopyTo(entryStream);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores a location from its JSON file, asset export list and asset archive. Gravity is
        /// disabled while it loads, and a LogicRunner is started at the end if the logic file
        /// exists. Unlike DeserializeLocationWithoutAssets, it does not apply StartPointData, and
        /// it catches errors per component.
        /// </summary>
        public IEnumerator DeserializeLocationWithAssets(LocationData locationData, string locationFilePath, string locationLogicFilePath, string assetExportListFilePath, string assetArchiveFilePath, string videoExtractionDirectory)
        {
            var avatarController = GameObject.FindAnyObjectByType<AvatarController>();

            // The required files are checked before anything in the scene changes, so an early
            // exit leaves gravity and the scene untouched. The logic file is optional and is
            // checked only at the end.
            if (!File.Exists(locationFilePath))
            {
                Debug.LogError("Location Deserialization: Location file doesn't exist at path: " + locationFilePath);
                yield break;
            }
            if (!File.Exists(assetExportListFilePath))
            {
                Debug.LogError("Location Deserialization: Asset export list file doesn't exist at path: " + assetExportListFilePath);
                yield break;
            }
            if (!File.Exists(assetArchiveFilePath))
            {
                Debug.LogError("Location Deserialization: Asset archive file doesn't exist at path: " + assetArchiveFilePath);
                yield break;
            }

            // Gravity is zeroed so instantiated objects do not fall while loading spans several
            // frames. It is restored only after the three-frame wait below.
            var oldGravity = Physics.gravity;
            Physics.gravity = Vector3.zero;

            var gameObject = new GameObject("ObjectManager");
            var objectManager = gameObject.AddComponent<ObjectManager>();

            var assetExportListJson = File.ReadAllText(assetExportListFilePath);
            // These reader settings use TypeNameHandling.All and the same converter list as
            // CreateJsonSerializerSettings, so the $type entries and custom value shapes written
            // by SerializeLocation can be read back.
            var jsonSerializerSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, SerializationBinder = new ProjectTypesBinder() };
            jsonSerializerSettings.Converters.Add(new Float3Converter());
            jsonSerializerSettings.Converters.Add(new ColorConverter());
            jsonSerializerSettings.Converters.Add(new Vector4Converter());
            jsonSerializerSettings.Converters.Add(new Vector3Converter());
            jsonSerializerSettings.Converters.Add(new DataComponentBaseConverter());
            var assetExportList = JsonConvert.DeserializeObject<AssetExportList>(assetExportListJson, jsonSerializerSettings);

            // Only the id, file name and type are copied; Object stays empty until the asset is
            // loaded below.
            var shallowAssets = new List<ShallowAsset>();
            foreach (var assetExport in assetExportList.Assets)
            {
                var shallowAsset = new ShallowAsset
                {
                    Guid = assetExport.Guid,
                    AssetFilename = assetExport.AssetFilename,
                    AssetType = assetExport.AssetType
                };
                shallowAssets.Add(shallowAsset);
            }

            // The outer archive is fully buffered into memory, keyed by entry name, and each
            // stream is rewound to 0 so later readers start at the first byte. The file is closed
            // before any asset loads. A duplicate entry name makes Add throw.
            var fileMemoryStreams = new Dictionary<string, MemoryStream>();
            using (var zipArchive = ZipFile.OpenRead(assetArchiveFilePath))
            {
                foreach (var zipArchiveEntry in zipArchive.Entries)
                {
                    using (var stream = zipArchiveEntry.Open())
                    {
                        var memStream = new MemoryStream();
                        stream.CopyTo(memStream);
                        memStream.Position = 0;
                        fileMemoryStreams.Add(zipArchiveEntry.Name, memStream);
                    }
                }
            }

            var builtInAssetsJson = Resources.Load<TextAsset>("BuiltInAssets/BuiltInAssets").text;
            var builtInAssets = JsonConvert.DeserializeObject<AssetList>(builtInAssetsJson);
            var builtInAssetMetaDataList = new List<AssetMetaData>();

            foreach (var asset in builtInAssets.m_Assets)
            {
                builtInAssetMetaDataList.Add(asset);
            }
            var referenceProvider = FindObjectOfType<DeserializationReferenceProvider>();

            // avoid problems with garbage collection by putting everything under a hidden parent
            var hiddenParent = new GameObject();
            hiddenParent.SetActive(false);

            // Loaded assets keyed by Guid string; the skybox lookup and VisualObjectData
            // instantiation below both read from this table.
            var assets = new Dictionary<string, ShallowAsset>();
            foreach (var shallowAsset in shallowAssets)
            {
                // Linear search of the built-in catalog. The match compares Id.ToString() with the
                // exported Guid, which GenerateAssetExportList also produced with ToString(), so
                // both sides use the same text format.
                bool isBuiltInAsset = false;
                AssetMetaData builtInAssetMetaData = null;
                foreach (var builtInAsset in builtInAssetMetaDataList)
                {
                    if (builtInAsset.Id.ToString() == shallowAsset.Guid)
                    {
                        isBuiltInAsset = true;
                        builtInAssetMetaData = builtInAsset;

                        break;
                    }
                }
                if (isBuiltInAsset)
                {
                    // Each load is awaited before the next starts, so assets load one at a time
                    // over one or more frames each.
                    var loadBuiltInAssetProcess = new LoadBuiltInAssetProcess(builtInAssetMetaData);
                    loadBuiltInAssetProcess.Start();

                    yield return new WaitUntil(() => loadBuiltInAssetProcess.IsFinished());

                    shallowAsset.Object = loadBuiltInAssetProcess.LoadedObject;

                    // Object assets serve only as templates: they are parented under the inactive
                    // hiddenParent, and copies are instantiated later. For built-ins, a failure
                    // while reparenting is ignored.
                    if (shallowAsset.AssetType == AssetTypes.Object)
                    {
                        var objGameObject = shallowAsset.Object as GameObject;
                        try
                        {
                            objGameObject?.transform.SetParent(hiddenParent.transform);
                        }
                        catch
                        {
                            // skip if something goes wrong
                        }
                    }

                    assets.Add(shallowAsset.Guid, shallowAsset);

                }
                else
                {
                    // The asset's own entry in the outer archive is itself opened as a zip. Its
                    // entries are buffered into a per-asset dictionary for the loader. An
                    // AssetFilename with no matching entry throws KeyNotFoundException.
                    using (var zipArchive = new ZipArchive(fileMemoryStreams[shallowAsset.AssetFilename], ZipArchiveMode.Read))
                    {
                        var fileMemoryStreamsLocal = new Dictionary<string, MemoryStream>();
                        foreach (var zipArchiveEntry in zipArchive.Entries)
                        {
                            using (var stream = zipArchiveEntry.Open())
                            {
                                var memStream = new MemoryStream();
                                stream.CopyTo(memStream);
                                memStream.Position = 0;
                                fileMemoryStreamsLocal.Add(zipArchiveEntry.Name, memStream);
                            }
                        }

                        var loadAssetFromMemoryStreamProcess = new LoadAssetFromMemoryStreamProcess(fileMemoryStreamsLocal, shallowAsset.AssetType, referenceProvider, shallowAsset.AssetFilename, videoExtractionDirectory, true);
                        loadAssetFromMemoryStreamProcess.Start();

                        yield return new WaitUntil(() => loadAssetFromMemoryStreamProcess.IsFinished());

                        shallowAsset.Object = loadAssetFromMemoryStreamProcess.LoadedObject;

                        // This is the same template parenting as for built-ins, but without a
                        // try/catch.
                        if (shallowAsset.AssetType == AssetTypes.Object)
                        {
                            var objGameObject = shallowAsset.Object as GameObject;
                            objGameObject?.transform.SetParent(hiddenParent.transform);
                        }
                    }

                    assets.Add(shallowAsset.Guid, shallowAsset);
                }
            }

            // GetValueOrDefault yields null when the id was not loaded, and the 'as' cast yields
            // null for a non-Material, so in either case the skybox is cleared.
            if (!string.IsNullOrEmpty(locationData.SkyboxAssetId))
            {
                RenderSettings.skybox = assets.GetValueOrDefault(locationData.SkyboxAssetId)?.Object as Material;
            }

            FindAnyObjectByType<SunComponent>()?.ApplyLocationSunData(locationData.SunData);

            // The static flag and table are set before the location JSON is parsed and stay set
            // after this coroutine ends. DeserializeLocationWithoutAssets resets them to false and
            // null.
            DataComponentBase.SetLoadShallowAssets(true);
            DataComponentBase.SetShallowAssets(assets);
            var locationFileJson = File.ReadAllText(locationFilePath);
            var locationJsonSerializerSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, SerializationBinder = new ProjectTypesBinder() };
            locationJsonSerializerSettings.Converters.Add(new Float3Converter());
            locationJsonSerializerSettings.Converters.Add(new ColorConverter());
            locationJsonSerializerSettings.Converters.Add(new Vector4Converter());
            locationJsonSerializerSettings.Converters.Add(new Vector3Converter());
            locationJsonSerializerSettings.Converters.Add(new DataComponentBaseConverter());
            var results = JsonConvert.DeserializeObject<List<ExportEntity>>(locationFileJson, locationJsonSerializerSettings);
            // For each entity, the first VisualObjectData decides the GameObject: a copy of its
            // loaded template if there is one, otherwise an empty object.
            foreach (var exportEntity in results)
            {
                GameObject deserializedGameObject = null;
                var dataComponents = exportEntity.GetDataComponents();

                foreach (var component in dataComponents)
                {
                    if (component.GetType() == typeof(VisualObjectData))
                    {
                        var visualObjectData = (VisualObjectData)component;
                        // The indexer throws KeyNotFoundException if the AssetGuid was not in the
                        // export list. The loop breaks after the first VisualObjectData, even when
                        // its Object is not a GameObject.
                        var assetGameObject = assets[visualObjectData.AssetGuid].Object as GameObject;

                        if (assetGameObject != null)
                        {
                            deserializedGameObject = Instantiate(assetGameObject);
                        }
                        break;
                    }
                }

                if (deserializedGameObject == null)
                {
                    deserializedGameObject = new GameObject();
                }

                deserializedGameObject.name = exportEntity.GetEntityIdentifier();

                // Each data component is added by its runtime type, filled with CopyFrom, then
                // given AfterDeserialization. An exception is logged per component so the
                // remaining components and entities still load.
                foreach (var component in dataComponents)
                {
                    var componentType = component.GetType();
                    try
                    {
                        var deserializedComponent = deserializedGameObject.AddComponent(componentType) as DataComponentBase;
                        if (deserializedComponent != null)
                        {
                            deserializedComponent.CopyFrom(component);
                        }
                        deserializedComponent?.AfterDeserialization();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"componentType={componentType}, Error: {e}");
                    }
                }
            }

            // Parents are resolved only after every entity exists, so a child listed before its
            // parent in the file still finds it.
            foreach (var objectIdentifier in ObjectManager.Instance.Objects)
            {
                objectIdentifier.ReconstructParents();
            }

            // Destroy everything in our hidden parent
            Destroy(hiddenParent);

            // Wait for objects to initiate
            yield return null;
            yield return null;
            yield return null;

            // Gravity comes back only after the three waited frames, once objects have
            // initialised.
            Physics.gravity = oldGravity;

            // A missing logic file is logged, but the location stays loaded without a LogicRunner.
            if (File.Exists(locationLogicFilePath))
            {
                var gameObjectLogicRunner = new GameObject("LogicRunner");
                var logicRunner = gameObjectLogicRunner.AddComponent<LogicRunner>();
                logicRunner.LoadLogicFileLocal(locationLogicFilePath, referenceProvider);
                logicRunner.SetRunTree(true);
            }
            else
            {
                Debug.LogError("Failed to load " + locationLogicFilePath + " for the LogicRunner! ");
            }
        }

        /// <summary>
        /// Rebuilds a location using assets already known to AssetDatabase, loading any that are
        /// not yet loaded. This path also applies the start point, leaves gravity alone, and lets
        /// component exceptions propagate out of the coroutine.
        /// </summary>
        public IEnumerator DeserializeLocationWithoutAssets(LocationData locationData, string locationFilePath)
        {
            if (!File.Exists(locationFilePath))
            {
                Debug.LogError("Location Deserialization: Location file doesn't exist at path: " + locationFilePath);
                yield break;
            }

            var locationFileJson = File.ReadAllText(locationFilePath);

            var jsonSerializerSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All, SerializationBinder = new ProjectTypesBinder() };
            jsonSerializerSettings.Converters.Add(new Float3Converter());
            jsonSerializerSettings.Converters.Add(new ColorConverter());
            jsonSerializerSettings.Converters.Add(new Vector4Converter());
            jsonSerializerSettings.Converters.Add(new Vector3Converter());
            jsonSerializerSettings.Converters.Add(new DataComponentBaseConverter());
            var results = JsonConvert.DeserializeObject<List<ExportEntity>>(locationFileJson, jsonSerializerSettings);
            // Clears the static shallow-asset state so components resolve assets through the
            // normal database rather than a table left by the with-assets path.
            DataComponentBase.SetLoadShallowAssets(false);
            DataComponentBase.SetShallowAssets(null);

            if (!string.IsNullOrEmpty(locationData.SkyboxAssetId))
            {
                // A malformed SkyboxAssetId makes Guid.Parse throw. A known but unloaded skybox is
                // loaded and awaited with no timeout.
                var skyboxAsset = AssetDatabase.Instance.Search(Guid.Parse(locationData.SkyboxAssetId));
                if(skyboxAsset != null && !skyboxAsset.IsLoaded) { 
                    skyboxAsset.Load();

                    yield return new WaitUntil(()=> skyboxAsset.IsLoaded);
                }
                RenderSettings.skybox = skyboxAsset?.GetObject() as Material;
            }

            FindAnyObjectByType<SunComponent>()?.ApplyLocationSunData(locationData.SunData);
            FindAnyObjectByType<StartPointComponent>()?.SetStartPoint(locationData.StartPointData);

            foreach (var gameObjectData in results)
            {
                GameObject newGameObject = null;
                var componentBases = gameObjectData.GetDataComponents();

                foreach (var componentBase in componentBases)
                {
                    // Every referenced asset is loaded and awaited before this entity is built, so
                    // GetObject below returns a loaded object. Unknown ids are logged and skipped.
                    var reference = componentBase.GetAssetReferences();
                    if (reference != null)
                    {
                        foreach(var id in reference)
                        {
                            var asset = AssetDatabase.Instance.Search(Guid.Parse(id));
                            if( asset == null)
                            {
                                Debug.LogError("Couldn't find asset with id: " + id);
                                continue;
                            }
                            if(!asset.IsLoaded) {
                                asset.Load();
                                yield return new WaitUntil(() => asset.IsLoaded);
                            }
                        }
                    }

                    // Unlike the with-assets path, the loop breaks only when the asset is found;
                    // an unknown AssetGuid lets later components be checked.
                    if (componentBase.GetType() == typeof(VisualObjectData))
                    {
                        var visualObjectData = (VisualObjectData)componentBase;
                        var asset = AssetDatabase.Instance.Search(Guid.Parse(visualObjectData.AssetGuid));
                        if (asset != null)
                        {
                            var assetGameObject = asset.GetObject() as GameObject;

                            if (assetGameObject != null)
                            {
                                newGameObject = Instantiate(assetGameObject);
                            }
                            break;
                        }
                    }
                }

                if (newGameObject == null)
                {
                    newGameObject = new GameObject();
                }

                newGameObject.name = gameObjectData.GetEntityIdentifier();

                foreach (var componentBase in componentBases)
                {
                    var componentType = componentBase.GetType();
                    // This has no try/catch: an exception from AddComponent, CopyFrom or
                    // AfterDeserialization ends the coroutine with the scene partly built.
                    var deserializedComponent = newGameObject.AddComponent(componentType) as DataComponentBase;
                    if (deserializedComponent != null)
                    {
                        deserializedComponent.CopyFrom(componentBase);
                    }
                    deserializedComponent?.AfterDeserialization();
                }
            }

            foreach (var objectIdentifier in ObjectManager.Instance.Objects)
            {
                objectIdentifier.ReconstructParents();
            }

            // Yields a single frame so the coroutine finishes after one more frame.
            yield return null;
        }

        /// <summary>
        /// All work is synchronous inside one frame; the method is an IEnumerator only to match the
        /// loaders' calling pattern. The location file is written first, then the asset export
        /// list, then the optional archive.
        /// </summary>
        public IEnumerator SerializeLocation(LocationData locationData, string locationFilePath, string assetExportListFilePath, bool withAssets, string assetArchiveFilePath)
        {
            // Only objects registered with ObjectManager are saved.
            var gameObjects = ObjectManager.Instance.Objects.Select(objectIdentifier => objectIdentifier.gameObject).ToList();
            var exportEntities = GenerateExportEntityList(gameObjects);
            foreach (var exportEntity in exportEntities)
            {
                foreach (var dataComponent in exportEntity.GetDataComponents())
                {
                    // BeforeSerialization runs on every component before any JSON is written, so
                    // each component can prepare its fields first.
                    dataComponent.BeforeSerialization();
                }
            }

            var jsonSerializerSettings = CreateJsonSerializerSettings();
            WriteObjectAsJsonIntoFile(locationFilePath, exportEntities, jsonSerializerSettings);

            // the loaders look the skybox up among the exported assets
            var assetIds = GenerateAssetIdHashSet(exportEntities);
            if (!string.IsNullOrEmpty(locationData.SkyboxAssetId))
            {
                assetIds.Add(locationData.SkyboxAssetId);
            }

            var assetExportList = GenerateAssetExportList(assetIds);
            WriteObjectAsJsonIntoFile(assetExportListFilePath, assetExportList, jsonSerializerSettings);

            if (withAssets)
            {
                // ZipFile.Open in Create mode fails if the file already exists, so any previous
                // archive is deleted first; File.Delete does nothing when the file is absent.
                File.Delete(assetArchiveFilePath);
                using (var zipArchive = ZipFile.Open(assetArchiveFilePath, ZipArchiveMode.Create))
                {
                    AddAssetsToLocationFile(assetExportList, zipArchive);
                }
            }

            yield break;
        }

        /// <summary>
        /// Objects without any DataComponentBase are skipped, as are objects whose
        /// ObjectIdentifierData has IsExposedChildren set. For example, three objects, one with no
        /// components and one flagged as exposed children, yield one entity named after the
        /// remaining GameObject.
        /// </summary>
        private List<ExportEntity> GenerateExportEntityList(List<GameObject> gameObjects)
        {
            var exportEntityList = new List<ExportEntity>();
            foreach (var gameObject in gameObjects)
            {
                var components = gameObject.GetComponents<DataComponentBase>().ToList();
                if (components.Count > 0)
                {
                    bool hasExposedChildren = false;
                    foreach (var component in components)
                    {
                        var identifierData = component as ObjectIdentifierData;
                        if (identifierData != null && identifierData.IsExposedChildren)
                        {
                            hasExposedChildren = true;
                            break;
                        }
                    }

                    if (!hasExposedChildren)
                    {
                        exportEntityList.Add(new ExportEntity(gameObject.name, components));
                    }
                }
            }

            return exportEntityList;
        }

        /// <summary>
        /// The HashSet removes duplicates: two components that both reference the same asset id
        /// yield one entry, so each asset is exported and archived once.
        /// </summary>
        private HashSet<string> GenerateAssetIdHashSet(List<ExportEntity> exportEntities)
        {
            var assetIds = new HashSet<string>();
            foreach (var exportEntity in exportEntities)
            {
                foreach (var dataComponent in exportEntity.GetDataComponents())
                {
                    var references = dataComponent.GetAssetReferences();
                    if (references != null)
                    {
                        foreach (var id in references)
                        {
                            assetIds.Add(id);
                        }
                    }
                }
            }

            return assetIds;
        }

        /// <summary>
        /// Ids are first resolved through AssetDatabase; unknown ones are logged and dropped, so
        /// neither the export list nor the archive mentions them. A malformed id makes Guid.Parse
        /// throw.
        /// </summary>
        private AssetExportList GenerateAssetExportList(HashSet<string> assetIds)
        {
            var assetExportList = new AssetExportList();
            var assets = new List<Asset>();
            foreach (var assetId in assetIds)
            {
                var asset = AssetDatabase.Instance.Search(Guid.Parse(assetId));
                if (asset != null)
                {
                    assets.Add(asset);
                }
                else
                {
                    Debug.LogError("Tried to add asset with guid \"" + assetId + "\" to asset export list");
                }
            }
            foreach (var asset in assets)
            {
                var assetExport = new AssetExport
                {
                    AssetType = asset.MetaData.AssetType,
                    AssetFilename = Path.GetFileName(asset.LocalAssetPath),
                    Guid = asset.MetaData.Id.ToString()
                };

                assetExportList.Assets.Add(assetExport);
            }

            return assetExportList;
        }

        private void WriteObjectAsJsonIntoFile(string path, object obj, JsonSerializerSettings jsonSerializerSettings)
        {
            // An existing file is reported and removed before the new JSON is written in its
            // place.
            if (File.Exists(path))
            {
                Debug.LogWarning("Location Serialization: file already exist and will be overwritten at path: " + path);
                File.Delete(path);
            }

            var jsonString = JsonConvert.SerializeObject(obj, Formatting.Indented,
                jsonSerializerSettings);
            File.WriteAllText(path, jsonString);
        }

        /// <summary>
        /// Writer settings: TypeNameHandling.All embeds $type so the loaders can rebuild concrete
        /// component types. The converter list matches the readers' list, while the contract
        /// resolver applies only to writing.
        /// </summary>
        private JsonSerializerSettings CreateJsonSerializerSettings()
        {
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All,
                ObjectCreationHandling = ObjectCreationHandling.Auto,
                ContractResolver = new JsonPropertyOnlyContractResolver(),
                Formatting = Formatting.Indented
            };
            jsonSerializerSettings.Converters.Add(new Float3Converter());
            jsonSerializerSettings.Converters.Add(new ColorConverter());
            jsonSerializerSettings.Converters.Add(new Vector4Converter());
            jsonSerializerSettings.Converters.Add(new Vector3Converter());
            jsonSerializerSettings.Converters.Add(new DataComponentBaseConverter());

            return jsonSerializerSettings;
        }
    }
}
