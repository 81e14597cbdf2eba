/*
 * Lets other threads read and change a combo box's items, selection, search, sorting and style.
 * Each member that touches the control checks InvokeRequired. Off the owning thread, it re-enters
 * itself through Invoke with a matching delegate, so the work runs on the thread that owns the
 * window while the caller waits. Getters cast the object that Invoke returns back to their own
 * type.
 */
using System.Windows.Forms;

/// <summary>
/// A combo box made for the host, whose items and selection can be read and changed from any
/// thread.
/// </summary>
public class AsyncComboBox : ComboBox
{
	private uint m_dwELHandle;

	private delegate void AddItemDelegate(string item);

	private delegate void RemoveItemDelegate(int index);

	/// <summary>
	/// GetCount and GetSelectedIndex share this delegate because both take nothing and return an
	/// int.
	/// </summary>
	private delegate int GetIntDelegate();

	private delegate void SetSelectedIndexDelegate(int index);

	private delegate string GetSelectedTextDelegate();

	/// <summary>
	/// FindStringExactE and FindStringE share this delegate.
	/// </summary>
	private delegate int FindStringDelegate(string value);

	private delegate bool GetSortedDelegate();

	private delegate void SetSortedDelegate(bool value);

	private delegate void SetDropDownStyleDelegate(ComboBoxStyle value);

	public void SetELHandle(uint handle)
	{
		m_dwELHandle = handle;
	}

	/// <summary>
	/// A new style rebuilds the combo box's parts, so it is set on the combo box's own thread.
	/// </summary>
	public new ComboBoxStyle DropDownStyle
	{
		get
		{
			return base.DropDownStyle;
		}
		set
		{
			if (InvokeRequired)
			{
				Invoke(new SetDropDownStyleDelegate(SetDropDownStyle), new object[1]
				{
					value
				});
			}
			else
			{
				base.DropDownStyle = value;
			}
		}
	}

	public void AddItem(string item)
	{
		if (InvokeRequired)
		{
			Invoke(new AddItemDelegate(AddItem), new object[1]
			{
				item
			});
		}
		else
		{
			Items.Add(item);
		}
	}

	public void RemoveItem(int index)
	{
		if (InvokeRequired)
		{
			Invoke(new RemoveItemDelegate(RemoveItem), new object[1]
			{
				index
			});
		}
		else
		{
			// If the index is outside 0 to count minus 1, RemoveAt throws. A throw inside Invoke
			// reaches the calling thread.
			Items.RemoveAt(index);
		}
	}

	public int GetCount()
	{
		if (InvokeRequired)
		{
			return (int)Invoke(new GetIntDelegate(GetCount));
		}

		return Items.Count;
	}

	public int GetSelectedIndex()
	{
		if (InvokeRequired)
		{
			return (int)Invoke(new GetIntDelegate(GetSelectedIndex));
		}

		// This is -1 when no item is selected.
		return SelectedIndex;
	}

	public void SetSelectedIndex(int index)
	{
		if (InvokeRequired)
		{
			Invoke(new SetSelectedIndexDelegate(SetSelectedIndex), new object[1]
			{
				index
			});
		}
		else
		{
			// -1 clears the selection. With Small, Medium and Large as the items, 1 selects
			// Medium.
			SelectedIndex = index;
		}
	}

	/// <summary>
	/// The text of the selected item, or an empty string when nothing is selected.
	/// </summary>
	public string GetSelectedText()
	{
		if (InvokeRequired)
		{
			return (string)Invoke(new GetSelectedTextDelegate(GetSelectedText));
		}

		// GetItemText gives the item's text as the list displays it.
		return (SelectedItem == null) ? string.Empty : GetItemText(SelectedItem);
	}

	public int FindStringExactE(string value)
	{
		if (InvokeRequired)
		{
			return (int)Invoke(new FindStringDelegate(FindStringExactE), new object[1]
			{
				value
			});
		}

		// Returns the index of the first item whose whole text matches, ignoring case, or -1 if
		// none does.
		return FindStringExact(value);
	}

	public int FindStringE(string value)
	{
		if (InvokeRequired)
		{
			return (int)Invoke(new FindStringDelegate(FindStringE), new object[1]
			{
				value
			});
		}

		// Matches by prefix: "Me" finds Medium at index 1 among Small, Medium, Large.
		return FindString(value);
	}

	public bool GetSorted()
	{
		if (InvokeRequired)
		{
			return (bool)Invoke(new GetSortedDelegate(GetSorted));
		}

		return Sorted;
	}

	private void SetDropDownStyle(ComboBoxStyle value)
	{
		// This runs on the owning thread, so the property's setter takes its else branch and does
		// not invoke again.
		DropDownStyle = value;
	}

	public void SetSorted(bool value)
	{
		if (InvokeRequired)
		{
			Invoke(new SetSortedDelegate(SetSorted), new object[1]
			{
				value
			});
		}
		else
		{
			// Setting this to true sorts the existing items, so the indices already handed out can
			// change.
			Sorted = value;
		}
	}
}
