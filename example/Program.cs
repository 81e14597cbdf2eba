/*
 * Builds an order form through the bridge functions. Each control is created, added to the form
 * and moved, then filled in, and a two-string row is built as a native list for the list view.
 * After the form is shown, values are read back, with each returned string copied before it is
 * freed, and the form is hidden.
 */
using System;
using System.Runtime.InteropServices;
using G = GlobalFunctions;

/// <summary>
/// The host's part, and no more: builds a form through the bridge functions, reads back what it
/// shows, and ends it.
/// </summary>
internal static unsafe class Program
{
	private static void Main()
	{
		void* form = G._DN_ELForm_Create(false, 1U);
		G._SetText(form, Ansi("Order"));
		G._SetText(Add(form, G._CreateLabel(2U), 10, 10), Ansi("Customer"));
		void* textBox = Add(form, G._CreateTextBox(3U), 100, 10);
		G._SetText(textBox, Ansi("Ada Lovelace"));
		void* combo = Add(form, G._CreateComboBox(4U), 10, 40);
		foreach (string size in new[] { "Small", "Medium", "Large" })
		{
			G._AddString(combo, Ansi(size));
		}

		G._SetCurSel(combo, 1);
		void* list = Add(form, G._CreateListView(5U), 10, 70);
		G._SetWidth(list, 200);
		G._AddColumns(list, Ansi("Item"), 120, 0, Ansi("Count"), 60, 1);
		NativeList row = new NativeList();
		row.AddString("Apples");
		row.AddString("3");
		// The row is handed over only after both strings are in it.
		G._AddRow(list, (bn*)row.List);
		// The list's contents are removed before its header block goes to _DeletePointer.
		G._StringList_RemoveAll((bn*)row.List);
		G._DeletePointer(row.List);
		void* number = Add(form, G._CreateNumericUpDown(6U), 10, 180);
		G._SetUpperRange(number, 10);
		G._SetValue(number, 4);
		void* check = Add(form, G._CreateCheckBox(7U), 10, 210);
		G._SetText(check, Ansi("Gift wrap"));
		G._SetCheck(check, true);
		G._DN_FormShow(form);

		Console.WriteLine("text box: " + Take(G._GetText(textBox)));
		Console.WriteLine("combo box: " + Take(G._GetIndexText(combo)) + " of " + G._GetCount(combo));
		Console.WriteLine("list view rows: " + G._GetTotalRow(list));
		Console.WriteLine("numeric up-down: " + G._GetValue(number));
		G._DN_ELForm_Hide(form);
	}

	/// <summary>
	/// The control is added to the form before it is moved. It is returned so the call can be
	/// nested inside a setter.
	/// </summary>
	private static void* Add(void* form, void* control, int x, int y)
	{
		G._DN_AddControl(form, control);
		G._CL_Control_MoveWindowTo(control, x, y);
		return control;
	}

	private static sbyte* Ansi(string text)
	{
		// Copies the text into unmanaged memory as ANSI bytes in the current code page.
		return (sbyte*)Marshal.StringToHGlobalAnsi(text);
	}

	private static string Take(sbyte* text)
	{
		// The buffer is copied into a managed string first, so it is no longer read once
		// _FreeString has it.
		string result = new string(text);
		G._FreeString(text);
		return result;
	}
}
