/*
 * Tests how the bridge handles native structures on the host's side: a list of control handles
 * turned into an ArrayList, the RemoveAll functions for each list type, and _SerializeElements
 * writing and reading ints through a CArchive opened by P/Invoke into libmfcrt.so. The lists are
 * built with NativeList, emptied with a RemoveAll function and then freed with _DeletePointer.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;
using G = GlobalFunctions;

/// <summary>
/// Jobs 11 to 13: the host's native lists, archives and memory, through the native stand-in.
/// </summary>
public unsafe class NativeListTests
{
	[DllImport("libmfcrt.so")]
	private static extern CArchive* ArchiveOpen(string path, int loading);

	[DllImport("libmfcrt.so")]
	private static extern void ArchiveClose(CArchive* ar);

	[Fact]
	public void BuildControlListGivesTheControlsInOrder()
	{
		NativeList list = new NativeList();
		object[] controls = { new AsyncButton(), new AsyncLabel(), new AsyncTextBox(), new AsyncPanel(), new AsyncCheckBox() };
		foreach (object control in controls)
		{
			// Each control gets a GlobalHandle, so the list holds handles that the bridge resolves
			// back to the same objects, which Assert.Equal compares in order.
			list.AddPointer(GlobalHandle.@set(control));
		}

		ArrayList built = G._BuildControlList((bm*)list.List);
		Assert.Equal(controls, built.ToArray());
		G._ControlList_RemoveAll((bm*)list.List);
		G._DeletePointer(list.List);
	}

	[Fact]
	public void RemoveAllEmptiesEachListAndASecondCallFreesNothing()
	{
		Action<NativeList>[] removeAlls =
		{
			list => G._ControlList_RemoveAll((bm*)list.List),
			list => G._StringList_RemoveAll((bn*)list.List),
			list => G._ItemList_RemoveAll((bp*)list.List),
		};
		foreach (Action<NativeList> removeAll in removeAlls)
		{
			NativeList list = new NativeList();
			for (int index = 0; index < 6; index++)
			{
				list.AddString("text " + index);
			}

			removeAll(list);
			// The test expects fields 1 to 5 of the list block to be null once the list is
			// emptied.
			for (int field = 1; field <= 5; field++)
			{
				Assert.True(list.List[field] == null);
			}

			// A second call on the empty list must not free anything again.
			removeAll(list);
			G._DeletePointer(list.List);
		}
	}

	[Fact]
	public void SerializeElementsStoresIntsAndLoadsThemBack()
	{
		string path = Path.GetTempFileName();
		int[] stored = { 7, -1, int.MaxValue, 0 };
		int[] loaded = new int[4];
		// A loading value of 0 stores the array and 1 loads it back.
		Archive(path, 0, stored, stored.Length);
		Archive(path, 1, loaded, loaded.Length);
		Assert.Equal(stored, loaded);
		// Reading five ints from a file that holds four runs past its end, and the IOException's
		// message names cause 3.
		IOException shortRead = Assert.Throws<IOException>(() => Archive(path, 1, new int[5], 5));
		Assert.Contains("cause 3", shortRead.Message);
		// fixed on a null array gives a null pointer, and _SerializeElements rejects it with
		// ArgumentException.
		Assert.Throws<ArgumentException>(() => Archive(path, 1, null, 1));
		File.Delete(path);
	}

	private static void Archive(string path, int loading, int[] elements, int count)
	{
		CArchive* ar = ArchiveOpen(path, loading);
		try
		{
			// fixed pins the array, so its address stays valid while native code reads or writes
			// it.
			fixed (int* pElements = elements)
			{
				G._SerializeElements(ar, pElements, count);
			}
		}
		finally
		{
			ArchiveClose(ar);
		}
	}
}
