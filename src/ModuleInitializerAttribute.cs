namespace System.Runtime.CompilerServices
{
	/// <summary>
	/// Marks the method the compiler runs when the module loads; net48 does not declare it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class ModuleInitializerAttribute : Attribute
	{
	}
}
