namespace Ralvorix.Echo.Client.WindowsService
{
    using System;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.ComponentModel.Composition.Registration;
    using System.Linq;
    using Ralvorix.Echo.Client.IBL;
    using Ralvorix.Echo.Server;
    using Ralvorix.Echo.Server.Domain;

    public static class ServiceLocator
    {
        private static CompositionContainer _container;

        public static void Initialize(string directory)
        {
            var registration = new RegistrationBuilder();

            // BL types are non-shared, so each GetInstance call returns a new object.
            registration.ForTypesMatching(x => x.Namespace != null && x.Namespace.StartsWith("Ralvorix.Echo.Client.BL"))
                .ExportInterfaces()
                .SetCreationPolicy(CreationPolicy.NonShared);

            // The app settings are shared, so all importers see one instance.
            registration.ForType<AppSettingsClient>()
                .ExportInterfaces()
                .SetCreationPolicy(CreationPolicy.Shared);

            var catalog = new AggregateCatalog();
            // Both dll and exe files in the folder are scanned, so parts inside the service
            // executable itself are also found.
            catalog.Catalogs.Add(new DirectoryCatalog(directory, "*.dll", registration));
            catalog.Catalogs.Add(new DirectoryCatalog(directory, "*.exe", registration));
            _container = new CompositionContainer(catalog);
            _container.ComposeParts();
        }

        public static T GetInstance<T>()
        {
            // GetExportedValue throws if there is no export of T or if there is more than one.
            var data = _container.GetExportedValue<T>();

            return data;
        }

        public static object GetFromType(Type type)
        {
            // This returns a Lazy export wrapper, not the value itself, and returns null when
            // there is no match.
            var result = _container.GetExports(type, null, string.Empty).FirstOrDefault();

            return result;
        }
    }
}
