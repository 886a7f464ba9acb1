using System.Collections.Generic;
using UnityEngine;
using WorldBuilder.Core.Components;

namespace WorldBuilder.Core
{
    // Knows every object of the location, by its ObjectIdentifierData.
    public class ObjectManager : MonoBehaviour
    {
        private static ObjectManager s_Instance;

        public List<ObjectIdentifierData> Objects = new List<ObjectIdentifierData>();

        public static ObjectManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<ObjectManager>();

                    if (s_Instance == null)
                    {
                        s_Instance = new GameObject(nameof(ObjectManager)).AddComponent<ObjectManager>();
                    }
                }

                return s_Instance;
            }
        }

        private void Awake()
        {
            s_Instance = this;
        }
    }
}
