using System;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// A form that runs on a thread of its own and is driven from the host's thread. Message 1025 ends
/// it once CanClose is set, and so ends its thread.
/// </summary>
public class AsyncForm : Form
{
	public bool CanClose;

	private uint m_dwELHandle;

	private Thread m_thread;

	private Exception m_exception;

	private delegate void CloseDelegate();

	private delegate void ShowDelegate();

	private delegate void SetWindowStateDelegate(FormWindowState state);

	private delegate FormWindowState GetWindowStateDelegate();

	/// <summary>
	/// Must run on the form's own thread: the window is created there, and exceptions raised on
	/// that thread are kept for GetException.
	/// </summary>
	public AsyncForm()
	{
		m_thread = Thread.CurrentThread;
		Application.ThreadException += OnThreadException;
		CreateHandle();
	}

	public void SetELHandle(uint handle)
	{
		m_dwELHandle = handle;
	}

	public Thread GetThread()
	{
		return m_thread;
	}

	internal unsafe HWND__* GetWindowHandle()
	{
		return (HWND__*)Handle.ToPointer();
	}

	/// <summary>
	/// The code (HRESULT) of the last exception raised on the form's thread, or 0 when none was.
	/// </summary>
	public uint GetException()
	{
		return (m_exception == null) ? 0U : (uint)m_exception.HResult;
	}

	internal void SetException(Exception exception)
	{
		m_exception = exception;
	}

	public void _Close()
	{
		if (InvokeRequired)
		{
			Invoke(new CloseDelegate(_Close));
		}
		else
		{
			Close();
		}
	}

	public new void Show()
	{
		if (InvokeRequired)
		{
			Invoke(new ShowDelegate(Show));
		}
		else
		{
			base.Show();
		}
	}

	public void SetWindowState(FormWindowState state)
	{
		if (InvokeRequired)
		{
			Invoke(new SetWindowStateDelegate(SetWindowState), new object[1]
			{
				state
			});
		}
		else
		{
			WindowState = state;
		}
	}

	/// <summary>
	/// The window state, read on the form's own thread, where the window system reports its changes.
	/// </summary>
	public new FormWindowState WindowState
	{
		get
		{
			if (InvokeRequired)
			{
				return (FormWindowState)Invoke(new GetWindowStateDelegate(GetWindowState));
			}

			return base.WindowState;
		}
		set
		{
			base.WindowState = value;
		}
	}

	private FormWindowState GetWindowState()
	{
		return WindowState;
	}

	protected override void WndProc(ref Message m)
	{
		if (m.Msg == 1025 && CanClose)
		{
			Close();
			return;
		}

		base.WndProc(ref m);
	}

	protected override void Dispose(bool disposing)
	{
		Application.ThreadException -= OnThreadException;
		base.Dispose(disposing);
	}

	private void OnThreadException(object sender, ThreadExceptionEventArgs e)
	{
		if (Thread.CurrentThread == m_thread)
		{
			SetException(e.Exception);
		}
	}
}
