using System;
using System.Runtime.InteropServices;

/// <summary>
/// Turns managed objects into the opaque handles the host keeps, and back. Each handle is a
/// GCHandle, so the object stays alive while the host holds it.
/// </summary>
internal static class GlobalHandle
{
	internal unsafe static void* @set(object value)
	{
		if (value == null)
		{
			return null;
		}

		return GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
	}

	internal unsafe static object @get(void* handle)
	{
		if (handle == null)
		{
			return null;
		}

		return GCHandle.FromIntPtr(new IntPtr(handle)).Target;
	}
}
