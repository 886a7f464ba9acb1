/*
 * Loads a saved location from a zip archive as a coroutine-driven Process. ProcessFunc can first
 * reload the additive LocationScene. It then reads LocationData.json, or builds fresh data when
 * that entry is absent, and publishes the data's signals and start point. Next it recreates a
 * per-location folder under the temporary cache, extracts the files the data names into it, hands
 * them to LocationSerializer and deletes them afterwards. CombineWithinDirectory resolves every
 * extraction path, and CreateJsonSerializerSettings supplies the settings used to parse the
 * location data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using Daltavio.Processes;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using WorldBuilder.Signals;
using Scripts.Serialization;
using UnityEngine;
using WorldBuilder.AssetManagment;
using WorldBuilder.Core;
using WorldBuilder.Serialization;

namespace WorldBuilder.Core
{
    public class DeserializeLocationProcess : Process
    {
        /// <summary>
        /// Archive path; when the archive has no LocationData.json, its directory and file name
        /// also seed the newly created location.
        /// </summary>
        private string m_Path;
        /// <summary>
        /// Selects between the with-assets and without-assets branches of ProcessFunc.
        /// </summary>
        private bool m_DeserializeWithAssets;
        /// <summary>
        /// When false, the LocationScene unload and reload is skipped and progress jumps straight
        /// to 0.3.
        /// </summary>
        private bool m_LoadActiveScene;

        /// <summary>
        /// Both stay null if the process exits early because the parsed data has no LocationFile.
        /// </summary>
        public StartPointData StartPointData => m_StartPointData; 
        public LocationData LocationData => m_LocationDataResult;
        private StartPointData m_StartPointData;
        private LocationData m_LocationDataResult;
        
        public DeserializeLocationProcess(string path, bool deserializeWithAssets = false, bool loadActiveScene = true) : base("Load location at: " + path)
        {
            m_LoadActiveScene = loadActiveScene;
            m_Path = path;
            m_DeserializeWithAssets = deserializeWithAssets;
        }

        /// <summary>
        /// The zip archive is opened inside this coroutine and stays open across every yield until
        /// the coroutine finishes or is disposed.
        /// </summary>
        protected override System.Collections.IEnumerator ProcessFunc()
        {
        // Load the LocationScene where we will place our stuff. 
            yield return new WaitForSecondsRealtime(2);
            if (m_LoadActiveScene)
            {
                // An already loaded LocationScene is unloaded first so the additive load below
                // does not leave two copies.
                var scene = SceneManager.GetSceneByName("LocationScene");
                if (scene.IsValid() && scene.isLoaded)
                    yield return SceneManager.UnloadSceneAsync(scene);
                ChangeProgress(0.1f);
                var sceneLoadOp = SceneManager.LoadSceneAsync("LocationScene", LoadSceneMode.Additive);
                sceneLoadOp.allowSceneActivation = true;
                yield return sceneLoadOp;
                ChangeProgress(0.2f);
                
                // The scene is fetched again because the earlier handle refers to the unloaded
                // instance. Additively loaded scenes are not activated automatically, and new
                // GameObjects go into the active scene.
                scene = SceneManager.GetSceneByName("LocationScene");
                SceneManager.SetActiveScene(scene);
            }
            ChangeProgress(0.3f);

            // Load the location data file from the zip archive. 
            #region Load location data
            using (var zipArchive = ZipFile.OpenRead(m_Path))
            {
                LocationData locationData = null;
                // Matches only the entry's file name, ignoring folders, case-insensitively; if
                // several folders hold the same name, the first entry in archive order wins.
                var locationDataEntry = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Equals("LocationData.json", StringComparison.OrdinalIgnoreCase));
                if (locationDataEntry == null)
                {
                    Debug.LogWarning("Location data JSON file not found. Creating new location data!");
                    // For example "/maps/Forest.zip" yields directory "/maps" and name "Forest"
                    // for the new Location.
                    var directory =  Path.GetDirectoryName(m_Path);
                    var nameWithoutExtension = Path.GetFileNameWithoutExtension(m_Path);
                    var location = new Location(directory, nameWithoutExtension);
                    locationData = location.LocationData;
                }
                else
                {
                    string locationDataJson;
                    using (var reader = new StreamReader(locationDataEntry.Open()))
                    {
                        locationDataJson = reader.ReadToEnd();
                    }

                    locationData = JsonConvert.DeserializeObject<LocationData>(locationDataJson, CreateJsonSerializerSettings());
                    // This exit leaves LocationData, StartPointData and the signals unset.
                    if (locationData.LocationFile == null)
                    {
                        // Location is empty. 
                        yield break;
                    }
                }
                m_LocationDataResult = locationData;
                // Signals and the start point are published before any extraction, so they remain
                // set even if the without-assets branch exits for lack of a location file.
                SignalsManager.Instance.SetSignals(locationData.Signals);
                m_StartPointData = locationData.StartPointData;
                
                #endregion

                // Locate an existing local directory with the location name; if it is found, remove it and create it anew.
                #region Process Location File
                
                string temporaryDirectoryPath = CombineWithinDirectory(Application.temporaryCachePath, locationData.LocationName);
                // Deleting and recreating the folder keeps files from an earlier load of the same
                // location from mixing with this extraction.
                if (Directory.Exists(temporaryDirectoryPath))
                {
                    Directory.Delete(temporaryDirectoryPath, true);
                }

                Directory.CreateDirectory(temporaryDirectoryPath);
                #endregion
                
                // Deserialize.
                #region Load location with assets

                if (m_DeserializeWithAssets)
                {
                    // A missing entry only skips extraction; its path is still passed to the
                    // deserializer and deleted afterwards.
                    var locationFileEntry = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Equals(locationData.LocationFile, StringComparison.OrdinalIgnoreCase));
                    string locationFilePath = CombineWithinDirectory(temporaryDirectoryPath, locationData.LocationFile);
                    locationFileEntry?.ExtractToFile(locationFilePath, overwrite: true);

                    var assetListFileEntry = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Equals(locationData.AssetExportListFile, StringComparison.OrdinalIgnoreCase));
                    string assetListFilePath = CombineWithinDirectory(temporaryDirectoryPath, locationData.AssetExportListFile);
                    assetListFileEntry?.ExtractToFile(assetListFilePath, overwrite: true);
                    
                    var locationLogicFileEntry = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Equals(locationData.LocationLogicFile, StringComparison.OrdinalIgnoreCase));
                    // Stays empty when the data names no logic file, and the file is only deleted
                    // when an entry was actually extracted.
                    string locationLogicFilePath = "";
                    if (locationData.LocationLogicFile != null)
                    {
                        locationLogicFilePath = CombineWithinDirectory(temporaryDirectoryPath, locationData.LocationLogicFile);
                    }
                    if (locationLogicFileEntry != null)
                    {
                        locationLogicFileEntry.ExtractToFile(locationLogicFilePath, overwrite: true);
                    }

                    var assetArchiveFileEntry = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Equals(locationData.AssetArchiveFile, StringComparison.OrdinalIgnoreCase));
                    string assetArchiveFilePath = CombineWithinDirectory(temporaryDirectoryPath, locationData.AssetArchiveFile);
                    assetArchiveFileEntry?.ExtractToFile(assetArchiveFilePath, overwrite: true);

                    // Deletion waits for this nested coroutine to finish because the deserializer
                    // reads the extracted files; the temporary folder itself is left in place.
                    yield return LocationSerializer.Instance.DeserializeLocationWithAssets(locationData, locationFilePath, locationLogicFilePath, assetListFilePath, assetArchiveFilePath, Application.dataPath);

                    File.Delete(locationFilePath);

                    if (locationLogicFileEntry != null) File.Delete(locationLogicFilePath);
                    
                    File.Delete(assetListFilePath);
                    File.Delete(assetArchiveFilePath);
                }
                #endregion
                
                // Load location without assets.
                #region Load location without assets
                else
                {
                    var locationFileEntry = zipArchive.Entries.FirstOrDefault(entry => entry.Name.Equals(locationData.LocationFile, StringComparison.OrdinalIgnoreCase));
                    var locationFilePath = CombineWithinDirectory(temporaryDirectoryPath, locationData.LocationFile);
                    // Without the location file nothing is deserialized, but LocationData and
                    // StartPointData were already assigned above.
                    if (locationFileEntry == null)
                    {
                        yield break;
                    }

                    locationFileEntry.ExtractToFile(locationFilePath, overwrite: true);
                    
                    yield return LocationSerializer.Instance.DeserializeLocationWithoutAssets(locationData, locationFilePath);

                    File.Delete(locationFilePath);
                }
                #endregion
            }
        }

        /// <summary>
        /// Resolves relativePath against baseDirectory and throws InvalidDataException unless the
        /// result stays inside it; e.g. base "/tmp/cache" with "a/../../x" resolves to "/tmp/x" and
        /// throws.
        /// </summary>
        private static string CombineWithinDirectory(string baseDirectory, string relativePath)
        {
            string basePath = Path.GetFullPath(baseDirectory);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            // The trailing separator stops a sibling such as "/tmp/cacheX" from matching the
            // prefix "/tmp/cache".
            string basePrefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Path is outside of the directory " + basePath + ": " + relativePath);
            return fullPath;
        }

        /// <summary>
        /// TypeNameHandling.Auto reads type names only where a value's type differs from its
        /// declared type, and ProjectTypesBinder resolves those names.
        /// </summary>
        private JsonSerializerSettings CreateJsonSerializerSettings()
        {
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                SerializationBinder = new ProjectTypesBinder(),
                ObjectCreationHandling = ObjectCreationHandling.Auto,
                ContractResolver = new JsonPropertyOnlyContractResolver(),
                Formatting = Formatting.Indented
            };
            
            // Custom converters handle vector, color and DataComponentBase values inside the
            // location JSON.
            serializerSettings.Converters.Add(new Float3Converter());
            serializerSettings.Converters.Add(new ColorConverter());
            serializerSettings.Converters.Add(new Vector4Converter());
            serializerSettings.Converters.Add(new Vector3Converter());
            serializerSettings.Converters.Add(new DataComponentBaseConverter());
            
            return serializerSettings;
        }
    }
}
