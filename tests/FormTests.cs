/*
 * Checks forms that the bridge runs on threads of their own. _DN_ELForm_Create returns a handle to
 * an AsyncForm whose thread is not the test's. Calls from the test thread change that form.
 * _DN_ELForm_Hide, _DN_ELForm_Close or an unhandled exception on the form's thread ends that
 * thread, and _GetErr reports the exception's HResult.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using G = GlobalFunctions;

/// <summary>
/// Job 2: forms on threads of their own, made and ended through the bridge.
/// </summary>
public unsafe class FormTests : FormTest
{
	[Fact]
	public void FormRunsOnItsOwnThreadAndIsDrivenFromTheHost()
	{
		AsyncForm form = (AsyncForm)GlobalHandle.@get(Form);
		Assert.NotEqual(Thread.CurrentThread, form.GetThread());
		Assert.True(G._DN_ELForm_IsCreated(Form));
		Assert.NotNull(form.Icon);
		// _GetErr reads 0 while nothing has failed on the form's thread.
		Assert.Equal(0U, G._GetErr(Form));
		G._DN_FormSetTop(Form, true);
		Assert.True(G._DN_FormIsTop(Form));
		// The window manager maximizes the window in its own time.
		G._SetWindowState(Form, 2);
		Assert.True(SpinWait.SpinUntil(() => G._GetWindowState(Form) == 2, 10000));
		// Code 9 is not one of the states used above, and the test expects it to bring the window
		// back to state 0.
		G._SetWindowState(Form, 9);
		Assert.True(SpinWait.SpinUntil(() => G._GetWindowState(Form) == 0, 10000));
		G._SetVisible(Form, false);
		G._DN_FormShow(Form);
		Assert.True(G._GetVisible(Form));
	}

	[Fact]
	public void HideEndsTheFormsThread()
	{
		foreach (bool modal in new[] { false, true })
		{
			void* form = G._DN_ELForm_Create(modal, 2U);
			Thread thread = ((AsyncForm)GlobalHandle.@get(form)).GetThread();
			G._DN_ELForm_Hide(form);
			// IsAlive is checked with no join, so _DN_ELForm_Hide must end the thread before it
			// returns, in both modal and non-modal mode.
			Assert.False(thread.IsAlive);
		}
	}

	[Fact]
	public void CloseEndsTheForm()
	{
		void* form = G._DN_ELForm_Create(false, 2U);
		AsyncForm asyncForm = (AsyncForm)GlobalHandle.@get(form);
		G._DN_ELForm_Close(form);
		// Close does not wait for the thread, so the test joins it for up to ten seconds before it
		// checks disposal.
		Assert.True(asyncForm.GetThread().Join(10000));
		Assert.True(asyncForm.IsDisposed);
	}

	[Fact]
	public void GetErrReportsAnExceptionRaisedOnTheFormsThread()
	{
		AsyncForm form = (AsyncForm)GlobalHandle.@get(Form);
		// The timer is created inside Invoke so that it belongs to the form's thread. Its first
		// tick throws there, which ends the thread, and _GetErr then reports that exception's
		// HResult.
		form.Invoke(new MethodInvoker(() =>
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 1;
			timer.Tick += (sender, e) => throw new TimeoutException();
			timer.Start();
		}));
		Assert.True(form.GetThread().Join(10000));
		Assert.Equal((uint)new TimeoutException().HResult, G._GetErr(Form));
	}
}
