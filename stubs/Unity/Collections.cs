// Stand-in for Unity.Collections: managed memory shared by every copy of a NativeArray, as native memory is.
using System;
using System.Runtime.CompilerServices;

namespace Unity.Collections
{
	public enum Allocator
	{
		Temp,
		Persistent
	}

	public enum NativeArrayOptions
	{
		ClearMemory
	}

	public struct NativeArray<T> : IDisposable where T : struct
	{
		private readonly StrongBox<T[]> _memory;

		/// <summary>
		/// Allocator ignored here; Unity frees Temp each frame.
		/// </summary>
		public NativeArray(int length, Allocator allocator, NativeArrayOptions options)
		{
			_memory = new StrongBox<T[]>(new T[length]);
		}

		private T[] Items
		{
			get { return _memory?.Value ?? throw new ObjectDisposedException(nameof(NativeArray<T>)); }
		}

		public T this[int index]
		{
			get { return Items[index]; }
			set { Items[index] = value; }
		}

		public void Dispose()
		{
			_memory.Value = null;
		}
	}
}
