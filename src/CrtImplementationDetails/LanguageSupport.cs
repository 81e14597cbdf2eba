namespace CrtImplementationDetails
{
	/// <summary>
	/// The state of one module start-up: a GC root holding the error message of the step in progress.
	/// </summary>
	internal struct LanguageSupport
	{
		private bs m_errorMessage;
	}
}
