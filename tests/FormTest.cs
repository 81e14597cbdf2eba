using System;
using System.Runtime.InteropServices;

/// <summary>
/// The host's part for the tests: a form made by _DN_ELForm_Create on its own thread, ended with
/// _DN_ELForm_Hide, and ANSI strings as the host passes them.
/// </summary>
public unsafe abstract class FormTest : IDisposable
{
	protected readonly void* Form = GlobalFunctions._DN_ELForm_Create(false, 7U);

	public virtual void Dispose()
	{
		GlobalFunctions._DN_ELForm_Hide(Form);
	}

	protected static sbyte* Ansi(string text)
	{
		return (sbyte*)Marshal.StringToHGlobalAnsi(text);
	}

	/// <summary>
	/// Reads a string the bridge returned and frees it with _FreeString.
	/// </summary>
	protected static string Take(sbyte* text)
	{
		string result = new string(text);
		GlobalFunctions._FreeString(text);
		return result;
	}

	/// <summary>
	/// Adds a control the bridge created to the form, as the host does.
	/// </summary>
	protected void* Add(void* control)
	{
		GlobalFunctions._DN_AddControl(Form, control);
		return control;
	}
}
