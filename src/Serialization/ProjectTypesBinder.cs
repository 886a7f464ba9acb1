using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Scripts.Serialization
{
    // Lets a "$type" in a read file name only the project's own types, strings and numbers, and generic collections of them.
    public class ProjectTypesBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = base.BindToType(assemblyName, typeName);
            if (!IsProjectType(type))
            {
                throw new JsonSerializationException("Type is not allowed in this file: " + type);
            }
            return type;
        }

        private static bool IsProjectType(Type type)
        {
            if (type.IsGenericType && type.Namespace == "System.Collections.Generic")
            {
                return type.GetGenericArguments().All(IsProjectType);
            }
            return type.Assembly == typeof(ProjectTypesBinder).Assembly || type.IsPrimitive || type == typeof(string);
        }
    }
}
