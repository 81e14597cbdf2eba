using System;

namespace CrtImplementationDetails
{
	/// <summary>
	/// Raised when a start-up step of the module fails; the message is the one stored for that step.
	/// </summary>
	[Serializable]
	internal class ModuleLoadException : Exception
	{
		public ModuleLoadException(string message)
			: base(message)
		{
		}

		public ModuleLoadException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
