using System;
using System.Windows.Forms;
using Xunit;
using G = GlobalFunctions;

/// <summary>
/// The rules the control jobs rest on: index bounds, the host's code tables and the list view's
/// maximum number of rows.
/// </summary>
public unsafe class RuleTests : FormTest
{
	[Fact]
	public void ComboBoxAcceptsMinusOneForTheSelectionOnly()
	{
		void* combo = Add(G._CreateComboBox(1U));
		G._AddString(combo, Ansi("a"));
		G._AddString(combo, Ansi("b"));
		Assert.False(G._DeleteItem(combo, -1));
		Assert.False(G._DeleteItem(combo, 2));
		Assert.True(G._SetCurSel(combo, 1));
		Assert.False(G._SetCurSel(combo, 2));
		Assert.False(G._SetCurSel(combo, -2));
		Assert.Equal(1, G._GetCurSel(combo));
		Assert.True(G._SetCurSel(combo, -1));
		Assert.Equal(-1, G._GetCurSel(combo));
		Assert.Equal("", Take(G._GetIndexText(combo)));
		Assert.Equal(2, G._GetCount(combo));
	}

	[Fact]
	public void CodeTablesMapEachCodeAndHandleUnknownOnes()
	{
		IntPtr combo = (IntPtr)Add(G._CreateComboBox(1U));
		IntPtr panel = (IntPtr)Add(G._CreatePanel(2U));
		IntPtr list = (IntPtr)Add(G._CreateListView(3U));
		IntPtr number = (IntPtr)Add(G._CreateNumericUpDown(4U));
		// An unknown code leaves the combo style, border and alignment as they were, and sets the
		// list's sort type to none.
		AssertCodes(3, 2, code => G._SetStyle((void*)combo, code), () => G._GetStyle((void*)combo));
		AssertCodes(3, 2, code => G._DN_SetBorderStyle((void*)panel, code), () => G._DN_GetBorderStyle((void*)panel));
		AssertCodes(3, 2, code => G._SetTextAlign((void*)number, code), () => G._GetTextAlign((void*)number));
		AssertCodes(3, 0, code => G._SetSortType((void*)list, code), () => G._GetSortType((void*)list));
		AssertCodes(6, 5, code => G._SetDockStyle((void*)panel, code), () => G._GetDockStyle((void*)panel), false);
		HorizontalAlignment[] alignments = { HorizontalAlignment.Left, HorizontalAlignment.Right, HorizontalAlignment.Center, HorizontalAlignment.Left };
		for (int code = 0; code < alignments.Length; code++)
		{
			Assert.Equal(alignments[code], G.CreateColumnHeader(Ansi("c"), 10, code).TextAlign);
		}
	}

	[Fact]
	public void ListViewKeepsAtMostMaxRowsDroppingTheOldest()
	{
		void* list = Add(G._CreateListView(1U));
		G._SetMaxRows(list, 2);
		G._SetSortType(list, 1);
		Assert.Equal(2, G._GetMaxRows(list));
		foreach (string text in new[] { "a", "c", "b" })
		{
			NativeList row = new NativeList();
			row.AddString(text);
			G._AddRow(list, (bn*)row.List);
			G._StringList_RemoveAll((bn*)row.List);
		}

		Assert.Equal(2, G._GetTotalRow(list));
		Assert.True(null == G._FindItemWithText(list, Ansi("a")));
		Assert.Equal(0, G._GetItemIndex(G._FindItemWithText(list, Ansi("c"))));
	}

	/// <summary>
	/// Sets each code below count and reads it back, then sets an unknown code and expects
	/// afterUnknown.
	/// </summary>
	private static void AssertCodes(int count, int afterUnknown, Action<int> set, Func<int> get, bool unknown = true)
	{
		for (int code = 0; code < count; code++)
		{
			set(code);
			Assert.Equal(code, get());
		}

		if (unknown)
		{
			set(count + 4);
			Assert.Equal(afterUnknown, get());
		}
	}
}
