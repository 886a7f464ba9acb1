using UnityEngine;

namespace WorldBuilder.Core
{
    public class StartPointComponent : MonoBehaviour
    {
        public void SetStartPoint(StartPointData startPointData)
        {
            transform.position = startPointData.Position;
            transform.rotation = Quaternion.Euler(startPointData.Rotation);
        }
    }
}
