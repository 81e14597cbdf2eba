using System.Windows.Forms;

/// <summary>
/// A group box that holds other controls, made for the host; AsyncControl drives it from other threads.
/// </summary>
public class AsyncGroupBox : GroupBox
{
	private uint m_dwELHandle;

	public void SetELHandle(uint handle)
	{
		m_dwELHandle = handle;
	}
}
