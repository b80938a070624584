/*
 * Reusable object pool. Fetch pops a stored item or builds a new one when the pool is empty,
 * Insert pushes an item back with no duplicate check, and the sized constructor preloads items.
 */
using System.Collections.Generic;

namespace PrireBex.Physics
{
	public class Pool<T> where T : new()
	{
		Stack<T> _stack;

		public Pool()
		{
			_stack = new Stack<T>();
		}

        public Pool(int size)
        {
            _stack = new Stack<T>(size);
            for (int i = 0; i < size; ++i)
                _stack.Push(new T());
        }
		
		public T Fetch()
		{
			if( _stack.Count > 0 )
			{
				return _stack.Pop();
			}
			else
			{
				return new T();
			}
		}
		
		public void Insert( T item )
		{
			_stack.Push( item );
		}
	}
}
