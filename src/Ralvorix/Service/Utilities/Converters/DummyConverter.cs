/*
 * Ignores its input and always returns the value given to the constructor.
 */
using System;

namespace Ralvorix.Service.Utilities.Converters
{
    public class DummyConverter<T> : IConverter<T>
    {
        private readonly T DummyValue;

        public DummyConverter(T result)
        {
            DummyValue = result;
        }

        public T Convert(T obj)
        {
            return DummyValue;
        }
    }
}
