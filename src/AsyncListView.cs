using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// A list view made for the host, in details view, whose columns and rows can be read and changed
/// from any thread. When a maximum number of rows is set (above 0), adding a row past it drops the
/// oldest rows.
/// </summary>
public class AsyncListView : ListView
{
	private uint m_dwELHandle;

	private int m_nMaxRows;

	private readonly Queue<ListViewItem> m_rows = new Queue<ListViewItem>();

	private delegate void AddColumnTitlesDelegate(string[] titles);

	private delegate void AddColumnHeadersDelegate(ColumnHeader[] headers);

	private delegate ListViewItem AddRowDelegate(List<string> texts);

	private delegate void AddSubItemDelegate(ListViewItem item, string text);

	private delegate void ClearDelegate();

	private delegate int GetIntDelegate();

	private delegate ListViewItem FindItemWithTextDelegate(string text);

	private delegate bool GetFullRowSelectDelegate();

	private delegate void SetFullRowSelectDelegate(bool value);

	private delegate void SetSortingDelegate(SortOrder order);

	public AsyncListView()
	{
		View = View.Details;
	}

	public void SetELHandle(uint handle)
	{
		m_dwELHandle = handle;
	}

	public void AddColumns(params string[] titles)
	{
		if (InvokeRequired)
		{
			Invoke(new AddColumnTitlesDelegate(AddColumns), new object[1]
			{
				titles
			});
		}
		else
		{
			foreach (string title in titles)
			{
				Columns.Add(title);
			}
		}
	}

	public void AddColumns(params ColumnHeader[] headers)
	{
		if (InvokeRequired)
		{
			Invoke(new AddColumnHeadersDelegate(AddColumns), new object[1]
			{
				headers
			});
		}
		else
		{
			Columns.AddRange(headers);
		}
	}

	/// <summary>
	/// Adds a row whose first text is the item and the others its sub-items, and returns the item.
	/// </summary>
	public ListViewItem AddRow(List<string> texts)
	{
		if (InvokeRequired)
		{
			return (ListViewItem)Invoke(new AddRowDelegate(AddRow), new object[1]
			{
				texts
			});
		}

		ListViewItem item = Items.Add(new ListViewItem(texts.ToArray()));
		m_rows.Enqueue(item);
		// The rows are dropped in the order they were added, whatever the sort order shows.
		while (m_nMaxRows > 0 && Items.Count > m_nMaxRows)
		{
			ListViewItem oldest = m_rows.Dequeue();
			if (oldest.ListView == this)
			{
				Items.Remove(oldest);
			}
		}

		return item;
	}

	public void AddSubItem(ListViewItem item, string text)
	{
		if (InvokeRequired)
		{
			Invoke(new AddSubItemDelegate(AddSubItem), new object[2]
			{
				item,
				text
			});
		}
		else
		{
			item.SubItems.Add(text);
		}
	}

	public new void Clear()
	{
		if (InvokeRequired)
		{
			Invoke(new ClearDelegate(Clear));
		}
		else
		{
			base.Clear();
			m_rows.Clear();
		}
	}

	public int ColumnsCount()
	{
		if (InvokeRequired)
		{
			return (int)Invoke(new GetIntDelegate(ColumnsCount));
		}

		return Columns.Count;
	}

	public int RowsCount()
	{
		if (InvokeRequired)
		{
			return (int)Invoke(new GetIntDelegate(RowsCount));
		}

		return Items.Count;
	}

	public ListViewItem FindItemWithTextE(string text)
	{
		if (InvokeRequired)
		{
			return (ListViewItem)Invoke(new FindItemWithTextDelegate(FindItemWithTextE), new object[1]
			{
				text
			});
		}

		return FindItemWithText(text);
	}

	public int GetMaxNumberOfRows()
	{
		return m_nMaxRows;
	}

	public void SetMaxNumberOfRows(int rows)
	{
		m_nMaxRows = rows;
	}

	public bool GetFullRowSelect()
	{
		if (InvokeRequired)
		{
			return (bool)Invoke(new GetFullRowSelectDelegate(GetFullRowSelect));
		}

		return FullRowSelect;
	}

	public void SetFullRowSelect(bool value)
	{
		if (InvokeRequired)
		{
			Invoke(new SetFullRowSelectDelegate(SetFullRowSelect), new object[1]
			{
				value
			});
		}
		else
		{
			FullRowSelect = value;
		}
	}

	public void SetSorting(SortOrder order)
	{
		if (InvokeRequired)
		{
			Invoke(new SetSortingDelegate(SetSorting), new object[1]
			{
				order
			});
		}
		else
		{
			Sorting = order;
		}
	}
}
