using UnityEngine;

namespace WorldBuilder.Core
{
    public class SunComponent : MonoBehaviour
    {
        public void ApplyLocationSunData(SunData sunData)
        {
            transform.rotation = Quaternion.Euler(sunData.Rotation);
        }
    }
}
