using UnityEngine;

namespace WorldBuilder.Core
{
    public class DeserializationReferenceProvider : MonoBehaviour
    {
    }
}
