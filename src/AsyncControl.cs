/*
 * Lets code on any thread read and set common Windows Forms control properties by sending the work
 * to the thread that owns the control. Every method casts its object argument to Control and
 * checks InvokeRequired. When that is true, it passes a delegate to itself to the control, and the
 * second call, now on the owning thread, sees InvokeRequired false and uses the property directly.
 * Colours cross as ARGB ints and docking styles as ints.
 */
using System.Drawing;
using System.Windows.Forms;

public class AsyncControl
{
	/// <summary>
	/// Each private delegate type matches the signature of the public method of the same kind, so
	/// that method can wrap itself to be re-run on the control's thread.
	/// </summary>
	private delegate int GetBackColorDelegate(object obj);

	private delegate DockStyle GetDockDelegate(object obj);

	private delegate bool GetEnabledDelegate(object obj);

	private delegate int GetForeColorDelegate(object obj);

	private delegate int GetHeightDelegate(object obj);

	private delegate string GetTextDelegate(object obj);

	private delegate bool GetVisibleDelegate(object obj);

	private delegate int GetWidthDelegate(object obj);

	private delegate void LocationDelegate(object obj, Point point);

	private delegate void SetBackColorDelegate(object obj, int color);

	private delegate void SetDockDelegate(object obj, int dockStyle);

	private delegate void SetEnabledDelegate(object obj, bool value);

	private delegate void SetForeColorDelegate(object obj, int color);

	private delegate void SetHeightDelegate(object obj, int height);

	private delegate void SetTextDelegate(object obj, string text);

	private delegate void SetVisibleDelegate(object obj, bool value);

	private delegate void SetWidthDelegate(object obj, int width);

	public static int GetBackColor(
		object obj)
	{
		int result;
		// InvokeRequired is true when the calling thread is not the one that created the control's
		// handle, and Windows Forms expects control members to be used from that thread, so the
		// read is sent over.
		if (((Control)obj).InvokeRequired)
		{
			// Invoke blocks until the re-entered GetBackColor finishes on the control's thread,
			// then returns its int boxed in an object, which the cast unboxes.
			result = (int)((Control)obj).Invoke(new GetBackColorDelegate(AsyncControl.GetBackColor), new object[1]
			{
				obj
			});
		}
		else
		{
			Color backColor = ((Control)obj).BackColor;
			// ToArgb packs alpha, red, green and blue into one int: opaque red gives 0xFFFF0000,
			// which is -65536 as a signed int, and SetBackColor turns that back into red.
			result = backColor.ToArgb();
		}
		return result;
	}

	public static int GetForeColor(
		object obj)
	{
		int result;
		if (((Control)obj).InvokeRequired)
		{
			result = (int)((Control)obj).Invoke(new GetForeColorDelegate(AsyncControl.GetForeColor), new object[1]
			{
				obj
			});
		}
		else
		{
			Color foreColor = ((Control)obj).ForeColor;
			result = foreColor.ToArgb();
		}
		return result;
	}

	public static void SetBackColor(
		object obj,
		int color)
	{
		// The colour comes as a 32-bit ARGB int, the form GetBackColor returns.
		if (((Control)obj).InvokeRequired)
		{
			((Control)obj).Invoke(new SetBackColorDelegate(AsyncControl.SetBackColor), new object[2]
			{
				obj,
				color
			});
		}
		else
		{
			((Control)obj).BackColor = Color.FromArgb(color);
		}
	}

	public static void SetForeColor(
		object obj,
		int color)
	{
		if (((Control)obj).InvokeRequired)
		{
			((Control)obj).Invoke(new SetForeColorDelegate(AsyncControl.SetForeColor), new object[2]
			{
				obj,
				color
			});
		}
		else
		{
			((Control)obj).ForeColor = Color.FromArgb(color);
		}
	}

	public static void SetWidth(
		object obj,
		int width)
	{
		// Unlike most setters here, this uses BeginInvoke: a caller on another thread queues the
		// change and returns at once, without waiting for it to be applied.
		if (((Control)obj).InvokeRequired)
		{
			((Control)obj).BeginInvoke(new SetWidthDelegate(AsyncControl.SetWidth), new object[2]
			{
				obj,
				width
			});
		}
		else
		{
			((Control)obj).Width = width;
		}
	}

	public static int GetWidth(
		object obj)
	{
		int result;
		if (((Control)obj).InvokeRequired)
		{
			result = (int)((Control)obj).Invoke(new GetWidthDelegate(AsyncControl.GetWidth), new object[1]
			{
				obj
			});
		}
		else
		{
			result = ((Control)obj).Width;
		}
		return result;
	}

