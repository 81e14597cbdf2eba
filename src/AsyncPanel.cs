using System.Windows.Forms;

/// <summary>
/// A panel that holds other controls, made for the host; AsyncControl drives it from other threads.
/// </summary>
public class AsyncPanel : Panel
{
	private uint m_dwELHandle;

	private delegate void SetBorderStyleDelegate(BorderStyle value);

	public void SetELHandle(uint handle)
	{
		m_dwELHandle = handle;
	}

	/// <summary>
	/// A new border style recreates the panel's window, so it is set on the panel's own thread.
	/// </summary>
	public new BorderStyle BorderStyle
	{
		get
		{
			return base.BorderStyle;
		}
		set
		{
			if (InvokeRequired)
			{
				Invoke(new SetBorderStyleDelegate(SetBorderStyle), new object[1]
				{
					value
				});
			}
			else
			{
				base.BorderStyle = value;
			}
		}
	}

	private void SetBorderStyle(BorderStyle value)
	{
		BorderStyle = value;
	}
}
