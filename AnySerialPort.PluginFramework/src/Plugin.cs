using System.Reflection;

namespace AnySerialPort.PluginFramework
{
    public class Plugin
    {
        private Plugin()
        {
        }

        /// <summary>
        /// Any failure while loading or scanning the assembly, including load and reflection
        /// errors, returns null instead of throwing.
        /// </summary>
        public static IPlugin TryGetInstance(string assemblyFile)
        {
            try
            {
                return TryGetInstance(Assembly.LoadFrom(assemblyFile));
            }
            catch
            {
                return null;
            }
        }

        public static IPlugin TryGetInstance(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes())
            {
                // Only the first public concrete type found that implements this IPlugin, not one of
                // the same name from elsewhere, is created.
                if (type.IsPublic && !type.IsAbstract)
                {
                    var interfaceType = type.GetInterface(typeof(IPlugin).FullName);

                    if (interfaceType == typeof(IPlugin))
                        return (IPlugin)assembly.CreateInstance(type.FullName);
                }
            }

            return null;
        }
    }
}
