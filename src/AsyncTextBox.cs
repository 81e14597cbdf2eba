using System.Windows.Forms;

/// <summary>
/// A text box, made for the host; AsyncControl drives it from other threads.
/// </summary>
public class AsyncTextBox : TextBox
{
	private uint m_dwELHandle;

	public void SetELHandle(uint handle)
	{
		m_dwELHandle = handle;
	}
}
