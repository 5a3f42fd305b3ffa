/*
 * Runs converters in the order given, feeding each one's output to the next. With no converters,
 * the input comes back unchanged.
 */
using System.Collections.Generic;

namespace Ralvorix.Service.Utilities.Converters
{
    public class PipedConverter<T> : IConverter<T>
    {
        private readonly List<IConverter<T>> converters;

        public PipedConverter(params IConverter<T>[] converters)
        {
            // The array is copied, so later changes to it do not alter the pipeline.
            this.converters = new List<IConverter<T>>(converters);
        }

        public T Convert(T obj)
        {
            foreach (IConverter<T> converter in converters)
            {
                obj = converter.Convert(obj);
            }

            return obj;
        }
    }
}
