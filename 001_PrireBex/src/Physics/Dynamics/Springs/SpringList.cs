/*
 * Holds springs in a list that raises Added and Removed when items pass through its own Add and
 * Remove, and sweeps out springs whose IsDisposed is true. These methods hide the base methods
 * rather than override them, so calls made through a List<Spring> reference, or AddRange and the
 * like, raise no event.
 */
using System.Collections.Generic;
using PrireBex.Physics.Dynamics;

namespace PrireBex.Physics.Dynamics.Springs
{
	public class SpringList : List<Spring>
	{
		#region Instance Fields

		private List<Spring> _markedForRemovalList = new List<Spring>();
		public ContentsChangedEventHandler Added;
		public ContentsChangedEventHandler Removed;

		#endregion

		#region Public Methods

		public new void Add(Spring spring)
		{
			base.Add(spring);

			if (Added != null)
			{
				Added(spring);
			}
		}

		public new void Remove(Spring spring)
		{
			base.Remove(spring);

			if (Removed != null)
			{
				Removed(spring);
			}
		}

		/// <summary>
		/// Removes disposed springs from the list.
		/// </summary>
		public void RemoveDisposed()
		{
			// Disposed springs are gathered first, because removing them during this index loop
			// would shift later items and skip some.
			for (int i = 0; i < base.Count; i++)
			{
				if (IsDisposed(base[i]))
				{
					_markedForRemovalList.Add(base[i]);
				}
			}

			for (int i = 0; i < _markedForRemovalList.Count; i++)
			{
				Remove(_markedForRemovalList[i]);
			}
			// Cleared so that the next sweep starts empty.
			_markedForRemovalList.Clear();
		}

		#endregion

		#region Private Methods

		internal static bool IsDisposed(Spring spring)
		{
			return spring.IsDisposed;
		}

		#endregion

		#region Nested type: ContentsChangedEventHandler

		public delegate void ContentsChangedEventHandler(Spring spring);

		#endregion
	}
}
