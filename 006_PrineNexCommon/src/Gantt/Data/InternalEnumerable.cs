using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// A read-only enumerable over a given enumerator. Each enumeration resets the enumerator,
	/// and ending an enumeration resets it rather than disposing it, so the enumerable can be
	/// walked several times.
	/// </summary>
	internal class InternalEnumerable<T> : IEnumerable<T>
	{
		private readonly IEnumerator<T> _enumerator;

		public InternalEnumerable(IEnumerator<T> enumerator)
		{
			_enumerator = enumerator;
		}

		public IEnumerator<T> GetEnumerator()
		{
			_enumerator.Reset();
			return new ResettingEnumerator(_enumerator);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private sealed class ResettingEnumerator : IEnumerator<T>
		{
			private readonly IEnumerator<T> _inner;

			public ResettingEnumerator(IEnumerator<T> inner)
			{
				_inner = inner;
			}

			public T Current
			{
				get { return _inner.Current; }
			}

			object IEnumerator.Current
			{
				get { return _inner.Current; }
			}

			public bool MoveNext()
			{
				return _inner.MoveNext();
			}

			public void Reset()
			{
				_inner.Reset();
			}

			public void Dispose()
			{
				_inner.Reset();
			}
		}
	}
}
