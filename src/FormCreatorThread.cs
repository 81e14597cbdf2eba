using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Holds the settings a form-creating thread needs: whether the form is modal, a source value, and
/// a wait handle that is stored for signalling.
/// </summary>
internal class FormCreatorThread
{
	private AsyncForm _form;

	private bool m_bModal;

	private uint m_dwSource;

	private EventWaitHandle m_hEventWait;

	[DllImport("user32.dll")]
	private static extern IntPtr LoadIconA(IntPtr hInstance, IntPtr lpIconName);

	[DllImport("user32.dll")]
	private static extern bool DestroyIcon(IntPtr hIcon);

	public FormCreatorThread(bool bModal, uint Source, EventWaitHandle ewh)
	{
		_form = null;
		m_bModal = bModal;
		m_dwSource = Source;
		m_hEventWait = ewh;
	}

	public Icon LoadIconFromResource()
	{
		// The module handle of the first module in this assembly is used as the instance handle
		// when loading the native icon resource.
		IntPtr hinstance = Marshal.GetHINSTANCE(Assembly.GetExecutingAssembly().GetModules()[0]);
		IntPtr hIcon = LoadIconA(hinstance, new IntPtr(3003));
		// Icon.FromHandle wraps the native handle without taking ownership of it.
		Icon result = Icon.FromHandle(hIcon);
		DestroyIcon(result.Handle);
		return result;
	}

	/// <summary>
	/// The form's thread: creates the form, signals the waiting host, then runs the form's message
	/// loop until the form ends. An exception that ends the loop is kept for _GetErr.
	/// </summary>
	public void Run()
	{
		try
		{
			_form = new AsyncForm();
			_form.SetELHandle(m_dwSource);
			_form.Icon = LoadIconFromResource();
		}
		finally
		{
			m_hEventWait.Set();
		}

		try
		{
			if (m_bModal)
			{
				_form.ShowDialog();
			}
			else
			{
				Application.Run(_form);
			}
		}
		catch (Exception exception)
		{
			_form.SetException(exception);
		}
	}

	public AsyncForm GetForm()
	{
		return _form;
	}
}
