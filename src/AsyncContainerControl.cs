using System.Windows.Forms;

/// <summary>
/// Adds a control to a form, a panel or a group box from any thread.
/// </summary>
public class AsyncContainerControl : ContainerControl
{
	private delegate void AddControlDelegate(object container, object control);

	public static void AddControl(
		object container,
		object control)
	{
		if (((Control)container).InvokeRequired)
		{
			((Control)container).Invoke(new AddControlDelegate(AsyncContainerControl.AddControl), new object[2]
			{
				container,
				control
			});
		}
		else
		{
			((Control)container).Controls.Add((Control)control);
		}
	}
}
