/*
 * Hands out integer IDs 1 through maxID in queue order; retired IDs go to the back of the queue
 * and are reused only after those ahead of them.
 */
using System;
using System.Collections.Generic;

namespace PrireBex
{
	public class DreamIDManager
	{
		private Queue<int> FreeIDQueue;

		public DreamIDManager(int maxID)
		{
			FreeIDQueue = new Queue<int>(maxID);

			for (int ii = 1; ii <= maxID; ii++)
				FreeIDQueue.Enqueue(ii);
		}

		public int Count { get { return FreeIDQueue.Count; } }

		public int RequestID()
		{
			lock (this)
			{
				if (FreeIDQueue.Count == 0)
					throw new Exception("No more free ID values!");

				return FreeIDQueue.Dequeue();
			}
		}

		public void RetireID(int id)
		{
			lock (this)
				FreeIDQueue.Enqueue(id);
		}
	}
}
