/*
 * Keeps DateTime values within the range that SqlDateTime can hold. Convert clamps an out-of-range
 * value to the nearest bound, while Verify rejects it as null.
 */
using System;
using System.Data.SqlTypes;
using Ralvorix.Service.Utilities.Converters;

namespace Ralvorix.Service.Utilities.Converters.Dates
{
    public class SqlDateNormalizer : IConverter<DateTime>, IConverter<DateTime?>
    {
        public static readonly DateTime MinDate = SqlDateTime.MinValue.Value;
        public static readonly DateTime MaxDate = SqlDateTime.MaxValue.Value;

        /// <summary>
        /// Example: DateTime.MinValue lies below MinDate and comes back as MinDate; an in-range
        /// value is returned unchanged.
        /// </summary>
        public DateTime Convert(DateTime date)
        {
            if (date < MinDate)
            {
                return MinDate;
            }
            
            if (date > MaxDate)
            {
                return MaxDate;
            }
            
            return date;
        }
        
        public DateTime? Convert(DateTime? obj)
        {
            // The nullable overload clamps values the same way and keeps null as null.
            return obj.HasValue ? Convert(obj.Value) : (DateTime?) null;
        }

        /// <summary>
        /// Unlike Convert, an out-of-range value becomes null rather than the bound, so callers can
        /// tell a rejected date from a clamped one.
        /// </summary>
        public DateTime? Verify(DateTime? obj)
        {
            if (!obj.HasValue)
            {
                return null;
            }
            
            if (obj.Value < MinDate || obj.Value > MaxDate)
            {
                return null;
            }
            
            return obj.Value;
        }
    }
}
