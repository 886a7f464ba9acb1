using Newtonsoft.Json;
using UnityEngine;

namespace WorldBuilder.Core
{
    public class StartPointData
    {
        [JsonProperty]
        public Vector3 Position;

        // Euler angles
        [JsonProperty]
        public Vector3 Rotation;
    }
}
