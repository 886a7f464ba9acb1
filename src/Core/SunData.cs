using Newtonsoft.Json;
using UnityEngine;

namespace WorldBuilder.Core
{
    public class SunData
    {
        // Euler angles
        [JsonProperty]
        public Vector3 Rotation;
    }
}
