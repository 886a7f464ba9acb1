/*
 * Copies instance field values from one data component onto another by reflection, using the
 * source's runtime type; reference-type fields end up shared, not cloned.
 */
using System.Reflection;
using Scripts.Serialization;
using UnityEngine;
using WorldBuilder.Core.Components;

namespace WorldBuilder.Core
{
    public static class DataComponentBaseExtensions
    {
        public static void CopyFrom(this DataComponentBase target, DataComponentBase source)
        {
            foreach (var fieldInfo in source.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                fieldInfo.SetValue(target, fieldInfo.GetValue(source));
            }
        }
    }
}
