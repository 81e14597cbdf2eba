using System.Runtime.InteropServices;

// Native types that the bridge only handles through pointers. Each is an opaque marker, except where
// the managed code writes into it (bs, PostDllMain, CrtImplementationDetails.LanguageSupport).

internal struct HWND__
{
}

internal struct HICON__
{
}

internal struct HINSTANCE__
{
}

internal struct tagMSG
{
}

internal struct _RTL_CRITICAL_SECTION
{
}

internal struct _EXCEPTION_POINTERS
{
}

internal struct _s__ThrowInfo
{
}

internal struct _GUID
{
}

internal struct CArchive
{
}

internal struct CPlex
{
}

internal struct __POSITION
{
}

/// <summary>
/// A flag at offset 0 and an instance handle at offset 4, as _PDM__ctor writes them.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal unsafe struct PostDllMain
{
	private int m_bAttached;

	private HINSTANCE__* m_hInstance;
}

internal struct PostRawDllMain
{
}

/// <summary>
/// The native list of control handles.
/// </summary>
internal struct bm
{
	internal struct CNode
	{
	}
}

/// <summary>
/// The native list of CStrings.
/// </summary>
internal struct bn
{
	internal struct CNode
	{
	}
}

/// <summary>
/// The native list of list view items.
/// </summary>
internal struct bp
{
	internal struct CNode
	{
	}
}

/// <summary>
/// The native list of column titles.
/// </summary>
internal struct bo
{
}

/// <summary>
/// A GC root: the handle of a GCHandle that holds the module's current load error message.
/// </summary>
internal unsafe struct bs
{
	private void* m_handle;
}

namespace ATL
{
	/// <summary>
	/// A CString; its character buffer is its first field.
	/// </summary>
	internal struct o
	{
	}

	/// <summary>
	/// A CString read as a simple string.
	/// </summary>
	internal struct q
	{
	}
}

namespace std
{
	internal struct locale
	{
		internal struct facet
		{
		}
	}

	internal struct _Fac_node
	{
	}

	internal struct exception
	{
	}
}
