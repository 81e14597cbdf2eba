using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A link label made for the host, whose link colours and visited flag can be read and set from
/// any thread. Colours are read as 32-bit ARGB ints, as AsyncControl reads them.
/// </summary>
public class AsyncLinkLabel : LinkLabel
{
	private uint m_dwELHandle;

	private delegate int GetColorDelegate();

	private delegate void SetColorDelegate(Color color);

	private delegate bool GetVisitedDelegate();

	private delegate void SetVisitedDelegate(bool value);

	public void SetELHandle(uint handle)
	{
		m_dwELHandle = handle;
	}

	public int GetLinkColor()
	{
		if (InvokeRequired)
		{
			return (int)Invoke(new GetColorDelegate(GetLinkColor));
		}

		return LinkColor.ToArgb();
	}

	public void SetLinkColor(Color color)
	{
		if (InvokeRequired)
		{
			Invoke(new SetColorDelegate(SetLinkColor), new object[1]
			{
				color
			});
		}
		else
		{
			LinkColor = color;
		}
	}

	public int GetVisitedLinkColor()
	{
		if (InvokeRequired)
		{
			return (int)Invoke(new GetColorDelegate(GetVisitedLinkColor));
		}

		return VisitedLinkColor.ToArgb();
	}

	public void SetVisitedLinkColor(Color color)
	{
		if (InvokeRequired)
		{
			Invoke(new SetColorDelegate(SetVisitedLinkColor), new object[1]
			{
				color
			});
		}
		else
		{
			VisitedLinkColor = color;
		}
	}

	public bool GetVisited()
	{
		if (InvokeRequired)
		{
			return (bool)Invoke(new GetVisitedDelegate(GetVisited));
		}

		return LinkVisited;
	}

	public void SetVisited(bool value)
	{
		if (InvokeRequired)
		{
			Invoke(new SetVisitedDelegate(SetVisited), new object[1]
			{
				value
			});
		}
		else
		{
			LinkVisited = value;
		}
	}
}
