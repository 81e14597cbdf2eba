using System;
using System.Runtime.InteropServices;
using G = GlobalFunctions;

/// <summary>
/// The host's part: an MFC-style CList built as the host builds it. The list is seven
/// pointer-sized fields (vtable, head, tail, count, free list, blocks, block size); its nodes
/// (next, previous, data) come from PlexCreate blocks.
/// </summary>
internal unsafe sealed class NativeList
{
	private const int BlockSize = 4;

	public readonly void** List = (void**)Marshal.AllocHGlobal(7 * sizeof(void*));

	public NativeList()
	{
		for (int field = 0; field < 7; field++)
		{
			List[field] = null;
		}

		List[6] = (void*)BlockSize;
	}

	/// <summary>
	/// Links a new node at the tail and returns a pointer to its data.
	/// </summary>
	public void** AddTail()
	{
		if (List[4] == null)
		{
			byte* block = (byte*)G.PlexCreate((CPlex**)&List[5], BlockSize, (uint)(3 * sizeof(void*)));
			for (int index = BlockSize - 1; index >= 0; index--)
			{
				void** free = (void**)(block + sizeof(void*) + index * 3 * sizeof(void*));
				free[0] = List[4];
				List[4] = free;
			}
		}

		void** node = (void**)List[4];
		List[4] = node[0];
		node[0] = null;
		node[1] = List[2];
		if (List[2] != null)
		{
			((void**)List[2])[0] = node;
		}
		else
		{
			List[1] = node;
		}

		List[2] = node;
		List[3] = (void*)((nint)List[3] + 1);
		return node + 2;
	}

	/// <summary>
	/// Adds a node whose data is a CString holding text.
	/// </summary>
	public void AddString(string text)
	{
		ATL.o* data = (ATL.o*)AddTail();
		IntPtr ansi = Marshal.StringToHGlobalAnsi(text);
		G.ConstructString(data);
		G.AssignString(data, (sbyte*)ansi);
		Marshal.FreeHGlobal(ansi);
	}

	public void AddPointer(void* value)
	{
		*AddTail() = value;
	}
}
