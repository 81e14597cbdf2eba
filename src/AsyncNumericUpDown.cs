/*
 * Lets other threads read and set a numeric up-down's minimum, maximum, value, increment, decimal
 * places and text alignment. Off the control's thread, each getter and setter re-enters itself
 * through Invoke. The control's decimal values are converted to double on the way out and from
 * double on the way in, always on the owning thread.
 */
using System.Windows.Forms;

/// <summary>
/// A numeric up-down made for the host, whose range, value, increment, decimal places and text
/// alignment can be read and set from any thread. The host sees the decimal values as doubles.
/// </summary>
public class AsyncNumericUpDown : NumericUpDown
{
	private uint m_dwELHandle;

	private delegate double GetDoubleDelegate();

	private delegate void SetDoubleDelegate(double value);

	private delegate int GetIntDelegate();

	private delegate void SetIntDelegate(int value);

	private delegate HorizontalAlignment GetAlignDelegate();

	private delegate void SetAlignDelegate(HorizontalAlignment value);

	public void SetELHandle(uint handle)
	{
		m_dwELHandle = handle;
	}

	public double GetMinValue()
	{
		if (InvokeRequired)
		{
			// Invoke returns the double boxed as an object, so the cast unboxes it.
			return (double)Invoke(new GetDoubleDelegate(GetMinValue));
		}

		// The conversion to double can lose precision. For example, decimal 0.1 becomes the
		// nearest double.
		return (double)Minimum;
	}

	public void SetMinValue(double value)
	{
		if (InvokeRequired)
		{
			Invoke(new SetDoubleDelegate(SetMinValue), new object[1]
			{
				value
			});
		}
		else
		{
			// Converting NaN, an infinity or a value beyond decimal's range throws
			// OverflowException. A minimum above the current maximum raises the maximum to match.
			Minimum = (decimal)value;
		}
	}

	public double GetMaxValue()
	{
		if (InvokeRequired)
		{
			return (double)Invoke(new GetDoubleDelegate(GetMaxValue));
		}

		return (double)Maximum;
	}

	public void SetMaxValue(double value)
	{
		if (InvokeRequired)
		{
			Invoke(new SetDoubleDelegate(SetMaxValue), new object[1]
			{
				value
			});
		}
		else
		{
			Maximum = (decimal)value;
		}
	}

	public double GetValue()
	{
		if (InvokeRequired)
		{
			return (double)Invoke(new GetDoubleDelegate(GetValue));
		}

		return (double)Value;
	}

	public void SetValue(double value)
	{
		if (InvokeRequired)
		{
			Invoke(new SetDoubleDelegate(SetValue), new object[1]
			{
				value
			});
		}
		else
		{
			// A value outside Minimum to Maximum throws ArgumentOutOfRangeException. With a range
			// of 0 to 10, 4 is stored, but 12 throws.
			Value = (decimal)value;
		}
	}

	public double GetIncrement()
	{
		if (InvokeRequired)
		{
			return (double)Invoke(new GetDoubleDelegate(GetIncrement));
		}

		return (double)Increment;
	}

	public void SetIncrement(double value)
	{
		if (InvokeRequired)
		{
			Invoke(new SetDoubleDelegate(SetIncrement), new object[1]
			{
				value
			});
		}
		else
		{
			// A negative increment throws ArgumentOutOfRangeException.
			Increment = (decimal)value;
		}
	}

	public int GetDecimalPlaces()
	{
		if (InvokeRequired)
		{
			return (int)Invoke(new GetIntDelegate(GetDecimalPlaces));
		}

		return DecimalPlaces;
	}

	public void SetDecimalPlaces(int value)
	{
		if (InvokeRequired)
		{
			Invoke(new SetIntDelegate(SetDecimalPlaces), new object[1]
			{
				value
			});
		}
		else
		{
			// A value below 0 or above 99 throws ArgumentOutOfRangeException.
			DecimalPlaces = value;
		}
	}

	public HorizontalAlignment GetTextAlignValue()
	{
		if (InvokeRequired)
		{
			return (HorizontalAlignment)Invoke(new GetAlignDelegate(GetTextAlignValue));
		}

		return TextAlign;
	}

	public void SetTextAlignValue(HorizontalAlignment value)
	{
		if (InvokeRequired)
		{
			Invoke(new SetAlignDelegate(SetTextAlignValue), new object[1]
			{
				value
			});
		}
		else
		{
			TextAlign = value;
		}
	}
}