	public static string GetText(
		object obj)
	{
		string result;
		if (((Control)obj).InvokeRequired)
		{
			result = (string)((Control)obj).Invoke(new GetTextDelegate(AsyncControl.GetText), new object[1]
			{
				obj
			});
		}
		else
		{
			result = ((Control)obj).Text;
		}
		return result;
	}

	public static void SetText(
		object obj,
		string text)
	{
		if (((Control)obj).InvokeRequired)
		{
			((Control)obj).Invoke(new SetTextDelegate(AsyncControl.SetText), new object[2]
			{
				obj,
				text
			});
		}
		else
		{
			((Control)obj).Text = text;
		}
	}

	public static void SetHeight(
		object obj,
		int height)
	{
		if (((Control)obj).InvokeRequired)
		{
			((Control)obj).BeginInvoke(new SetHeightDelegate(AsyncControl.SetHeight), new object[2]
			{
				obj,
				height
			});
		}
		else
		{
			((Control)obj).Height = height;
		}
	}

	public static int GetHeight(
		object obj)
	{
		int result;
		if (((Control)obj).InvokeRequired)
		{
			result = (int)((Control)obj).Invoke(new GetHeightDelegate(AsyncControl.GetHeight), new object[1]
			{
				obj
			});
		}
		else
		{
			result = ((Control)obj).Height;
		}
		return result;
	}

	public static DockStyle GetDock(
		object obj)
	{
		DockStyle result;
		if (((Control)obj).InvokeRequired)
		{
			// The DockStyle comes back boxed from Invoke and is unboxed to the enum, while SetDock
			// takes the style in int form instead.
			result = (DockStyle)((Control)obj).Invoke(new GetDockDelegate(AsyncControl.GetDock), new object[1]
			{
				obj
			});
		}
		else
		{
			result = ((Control)obj).Dock;
		}
		return result;
	}

	/// <summary>
	/// The style arrives as an int and is cast, so 5 becomes DockStyle.Fill; a number outside the
	/// enum's defined values is passed straight to the Dock setter.
	/// </summary>
	public static void SetDock(
		object obj,
		int dockStyle)
	{
		if (((Control)obj).InvokeRequired)
		{
			((Control)obj).Invoke(new SetDockDelegate(AsyncControl.SetDock), new object[2]
			{
				obj,
				dockStyle
			});
		}
		else
		{
			((Control)obj).Dock = (DockStyle)dockStyle;
		}
	}

	public static void Location(
		object obj,
		Point point)
	{
		// The Point is boxed into the argument array when the call has to be sent to the control's
		// thread.
		if (((Control)obj).InvokeRequired)
		{
			((Control)obj).Invoke(new LocationDelegate(AsyncControl.Location), new object[2]
			{
				obj,
				point
			});
		}
		else
		{
			((Control)obj).Location = point;
		}
	}

	public static bool GetVisible(
		object obj)
	{
		bool result;
		if (((Control)obj).InvokeRequired)
		{
			result = (bool)((Control)obj).Invoke(new GetVisibleDelegate(AsyncControl.GetVisible), new object[1]
			{
				obj
			});
		}
		else
		{
			result = ((Control)obj).Visible;
		}
		return result;
	}

	public static void SetVisible(
		object obj,
		bool value)
	{
		// Like the other Invoke-based setters, this waits until the control's thread has applied
		// the value, so the caller sees any exception the setter throws.
		if (((Control)obj).InvokeRequired)
		{
			((Control)obj).Invoke(new SetVisibleDelegate(AsyncControl.SetVisible), new object[2]
			{
				obj,
				value
			});
		}
		else
		{
			((Control)obj).Visible = value;
		}
	}

	public static bool GetEnabled(
		object obj)
	{
		bool result;
		if (((Control)obj).InvokeRequired)
		{
			result = (bool)((Control)obj).Invoke(new GetEnabledDelegate(AsyncControl.GetEnabled), new object[1]
			{
				obj
			});
		}
		else
		{
			result = ((Control)obj).Enabled;
		}
		return result;
	}

	public static void SetEnabled(
		object obj,
		bool value)
	{
		if (((Control)obj).InvokeRequired)
		{
			((Control)obj).Invoke(new SetEnabledDelegate(AsyncControl.SetEnabled), new object[2]
			{
				obj,
				value
			});
		}
		else
		{
			((Control)obj).Enabled = value;
		}
	}
}
