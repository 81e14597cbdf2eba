/*
 * Checks the module's start-up and shutdown through GlobalFunctions' statics: the flags set at
 * load, the encoded process exit list, the app domain exit list and its growth, the
 * reference-counted lock, the failure path of _InitializeModule, and the order of work when an app
 * domain unloads. Several tests swap out shared statics and then restore the saved values, because
 * the module's loaded state must last for later tests in the process. Exit callbacks are static
 * methods passed as function pointers. The unload test records its calls through a
 * MarshalByRefObject, so that calls made in the second domain reach this one.
 */
using System;
using System.Collections.Generic;
using Xunit;
using d = CrtImplementationDetails;
using G = GlobalFunctions;

/// <summary>
/// Job 14: the module's start-up at load, its lock, and its exit lists at unload.
/// </summary>
public unsafe class ModuleTests
{
	/// <summary>
	/// Shared by First, Middle and Last, which are static so that they can be taken as function
	/// pointers. The exit list test clears it before use.
	/// </summary>
	private static readonly List<string> Calls = new List<string>();

	[Fact]
	public void LoadingInitializesTheModuleOnce()
	{
		Assert.Equal(1, G.Initialized);
		Assert.Equal(1, G.oz);
		Assert.Equal(d.Progress.State.Finished, G.InitializedPerAppDomain);
		// The process exit list holds the native detaches, RawDllMain's first, so they run in reverse.
		void** first = (void**)G.DecodePointer(G.ph);
		// ph and pi hold encoded begin and end pointers. After decoding, their difference counts
		// the entries, which is two.
		Assert.Equal(2, (void**)G.DecodePointer(G.pi) - first);
		Assert.True(first[0] == (delegate*<void>)&G._RawDllMainExit);
		Assert.True(first[1] == (delegate*<void>)&G.rl);
		Assert.True(G.__onexitbegin_app_domain != null);
		Assert.Contains(new EventHandler(G._DomainUnload), d.ModuleUninitializer._ModuleUninitializer.ToArray());
	}

	[Fact]
	public void AppDomainExitListRunsNewestFirstEachOnceAndIsFreed()
	{
		// The module's real list is saved so that _initatexit_app_domain can start a fresh one,
		// and the real list is put back at the end.
		void** begin = G.__onexitbegin_app_domain;
		void** end = G.__onexitend_app_domain;
		uint size = G.__exit_list_size_app_domain;
		Calls.Clear();
		G._initatexit_app_domain();
		G._atexit_m_appdomain(&First);
		// Past the list's first 32 slots, so it has to grow.
		for (int index = 0; index < 40; index++)
		{
			G._atexit_m_appdomain(&Middle);
		}

		G._atexit_m_appdomain(&Last);
		G._app_exit_callback();
		// The second call must run nothing. The count stays at 42: one First, forty Middle and one
		// Last, so each entry runs exactly once.
		G._app_exit_callback();
		Assert.Equal(42, Calls.Count);
		// Entries run newest first: Last, added last, is at index 0, and First is at index 41.
		Assert.Equal("last", Calls[0]);
		Assert.Equal("first", Calls[41]);
		// After running, the list is freed and its begin pointer is left null.
		Assert.True(G.__onexitbegin_app_domain == null);
		G.__onexitbegin_app_domain = begin;
		G.__onexitend_app_domain = end;
		G.__exit_list_size_app_domain = size;
	}

	[Fact]
	public void LockReferencesCreateTheLockAndFreeItAtZero()
	{
		void* handle = G.LockHandle;
		int count = G.LockCount;
		// Clearing the handle and the count makes _InitializeLock create a new lock; the saved
		// values are restored at the end.
		G.LockHandle = null;
		G.LockCount = 0;
		Assert.True(G._InitializeLock());
		Assert.True(G._InitializeLock());
		// Two references need two releases: after the first release the lock still exists, and
		// after the second it is freed.
		G._UninitializeLock();
		Assert.True(G._HasLockObject());
		G._UninitializeLock();
		Assert.False(G._HasLockObject());
		G.LockHandle = handle;
		G.LockCount = count;
	}

	[Fact]
	public void AFailingStepRaisesModuleLoadExceptionWithItsMessage()
	{
		void** begin = G.__onexitbegin_app_domain;
		// The test expects this null list and the state still set to initializing to make
		// _InitializeModule fail during native initialization. The finally block restores both.
		G.__onexitbegin_app_domain = null;
		G.__native_startup_state = G.__enative_startup_state.__initializing;
		d.LanguageSupport languageSupport;
		G._LanguageSupport__ctor(&languageSupport);
		try
		{
			G._InitializeModule(&languageSupport);
			Assert.Fail("The module started.");
		}
		catch (d.ModuleLoadException exception)
		{
			Assert.Equal("The C++ module failed to load during native initialization.\n", exception.Message);
			Assert.IsType<InvalidOperationException>(exception.InnerException);
		}
		finally
		{
			G._LanguageSupport__dtor(&languageSupport);
			G.__native_startup_state = G.__enative_startup_state.__initialized;
			G.__onexitbegin_app_domain = begin;
		}

		// The failed start leaves oz at the 1 set by the first load.
		Assert.Equal(1, G.oz);
	}

	[Fact]
	public void UnloadRunsTheHandlersNewestFirstThenTheExitLists()
	{
		// The new domain copies this domain's setup so that it can load the same assemblies.
		AppDomain domain = AppDomain.CreateDomain("unload", null, AppDomain.CurrentDomain.SetupInformation);
		Recorder recorder = new Recorder();
		domain.SetData("recorder", recorder);
		domain.DoCallBack(RegisterForUnload);
		AppDomain.Unload(domain);
		// All four entries were registered inside the unloading domain. The handlers run newest
		// first, then the app domain exit list, then the process exit list.
		Assert.Equal(new[] { "second handler", "first handler", "app domain exit", "process exit" }, recorder.Calls);
	}

	private static void RegisterForUnload()
	{
		// Mono runs a module initializer once per process, so a second domain starts the module here.
		if (G.Initialized == 0)
		{
			G._ModuleInitialize();
		}

		G.__RegisterModuleUninitializer((sender, e) => Record("first handler"));
		G.__RegisterModuleUninitializer((sender, e) => Record("second handler"));
		G._atexit_m(&ProcessExit);
		G._atexit_m_appdomain(&AppDomainExit);
	}

	private static void Record(string call)
	{
		((Recorder)AppDomain.CurrentDomain.GetData("recorder")).Add(call);
	}

	private static void ProcessExit()
	{
		Record("process exit");
	}

	private static void AppDomainExit()
	{
		Record("app domain exit");
	}

	private static void First()
	{
		Calls.Add("first");
	}

	private static void Middle()
	{
		Calls.Add("middle");
	}

	private static void Last()
	{
		Calls.Add("last");
	}

	/// <summary>
	/// A MarshalByRefObject reaches the second domain as a proxy, so its Add calls land in this
	/// domain's list.
	/// </summary>
	private class Recorder : MarshalByRefObject
	{
		public readonly List<string> Calls = new List<string>();

		public void Add(string call)
		{
			Calls.Add(call);
		}
	}
}
