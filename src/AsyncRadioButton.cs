using System.Windows.Forms;

/// <summary>
/// A radio button, made for the host, whose checked state can be read and set from any thread.
/// </summary>
public class AsyncRadioButton : RadioButton
{
	private uint m_dwELHandle;

	private delegate bool GetCheckedDelegate();

	private delegate void SetCheckedDelegate(bool value);

	public void SetELHandle(uint handle)
	{
		m_dwELHandle = handle;
	}

	public bool GetChecked()
	{
		if (InvokeRequired)
		{
			return (bool)Invoke(new GetCheckedDelegate(GetChecked));
		}

		return Checked;
	}

	public void SetChecked(bool value)
	{
		if (InvokeRequired)
		{
			Invoke(new SetCheckedDelegate(SetChecked), new object[1]
			{
				value
			});
		}
		else
		{
			Checked = value;
		}
	}
}
