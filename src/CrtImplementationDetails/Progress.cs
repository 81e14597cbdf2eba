namespace CrtImplementationDetails
{
	/// <summary>
	/// How far one start-up step of the module has come.
	/// </summary>
	internal class Progress
	{
		internal enum State
		{
			NotStarted,
			Started,
			Finished
		}
	}
}
