using System.Globalization;
using GARTATRO.Exceptions;

namespace GARTATRO
{
    /// <summary>Reads the prices that the licence forms post.</summary>
    public class StringToDecimalConverter
    {
        /// <summary>
        /// The price typed in the user's number format (a currency symbol allowed); none is 0. Text that
        /// is no number, or a negative price, is refused with a CustomException the form shows.
        /// </summary>
        public decimal ConvertPositivePrice(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0;
            }

            decimal price;
            if (!decimal.TryParse(value.Trim(), NumberStyles.Currency, CultureInfo.CurrentCulture, out price)
                && !decimal.TryParse(value.Trim(), NumberStyles.Currency, CultureInfo.InvariantCulture, out price))
            {
                throw new CustomException("Invalid price.");
            }

            if (price < 0)
            {
                throw new CustomException("The price cannot be negative.");
            }

            return price;
        }
    }
}
