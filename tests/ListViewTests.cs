/*
 * Drives a list view through the bridge. Columns come from the _AddColumns overloads or from a
 * native list of title pointers. Rows come from native string lists built with NativeList. Once
 * the bridge has read a native list, the test empties it with a RemoveAll function and frees the
 * list block with _DeletePointer. Results are checked through bridge getters and by resolving
 * handles to the managed ListView and ListViewItem.
 */
using System.Windows.Forms;
using Xunit;
using G = GlobalFunctions;

/// <summary>
/// Jobs 8 and 9: a list view's columns and rows, driven through the bridge.
/// </summary>
public unsafe class ListViewTests : FormTest
{
	[Fact]
	public void ColumnsAreAddedByEveryOverload()
	{
		void* list = Add(G._CreateListView(1U));
		// The first overload takes five bare titles. The others take one to five groups of title,
		// width and alignment code, so the list ends with 5 + 1 + 2 + 3 + 4 + 5 = 20 columns.
		G._AddColumns(list, Ansi("a"), Ansi("b"), Ansi("c"), Ansi("d"), Ansi("e"));
		G._AddColumns(list, Ansi("f"), 30, 0);
		G._AddColumns(list, Ansi("g"), 30, 0, Ansi("h"), 40, 1);
		G._AddColumns(list, Ansi("i"), 30, 0, Ansi("j"), 40, 1, Ansi("k"), 50, 2);
		G._AddColumns(list, Ansi("l"), 30, 0, Ansi("m"), 40, 1, Ansi("n"), 50, 2, Ansi("o"), 60, 0);
		G._AddColumns(list, Ansi("p"), 30, 0, Ansi("q"), 40, 1, Ansi("r"), 50, 2, Ansi("s"), 60, 0, Ansi("t"), 70, 1);
		Assert.Equal(20, G._GetColumn(list));
		ListView view = (ListView)GlobalHandle.@get(list);
		Assert.Equal(View.Details, view.View);
		// Index 7 is "h": "a" to "e" fill 0 to 4, "f" is 5, "g" is 6 and "h" is 7, added with
		// width 40 and alignment code 1, which maps to Right.
		ColumnHeader column = view.Columns[7];
		Assert.Equal("h", column.Text);
		Assert.Equal(40, column.Width);
		Assert.Equal(HorizontalAlignment.Right, column.TextAlign);
	}

	[Fact]
	public void ColumnsComeFromANativeListOfTitles()
	{
		void* list = Add(G._CreateListView(1U));
		NativeList titles = new NativeList();
		titles.AddPointer(Ansi("Name"));
		titles.AddPointer(Ansi("Size"));
		G._AddColumns(list, (bo*)titles.List);
		ListView view = (ListView)GlobalHandle.@get(list);
		Assert.Equal(2, G._GetColumn(list));
		Assert.Equal("Size", view.Columns[1].Text);
		// The list is emptied first, and then _DeletePointer frees the list block itself.
		G._ItemList_RemoveAll((bp*)titles.List);
		G._DeletePointer(titles.List);
	}

	[Fact]
	public void RowsAreAddedFoundAndCleared()
	{
		void* list = Add(G._CreateListView(1U));
		G._CL_AsyncListView_SetFullRowSelect(list, true);
		Assert.True(G._GetFullRowSelect(list));
		G._SetSortType(list, 2);
		Assert.Equal(2, G._GetSortType(list));
		// AddRow's first string becomes the item text and each later string a subitem.
		void* row = AddRow(list, "one", "1a");
		// This item is never added to the list view. _AddSubItems still works on it, and
		// _GetTotalRow does not count it.
		void* detached = G._CreateListViewItem(Ansi("two"));
		G._AddSubItems(row, Ansi("1b"));
		G._AddSubItems(row, Ansi("1c"), Ansi("1d"), Ansi("1e"), Ansi("1f"));
		G._AddSubItems(detached, Ansi("2a"), Ansi("2b"));
		G._AddSubItems(detached, Ansi("2c"), Ansi("2d"), Ansi("2e"));
		Assert.Equal(new[] { "one", "1a", "1b", "1c", "1d", "1e", "1f" }, Texts(row));
		Assert.Equal(new[] { "two", "2a", "2b", "2c", "2d", "2e" }, Texts(detached));
		AddRow(list, "three");
		Assert.Equal(2, G._GetTotalRow(list));
		// The prefix "thr" finds "three", which the test expects at index 1, after "one".
		Assert.Equal(1, G._GetItemIndex(G._FindItemWithText(list, Ansi("thr"))));
		G._ClearList(list);
		Assert.Equal(0, G._GetTotalRow(list));
	}

	private static void* AddRow(void* list, params string[] texts)
	{
		NativeList row = new NativeList();
		foreach (string text in texts)
		{
			row.AddString(text);
		}

		// _AddRow reads the strings while the native list still holds them. After that the strings
		// are removed and the block is freed, so only the returned item is left.
		void* item = G._AddRow(list, (bn*)row.List);
		G._StringList_RemoveAll((bn*)row.List);
		G._DeletePointer(row.List);
		return item;
	}

	private static string[] Texts(void* item)
	{
		// SubItems holds the item's own text at index 0, which is why each expected array starts
		// with the item text.
		ListViewItem listViewItem = (ListViewItem)GlobalHandle.@get(item);
		string[] texts = new string[listViewItem.SubItems.Count];
		for (int index = 0; index < texts.Length; index++)
		{
			texts[index] = listViewItem.SubItems[index].Text;
		}

		return texts;
	}
}
