using System.Windows.Forms;

/// <summary>
/// A label, made for the host; AsyncControl drives it from other threads.
/// </summary>
public class AsyncLabel : Label
{
	private uint m_dwELHandle;

	public void SetELHandle(uint handle)
	{
		m_dwELHandle = handle;
	}
}
