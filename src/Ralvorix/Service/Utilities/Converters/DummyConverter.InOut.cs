using System;

namespace Ralvorix.Service.Utilities.Converters
{
    /// <summary>
    /// During the conversion returns always constant values 
    /// </summary>
    /// <typeparam name="Tin">Type of objects to convert</typeparam>
    /// <typeparam name="Tout">Result objects type</typeparam>
    public class DummyConverter<Tin, Tout> : IConverter<Tin, Tout>
    {
        private readonly Tout dummyValue;

        public DummyConverter(Tout result)
        {
            dummyValue = result;
        }

        public Tout Convert(Tin obj)
        {
            return dummyValue;
        }
    }
}
