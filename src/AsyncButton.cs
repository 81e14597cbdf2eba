using System.Windows.Forms;

/// <summary>
/// A button, made for the host; AsyncControl drives it from other threads.
/// </summary>
public class AsyncButton : Button
{
	private uint m_dwELHandle;

	public void SetELHandle(uint handle)
	{
		m_dwELHandle = handle;
	}
}
