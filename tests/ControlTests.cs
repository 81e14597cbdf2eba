/*
 * Exercises the bridge's control functions: each test creates controls through GlobalFunctions,
 * attaches most of them to the form from FormTest with Add, sets properties through the bridge,
 * and reads them back through the bridge's getters or by resolving the pointer with
 * GlobalHandle.@get to the managed Control. Strings go in as ANSI buffers from Ansi and come back
 * through Take, which frees each returned buffer with _FreeString. xUnit builds a new instance for
 * each test, so each test gets a fresh form, which Dispose ends with _DN_ELForm_Hide.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using G = GlobalFunctions;

/// <summary>
/// Jobs 1 and 3 to 7: controls made through the bridge, added to a form on its own thread and
/// driven from the test's thread.
/// </summary>
public unsafe class ControlTests : FormTest
{
	[Fact]
	public void ControlPropertiesChangeFromAnotherThread()
	{
		void* button = Add(G._CreateButton(1U));
		G._SetText(button, Ansi("Go"));
		Assert.Equal("Go", Take(G._GetText(button)));
		G._SetWidth(button, 120);
		G._SetHeight(button, 40);
		// Under Mono, a late X configure event can briefly restore the old size before the new one.
		Assert.True(SpinWait.SpinUntil(() => G._GetWidth(button) == 120 && G._GetHeight(button) == 40, 10000));
		G._CL_Control_MoveWindowTo(button, 15, 25);
		// Location is read straight from the managed control. Expecting (15, 25) checks that
		// _CL_Control_MoveWindowTo takes x before y.
		Assert.Equal(new Point(15, 25), ((Control)GlobalHandle.@get(button)).Location);
		G._SetDockStyle(button, 1);
		// Dock code 1 is only checked to round-trip here; RuleTests goes through codes 0 to 5.
		Assert.Equal(1, G._GetDockStyle(button));
		G._SetVisible(button, false);
		Assert.False(G._GetVisible(button));
		G._SetFormEnable(button, false);
		Assert.False(G._GetFormEnable(button));
		// Colours cross the bridge as ARGB ints from Color.ToArgb, so the equality checks compare
		// alpha as well as red, green and blue.
		G._CL_Control_SetBkColor(button, Color.Red.ToArgb());
		G._CL_Control_SetFrontColor(button, Color.Blue.ToArgb());
		Assert.Equal(Color.Red.ToArgb(), G._CL_Control_GetBkColor(button));
		Assert.Equal(Color.Blue.ToArgb(), G._CL_Control_GetFrontColor(button));
	}

	[Fact]
	public void ContainersHoldControls()
	{
		void* panel = Add(G._CreatePanel(1U));
		void* group = Add(G._CreateGroupBox(2U));
		void* inPanel = G._CreateLabel(3U);
		void* inGroup = G._CreateTextBox(4U);
		G._DN_AddControl(panel, inPanel);
		G._DN_AddControl(group, inGroup);
		G._DN_SetBorderStyle(panel, 2);
		Assert.Equal(2, G._DN_GetBorderStyle(panel));
		// Assert.Same on the objects GlobalHandle.@get resolves shows that _DN_AddControl made the
		// container, not the form, the child's parent.
		Assert.Same(GlobalHandle.@get(panel), ((Control)GlobalHandle.@get(inPanel)).Parent);
		Assert.Same(GlobalHandle.@get(group), ((Control)GlobalHandle.@get(inGroup)).Parent);
		// Only the panel and the group box were added to the form. The label and text box went
		// into those containers, so the form holds exactly two controls.
		Assert.Equal(2, ((Form)GlobalHandle.@get(Form)).Controls.Count);
	}

	[Fact]
	public void SimpleControlsKeepTheirText()
	{
		void* button = Add(G._CreateButton(1U));
		void* label = Add(G._CreateLabel(2U));
		void* textBox = Add(G._CreateTextBox(3U));
		G._SetText(button, Ansi("OK"));
		G._SetText(label, Ansi("Name"));
		G._SetText(textBox, Ansi("Ada"));
		// Each _GetText call returns a new buffer that Take frees, so each result is read once.
		Assert.Equal("OK", Take(G._GetText(button)));
		Assert.Equal("Name", Take(G._GetText(label)));
		Assert.Equal("Ada", Take(G._GetText(textBox)));
	}

	[Fact]
	public void CheckBoxAndRadioButtonKeepTheirState()
	{
		void* check = Add(G._CreateCheckBox(1U));
		void* radio = Add(G._CreateRadioButton(2U));
		G._SetCheck(check, true);
		G._SetRadioChecked(radio, true);
		Assert.True(G._GetCheck(check));
		Assert.True(G._GetRadioChecked(radio));
		// Setting false afterwards shows that the getter follows the state and does not stay at
		// true.
		G._SetCheck(check, false);
		Assert.False(G._GetCheck(check));
	}

	[Fact]
	public void ComboBoxListsFindsAndSelectsItems()
	{
		void* combo = Add(G._CreateComboBox(1U));
		G._AddString(combo, Ansi("pear"));
		G._AddString(combo, Ansi("apple"));
		G._AddString(combo, Ansi("applesauce"));
		Assert.Equal(3, G._GetCount(combo));
		// Indexes follow insertion order, so "apple" is 1. The test expects the prefix "app" to
		// find the first match, index 1, and not "applesauce" at 2.
		Assert.Equal(1, G._FindStringExact(combo, Ansi("apple")));
		Assert.Equal(1, G._FindString(combo, Ansi("app")));
		Assert.True(G._SetCurSel(combo, 2));
		Assert.Equal(2, G._GetCurSel(combo));
		// _GetIndexText takes no index: it returns the text of the current selection, which is
		// index 2 here.
		Assert.Equal("applesauce", Take(G._GetIndexText(combo)));
		Assert.True(G._DeleteItem(combo, 0));
		Assert.Equal(2, G._GetCount(combo));
		// Style and sort are set after the index checks, so those checks rely only on insertion
		// order.
		G._SetStyle(combo, 2);
		Assert.Equal(2, G._GetStyle(combo));
		G._SetSort(combo, true);
		Assert.True(G._GetSort(combo));
	}

	[Fact]
	public void LinkLabelKeepsItsColoursAndVisitedFlag()
	{
		void* link = Add(G._CreateLinkLabel(1U));
		// The colour arguments are alpha, red, green and blue, in the same order as
		// Color.FromArgb. The getter returns the packed ARGB int.
		G._SetLinkColor(link, 255, 10, 20, 30);
		G._SetVisitedLinkColor(link, 255, 40, 50, 60);
		G._SetVisited(link, true);
		Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), G._GetLinkColor(link));
		Assert.Equal(Color.FromArgb(255, 40, 50, 60).ToArgb(), G._GetVisitedLinkColor(link));
		Assert.True(G._GetVisited(link));
	}

	[Fact]
	public void NumericUpDownKeepsRangeValueAndFormat()
	{
		void* number = Add(G._CreateNumericUpDown(1U));
		G._SetLowerRange(number, -5);
		G._SetUpperRange(number, 50);
		G._SetDecimalPlaces(number, 2);
		// 0.5 and 12.25 are exact in binary, so the double comparisons below are exact. 12.25 also
		// fits two decimal places and lies within -5 to 50.
		G._SetIncrement(number, 0.5);
		G._SetValue(number, 12.25);
		G._SetTextAlign(number, 1);
		Assert.Equal(-5, G._GetLowerRange(number));
		Assert.Equal(50, G._GetUpperRange(number));
		Assert.Equal(2, G._GetDecimalPlaces(number));
		Assert.Equal(0.5, G._GetIncrement(number));
		Assert.Equal(12.25, G._GetValue(number));
		Assert.Equal(1, G._GetTextAlign(number));
	}
}
