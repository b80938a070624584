using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

using PrireBex.Game;

namespace PrireBex.Networking.Sync
{
	public class NetworkShadowManager
	{
		/// <summary>
		/// These lists contain all the locally tracked sync objects, and all the shadows.
		/// </summary>
		public List<INetworkSyncObject> LocalNetworkObjects { get; protected set; }
		public Dictionary<ushort, INetworkShadowSyncObject> ActiveShadows { get; protected set; }

		public const byte C_MESSAGE_QUEUE_LENGTH = 50;
		public ShadowMethodInvokeRequest[] PendingNetworkShadowMethodInvokes;
		public int ActiveMethodInvokes = 0;

		public struct LocalShadowMethodInvokeRequest
		{
			public bool IsPending;
			public ushort PendingDuration;
			public ShadowMethodInvokeRequest Method;
		}
		public LocalShadowMethodInvokeRequest[] PendingLocalShadowMethodInvokeRequest;

		/// <summary>
		/// The maximum duration a message is allowed to stay in the pending list.
		/// </summary>
		public const ushort C_MAX_MESSAGE_PEND_DURATION = 300;

		public struct ShadowMethodInvokeRequest
		{
			public ushort ShadowID;
			public string MethodName;
		}
		public void SendMethodInvokeToShadow(ushort shadowID, string method)
		{
			// More invokes in one frame than the array holds make it grow; all are sent at once.
			if (ActiveMethodInvokes == PendingNetworkShadowMethodInvokes.Length)
				System.Array.Resize(ref PendingNetworkShadowMethodInvokes, ActiveMethodInvokes * 2);
			PendingNetworkShadowMethodInvokes[ActiveMethodInvokes].ShadowID = shadowID;
			PendingNetworkShadowMethodInvokes[ActiveMethodInvokes].MethodName = method;
			ActiveMethodInvokes++;
		}

		public void ExecuteLocalShadowMethod(ushort shadowID, string methodName)
		{
			if (ActiveShadows.ContainsKey(shadowID))
			{
				INetworkShadowSyncObject shadow = ActiveShadows[shadowID];
				shadow.GetType().GetMethod(methodName).Invoke(shadow, null);
			}
			else
			{
				ushort longest_pend_duration = 0;
				int pending_request_id = 0;

				for (int ii = 0; ii < C_MESSAGE_QUEUE_LENGTH; ii++)
				{
					if (PendingLocalShadowMethodInvokeRequest[ii].IsPending == false)
					{
						PendingLocalShadowMethodInvokeRequest[ii].IsPending = true;
						PendingLocalShadowMethodInvokeRequest[ii].PendingDuration = 0;
						PendingLocalShadowMethodInvokeRequest[ii].Method.ShadowID = shadowID;
						PendingLocalShadowMethodInvokeRequest[ii].Method.MethodName = methodName;
						return;
					}
					else if (PendingLocalShadowMethodInvokeRequest[ii].PendingDuration > longest_pend_duration)
					{
						pending_request_id = ii;
						longest_pend_duration = PendingLocalShadowMethodInvokeRequest[ii].PendingDuration;
					}
				}
				PendingLocalShadowMethodInvokeRequest[pending_request_id].IsPending = true;
				PendingLocalShadowMethodInvokeRequest[pending_request_id].PendingDuration = 0;
				PendingLocalShadowMethodInvokeRequest[pending_request_id].Method.ShadowID = shadowID;
				PendingLocalShadowMethodInvokeRequest[pending_request_id].Method.MethodName = methodName;
			}
		}

		public NetworkShadowManager()
		{
			LocalNetworkObjects = new List<INetworkSyncObject>();
			ActiveShadows = new Dictionary<ushort, INetworkShadowSyncObject>();

			PendingNetworkShadowMethodInvokes = new ShadowMethodInvokeRequest[C_MESSAGE_QUEUE_LENGTH];
			for (int ii = 0; ii < C_MESSAGE_QUEUE_LENGTH; ii++)
				PendingNetworkShadowMethodInvokes[ii] = new ShadowMethodInvokeRequest();

			PendingLocalShadowMethodInvokeRequest = new LocalShadowMethodInvokeRequest[C_MESSAGE_QUEUE_LENGTH];
			for (int ii = 0; ii < C_MESSAGE_QUEUE_LENGTH; ii++)
			{
				PendingLocalShadowMethodInvokeRequest[ii] = new LocalShadowMethodInvokeRequest();
				PendingLocalShadowMethodInvokeRequest[ii].Method = new ShadowMethodInvokeRequest();
			}
		}

		public void RegisterLocalSyncObject(INetworkShadowSyncObject lso)
		{
			lock (LocalNetworkObjects)
				LocalNetworkObjects.Add(lso);
		}

		/// <summary>
		/// Removes the specified sync object from the manager.
		/// </summary>
		/// <param name="lso"></param>
		public void UnRegisterLocalSyncObject(INetworkShadowSyncObject lso)
		{
			lock (LocalNetworkObjects)
				LocalNetworkObjects.Remove(lso);
		}

		/// <summary>
		/// This method informs the Manager that a new ghost spawn request has been received
		/// and now needs to be stored.
		/// </summary>
		/// <param name="e"></param>
		public void RegisterShadow(INetworkShadowSyncObject e)
		{
			lock (ActiveShadows)
				ActiveShadows.Add(e.NetworkShadowID, e);
		}

		/// <summary>
		/// This method informs the manager that a ghost has been destroyed.
		/// </summary>
		/// <param name="e"></param>
		public void UnRegisterShadow(INetworkShadowSyncObject e)
		{
			lock (ActiveShadows)
				ActiveShadows.Remove(e.NetworkShadowID);
		}

		/// <summary>
		/// Remove all references to the currently tracked objects and shadows
		/// for a clean start to a new game.
		/// </summary>
		public void Clean()
		{
			LocalNetworkObjects.Clear();
			ActiveShadows.Clear();
			ActiveMethodInvokes = 0;
			for (int ii = 0; ii < C_MESSAGE_QUEUE_LENGTH; ii++)
				PendingLocalShadowMethodInvokeRequest[ii].IsPending = false;
		}
	}
}
