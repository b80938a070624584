/*
 * Creates networked entities, either at once or through a background worker. With no active
 * session, or while the session is in the lobby, each request is copied into a record from a pool
 * of 250 preallocated records (a new record once the pool is empty) and queued. A dedicated thread
 * then dequeues the records one at a time, creates each entity and returns the record to the pool.
 * During play, requests are handled directly on the calling thread. Each queue is locked on its own
 * whenever either thread touches it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using PrireBex.Game;
using PrireBex.Game.Entities;

using Microsoft.Xna.Framework.Net;

namespace PrireBex.Networking {

	public class NetworkEntityRequestManager : IDisposable {

		#region Inner Types

		private class EntityRequestRecord {
			public short GamerID;
			public ushort ShadowID;

			public ushort EntityType;
			public bool Implement;
			public Guid EditorGUID;
		}

		#endregion Inner Types

		#region Instance Members

		private bool IsDisposed;

		public bool AreRequestsPending { get { return PendingRequests.Count > 0; } }

		private GameModule ParentModule;

		private Queue<EntityRequestRecord> FreeRequests = new Queue<EntityRequestRecord>();
		private Queue<EntityRequestRecord> PendingRequests = new Queue<EntityRequestRecord>();

		private Thread NetworkEntityCreationThread;

		#endregion Instance Members

		#region Instance Functions

		public NetworkEntityRequestManager(GameModule game) {
			this.ParentModule = game;

			for (int i = 0; i < 250; i++) {
				this.FreeRequests.Enqueue(new EntityRequestRecord());
			}

			this.NetworkEntityCreationThread = new Thread(new ThreadStart(delegate() {
				// SetProcessorAffinity is the Xbox 360 thread API, and here it pins the worker to
				// hardware thread 5.
				Thread.CurrentThread.SetProcessorAffinity(new int[] { 5 });

				EntityRequestRecord pendingRequest = null;

				// The loop polls, sleeping 100 ms when nothing is queued, and ends only after
				// Dispose sets IsDisposed. Dispose does not wait for the loop to end.
				while (IsDisposed == false) {
					lock (PendingRequests) {
						if (PendingRequests.Count > 0) pendingRequest = PendingRequests.Dequeue();
					}

					if (pendingRequest != null) {
						CreateEntity(pendingRequest.GamerID, pendingRequest.ShadowID, pendingRequest.EntityType, pendingRequest.Implement, pendingRequest.EditorGUID);

						lock (FreeRequests) {
							FreeRequests.Enqueue(pendingRequest);
						}

						pendingRequest = null;
					}
					else {
						Thread.Sleep(100);
					}
				}
			}));
			
			this.NetworkEntityCreationThread.Start();
		}

		private void CreateEntity(short gamerid, ushort shadowid, ushort entitytype, bool implement, Guid editorguid) {
			// A gamerid of -1 means the entity has no owning player.
			Player player = (gamerid == -1 ? null : this.ParentModule.Players.GetPlayer((byte)gamerid));

			// Entities are created only for remote players, or for unowned entities whose shadow
			// id is not yet in the entity manager. Requests for a local player's entities are
			// skipped.
			if ((player != null && player.IsLocal == false) || (player == null && ParentModule.EntityManager.DoesEntityExist(shadowid) == false)) {
				Entity createdEntity = this.ParentModule.EntityFactory.Request(entitytype, player, shadowid, implement, false);

				// A non-empty editor GUID is copied to the new entity and reported to the module
				// through MissionEntityCreated.
				if (editorguid != Guid.Empty) {
					createdEntity.EditorGUID = editorguid;

					ParentModule.MissionEntityCreated(editorguid);
				}
			}
		}

		#endregion Instance Functions

		public void RequestEntityCreation(short gamerid, ushort shadowid, ushort entitytype, bool implement, Guid editorguid) {
			if (this.ParentModule.NetworkManager.ActiveSession == null || this.ParentModule.NetworkManager.ActiveSession.SessionState == NetworkSessionState.Lobby) {
				EntityRequestRecord record = null;

				lock (FreeRequests) {
					record = FreeRequests.Count > 0 ? FreeRequests.Dequeue() : new EntityRequestRecord();
				}

				record.GamerID = gamerid;
				record.ShadowID = shadowid;
				record.EntityType = entitytype;
				record.Implement = implement;
				record.EditorGUID = editorguid;

				lock (PendingRequests) {
					PendingRequests.Enqueue(record);
				}
			}
			else {
				CreateEntity(gamerid, shadowid, entitytype, implement, editorguid);
			}
		}

		public void Dispose() {
			IsDisposed = true;
		}
	}
}
