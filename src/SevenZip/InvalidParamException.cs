using System;

namespace SevenZip
{
	/// <summary>
	/// The exception that is thrown when a parameter is invalid.
	/// </summary>
	internal class InvalidParamException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InvalidParamException"/> class.
		/// </summary>
		public InvalidParamException() : base("Invalid Parameter") { }
	}
}
