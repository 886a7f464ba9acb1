using Newtonsoft.Json;
using UnityEngine;

namespace WorldBuilder.Core.Components
{
    public class ObjectIdentifierData : DataComponentBase
    {
        [JsonProperty]
        public string Identifier;

        [JsonProperty]
        public string ParentIdentifier;

        [JsonProperty]
        public bool IsExposedChildren;

        [JsonProperty("LocalPosition")]
        private Vector3 m_LocalPosition;

        [JsonProperty("LocalRotation")]
        private Vector3 m_LocalRotation;

        [JsonProperty("LocalScale")]
        private Vector3 m_LocalScale = Vector3.one;

        private void Awake()
        {
            ObjectManager.Instance.Objects.Add(this);
        }

        public override void BeforeSerialization()
        {
            ParentIdentifier = transform.parent == null ? null : transform.parent.GetComponent<ObjectIdentifierData>()?.Identifier;
            m_LocalPosition = transform.localPosition;
            m_LocalRotation = transform.localEulerAngles;
            m_LocalScale = transform.localScale;
        }

        public override void AfterDeserialization()
        {
            transform.localPosition = m_LocalPosition;
            transform.localEulerAngles = m_LocalRotation;
            transform.localScale = m_LocalScale;
        }

        // Puts this object under the object whose Identifier is its ParentIdentifier.
        public void ReconstructParents()
        {
            if (string.IsNullOrEmpty(ParentIdentifier))
            {
                return;
            }

            var parent = ObjectManager.Instance.Objects.Find(data => data != null && data.Identifier == ParentIdentifier);
            if (parent != null)
            {
                transform.SetParent(parent.transform, false);
            }
        }
    }
}
