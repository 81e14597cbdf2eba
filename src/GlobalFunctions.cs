/*
 * Connects a native host to Windows Forms controls, and also holds the module's start-up and
 * shut-down plumbing. Each _Create* function builds a managed control, tags it with the caller's
 * uint Source through SetELHandle, and returns the opaque pointer from GlobalHandle.@set. Every
 * other accessor takes that pointer back through GlobalHandle.@get and casts the result to the
 * control type it expects. WinForms enums cross the boundary as small integer codes, mapped by
 * switches in both directions, and native linked lists are read through raw pointer offsets. The
 * rest keeps init flags, a reference-counted lock around encoded at-exit function lists that grow
 * on demand, GC-rooted load-error messages, and facet cleanup under a native lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;

internal partial class GlobalFunctions
{
	/// <summary>
	/// Set to 1 by the Interlocked.Exchange in _DomainUnload, so the unload body runs at most once
	/// while it stays 1; _ResetUninitialized returns it to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int Uninitialized;

	/// <summary>
	/// Each of these progress fields is set back to NotStarted by its own _Reset* method further
	/// down.
	/// </summary>
	[FixedAddressValueType]
	internal static d.Progress.State InitializedVtables;

	[FixedAddressValueType]
	internal static bool IsDefaultDomain;

	[FixedAddressValueType]
	internal static d.Progress.State InitializedNative;

	/// <summary>
	/// _DomainUnload does nothing while this is 0; _ResetInitialized writes 0 here.
	/// </summary>
	[FixedAddressValueType]
	internal static int Initialized;

	[FixedAddressValueType]
	internal static d.Progress.State InitializedPerProcess;

	[FixedAddressValueType]
	internal static d.Progress.State InitializedPerAppDomain;

	/// <summary>
	/// Slot capacity of the app-domain exit list: 32 after _initatexit_app_domain, then raised by
	/// _atexit_helper as the list grows.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	// The exit lists' slots are typed void** (each holds a delegate*<void>): Mono cannot compile a
	// pointer to a function pointer type.
	[FixedAddressValueType]
	internal static unsafe void** __onexitbegin_app_domain;

	/// <summary>
	/// Both list pointers are stored as EncodePointer results, so any reader must call
	/// DecodePointer before using them as addresses.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void** __onexitend_app_domain;

	/// <summary>
	/// _GetLockHandle returns null while this is null, and otherwise returns the GCHandle rebuilt
	/// from it; _SetLockObject clears it before calling xt.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* LockHandle;

	/// <summary>
	/// Counts lock references: _AddLockReference sets it to 0 when it creates a new lock object and
	/// then adds one, and _ReleaseLockReference calls xv when the count drops to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int LockCount;

	/// <summary>
	/// Paired with EncodePointer: the exit-list pointers are encoded when stored and decoded on
	/// each read in _atexit_helper.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	public static extern unsafe void* DecodePointer(void* Ptr);

	[DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _encoded_null();

	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	public static extern unsafe void* EncodePointer(void* Ptr);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ATL.o* ConstructString(ATL.o* str);

	[DllImport("KERNEL32.dll", EntryPoint = "DeleteCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void NativeRoutine1(uint value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void NativeRoutine2(uint value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void NativeRoutine3(uint value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void NativeRoutine4(uint value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void NativeRoutine5(uint value);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ATL.o* ConstructString(ATL.o* str, ATL.o* source);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroyString(ATL.o* str);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ATL.o* AssignString(ATL.o* str, sbyte* source);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void UnPack(int* first, int* second, int* third, int* fourth, int count);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe sbyte* GetStringBuffer(ATL.q* str);

	[DllImport("USER32.dll", EntryPoint = "GetMessageA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetMessageA(tagMSG* lpMsg, HWND__* hWnd, uint wMsgFilterMin, uint wMsgFilterMax);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void NativeRoutine6(uint value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint NativeStringFunction(sbyte* first, sbyte* second);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void NativeStringRoutine(sbyte* first, sbyte* second);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void NativePointerRoutine(uint value, void* pointer);

	[DllImport("USER32.dll", EntryPoint = "LoadIconA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe HICON__* LoadIconA(HINSTANCE__* hInstance, sbyte* lpIconName);

	[DllImport("USER32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int TranslateMessage(tagMSG* lpMsg);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint dwMilliseconds);

	[DllImport("USER32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int PostMessageA(HWND__* hWnd, uint Msg, uint wParam, int lParam);

	[DllImport("USER32.dll", EntryPoint = "DispatchMessageA", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DispatchMessageA(tagMSG* lpMsg);

	[DllImport("USER32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DestroyIcon(HICON__* hIcon);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ATL.o* AssignString(ATL.o* str, ATL.o* source);

	[DllImport("MSVCP100.dll", EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* @new(uint _Size);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint ArchiveRead(CArchive* ar, void* buffer, uint count);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void ArchiveWrite(CArchive* ar, void* buffer, uint count);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint ArchiveReadCount(CArchive* ar);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void ArchiveWriteCount(CArchive* ar, uint count);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowInvalidArgException();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void ArchiveSerializeStrings(CArchive* ar, ATL.o* elements, int count);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void delete(void* pointer);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe CPlex* PlexCreate(CPlex** head, uint max, uint elementSize);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void PlexFreeDataChain(CPlex* plex);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void FreeBlock(void* pointer);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void AfxThrowArchiveException(int cause, sbyte* fileName);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int InternalDllMain(HINSTANCE__* hInstance, uint reason, void* reserved);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int AfxIsModuleDll();

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe HINSTANCE__* AfxGetInstanceHandleHelper();

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RawDllMain(HINSTANCE__* hInstance, uint reason, void* reserved);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* _getFiberPtrId();

	[DllImport("MSVCR100.dll", EntryPoint = "_amsg_exit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _amsg_exit(int _Code);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("msvcrt.dll", EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* pExPtrs);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe std.locale.facet* ReleaseFacet(std.locale.facet* facet);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void _CxxThrowException(void* pExceptionObject, _s__ThrowInfo* pThrowInfo);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void EnterNativeLock(int kind);

	[DllImport("mfcrt")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void LeaveNativeLock(int kind);

	[DllImport("MSVCR100.dll", EntryPoint = "??0exception@std@@QAE@ABV01@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe std.exception* CopyException(std.exception* target, std.exception* source);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroyException(std.exception* target);

	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* memcpy(void* destination, void* source, uint count);

	/// <summary>
	/// Registers rl for exit-time calls through _atexit_m, the same route _RawDllMainInit uses for
	/// its own exit hook.
	/// </summary>
	internal unsafe static void __onexitinit_app_domain()
	{
		_atexit_m((delegate*<void>)(&rl));
	}

	/// <summary>
	/// Every _Create* function follows the same three steps: build the control, tag it with Source,
	/// and return the handle that later calls pass back in as Source.
	/// </summary>
	internal unsafe static void* _CreateButton(uint Source)
	{
		AsyncButton button = new AsyncButton();
		button.SetELHandle(Source);
		return GlobalHandle.@set(button);
	}

	internal unsafe static void* _CreateCheckBox(uint Source)
	{
		AsyncCheckBox result = new AsyncCheckBox();
		result.SetELHandle(Source);
		return GlobalHandle.@set(result);
	}

	/// <summary>
	/// The explicit cast throws InvalidCastException if the handle resolves to an object of another
	/// type; the other typed accessors below behave the same way.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _GetCheck(void* Source)
	{
		return ((AsyncCheckBox)GlobalHandle.@get(Source)).GetChecked();
	}

	internal unsafe static void _SetCheck(void* Source, [MarshalAs(UnmanagedType.U1)] bool value)
	{
		((AsyncCheckBox)GlobalHandle.@get(Source)).SetChecked(value);
	}

	internal unsafe static void* _CreateComboBox(uint Source)
	{
		AsyncComboBox comboBox = new AsyncComboBox();
		comboBox.SetELHandle(Source);
		return GlobalHandle.@set(comboBox);
	}

	/// <summary>
	/// The native string is copied up to its terminating null byte before the item is added, so the
	/// caller keeps ownership of its buffer.
	/// </summary>
	internal unsafe static void _AddString(void* Source, sbyte* value)
	{
		((AsyncComboBox)GlobalHandle.@get(Source)).AddItem(new string(value));
	}

	/// <summary>
	/// Removes an item only for indices 0 through Count-1. For example, with 3 items the indices 0,
	/// 1 and 2 are removed and true is returned, while 3 or -1 return false and leave the list as
	/// it was.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _DeleteItem(void* Source, int index)
	{
		AsyncComboBox comboBox = (AsyncComboBox)GlobalHandle.@get(Source);
		bool result;
		if ((index < comboBox.Items.Count) && (index >= 0))
		{
			comboBox.RemoveItem(index);
			result = true;
		}
		else
		{
			result = false;
		}

		return result;
	}

	/// <summary>
	/// Unlike _DeleteItem, this also accepts -1 and passes it to SetSelectedIndex. With 3 items,
	/// the indices -1 through 2 return true and 3 returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _SetCurSel(void* Source, int index)
	{
		AsyncComboBox comboBox = (AsyncComboBox)GlobalHandle.@get(Source);
		bool result;
		if ((index < comboBox.Items.Count) && (index >= -1))
		{
			comboBox.SetSelectedIndex(index);
			result = true;
		}
		else
		{
			result = false;
		}

		return result;
	}

	internal unsafe static int _GetCurSel(void* Source)
	{
		return ((AsyncComboBox)GlobalHandle.@get(Source)).GetSelectedIndex();
	}

	/// <summary>
	/// The text is copied into unmanaged memory by Marshal.StringToHGlobalAnsi. The caller owns the
	/// returned buffer and frees it with _FreeString.
	/// </summary>
	internal unsafe static sbyte* _GetIndexText(void* Source)
	{
		return (sbyte*)(void*)(IntPtr)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(((AsyncComboBox)GlobalHandle.@get(Source)).GetSelectedText());
	}

	/// <summary>
	/// Codes 0, 1 and 2 stand for Simple, DropDown and DropDownList, the same codes _SetStyle
	/// accepts.
	/// </summary>
	internal unsafe static int _GetStyle(void* Source)
	{
		int result = 0;
		switch (((AsyncComboBox)GlobalHandle.@get(Source)).DropDownStyle)
		{
			case ComboBoxStyle.Simple:
				result = 0;
				break;
			case ComboBoxStyle.DropDown:
				result = 1;
				break;
			case ComboBoxStyle.DropDownList:
				result = 2;
				break;
		}

		return result;
	}

	/// <summary>
	/// A code outside 0 to 2 matches no case, so the style is left unchanged.
	/// </summary>
	internal unsafe static void _SetStyle(void* Source, int Style)
	{
		AsyncComboBox comboBox = (AsyncComboBox)GlobalHandle.@get(Source);
		switch (Style)
		{
			case 0:
				comboBox.DropDownStyle = ComboBoxStyle.Simple;
				break;
			case 1:
				comboBox.DropDownStyle = ComboBoxStyle.DropDown;
				break;
			case 2:
				comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				break;
		}
	}

	internal unsafe static int _FindStringExact(void* Source, sbyte* value)
	{
		return ((AsyncComboBox)GlobalHandle.@get(Source)).FindStringExactE(new string(value));
	}

	internal unsafe static int _FindString(void* Source, sbyte* value)
	{
		return ((AsyncComboBox)GlobalHandle.@get(Source)).FindStringE(new string(value));
	}

	internal unsafe static void _SetSort(void* Source, [MarshalAs(UnmanagedType.U1)] bool value)
	{
		((AsyncComboBox)GlobalHandle.@get(Source)).SetSorted(value);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _GetSort(void* Source)
	{
		return ((AsyncComboBox)GlobalHandle.@get(Source)).GetSorted();
	}

	internal unsafe static int _GetCount(void* Source)
	{
		return ((AsyncComboBox)GlobalHandle.@get(Source)).GetCount();
	}

	/// <summary>
	/// AsyncControl's static helpers take the object without a cast, so this and the size, text,
	/// dock, visibility, enable and color accessors below work on any handle. The result is an
	/// unmanaged ANSI copy that must be released with _FreeString.
	/// </summary>
	internal unsafe static sbyte* _GetText(void* Source)
	{
		return (sbyte*)(void*)(IntPtr)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(AsyncControl.GetText(GlobalHandle.@get(Source)));
	}

	internal unsafe static int _GetWidth(void* Source)
	{
		return AsyncControl.GetWidth(GlobalHandle.@get(Source));
	}

	internal unsafe static void _SetWidth(void* Source, int width)
	{
		AsyncControl.SetWidth(GlobalHandle.@get(Source), width);
	}

	internal unsafe static int _GetHeight(void* Source)
	{
		return AsyncControl.GetHeight(GlobalHandle.@get(Source));
	}

	internal unsafe static void _SetHeight(void* Source, int height)
	{
		AsyncControl.SetHeight(GlobalHandle.@get(Source), height);
	}

	internal unsafe static void _SetText(void* Source, sbyte* text)
	{
		AsyncControl.SetText(GlobalHandle.@get(Source), new string(text));
	}

	/// <summary>
	/// The two coordinates are packed into a Point before being handed to AsyncControl.Location.
	/// </summary>
	internal unsafe static void _CL_Control_MoveWindowTo(void* Source, int x, int y)
	{
		Point point = new Point(x, y);
		AsyncControl.Location(GlobalHandle.@get(Source), point);
	}

	/// <summary>
	/// Returns a code from 0 to 5 for None, Top, Bottom, Left, Right and Fill. Any other DockStyle
	/// value returns 0.
	/// </summary>
	internal unsafe static int _GetDockStyle(void* Source)
	{
		int result = 0;
		switch (AsyncControl.GetDock(GlobalHandle.@get(Source)))
		{
			case DockStyle.None:
				result = 0;
				break;
			case DockStyle.Top:
				result = 1;
				break;
			case DockStyle.Bottom:
				result = 2;
				break;
			case DockStyle.Left:
				result = 3;
				break;
			case DockStyle.Right:
				result = 4;
				break;
			case DockStyle.Fill:
				result = 5;
				break;
		}

		return result;
	}

	/// <summary>
	/// Unlike _GetDockStyle, no mapping is done here: the integer code goes to SetDock as it is.
	/// </summary>
	internal unsafe static void _SetDockStyle(void* Source, int dockStyle)
	{
		AsyncControl.SetDock(GlobalHandle.@get(Source), dockStyle);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _GetVisible(void* Source)
	{
		return AsyncControl.GetVisible(GlobalHandle.@get(Source));
	}

	internal unsafe static void _SetVisible(void* Source, [MarshalAs(UnmanagedType.U1)] bool value)
	{
		AsyncControl.SetVisible(GlobalHandle.@get(Source), value);
	}

	internal unsafe static void _SetFormEnable(void* Source, [MarshalAs(UnmanagedType.U1)] bool value)
	{
		AsyncControl.SetEnabled(GlobalHandle.@get(Source), value);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _GetFormEnable(void* Source)
	{
		return AsyncControl.GetEnabled(GlobalHandle.@get(Source));
	}

	internal unsafe static int _CL_Control_GetBkColor(void* Source)
	{
		return AsyncControl.GetBackColor(GlobalHandle.@get(Source));
	}

	internal unsafe static int _CL_Control_GetFrontColor(void* Source)
	{
		return AsyncControl.GetForeColor(GlobalHandle.@get(Source));
	}

	internal unsafe static void _CL_Control_SetBkColor(void* Source, int Color)
	{
		AsyncControl.SetBackColor(GlobalHandle.@get(Source), Color);
	}

	internal unsafe static void _CL_Control_SetFrontColor(void* Source, int Color)
	{
		AsyncControl.SetForeColor(GlobalHandle.@get(Source), Color);
	}

	/// <summary>
	/// Thin wrappers that route to the ANSI Win32 message functions declared above.
	/// </summary>
	internal unsafe static int GetMessage(tagMSG* lpMsg, HWND__* hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
	{
		return GetMessageA(lpMsg, hWnd, wMsgFilterMin, wMsgFilterMax);
	}

	internal unsafe static int DispatchMessage(tagMSG* lpMsg)
	{
		return DispatchMessageA(lpMsg);
	}

	internal unsafe static ArrayList _BuildControlList(bm* pControls)
	{
		// Reads the list head, the second pointer-sized field of the native list object. Each
		// node holds its next pointer first, its previous pointer second and its payload third.
		__POSITION* pos = *(__POSITION**)((nint)pControls + sizeof(void*));
		// An empty list, with a null head, returns an empty ArrayList.
		ArrayList buildList = new ArrayList();
		if (null != pos)
		{
			do
			{
				bm.CNode* node = (bm.CNode*)pos;
				pos = *(__POSITION**)pos; // + 0, pointer of next CNode
				// The payload is a pointer-sized handle. GlobalHandle.@get turns it back into the
				// managed control, so the list keeps node order from head to tail.
				buildList.Add(GlobalHandle.@get(*(void**)((nint)node + 2 * sizeof(void*))));
			}
			while (null != pos);
		}

		return buildList;
	}

	/// <summary>
	/// Starts a form on a thread of its own, waits until the form exists, and returns its handle.
	/// </summary>
	internal unsafe static void* _DN_ELForm_Create([MarshalAs(UnmanagedType.U1)] bool bModal, uint Source)
	{
		// Manual-reset, so a signal sent before WaitOne starts is not lost.
		EventWaitHandle created = new EventWaitHandle(false, EventResetMode.ManualReset);
		FormCreatorThread creator = new FormCreatorThread(bModal, Source, created);
		Thread thread = new Thread(creator.Run);
		// A background thread, so an open form does not keep the process alive once the host is done.
		thread.IsBackground = true;
		// Windows Forms needs its UI threads to run in a single-threaded apartment, and this must
		// be set before Start.
		thread.SetApartmentState(ApartmentState.STA);
		thread.Start();
		// Blocks the caller with no timeout until the event is set.
		created.WaitOne();
		created.Close();
		// GetForm is read only after the wait, and a new handle for that form is what the host
		// keeps.
		return GlobalHandle.@set(creator.GetForm());
	}

	/// <summary>
	/// A handle that resolves to null is ignored rather than dereferenced.
	/// </summary>
	internal unsafe static void _DN_ELForm_Close(void* pDotNetHandle)
	{
		AsyncForm asyncForm = (AsyncForm)GlobalHandle.@get(pDotNetHandle);
		if (asyncForm != null)
		{
			asyncForm._Close();
		}
	}

	internal unsafe static void _DN_AddControl(void* pDotNetHandle, void* pControlDotNetHandle)
	{
		AsyncContainerControl.AddControl(GlobalHandle.@get(pDotNetHandle), GlobalHandle.@get(pControlDotNetHandle));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _DN_ELForm_IsCreated(void* pDotNetHandle)
	{
		// True exactly when the handle resolves to a non-null object; the ternary only converts
		// that test to a bool.
		return (((AsyncForm)GlobalHandle.@get(pDotNetHandle) != null) ? 1 : 0) != 0;
	}

	internal unsafe static uint _GetErr(void* pDotNetHandle)
	{
		return ((AsyncForm)GlobalHandle.@get(pDotNetHandle)).GetException();
	}

	internal unsafe static void _DN_FormSetTop(void* pDotNetHandle, [MarshalAs(UnmanagedType.U1)] bool bOnTop)
	{
		((AsyncForm)GlobalHandle.@get(pDotNetHandle)).TopMost = bOnTop;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _DN_FormIsTop(void* pDotNetHandle)
	{
		return ((AsyncForm)GlobalHandle.@get(pDotNetHandle)).TopMost;
	}

	/// <summary>
	/// Shuts down a form that runs on its own thread and waits for that thread to end.
	/// </summary>
	internal unsafe static void _DN_ELForm_Hide(void* pDotNetHandle)
	{
		AsyncForm asyncForm = (AsyncForm)GlobalHandle.@get(pDotNetHandle);
		Thread thread = asyncForm.GetThread();
		HWND__* hwnd = asyncForm.GetWindowHandle();
		// CanClose is set before the message is posted, so the flag is already in place when the
		// form's thread handles it.
		asyncForm.CanClose = true;
		// 1025 is WM_USER + 1, a private message. PostMessageA queues it and returns without
		// waiting for the form to handle it.
		PostMessageA(hwnd, 1025, 0U, 0);
		// Join blocks the caller until the form's thread ends, so the method returns only after
		// that thread has finished.
		thread.Join();
	}

	internal unsafe static void _DN_FormShow(void* pDotNetHandle)
	{
		((AsyncForm)GlobalHandle.@get(pDotNetHandle)).Show();
	}

	/// <summary>
	/// Returns 0, 1 or 2 for Normal, Minimized and Maximized.
	/// </summary>
	internal unsafe static int _GetWindowState(void* pDotNetHandle)
	{
		int result = 0;
		switch (((AsyncForm)GlobalHandle.@get(pDotNetHandle)).WindowState)
		{
			case FormWindowState.Normal:
				result = 0;
				break;
			case FormWindowState.Minimized:
				result = 1;
				break;
			case FormWindowState.Maximized:
				result = 2;
				break;
		}

		return result;
	}

	/// <summary>
	/// Any code other than 1 or 2 falls back to Normal, unlike _SetStyle, which ignores unknown
	/// codes.
	/// </summary>
	internal unsafe static void _SetWindowState(void* pDotNetHandle, int value)
	{
		AsyncForm asyncForm = (AsyncForm)GlobalHandle.@get(pDotNetHandle);
		FormWindowState state = FormWindowState.Normal;
		switch (value)
		{
			case 0:
				state = FormWindowState.Normal;
				break;
			case 1:
				state = FormWindowState.Minimized;
				break;
			case 2:
				state = FormWindowState.Maximized;
				break;
		}

		asyncForm.SetWindowState(state);
	}

	internal unsafe static void* _CreateGroupBox(uint Source)
	{
		AsyncGroupBox groupBox = new AsyncGroupBox();
		groupBox.SetELHandle(Source);
		return GlobalHandle.@set(groupBox);
	}

	internal unsafe static void* _CreateLabel(uint Source)
	{
		AsyncLabel label = new AsyncLabel();
		label.SetELHandle(Source);
		return GlobalHandle.@set(label);
	}

	internal unsafe static void* _CreateLinkLabel(uint Source)
	{
		AsyncLinkLabel linkLabel = new AsyncLinkLabel();
		linkLabel.SetELHandle(Source);
		return GlobalHandle.@set(linkLabel);
	}

	internal unsafe static int _GetLinkColor(void* Source)
	{
		return ((AsyncLinkLabel)GlobalHandle.@get(Source)).GetLinkColor();
	}

	internal unsafe static int _GetVisitedLinkColor(void* Source)
	{
		return ((AsyncLinkLabel)GlobalHandle.@get(Source)).GetVisitedLinkColor();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _GetVisited(void* Source)
	{
		return ((AsyncLinkLabel)GlobalHandle.@get(Source)).GetVisited();
	}

	/// <summary>
	/// Color.FromArgb throws ArgumentException if any component is outside 0 to 255. For example,
	/// (255, 0, 0, 255) gives opaque blue.
	/// </summary>
	internal unsafe static void _SetLinkColor(void* Source, int a, int r, int g, int b)
	{
		AsyncLinkLabel linkLabel = (AsyncLinkLabel)GlobalHandle.@get(Source);
		Color color = Color.FromArgb(a, r, g, b);
		linkLabel.SetLinkColor(color);
	}

	internal unsafe static void _SetVisitedLinkColor(void* Source, int a, int r, int g, int b)
	{
		AsyncLinkLabel linkLabel = (AsyncLinkLabel)GlobalHandle.@get(Source);
		Color color = Color.FromArgb(a, r, g, b);
		linkLabel.SetVisitedLinkColor(color);
	}

	internal unsafe static void _SetVisited(void* Source, [MarshalAs(UnmanagedType.U1)] bool bValue)
	{
		((AsyncLinkLabel)GlobalHandle.@get(Source)).SetVisited(bValue);
	}

	/// <summary>
	/// Releases native memory through the imported delete routine.
	/// </summary>
	internal unsafe static void _DeletePointer(void* p)
	{
		delete(p);
	}

	/// <summary>
	/// Builds a column header from native text and width. Alignment codes 0, 1 and 2 give Left,
	/// Right and Center; any other code leaves the header's default alignment.
	/// </summary>
	internal unsafe static ColumnHeader CreateColumnHeader(sbyte* colText, int ncolWidth, int nAlignment)
	{
		ColumnHeader result = new ColumnHeader();
		result.Text = new string(colText);
		result.Width = ncolWidth;
		switch (nAlignment)
		{
			case 0:
				result.TextAlign = HorizontalAlignment.Left;
				break;
			case 1:
				result.TextAlign = HorizontalAlignment.Right;
				break;
			case 2:
				result.TextAlign = HorizontalAlignment.Center;
				break;
		}

		return result;
	}

	internal unsafe static void* _CreateListView(uint Source)
	{
		AsyncListView listCtrl = new AsyncListView();
		listCtrl.SetELHandle(Source);
		return GlobalHandle.@set(listCtrl);
	}

	/// <summary>
	/// An item already placed in a list view gets its sub-items through AsyncListView.AddSubItem. A
	/// detached item gets them appended straight to its own SubItems collection. The 2-, 3- and
	/// 4-column overloads below do the same for each column in order.
	/// </summary>
	internal unsafe static void _AddSubItems(void* Source, sbyte* szCol)
	{
		ListViewItem listViewItem = (ListViewItem)GlobalHandle.@get(Source);
		if (null != listViewItem.ListView)
		{
			((AsyncListView)(object)listViewItem.ListView).AddSubItem(listViewItem, new string(szCol));
		}
		else
		{
			listViewItem.SubItems.Add(new string(szCol));
		}
	}

	internal unsafe static void _AddSubItems(void* Source, sbyte* szCol1, sbyte* szCol2)
	{
		ListViewItem listViewItem = (ListViewItem)GlobalHandle.@get(Source);
		if (null != listViewItem.ListView)
		{
			((AsyncListView)(object)listViewItem.ListView).AddSubItem(listViewItem, new string(szCol1));
			((AsyncListView)(object)listViewItem.ListView).AddSubItem(listViewItem, new string(szCol2));
		}
		else
		{
			listViewItem.SubItems.Add(new string(szCol1));
			listViewItem.SubItems.Add(new string(szCol2));
		}
	}

	internal unsafe static void _AddSubItems(void* Source, sbyte* szCol1, sbyte* szCol2, sbyte* szCol3)
	{
		ListViewItem listViewItem = (ListViewItem)GlobalHandle.@get(Source);
		if (null != listViewItem.ListView)
		{
			((AsyncListView)(object)listViewItem.ListView).AddSubItem(listViewItem, new string(szCol1));
			((AsyncListView)(object)listViewItem.ListView).AddSubItem(listViewItem, new string(szCol2));
			((AsyncListView)(object)listViewItem.ListView).AddSubItem(listViewItem, new string(szCol3));
		}
		else
		{
			listViewItem.SubItems.Add(new string(szCol1));
			listViewItem.SubItems.Add(new string(szCol2));
			listViewItem.SubItems.Add(new string(szCol3));
		}
	}

	internal unsafe static void _AddSubItems(void* Source, sbyte* szCol1, sbyte* szCol2, sbyte* szCol3, sbyte* szCol4)
	{
		ListViewItem listViewItem = (ListViewItem)GlobalHandle.@get(Source);
		if (null != listViewItem.ListView)
		{
			((AsyncListView)(object)listViewItem.ListView).AddSubItem(listViewItem, new string(szCol1));
			((AsyncListView)(object)listViewItem.ListView).AddSubItem(listViewItem, new string(szCol2));
			((AsyncListView)(object)listViewItem.ListView).AddSubItem(listViewItem, new string(szCol3));
			((AsyncListView)(object)listViewItem.ListView).AddSubItem(listViewItem, new string(szCol4));
		}
		else
		{
			listViewItem.SubItems.Add(new string(szCol1));
			listViewItem.SubItems.Add(new string(szCol2));
			listViewItem.SubItems.Add(new string(szCol3));
			listViewItem.SubItems.Add(new string(szCol4));
		}
	}

	/// <summary>
	/// The text becomes the first column of a new, detached item. Further columns are added with
	/// _AddSubItems on the returned handle.
	/// </summary>
	internal unsafe static void* _CreateListViewItem(sbyte* szCol)
	{
		return GlobalHandle.@set(new ListViewItem(new string(szCol)));
	}

	/// <summary>
	/// ListViewItem.Index is -1 while the item is not in a list view.
	/// </summary>
	internal unsafe static int _GetItemIndex(void* Source)
	{
		return ((ListViewItem)GlobalHandle.@get(Source)).Index;
	}

	internal unsafe static void _AddColumns(void* Source, sbyte* szCol1, sbyte* szCol2, sbyte* szCol3, sbyte* szCol4, sbyte* szCol5)
	{
		((AsyncListView)GlobalHandle.@get(Source)).AddColumns(new string(szCol1), new string(szCol2), new string(szCol3), new string(szCol4), new string(szCol5));
	}

	/// <summary>
	/// Each column overload turns every title, width and alignment triple into a header through
	/// CreateColumnHeader, then passes them in order to AddColumns.
	/// </summary>
	internal unsafe static void _AddColumns(void* Source, sbyte* szCol1, int ncolWidth, int nAlignment)
	{
		ColumnHeader outValue = CreateColumnHeader(szCol1, ncolWidth, nAlignment);
		((AsyncListView)GlobalHandle.@get(Source)).AddColumns(outValue);
	}

	internal unsafe static void _AddColumns(void* Source, sbyte* szCol1, int ncolWidth1, int nAlignment1, sbyte* szCol2, int ncolWidth2, int nAlignment2)
	{
		ColumnHeader outValue = CreateColumnHeader(szCol1, ncolWidth1, nAlignment1);
		ColumnHeader outValue2 = CreateColumnHeader(szCol2, ncolWidth2, nAlignment2);
		((AsyncListView)GlobalHandle.@get(Source)).AddColumns(outValue, outValue2);
	}

	internal unsafe static void _AddColumns(void* Source, sbyte* szCol1, int ncolWidth1, int nAlignment1, sbyte* szCol2, int ncolWidth2, int nAlignment2, sbyte* szCol3, int ncolWidth3, int nAlignment3)
	{
		ColumnHeader outValue = CreateColumnHeader(szCol1, ncolWidth1, nAlignment1);
		ColumnHeader outValue2 = CreateColumnHeader(szCol2, ncolWidth2, nAlignment2);
		ColumnHeader outValue3 = CreateColumnHeader(szCol3, ncolWidth3, nAlignment3);
		((AsyncListView)GlobalHandle.@get(Source)).AddColumns(outValue, outValue2, outValue3);
	}

	internal unsafe static void _AddColumns(void* Source, sbyte* szCol1, int ncolWidth1, int nAlignment1, sbyte* szCol2, int ncolWidth2, int nAlignment2, sbyte* szCol3, int ncolWidth3, int nAlignment3, sbyte* szCol4, int ncolWidth4, int nAlignment4)
	{
		ColumnHeader outValue = CreateColumnHeader(szCol1, ncolWidth1, nAlignment1);
		ColumnHeader outValue2 = CreateColumnHeader(szCol2, ncolWidth2, nAlignment2);
		ColumnHeader outValue3 = CreateColumnHeader(szCol3, ncolWidth3, nAlignment3);
		ColumnHeader outValue4 = CreateColumnHeader(szCol4, ncolWidth4, nAlignment4);
		((AsyncListView)GlobalHandle.@get(Source)).AddColumns(outValue, outValue2, outValue3, outValue4);
	}

	internal unsafe static void _AddColumns(void* Source, sbyte* szCol1, int ncolWidth1, int nAlignment1, sbyte* szCol2, int ncolWidth2, int nAlignment2, sbyte* szCol3, int ncolWidth3, int nAlignment3, sbyte* szCol4, int ncolWidth4, int nAlignment4, sbyte* szCol5, int ncolWidth5, int nAlignment5)
	{
		ColumnHeader outValue = CreateColumnHeader(szCol1, ncolWidth1, nAlignment1);
		ColumnHeader outValue2 = CreateColumnHeader(szCol2, ncolWidth2, nAlignment2);
		ColumnHeader outValue3 = CreateColumnHeader(szCol3, ncolWidth3, nAlignment3);
		ColumnHeader outValue4 = CreateColumnHeader(szCol4, ncolWidth4, nAlignment4);
		ColumnHeader outValue5 = CreateColumnHeader(szCol5, ncolWidth5, nAlignment5);
		((AsyncListView)GlobalHandle.@get(Source)).AddColumns(outValue, outValue2, outValue3, outValue4, outValue5);
	}

	internal unsafe static void _AddColumns(void* Source, bo* List)
	{
		// Nodes are walked head to tail, and each payload (the node's third pointer-sized field) is
		// a char pointer used as a column title.
		__POSITION* pos = *(__POSITION**)((nint)List + sizeof(void*));
		AsyncListView lv = (AsyncListView)GlobalHandle.@get(Source);
		if (null != pos)
		{
			do
			{
				__POSITION* node = pos;
				pos = *(__POSITION**)pos;
				sbyte* columnText = *(sbyte**)((nint)node + 2 * sizeof(void*));
				lv.AddColumns(new string(columnText));
			}
			while (null != pos);
		}
	}

	/// <summary>
	/// Copies every string payload, head to tail, into a managed list, then adds it as one row. An
	/// empty native list still adds a row from an empty list.
	/// </summary>
	internal unsafe static void* _AddRow(void* Source, bn* ItemList)
	{
		__POSITION* pos = *(__POSITION**)((nint)ItemList + sizeof(void*));
		AsyncListView lv = (AsyncListView)GlobalHandle.@get(Source);
		List<string> list = new List<string>();
		if (null != pos)
		{
			do
			{
				__POSITION* node = pos;
				pos = *(__POSITION**)pos;
				// The payload is a native string object, so its buffer is fetched before the
				// managed copy is made.
				string item = new string(GetStringBuffer((ATL.q*)((nint)node + 2 * sizeof(void*))));
				list.Add(item);
			}
			while (null != pos);
		}

		// The caller receives a new handle to whatever AddRow returns.
		return GlobalHandle.@set(lv.AddRow(list));
	}

	internal unsafe static void _ClearList(void* Source)
	{
		((AsyncListView)GlobalHandle.@get(Source)).Clear();
	}

	internal unsafe static int _GetMaxRows(void* Source)
	{
		return ((AsyncListView)GlobalHandle.@get(Source)).GetMaxNumberOfRows();
	}

	internal unsafe static void _SetMaxRows(void* Source, int rows)
	{
		((AsyncListView)GlobalHandle.@get(Source)).SetMaxNumberOfRows(rows);
	}

	internal unsafe static int _GetTotalRow(void* Source)
	{
		return ((AsyncListView)GlobalHandle.@get(Source)).RowsCount();
	}

	internal unsafe static int _GetColumn(void* Source)
	{
		return ((AsyncListView)GlobalHandle.@get(Source)).ColumnsCount();
	}

	/// <summary>
	/// The search result is passed through GlobalHandle.@set, so the caller gets a handle rather
	/// than the item itself.
	/// </summary>
	internal unsafe static void* _FindItemWithText(void* Source, sbyte* szText)
	{
		return GlobalHandle.@set(((AsyncListView)GlobalHandle.@get(Source)).FindItemWithTextE(new string(szText)));
	}

	internal unsafe static void _CL_AsyncListView_SetFullRowSelect(void* Source, [MarshalAs(UnmanagedType.U1)] bool value)
	{
		((AsyncListView)GlobalHandle.@get(Source)).SetFullRowSelect(value);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _GetFullRowSelect(void* Source)
	{
		return ((AsyncListView)GlobalHandle.@get(Source)).GetFullRowSelect();
	}

	/// <summary>
	/// The codes are not the numeric SortOrder values: 1 means Descending and 2 Ascending.
	/// _GetSortType uses the same mapping, so values survive a round trip. Any other code falls
	/// back to None.
	/// </summary>
	internal unsafe static void _SetSortType(void* Source, int value)
	{
		AsyncListView listView = (AsyncListView)GlobalHandle.@get(Source);
		SortOrder order = SortOrder.None;
		switch (value)
		{
			case 0:
				order = SortOrder.None;
				break;
			case 1:
				order = SortOrder.Descending;
				break;
			case 2:
				order = SortOrder.Ascending;
				break;
		}

		listView.SetSorting(order);
	}

	internal unsafe static int _GetSortType(void* Source)
	{
		int result = 0;
		switch (((AsyncListView)GlobalHandle.@get(Source)).Sorting)
		{
			case SortOrder.None:
				result = 0;
				break;
			case SortOrder.Descending:
				result = 1;
				break;
			case SortOrder.Ascending:
				result = 2;
				break;
		}

		return result;
	}

	/// <summary>
	/// Empties a native list of control handles in place. Head, tail, count and free list are
	/// zeroed, and the node storage goes back through PlexFreeDataChain. The managed controls
	/// behind the handles are not touched.
	/// </summary>
	internal unsafe static void _ControlList_RemoveAll(bm* a)
	{
		bm.CNode* ptr = *(bm.CNode**)((nint)a + sizeof(void*));
		if (null != ptr)
		{
			do
			{
				ptr = *(bm.CNode**)ptr;
			}
			while (null != ptr);
		}

		*(nint*)((nint)a + 3 * sizeof(void*)) = 0;
		*(nint*)((nint)a + 4 * sizeof(void*)) = 0;
		*(nint*)((nint)a + 2 * sizeof(void*)) = 0;
		*(nint*)((nint)a + sizeof(void*)) = 0;
		// The count, free list, tail and head (fields 3, 4, 2 and 1, each pointer-sized) are zeroed
		// first and the block chain (field 5) is freed last. The block pointer is then cleared so
		// that a second call does not free it again.
		PlexFreeDataChain(*(CPlex**)((nint)a + 5 * sizeof(void*)));
		*(nint*)((nint)a + 5 * sizeof(void*)) = 0;
	}

	internal unsafe static void _StringList_RemoveAll(bn* a)
	{
		// Same layout and reset order as _ControlList_RemoveAll, except that each node's string
		// payload is destroyed first.
		bn.CNode* ptr = *(bn.CNode**)((nint)a + sizeof(void*));
		if (null != ptr)
		{
			do
			{
				// Each node's string must be destroyed before its block chain is freed, or the
				// string's storage is never released.
				DestroyString((ATL.o*)((nint)ptr + 2 * sizeof(void*)));
				ptr = *(bn.CNode**)ptr;
			}
			while (null != ptr);
		}

		*(nint*)((nint)a + 3 * sizeof(void*)) = 0;
		*(nint*)((nint)a + 4 * sizeof(void*)) = 0;
		*(nint*)((nint)a + 2 * sizeof(void*)) = 0;
		*(nint*)((nint)a + sizeof(void*)) = 0;
		PlexFreeDataChain(*(CPlex**)((nint)a + 5 * sizeof(void*)));
		*(nint*)((nint)a + 5 * sizeof(void*)) = 0;
	}

	/// <summary>
	/// Same field layout and reset order as _ControlList_RemoveAll; no per-node work is done before
	/// the block chain is freed.
	/// </summary>
	internal unsafe static void _ItemList_RemoveAll(bp* a)
	{
		bp.CNode* ptr = *(bp.CNode**)((nint)a + sizeof(void*));
		if (null != ptr)
		{
			do
			{
				ptr = *(bp.CNode**)ptr;
			}
			while (null != ptr);
		}

		*(nint*)((nint)a + 3 * sizeof(void*)) = 0;
		*(nint*)((nint)a + 4 * sizeof(void*)) = 0;
		*(nint*)((nint)a + 2 * sizeof(void*)) = 0;
		*(nint*)((nint)a + sizeof(void*)) = 0;
		PlexFreeDataChain(*(CPlex**)((nint)a + 5 * sizeof(void*)));
		*(nint*)((nint)a + 5 * sizeof(void*)) = 0;
	}

	/// <summary>
	/// Moves nCount 32-bit integers between pElements and the archive. Bit 0 of the int at byte
	/// offset 24 of the archive picks the direction: clear means write, set means read.
	/// </summary>
	internal unsafe static void _SerializeElements(CArchive* ar, int* pElements, int nCount)
	{
		// A null buffer is rejected only when there is something to transfer; a count of 0 with a
		// null pointer passes and nothing is moved.
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}

		if ((*(int*)((nint)ar + 24) & 1) == 0)
		{
			// Works in chunks of at most 536870911 elements, so the byte count val * 4 =
			// 2147483644 still fits in 32 bits. For example, 10 elements go out as one 40-byte
			// write.
			uint num2 = (uint)nCount;
			int* ptr = pElements;
			if ((uint)nCount > 0)
			{
				do
				{
					uint val;
					if (num2 < 536870911U)
					{
						val = num2;
					}
					else
					{
						val = 536870911U;
					}

					ArchiveWrite(ar, (void*)ptr, val * 4);
					num2 -= val;
					// The pointer advances by the bytes just written, so the next chunk starts
					// right after the previous one.
					ptr = (int*)((nint)ptr + (int)(val * 4));
				}
				while (num2 > 0);
			}
		}
		else
		{
			uint num3 = (uint)nCount;
			int* ptr2 = pElements;
			if ((uint)nCount > 0)
			{
				do
				{
					uint val2;
					if (num3 < 536870911U)
					{
						val2 = num3;
					}
					else
					{
						val2 = 536870911U;
					}

					uint num4 = val2 * 4;
					// A short read means the archive ran out of data. AfxThrowArchiveException is
					// called with cause 3, and the break keeps the loop from going on if that call
					// returns.
					if (ArchiveRead(ar, (void*)ptr2, num4) != num4)
					{
						AfxThrowArchiveException(3, null);
						break;
					}

					num3 -= val2;
					ptr2 = (int*)((nint)ptr2 + (int)(val2 * 4));
				}
				while (num3 > 0);
			}
		}
	}

	internal unsafe static void* _CreateNumericUpDown(uint Source)
	{
		AsyncNumericUpDown numericUpDown = new AsyncNumericUpDown();
		numericUpDown.SetELHandle(Source);
		return GlobalHandle.@set(numericUpDown);
	}

	internal unsafe static double _GetLowerRange(void* Source)
	{
		return ((AsyncNumericUpDown)GlobalHandle.@get(Source)).GetMinValue();
	}

	internal unsafe static double _GetUpperRange(void* Source)
	{
		return ((AsyncNumericUpDown)GlobalHandle.@get(Source)).GetMaxValue();
	}

	internal unsafe static void _SetValue(void* Source, double dValue)
	{
		((AsyncNumericUpDown)GlobalHandle.@get(Source)).SetValue(dValue);
	}

	/// <summary>
	/// Returns 0, 1 or 2 for Left, Right and Center; _SetTextAlign takes the same codes and ignores
	/// any others.
	/// </summary>
	internal unsafe static int _GetTextAlign(void* Source)
	{
		int result = 0;
		switch (((AsyncNumericUpDown)GlobalHandle.@get(Source)).GetTextAlignValue())
		{
			case HorizontalAlignment.Left:
				result = 0;
				break;
			case HorizontalAlignment.Right:
				result = 1;
				break;
			case HorizontalAlignment.Center:
				result = 2;
				break;
		}

		return result;
	}

	internal unsafe static double _GetValue(void* Source)
	{
		return ((AsyncNumericUpDown)GlobalHandle.@get(Source)).GetValue();
	}

	internal unsafe static void _SetUpperRange(void* Source, double dValue)
	{
		((AsyncNumericUpDown)GlobalHandle.@get(Source)).SetMaxValue(dValue);
	}

	internal unsafe static void _SetLowerRange(void* Source, double dValue)
	{
		((AsyncNumericUpDown)GlobalHandle.@get(Source)).SetMinValue(dValue);
	}

	internal unsafe static void _SetTextAlign(void* Source, int nAlign)
	{
		AsyncNumericUpDown numericUpDown = (AsyncNumericUpDown)GlobalHandle.@get(Source);
		switch (nAlign)
		{
			case 0:
				numericUpDown.SetTextAlignValue(HorizontalAlignment.Left);
				break;
			case 1:
				numericUpDown.SetTextAlignValue(HorizontalAlignment.Right);
				break;
			case 2:
				numericUpDown.SetTextAlignValue(HorizontalAlignment.Center);
				break;
		}
	}

	internal unsafe static int _GetDecimalPlaces(void* Source)
	{
		return ((AsyncNumericUpDown)GlobalHandle.@get(Source)).GetDecimalPlaces();
	}

	internal unsafe static void _SetDecimalPlaces(void* Source, int value)
	{
		((AsyncNumericUpDown)GlobalHandle.@get(Source)).SetDecimalPlaces(value);
	}

	internal unsafe static double _GetIncrement(void* Source)
	{
		return ((AsyncNumericUpDown)GlobalHandle.@get(Source)).GetIncrement();
	}

	internal unsafe static void _SetIncrement(void* Source, double dValue)
	{
		((AsyncNumericUpDown)GlobalHandle.@get(Source)).SetIncrement(dValue);
	}

	internal unsafe static void* _CreatePanel(uint Source)
	{
		AsyncPanel panel = new AsyncPanel();
		panel.SetELHandle(Source);
		return GlobalHandle.@set(panel);
	}

	/// <summary>
	/// Codes 0, 1 and 2 select None, FixedSingle and Fixed3D; any other code leaves the border as
	/// it is. _DN_GetBorderStyle reports the same codes.
	/// </summary>
	internal unsafe static void _DN_SetBorderStyle(void* Source, int nStyle)
	{
		AsyncPanel asyncPanel = (AsyncPanel)GlobalHandle.@get(Source);
		switch (nStyle)
		{
			case 0:
				asyncPanel.BorderStyle = BorderStyle.None;
				break;
			case 1:
				asyncPanel.BorderStyle = BorderStyle.FixedSingle;
				break;
			case 2:
				asyncPanel.BorderStyle = BorderStyle.Fixed3D;
				break;
		}
	}

	internal unsafe static int _DN_GetBorderStyle(void* Source)
	{
		int result = 0;
		switch (((AsyncPanel)GlobalHandle.@get(Source)).BorderStyle)
		{
			case BorderStyle.None:
				result = 0;
				break;
			case BorderStyle.FixedSingle:
				result = 1;
				break;
			case BorderStyle.Fixed3D:
				result = 2;
				break;
		}

		return result;
	}

	internal unsafe static void* _CreateRadioButton(uint Source)
	{
		AsyncRadioButton asyncRadioButton = new AsyncRadioButton();
		asyncRadioButton.SetELHandle(Source);
		return GlobalHandle.@set(asyncRadioButton);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _GetRadioChecked(void* Source)
	{
		return ((AsyncRadioButton)GlobalHandle.@get(Source)).GetChecked();
	}

	internal unsafe static void _SetRadioChecked(void* Source, [MarshalAs(UnmanagedType.U1)] bool bChecked)
	{
		((AsyncRadioButton)GlobalHandle.@get(Source)).SetChecked(bChecked);
	}

	internal unsafe static void* _CreateTextBox(uint Source)
	{
		AsyncTextBox asyncTextBox = new AsyncTextBox();
		asyncTextBox.SetELHandle(Source);
		return GlobalHandle.@set(asyncTextBox);
	}

	/// <summary>
	/// Frees the unmanaged copies made by _GetText and _GetIndexText, which both come from
	/// Marshal.StringToHGlobalAnsi.
	/// </summary>
	internal unsafe static void _FreeString(void* value)
	{
		System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)value);
	}

	/// <summary>
	/// Uses a two-field layout: an int flag at byte 0 holding the AfxIsModuleDll result, and the
	/// instance handle at byte 4. The flag is zeroed before the call that sets it.
	/// </summary>
	internal unsafe static PostDllMain* _PDM__ctor(PostDllMain* a)
	{
		*(int*)a = 0;
		*(int*)a = AfxIsModuleDll();
		HINSTANCE__* hInstance = AfxGetInstanceHandleHelper();
		*(HINSTANCE__**)((nint)a + 4) = hInstance;
		if (*(int*)a != 0)
		{
			// Reason 1 is DLL_PROCESS_ATTACH. It is sent only when the flag is nonzero, and
			// _PDM__dtor sends the matching reason 0, DLL_PROCESS_DETACH, under the same test with
			// the stored instance.
			InternalDllMain(hInstance, 1U, null);
		}

		return a;
	}

	internal unsafe static void _PDM__dtor(PostDllMain* a)
	{
		if (*(int*)a != 0)
		{
			InternalDllMain(*(HINSTANCE__**)((nint)a + 4), 0U, null);
		}
	}

	/// <summary>
	/// Sends the attach reason with a null instance and reserved pointer, then returns the same
	/// object pointer.
	/// </summary>
	internal unsafe static PostRawDllMain* _PostRawDllMain__ctor(PostRawDllMain* a)
	{
		RawDllMain(null, 1U, null);
		return a;
	}

	/// <summary>
	/// Sends the attach notification now and registers _RawDllMainExit through _atexit_m, so the
	/// detach notification with reason 0 runs at exit.
	/// </summary>
	internal unsafe static void _RawDllMainInit()
	{
		RawDllMain(null, 1U, null);
		_atexit_m((delegate*<void>)(&_RawDllMainExit));
	}

	internal unsafe static void _RawDllMainExit()
	{
		RawDllMain(null, 0U, null);
	}

	/// <summary>
	/// Returns false only when __native_vcclrit_reason is uint.MaxValue and __native_dllmain_reason
	/// is 1 or 0. Every other combination returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool _IsSafeForManagedCode()
	{
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}

		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}

		return (__native_dllmain_reason != 1U) && (__native_dllmain_reason != 0U);
	}

	/// <summary>
	/// These three helpers always throw. The nested form wraps both the original load failure and
	/// the exception raised while cleaning up after it.
	/// </summary>
	internal static void __OnNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new d.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void __OnModuleLoadException(string errorMessage)
	{
		throw new d.ModuleLoadException(errorMessage);
	}

	internal static void __OnModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new d.ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds the handler to d.ModuleUninitializer's handler list; _InitializeUninitializer uses it
	/// to register _DomainUnload.
	/// </summary>
	internal static void __RegisterModuleUninitializer(EventHandler handler)
	{
		d.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Reads the native GUID layout: a 4-byte value at offset 0, 2-byte values at offsets 4 and 6,
	/// then eight single bytes at offsets 8 to 15. The multi-byte parts are read in machine byte
	/// order.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static Guid __GUIDToGuid(_GUID* guid)
	{
		return new Guid((uint)(*(int*)guid), *(ushort*)(4 + (nint)guid), *(ushort*)(6 + (nint)guid), *(byte*)(8 + (nint)guid), *(byte*)(9 + (nint)guid), *(byte*)(10 + (nint)guid), *(byte*)(11 + (nint)guid), *(byte*)(12 + (nint)guid), *(byte*)(13 + (nint)guid), *(byte*)(14 + (nint)guid), *(byte*)(15 + (nint)guid));
	}

	/// <summary>
	/// Returns 0 whatever cookie is passed.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static int _GetCookie(void* cookie)
	{
		GC.KeepAlive(2147483647);
		return 0;
	}

	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool _ShouldModuleUninitialize()
	{
		return (wm() && !ow) || (wn() && !oy && __native_startup_state == __enative_startup_state.__uninitialized);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool _IsProcessFlagSet()
	{
		return ox;
	}

	/// <summary>
	/// The _Reset* methods each put one init field back to its starting value: 0, false or
	/// NotStarted.
	/// </summary>
	internal static void _ResetInitialized()
	{
		Initialized = 0;
	}

	internal static void _ResetUninitialized()
	{
		Uninitialized = 0;
	}

	internal static void _ResetIsDefaultDomain()
	{
		IsDefaultDomain = false;
	}

	internal static void _ResetInitializedPerProcess()
	{
		InitializedPerProcess = d.Progress.State.NotStarted;
	}

	internal static void _ResetInitializedNative()
	{
		InitializedNative = d.Progress.State.NotStarted;
	}

	internal static void _ResetInitializedPerAppDomain()
	{
		InitializedPerAppDomain = d.Progress.State.NotStarted;
	}

	internal static void _ResetInitializedVtables()
	{
		InitializedVtables = d.Progress.State.NotStarted;
	}

	/// <summary>
	/// Each initialization stage stores its own message in the GC root before doing its work. If a
	/// later step fails, the text _GcRootGet reads back names the last stage entered.
	/// </summary>
	[SecurityCritical]
	internal unsafe static void _InitializeDefaultAppDomain(d.LanguageSupport* a)
	{
		_GcRootAssign((bs*)a, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		wq();
	}

	[SecurityCritical, DebuggerStepThrough]
	internal unsafe static void _InitializeUninitializer(d.LanguageSupport* a)
	{
		_GcRootAssign((bs*)a, "The C++ module failed to load during registration for the unload events.\n");
		__RegisterModuleUninitializer(new EventHandler(_DomainUnload));
	}

	[SecurityCritical]
	internal static void _AppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the exit callbacks and clears ow. _cexit runs only while pc is set, and pc is cleared
	/// afterwards, so a second call skips it. The startup state is marked __uninitialized at the
	/// same time.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int _CxxProcessExit(void* cookie)
	{
		_exit_callback();
		ow = false;
		if (pc)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			pc = false;
		}

		oy = false;
		return 0;
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), PrePrepareMethod, SecurityCritical]
	internal static void _DomainUnload(object source, EventArgs arguments)
	{
		// Interlocked.Exchange returns the old value, so only the first caller to find
		// Uninitialized at 0 runs the body.
		if ((Initialized != 0) && (Interlocked.Exchange(ref Uninitialized, 1) == 0))
		{
			// The decrement is taken before the exit callbacks run. For example, oz at 2 becomes 1
			// and xh is skipped, while oz at 1 becomes 0 and xh runs after the callbacks.
			bool flag = Interlocked.Decrement(ref oz) == 0;
			_AppExitCallback();
			if (flag)
			{
				xh();
			}
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SecurityCritical, DebuggerStepThrough]
	internal unsafe static void _CleanupModule(d.LanguageSupport* a, Exception innerException)
	{
		// Same decrement and callback sequence as _DomainUnload. Any exception raised here is
		// rethrown as a nested load exception that carries both the original failure and the new
		// one.
		try
		{
			bool flag = Interlocked.Decrement(ref oz) == 0;
			_AppExitCallback();
			if (flag)
			{
				xh();
			}
		}
		catch (Exception inner)
		{
			__OnNestedModuleLoadException(innerException, inner);
		}
		catch
		{
			__OnNestedModuleLoadException(innerException, null);
		}
	}

	[SecurityCritical]
	internal unsafe static d.LanguageSupport* _LanguageSupport__ctor(d.LanguageSupport* a)
	{
		// The language-support object is used as a GC root: its first field holds the GCHandle
		// that later stages fill with error messages.
		_GcRootCtor((bs*)a);
		return a;
	}

	[SecurityCritical]
	internal unsafe static void _LanguageSupport__dtor(d.LanguageSupport* a)
	{
		_GcRootDtor((bs*)a);
	}

	[DebuggerStepThrough, ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success), SecurityCritical]
	internal unsafe static void _InitializeModule(d.LanguageSupport* a)
	{
		bool registered = false;
		// Prepares the constrained regions so the finally block below can run without being
		// interrupted partway.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			_GcRootAssign((bs*)a, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// Done inside a finally so the increment and the registered flag are set together;
				// the catch blocks rely on registered to know whether oz must be undone.
				Interlocked.Increment(ref oz);
				registered = true;
			}

			xe(a);
		}
		catch (Exception exception)
		{
			if (registered)
			{
				_CleanupModule(a, exception);
			}

			// Reports the message stored by the last stage reached. If _CleanupModule throws its
			// nested exception first, this line is not reached.
			__OnModuleLoadException(_GcRootGet((bs*)a), exception);
		}
		catch
		{
			if (registered)
			{
				_CleanupModule(a, null);
			}

			__OnModuleLoadException(_GcRootGet((bs*)a), (Exception)null);
		}
	}

	[SecuritySafeCritical, DebuggerStepThrough]
	internal unsafe static bs* _GcRootCtor(bs* a)
	{
		// Allocates an empty GCHandle whose value is stored in the first field, where the later
		// accessors read it back.
		IntPtr handle = (IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
		*(void**)a = handle.ToPointer();
		return a;
	}

	/// <summary>
	/// Frees the handle and nulls the field, so the slot no longer refers to a freed handle.
	/// </summary>
	[DebuggerStepThrough, SecurityCritical]
	internal unsafe static void _GcRootDtor(bs* a)
	{
		IntPtr value = new IntPtr(*(void**)a);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)value;
		gCHandle.Free();
		*(void**)a = null;
	}

	/// <summary>
	/// Replaces the string held by the handle; the root object and its handle stay the same.
	/// </summary>
	[SecurityCritical, DebuggerStepThrough]
	internal unsafe static bs* _GcRootAssign(bs* a, string errorMessage)
	{
		IntPtr value = new IntPtr(*(void**)a);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)value;
		gCHandle.Target = errorMessage;
		return a;
	}

	/// <summary>
	/// Returns null if no message has been assigned since _GcRootCtor.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static string _GcRootGet(bs* a)
	{
		IntPtr value = new IntPtr(*(void**)a);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)value;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Returns the GCHandle rebuilt from LockHandle, boxed as a ValueType, or null while no handle
	/// is stored.
	/// </summary>
	[DebuggerStepThrough, SecurityCritical]
	internal unsafe static ValueType _GetLockHandle()
	{
		ValueType result;
		if (LockHandle != null)
		{
			IntPtr value = new IntPtr(LockHandle);
			result = (ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(value);
		}
		else
		{
			result = null;
		}

		return result;
	}

	[SecurityCritical, DebuggerStepThrough]
	internal unsafe static void _SetLockObject(object value)
	{
		LockHandle = null;
		xt(value);
	}

	[DebuggerStepThrough, SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool _HasLockObject()
	{
		return xu() != null;
	}

	/// <summary>
	/// The first reference creates the lock object and resets the count. For example, the first
	/// call leaves LockCount at 1 and a second call leaves it at 2.
	/// </summary>
	[DebuggerStepThrough, SecurityCritical]
	internal static void _AddLockReference()
	{
		if (!_HasLockObject())
		{
			_SetLockObject(new object());
			LockCount = 0;
		}

		LockCount = LockCount + 1;
	}

	[DebuggerStepThrough, SecurityCritical]
	internal static void _ReleaseLockReference()
	{
		// When the count returns to 0, xv is called; the next _AddLockReference finds no lock
		// object and creates a new one.
		LockCount = LockCount - 1;
		if (LockCount == 0)
		{
			xv();
		}
	}

	[SecurityCritical, DebuggerStepThrough]
	internal static void _EnterLock()
	{
		System.Threading.Monitor.Enter(xu());
	}

	[SecurityCritical, DebuggerStepThrough]
	internal static void _ExitLock()
	{
		System.Threading.Monitor.Exit(xu());
	}

	/// <summary>
	/// Enters the monitor only when a lock object exists and reports whether it did; _TryExitLock
	/// mirrors this for the exit.
	/// </summary>
	[DebuggerStepThrough, SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool _TryEnterLock()
	{
		bool result = false;
		if (_HasLockObject())
		{
			_EnterLock();
			result = true;
		}

		return result;
	}

	[SecurityCritical, DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool _TryExitLock()
	{
		bool result = false;
		if (_HasLockObject())
		{
			_ExitLock();
			result = true;
		}

		return result;
	}

	/// <summary>
	/// Adds a reference and then reports whether a lock object is now available.
	/// </summary>
	[DebuggerStepThrough, SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool _InitializeLock()
	{
		_AddLockReference();
		return _HasLockObject();
	}

	[SecurityCritical, DebuggerStepThrough]
	internal static void _UninitializeLock()
	{
		_ReleaseLockReference();
	}

	[SecurityCritical]
	internal unsafe static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, void*** __ponexitend_e, void*** __ponexitbegin_e)
	{
		delegate*<void> registered = null;
		// Returns -1 for a null function, when no lock object exists, or when an
		// OutOfMemoryException stops the store. Returns 0 only after the function has been stored.
		if (func == null)
		{
			return -1;
		}

		if (_TryEnterLock())
		{
			try
			{
				try
				{
					// The list bounds are kept encoded, so they are decoded here, changed, and
					// encoded again before being written back.
					void** begin = (void**)DecodePointer((void*)*__ponexitbegin_e);
					void** end = (void**)DecodePointer((void*)*__ponexitend_e);
					// used is a byte count. For example, 32 entries of 8 bytes is 256 bytes, or 32
					// slots; with a size of 32 the test 31 < 32 grows the list before the 33rd
					// entry is stored. With 31 entries the test 31 < 31 fails and the entry goes
					// into the last free slot.
					int used = (int)((nint)end - (nint)begin);
					// Grows when the slot count minus one is below the used slot count
					// ((end-begin)/slot size). With a size of 0 the unsigned subtraction wraps, so the
					// list never grows at that size.
					if ((*__pexit_list_size - 1U) < ((uint)used / (uint)sizeof(void*)))
					{
						try
						{
							// Grows by the current byte size, at most 512 slots more. For
							// example, 32 slots of 8 bytes is 256 bytes and becomes 512 bytes.
							uint bytes = *__pexit_list_size * (uint)sizeof(void*);
							uint increment;
							if (bytes < 512U * (uint)sizeof(void*))
							{
								increment = bytes;
							}
							else
							{
								increment = 512U * (uint)sizeof(void*);
							}

							IntPtr block = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)(bytes + increment)));
							// end is rebuilt from the new block plus the old byte offset, because
							// ReAllocHGlobal may move the block.
							end = (void**)((nint)block.ToPointer() + used);
							begin = (void**)block.ToPointer();
							// The slot count grows by min(size, 512), matching the byte growth
							// above. For example, 32 slots become 64, and 1024 slots become 1536.
							uint size = *__pexit_list_size;
							uint growth;
							if (512U < size)
							{
								growth = 512U;
							}
							else
							{
								growth = size;
							}

							*__pexit_list_size = size + growth;
						}
						catch (OutOfMemoryException)
						{
							// On out-of-memory, retries with room for just 4 more slots and
							// records 4 more in the size.
							IntPtr block = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(new IntPtr((void*)begin), new IntPtr((int)((*__pexit_list_size + 4) * (uint)sizeof(void*))));
							// Keeps end at the same byte distance from begin inside the moved
							// block.
							end = (void**)((nint)block.ToPointer() - (nint)begin + (nint)end);
							begin = (void**)block.ToPointer();
							*__pexit_list_size = *__pexit_list_size + 4;
						}
					}

					*end = func;
					// Advances by one slot, the size of a function pointer.
					end = (void**)((nint)end + sizeof(void*));
					// registered is set only after the store succeeds, so an OutOfMemoryException
					// caught below leaves it null and makes the method return -1.
					registered = func;
					*__ponexitbegin_e = (void**)EncodePointer((void*)begin);
					*__ponexitend_e = (void**)EncodePointer((void*)end);
				}
				catch (OutOfMemoryException)
				{
				}
			}
			finally
			{
				// The lock is released in a finally, so it is freed even when an exception escapes
				// the inner catch.
				_TryExitLock();
			}

			if (registered != null)
			{
				return 0;
			}
		}

		return -1;
	}

	/// <summary>
	/// Creates an empty list: ph and pi hold the same encoded start address and pg records 32
	/// slots. Returns 0 without allocating when no lock object can be set up.
	/// </summary>
	[DebuggerStepThrough, SecurityCritical]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (_InitializeLock())
		{
			// Room for 32 slots of a function pointer each, which matches the size of 32 recorded below.
			IntPtr value = System.Runtime.InteropServices.Marshal.AllocHGlobal(32 * sizeof(void*));
			ph = (void**)EncodePointer(value.ToPointer());
			pi = ph;
			pg = 32U;
			result = 1;
		}

		return result;
	}

	/// <summary>
	/// Same setup for the app-domain list. It returns 1 even when the lock could not be initialized
	/// and nothing was allocated.
	/// </summary>
	[DebuggerStepThrough, SecurityCritical]
	internal unsafe static int _initatexit_app_domain()
	{
		if (_InitializeLock())
		{
			IntPtr value = System.Runtime.InteropServices.Marshal.AllocHGlobal(32 * sizeof(void*));
			__onexitbegin_app_domain = (void**)EncodePointer(value.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32U;
		}

		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle _GetModuleHandle()
	{
		return typeof(d.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The pointer's value is taken as a 32-bit method token, resolved in this module's metadata,
	/// and the method's native entry point is returned as a callable pointer.
	/// </summary>
	[SecurityCritical, DebuggerStepThrough]
	internal unsafe static delegate*<void*> __getOtherModuleMethodThunk(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = _GetModuleHandle();
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	internal unsafe static void _DestroyFacets()
	{
		// Native lock kind 0 is entered inside a finally so that taking the lock and setting
		// locked cannot be split. It is left only if it was entered.
		int lockKind = 0;
		bool locked = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				EnterNativeLock(lockKind);
				locked = true;
			}

			while (qa != null)
			{
				std._Fac_node* node = qa;
				// The head moves to the next node before the current one is deleted, so qa never
				// points at freed memory.
				qa = *(std._Fac_node**)qa;
				_DeleteFacetNode(node, 1U);
			}
		}
		finally
		{
			if (locked)
			{
				LeaveNativeLock(lockKind);
			}
		}
	}

	/// <summary>
	/// Runs yk on the node, and frees the node's memory only when bit 0 of opflags is set. The same
	/// pointer value is returned either way.
	/// </summary>
	internal unsafe static void* _DeleteFacetNode(std._Fac_node* node, uint opflags)
	{
		yk(node);
		if ((opflags & 1U) != 0U)
		{
			delete((void*)node);
		}

		return node;
	}

	/// <summary>
	/// Registers _DestroyAllFacets through _atexit_m_appdomain, so facet cleanup runs with the
	/// app-domain exit functions.
	/// </summary>
	internal unsafe static void _RegisterFacetCleanup()
	{
		_atexit_m_appdomain((delegate*<void>)(&_DestroyAllFacets));
	}

	internal static void _DestroyAllFacets()
	{
		_DestroyFacets();
	}
}
