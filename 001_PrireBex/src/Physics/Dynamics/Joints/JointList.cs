/*
 * Keeps joints in a list that raises Added and Removed through its own Add and Remove, which hide
 * the base methods, so calls through a List<Joint> reference raise nothing. RemoveDisposed drops
 * every joint whose IsDisposed is true and raises Removed for each one.
 */
using System.Collections.Generic;
using PrireBex.Physics.Dynamics;

namespace PrireBex.Physics.Dynamics.Joints
{
	public class JointList : List<Joint>
	{
		#region Instance Fields

		private List<Joint> _markedForRemovalList = new List<Joint>();
		public ContentsChangedEventHandler Added;
		public ContentsChangedEventHandler Removed;

		#endregion

		#region Public Methods

		public new void Add(Joint joint)
		{
			base.Add(joint);

			if (Added != null)
			{
				Added(joint);
			}
		}

		public new void Remove(Joint joint)
		{
			base.Remove(joint);

			if (Removed != null)
			{
				Removed(joint);
			}
		}

		/// <summary>
		/// Removes disposed joints from the list.
		/// </summary>
		public void RemoveDisposed()
		{
			// Joints are collected before removal so that removing them does not shift indexes
			// under this loop.
			for (int i = 0; i < base.Count; i++)
			{
				if (base[i].IsDisposed)
				{
					_markedForRemovalList.Add(base[i]);
				}
			}

			for (int i = 0; i < _markedForRemovalList.Count; i++)
			{
				Remove(_markedForRemovalList[i]);
			}
			_markedForRemovalList.Clear();
		}

		#endregion

		#region Nested type: ContentsChangedEventHandler

		public delegate void ContentsChangedEventHandler(Joint joint);

		#endregion
	}
}
