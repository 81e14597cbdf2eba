using System;

namespace CrtImplementationDetails
{
	/// <summary>
	/// Raised when cleaning up after a failed start-up fails too. It keeps the first failure as its
	/// inner exception and the cleanup's failure as the nested one.
	/// </summary>
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		private readonly Exception m_nestedException;

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
			: base(message, innerException)
		{
			m_nestedException = nestedException;
		}
	}
}
