using Ralvorix.Service.Utilities.MacAddresses;
using System.Collections.Generic;
using System.Linq;

namespace Ralvorix.Echo.Client.BL.Scanning.Model.Mac
{
	/// <summary>
	/// List of mac addresses
	/// </summary>
	public class MacAddressCollection : IMacAddressCollection, IEnumerable<string>
	{
        /// <summary>
        /// List of mac addresses
        /// </summary>
		private readonly List<string> macAddresses;

		/// <summary>
		/// Constructor for the MacAddressCollection class
		/// </summary>
		public MacAddressCollection()
		{
			this.macAddresses = new List<string>();
		}

		/// <summary>
		/// Gets the enumerator of string for the IMacAddressCollection class
		/// </summary>
		/// <returns>Enumerator of strings</returns>
		public IEnumerator<string> GetEnumerator()
		{
            // Adding or removing while enumerating makes the next step throw
            // InvalidOperationException.
            return this.macAddresses.GetEnumerator();
		}

        /// <summary>
        /// Gets the enumerator 
        /// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		/// <summary>
		/// Adds an entry at the end of the list
		/// </summary>
		/// <param name="obj">The string to be added</param>
		public void AddLast(string obj)
		{
			// Duplicates and null are accepted unchecked.
			this.macAddresses.Add(obj);
		}

		/// <summary>
		/// Gets the first entry of the list
		/// </summary>
		/// <returns>The first entry</returns>
		public string GetFirst()
		{
			// Returns null rather than throwing when the list is empty.
			return this.macAddresses.FirstOrDefault<string>();
		}

		/// <summary>
		/// Adds an entry at the start of the list
		/// </summary>
		/// <param name="obj">The string to be added</param>
		public void AddFirst(string obj)
		{
			// Shifts every existing entry up one index.
			this.macAddresses.Insert(0, obj);
		}

		/// <summary>
		/// Removes the specified string from the list
		/// </summary>
		/// <param name="obj">The string to be removed</param>
		public void Remove(string obj)
		{
			// Removes only the first matching entry, compared case-sensitively, so a duplicate or
			// a differently cased address stays; an absent value is silently ignored.
			this.macAddresses.Remove(obj);
		}
	}
}
