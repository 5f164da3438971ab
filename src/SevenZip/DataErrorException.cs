using System;

namespace SevenZip
{
	/// <summary>
	/// The exception that is thrown when a data error occurs.
	/// </summary>
	internal class DataErrorException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DataErrorException"/> class.
		/// </summary>
		public DataErrorException() : base("Data Error") { }
	}
}
