using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// The module's start-up and unload: the steps that the C++/CLI module constructor ran, the lock
/// that guards the exit lists, and the two exit lists (one for the process, one for the app domain).
/// </summary>
internal partial class GlobalFunctions
{
	internal enum __enative_startup_state
	{
		__uninitialized,
		__initializing,
		__initialized
	}

	/// <summary>
	/// The number of module instances started and not yet unloaded; the last one to unload runs
	/// the process exit list.
	/// </summary>
	[FixedAddressValueType]
	internal static int oz;

	/// <summary>
	/// Set once the per-process step has run, until the process exit list has run.
	/// </summary>
	[FixedAddressValueType]
	internal static bool ow;

	/// <summary>
	/// Set once the per-process step has run in this process.
	/// </summary>
	[FixedAddressValueType]
	internal static bool ox;

	/// <summary>
	/// Set once the native step has run, until the process exit list has run.
	/// </summary>
	[FixedAddressValueType]
	internal static bool oy;

	/// <summary>
	/// Set when this module started the native runtime, so it must end it with _cexit.
	/// </summary>
	[FixedAddressValueType]
	internal static bool pc;

	[FixedAddressValueType]
	internal static uint pg;

	[FixedAddressValueType]
	internal static unsafe void** ph;

	[FixedAddressValueType]
	internal static unsafe void** pi;

	/// <summary>
	/// The head of the list of locale facets to release when the app domain ends.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe std._Fac_node* qa;

	[FixedAddressValueType]
	internal static __enative_startup_state __native_startup_state;

	/// <summary>
	/// The native DllMain reasons in effect; uint.MaxValue is none.
	/// </summary>
	internal static uint __native_dllmain_reason = uint.MaxValue;

	internal static uint __native_vcclrit_reason = uint.MaxValue;

	[FixedAddressValueType]
	internal static PostDllMain __post_dll_main;

	[ModuleInitializer]
	internal unsafe static void _ModuleInitialize()
	{
		d.LanguageSupport languageSupport;
		_LanguageSupport__ctor(&languageSupport);
		try
		{
			_InitializeModule(&languageSupport);
		}
		finally
		{
			_LanguageSupport__dtor(&languageSupport);
		}
	}

	/// <summary>
	/// Runs the start-up steps in order, each under its own error message.
	/// </summary>
	internal unsafe static void xe(d.LanguageSupport* a)
	{
		_GcRootAssign((bs*)a, "The C++ module failed to load during vtable initialization.\n");
		InitializedVtables = d.Progress.State.Started;
		InitializedVtables = d.Progress.State.Finished;

		if (AppDomain.CurrentDomain.IsDefaultAppDomain())
		{
			_InitializeDefaultAppDomain(a);
		}

		_GcRootAssign((bs*)a, "The C++ module failed to load during native initialization.\n");
		InitializedNative = d.Progress.State.Started;
		// A native start-up already under way cannot be waited for from here.
		if (__native_startup_state == __enative_startup_state.__initializing)
		{
			throw new InvalidOperationException("The native runtime is being initialized.");
		}

		if (__native_startup_state == __enative_startup_state.__uninitialized)
		{
			__native_startup_state = __enative_startup_state.__initializing;
			__native_startup_state = __enative_startup_state.__initialized;
			pc = true;
		}

		oy = true;
		InitializedNative = d.Progress.State.Finished;

		_GcRootAssign((bs*)a, "The C++ module failed to load during process initialization.\n");
		InitializedPerProcess = d.Progress.State.Started;
		_initatexit_m();
		// The native module is attached once the process exit list exists, so its detaches can go on it.
		_RawDllMainInit();
		fixed (PostDllMain* postDllMain = &__post_dll_main)
		{
			_PDM__ctor(postDllMain);
		}

		__onexitinit_app_domain();
		ow = true;
		ox = true;
		InitializedPerProcess = d.Progress.State.Finished;

		_GcRootAssign((bs*)a, "The C++ module failed to load during appdomain initialization.\n");
		InitializedPerAppDomain = d.Progress.State.Started;
		_initatexit_app_domain();
		_RegisterFacetCleanup();
		InitializedPerAppDomain = d.Progress.State.Finished;

		_InitializeUninitializer(a);
		Initialized = 1;
	}

	/// <summary>
	/// Ends the process's part of the module, once its last instance unloads.
	/// </summary>
	internal unsafe static void xh()
	{
		_CxxProcessExit(null);
	}

	/// <summary>
	/// Marks the module as started in the default app domain.
	/// </summary>
	internal static void wq()
	{
		IsDefaultDomain = true;
	}

	internal static bool wm()
	{
		return IsDefaultDomain;
	}

	internal static bool wn()
	{
		return InitializedNative == d.Progress.State.Finished;
	}

	/// <summary>
	/// Process exit: detaches the native module that the per-process step attached.
	/// </summary>
	internal unsafe static void rl()
	{
		fixed (PostDllMain* postDllMain = &__post_dll_main)
		{
			_PDM__dtor(postDllMain);
		}
	}

	/// <summary>
	/// Releases the facet that a facet list node holds.
	/// </summary>
	internal unsafe static void yk(std._Fac_node* node)
	{
		std.locale.facet* facet = ReleaseFacet(*(std.locale.facet**)((nint)node + sizeof(void*)));
		if (facet != null)
		{
			delete((void*)facet);
		}
	}

	internal unsafe static void xt(object value)
	{
		LockHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
	}

	internal static object xu()
	{
		ValueType handle = _GetLockHandle();
		return (handle == null) ? null : ((GCHandle)handle).Target;
	}

	internal unsafe static void xv()
	{
		if (LockHandle != null)
		{
			GCHandle.FromIntPtr(new IntPtr(LockHandle)).Free();
			LockHandle = null;
		}
	}

	internal unsafe static int _atexit_m(delegate*<void> func)
	{
		fixed (uint* size = &pg)
		fixed (void*** end = &pi)
		fixed (void*** begin = &ph)
		{
			return _atexit_helper(func, size, end, begin);
		}
	}

	internal unsafe static int _atexit_m_appdomain(delegate*<void> func)
	{
		fixed (uint* size = &__exit_list_size_app_domain)
		fixed (void*** end = &__onexitend_app_domain)
		fixed (void*** begin = &__onexitbegin_app_domain)
		{
			return _atexit_helper(func, size, end, begin);
		}
	}

	internal unsafe static void _app_exit_callback()
	{
		fixed (uint* size = &__exit_list_size_app_domain)
		fixed (void*** end = &__onexitend_app_domain)
		fixed (void*** begin = &__onexitbegin_app_domain)
		{
			_RunExitList(size, end, begin);
		}
	}

	internal unsafe static void _exit_callback()
	{
		fixed (uint* size = &pg)
		fixed (void*** end = &pi)
		fixed (void*** begin = &ph)
		{
			_RunExitList(size, end, begin);
		}
	}

	/// <summary>
	/// Runs an exit list newest first, then frees it and drops its reference on the lock. The list
	/// is emptied before any function runs, so each runs once.
	/// </summary>
	private unsafe static void _RunExitList(uint* size, void*** end, void*** begin)
	{
		if (*begin == null)
		{
			return;
		}

		void** first = (void**)DecodePointer(*begin);
		void** last = (void**)DecodePointer(*end);
		*begin = null;
		*end = null;
		*size = 0U;
		while (last > first)
		{
			last--;
			((delegate*<void>)*last)();
		}

		Marshal.FreeHGlobal(new IntPtr((void*)first));
		_UninitializeLock();
	}
}
