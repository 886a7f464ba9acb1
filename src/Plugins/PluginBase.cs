/*
 * Base class for plugins; Name defaults to the runtime type's full name, namespace included.
 */
namespace WorldBuilder.Plugins
{
    public class PluginBase
    {
        public virtual string Name()
        {
            return GetType().FullName;
        }
    }
}
