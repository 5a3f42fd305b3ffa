using System;

namespace Ralvorix.Echo.Shared.Tools
{
    /// <summary>
    /// Implements Argument
    /// </summary>
    public class Argument
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Argument" /> class.
        /// </summary>
        public Argument()
        {
        }
        #endregion Constructors
        #region Public static methods

        /// <summary>
        /// Nots the null.
        /// </summary>
        /// <typeparam name="T">The type of object</typeparam>
        /// <param name="item">The item.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>The item.</returns>
        public static T NotNull<T>(T item, string parameterName = null)
        {
            // Throws ArgumentException, not ArgumentNullException; the message is the parameter
            // name or, without one, the type name.
            if (item == null)
                throw new ArgumentException(parameterName ?? typeof(T).ToString());

            return item;
        }

        #endregion Public static methods
    }
}
