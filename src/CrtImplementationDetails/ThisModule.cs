namespace CrtImplementationDetails
{
	/// <summary>
	/// A type that stands for this module, so its handle can be found.
	/// </summary>
	internal class ThisModule
	{
	}
}
