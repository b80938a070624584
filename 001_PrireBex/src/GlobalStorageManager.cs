/*
 * Chooses one XNA storage device through the Guide and hands out containers on it, either
 * synchronously or by queueing callbacks that a background thread serves. IsContainerOutstanding
 * allows one holder at a time: GetContainer sets it and ReleaseContainer clears it. Async requests
 * also set IsContainerAsync, which lets later async requests join the same batch. Reading
 * CanSaveData drives the prompts: it opens the device selector when no selection has finished, and
 * after an empty selection it shows a warning whose first button resets the choice so the next
 * check prompts again. The worker thread loops while IsRunning is true.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Collections;

using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;

using PrireBex.Settings;

namespace PrireBex
{
	public static class GlobalStorageManager
	{
		/// <summary>
		/// Fetch delegate.
		/// </summary>
		public delegate void AsyncContainerFetchDelegate(StorageContainer container);

		/// <summary>
		/// Asynchronous fetch information for server.
		/// </summary>
		private struct StorageRequests
		{
			/// <summary>
			/// Requests in a row with the same name share one opened container instead of reopening
			/// it.
			/// </summary>
			public string ContainerName;
			public AsyncContainerFetchDelegate Delegate;
		}

		/// <summary>
		/// Both callers and the worker thread use this queue, so every enqueue and dequeue locks on
		/// the queue itself.
		/// </summary>
		private static Queue<StorageRequests> PendingStorageRequests = new Queue<StorageRequests>();

		/// <summary>
		/// Returns null for an empty queue instead of throwing, which is how the worker's inner
		/// loop knows the batch is drained.
		/// </summary>
		private static StorageRequests? SafeRequestDequeue()
		{
			lock(PendingStorageRequests)
			{
				if(PendingStorageRequests.Count > 0) return PendingStorageRequests.Dequeue();
			}
			return null;
		}

		/// <summary>
		/// Created on the first async request and reused after that; StartAsyncThread creates
		/// another only once IsRunning has ended it.
		/// </summary>
		private static Thread AsyncStorageThread = null;

		/// <summary>
		/// The storage device selected by the user.
		/// </summary>
		private static StorageDevice Device;

		private static void StartAsyncThread()
		{
			// Only the first call creates the thread, or a call after a module's Dispose ended it
			// (a later module still needs storage); later requests rely on the already running
			// loop to find them in the queue.
			if(AsyncStorageThread == null || !AsyncStorageThread.IsAlive)
			{
				IsRunning = true;
				var ts = new ThreadStart(() => {
					Thread.CurrentThread.SetProcessorAffinity(3);

					while(IsRunning)
					{
						// Serves the queue only when an async batch has been claimed. A
						// synchronous holder, which is outstanding but not async, holds the worker
						// off until ReleaseContainer runs.
						if(IsContainerOutstanding && IsContainerAsync)
						{
							StorageContainer serviceContainer = null;

							StorageRequests? LastSafeReq = null;
							StorageRequests? SafeReq = SafeRequestDequeue();
							try
							{
								while(SafeReq != null)
								{
									// A container is opened again only when the name changes. Requests
									// A, A, B open A once for both A callbacks, dispose it, and then
									// open B.
									if(LastSafeReq == null || LastSafeReq.Value.ContainerName != SafeReq.Value.ContainerName)
									{
										if(serviceContainer != null)
										{
											serviceContainer.Dispose();
											serviceContainer = null;
											Thread.Sleep(10);
										}
										serviceContainer = Device.OpenContainer(SafeReq.Value.ContainerName);
									}
									// Callbacks run one after another on the worker thread and receive
									// the container opened for their name. The loop disposes that
									// container itself after the last callback that uses it.
									SafeReq.Value.Delegate(serviceContainer);
									LastSafeReq = SafeReq;
									SafeReq = SafeRequestDequeue();
								}
							}
							catch(Exception)
							{
								// A callback that throws, or a container that cannot be opened
								// (the device was removed), ends the batch with that request; the
								// requests still queued are claimed as a new batch below.
							}

							if(serviceContainer != null)
							{
								serviceContainer.Dispose();
								serviceContainer = null;
							}

							// Clearing both flags once the queue is empty frees storage for
							// synchronous callers and for new async batches. IsContainerAsync goes
							// first, so a request made in between never finds storage held
							// but not async, a state that no one would clear.
							IsContainerAsync = false;
							IsContainerOutstanding = false;
						}
						else if(!IsContainerOutstanding)
						{
							// Claims a new batch for requests that arrived after the last dequeue
							// but before the flags above were cleared. The claim holds the queue's
							// lock, as GetContainer does, so only one of them takes storage.
							lock(PendingStorageRequests)
								if(!IsContainerOutstanding && PendingStorageRequests.Count > 0)
								{
									IsContainerOutstanding = true;
									IsContainerAsync = true;
								}
						}
						// The loop polls every 10 ms rather than waiting on a signal.
						Thread.Sleep(10);
					}
				});
				AsyncStorageThread = new Thread(ts);
				AsyncStorageThread.Start();
			}
		}

		/// <summary>
		/// Retrieves a StorageContainer from the current device for use in reading and writing files.
		/// Includes failsafes to prevent the user from selecting no device AND from accidentally
		/// selecting multiple devices.
		/// This is a blocking call.
		/// </summary>
		/// <returns>The container.</returns>
		public static StorageContainer GetContainer()
		{
			// The game's name serves as the default container name.
			return GetContainer(Settings.Environment.GameName);
		}
		/// <summary>
		/// Retrieves a StorageContainer from the current device for use in reading and writing files.
		/// Includes failsafes to prevent the user from selecting no device AND from accidentally
		/// selecting multiple devices.
		/// This is a blocking call.
		/// </summary>
		public static StorageContainer GetContainer(string containerName)
		{
			// Allows only one container at a time, and throws instead of waiting while any sync or
			// async holder exists. The check and the claim hold the queue's lock, as the worker's
			// claim of a batch does.
			lock(PendingStorageRequests)
			{
				if(IsContainerOutstanding) throw new Exception("Current container is outstanding!");
				// Reading CanSaveData can open the device selector or the warning box as a side
				// effect, even when it then throws here.
				if(!CanSaveData) throw new Exception("Currently cannot save data!");

				IsContainerOutstanding = true;
				IsContainerAsync = false;
			}
			// The caller now owns the container and must hand it to ReleaseContainer, or every
			// later request stays blocked. A container that cannot be opened (the device was
			// removed) frees the slot again.
			try { return Device.OpenContainer(containerName); }
			catch { IsContainerOutstanding = false; throw; }
		}
		/// <summary>
		/// Retrieves a StorageContainer from the current device for use in reading and writing files.
		/// Behaves Asynchronously. Subsequent calls to GetContainer(), GetContainerAsync(), and ReleaseContainer()
		/// will block.
		/// </summary>
		public static void GetContainerAsync(AsyncContainerFetchDelegate rDelegate)
		{
			GetContainerAsync(Settings.Environment.GameName, rDelegate);
		}
		/// <summary>
		/// Retrieves a StorageContainer from the current device for use in reading and writing files.
		/// Behaves Asynchronously. Subsequent calls to GetContainer(), GetContainerAsync(), and ReleaseContainer()
		/// will block.
		/// </summary>
		public static void GetContainerAsync(string contName, AsyncContainerFetchDelegate rDelegate)
		{
			// A request joins an async batch already running, or starts one when nothing is held
			// and a device is ready. In every other case it is dropped without notice and its
			// callback never runs.
			if((IsContainerOutstanding && IsContainerAsync) || (!IsContainerOutstanding && CanSaveData) ) // Only ask for storage async if it's outstanding & async, otherwise if it's not outstanding and we can save data.
			{
				IsContainerOutstanding = true;
				IsContainerAsync = true;
				StorageRequests SReq;
				// The struct's fields are each assigned before it is enqueued, as definite
				// assignment of a local struct requires.
				SReq.ContainerName = contName;
				SReq.Delegate = rDelegate;
				lock(PendingStorageRequests)
				{
					PendingStorageRequests.Enqueue(SReq);
				}
				StartAsyncThread();
			}
		}
		/// <summary>
		/// Releases the storage container. May also be called within the AsyncContainerFetchDelegate,
		/// where it changes nothing: the worker releases a batch's container after its last callback.
		/// </summary>
		public static void ReleaseContainer(StorageContainer container)
		{
			// Disposes a GetContainer container and frees the outstanding slot. An async batch's
			// container is left to the worker, which later callbacks may still share.
			if(IsContainerAsync) return;
			container.Dispose();
			IsContainerOutstanding = false;
		}

		/// <summary>
		/// Gets whether the container is outstanding, that is, has not been disposed yet.
		/// </summary>
		public volatile static bool IsContainerOutstanding = false;
		/// <summary>
		/// Gets whether the container was received via async call.
		/// </summary>
		public volatile static bool IsContainerAsync = false;
		/// <summary>
		/// Overall management system flag. When false, all threads will end.
		/// </summary>
		public static bool IsRunning = true;
		/// <summary>
		/// Gets whether the service currently has permission to load and save data.
		/// </summary>
		/// <value><c>true</c> if can save data; otherwise, <c>false</c>.</value>
		public static bool CanSaveData
		{
			get {
				// Saving needs a chosen device, a finished selection, no container in use and a
				// connected device.
				var check = (Device != null && HasSelectedDevice && !IsContainerOutstanding && Device.IsConnected);
				// The warning box is shown only once per failed selection, because the flag is
				// cleared right after it opens. It opens only when no other Guide dialog or
				// selector is up and a master player exists, whose controller index it is shown
				// for.
				if(IsWaitingForWarning && !Guide.IsVisible && !IsDeviceSelectActive && Game.GameModule.MasterPlayer != null)
				{
					var pIndex = Game.GameModule.MasterPlayer.LocalPlayerIndex;
					Guide.BeginShowMessageBox(
						pIndex,
						"Failure to Save Data",
						"You have failed to select a storage device to use for storing local game data. Any local information will be lost. Would you like to select a storage device now?",
						new string[] {
							"Yes, Select a storage device",
							"No, Do not save my progress"
						},
						0,
						MessageBoxIcon.Warning,
						new AsyncCallback(OnStorageSelectFailPromptFinished),
						null
					);
					IsWaitingForWarning = false;
				}
				else if(check == false && !IsDeviceSelectActive && !HasSelectedDevice && CanPromptForStorage)
				{
					// The selector opens only before any selection has finished. A cancelled
					// selector still sets HasSelectedDevice, so it will not reopen here until
					// Reset.
					SelectStorageDevice();
				}
				// Returns the result computed before any prompt, so the read that opens a dialog
				// still reports false.
				return check;
			}
		}
		/// <summary>
		/// Resets the device check and player failure prompt. Return to default state.
		/// </summary>
		public static void Reset()
		{
			// Clears only the finished-selection flag. Device keeps its old value, but CanSaveData
			// reports false and reopens the selector on the next read if prompting is allowed.
			HasSelectedDevice = false;
		}
		/// <summary>
		/// Determines whether this instance has selected a device.
		/// </summary>
		private static bool HasSelectedDevice = false;
		/// <summary>
		/// Gets whether is permitted to prompt for storage devices. 
		/// </summary>
		public static bool CanPromptForStorage = true;

		/// <summary>
		/// Gets whether the user is currently waiting for the dialog to come up for an apparent failure to save.
		/// </summary>
		/// <value><c>true</c> if is waiting for warning; otherwise, <c>false</c>.</value>
		private static bool IsWaitingForWarning = false;
		/// <summary>
		/// Determines whether this instance is selecting device.
		/// </summary>
		/// <value><c>true</c> if is selecting device; otherwise, <c>false</c>.</value>
		public static bool IsDeviceSelectActive = false;

		/// <summary>
		/// Selects the storage device. If the storage device select process is active, nothing will occur.
		/// </summary>
		public static void SelectStorageDevice()
		{
			// The selector is skipped while one is already open, when the player has a
			// StoragePreference, in the editor, or while any Guide dialog is visible.
			if(!IsDeviceSelectActive && Game.Player.StoragePreference == null && !Settings.Environment.IsEditor && !Guide.IsVisible)
			{
				IsDeviceSelectActive = true;
				Guide.BeginShowStorageDeviceSelector(OnSelectStorageDeviceFinished, null);
			}
		}
		/// <summary>
		/// Sets the result for the storage device selection screen.
		/// </summary>
		private static void OnSelectStorageDeviceFinished(IAsyncResult result)
		{
			// A null result means the player closed the selector without picking a device.
			var Results = Guide.EndShowStorageDeviceSelector(result);
			if(Results != null)
			{
				// Device is replaced only on success, so a cancelled reselection keeps any earlier
				// device.
				Device = Results;
			}
			else if(Results == null && Game.GameModule.MasterPlayer != null)
			{
				// The warning is only queued here; the next read of CanSaveData shows it, and only
				// if a master player exists.
				IsWaitingForWarning = true;
			}
			// The flag is set even on failure, so CanSaveData stops reopening the selector on
			// every read.
			HasSelectedDevice = true; // We've done this, we can speed things up now.
			IsDeviceSelectActive = false;
		}
		/// <summary>
		/// Sets the result for the error prompt failure warning prompt.
		/// </summary>
		private static void OnStorageSelectFailPromptFinished(IAsyncResult result)
		{
			var rFetch = Guide.EndShowMessageBox(result);
			// Button 0 is the "Yes, Select a storage device" choice. Any other answer, or a
			// dismissed box, leaves the selection marked as done, so the player is not prompted
			// again.
			if(rFetch == 0)
			{
				Reset(); // Want to select a device? Sure, Resetting the device select thing will cause it to reopen on the next save attempt.
			}
		}
	}
}
