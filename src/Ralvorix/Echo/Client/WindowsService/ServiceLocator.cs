namespace Ralvorix.Echo.Client.WindowsService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Ralvorix.Echo.Client.IBL;
    using Ralvorix.Echo.Server;
    using Ralvorix.Echo.Server.Domain;

    public static class ServiceLocator
    {
        private static Dictionary<Type, Func<object>> _container;

        public static void Initialize(string directory)
        {
            // MEF's RegistrationBuilder is not in Mono, so its conventions are applied here by
            // reflection over the same files.
            // Both dll and exe files in the folder are scanned, so parts inside the service
            // executable itself are also found.
            var types = Directory.GetFiles(directory, "*.dll").Concat(Directory.GetFiles(directory, "*.exe"))
                .SelectMany(LoadTypes)
                .Where(x => x != null && x.IsClass && !x.IsAbstract);
            _container = new Dictionary<Type, Func<object>>();

            // BL types are non-shared, so each GetInstance call returns a new object.
            foreach (var type in types.Where(x => x.Namespace != null && x.Namespace.StartsWith("Ralvorix.Echo.Client.BL")))
                foreach (var contract in type.GetInterfaces())
                    _container[contract] = () => Activator.CreateInstance(type);

            // The app settings are shared, so all importers see one instance.
            var appSettings = new Lazy<object>(() => new AppSettingsClient());
            foreach (var contract in typeof(AppSettingsClient).GetInterfaces())
                _container[contract] = () => appSettings.Value;
        }

        private static Type[] LoadTypes(string file)
        {
            try
            {
                // Loading by name gives the assembly already loaded, such as the service itself.
                return Assembly.Load(AssemblyName.GetAssemblyName(file)).GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
            catch (BadImageFormatException)
            {
                return new Type[0];
            }
        }

        public static T GetInstance<T>()
        {
            // Throws if there is no export of T.
            var data = (T)_container[typeof(T)]();

            return data;
        }

        public static object GetFromType(Type type)
        {
            // This returns a Lazy export wrapper, not the value itself, and returns null when
            // there is no match.
            var result = _container.TryGetValue(type, out var export) ? new Lazy<object>(export) : null;

            return result;
        }
    }
}
