using System;
using System.Collections.Generic;
using System.Linq;

using PrireBex.Game.Entities;
using PrireBex.Networking.Messaging.Messages;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace PrireBex.Game
{
	public class Player
	{
		/// <summary>
		/// All indeces of setting based information.
		/// </summary>
		public int[] Settings = new int[10];

		private StorageDevice StorageDevice;
		private bool NeedsDataLoad = true;
		private bool IsStorageWarningPending = false;
		private bool DidSelectStorageDevice = false;
		private bool IsContainerOutstanding = false;

		private List<Entity> SpawnPointSearchList = new List<Entity>();

		public delegate void AwardUnlockedDelegate(Player p, Award achv);

		/// <summary>
		/// Gets the list of unlocked awards for this player.
		/// </summary>
		public List<Award> Awards;

		/// <summary>
		/// Gets the manager responsible for all ID assignment's to local entities.
		/// NOTE: this is nill for remote players; they do NOT need to track available entity ids.
		/// </summary>
		public DreamIDManager AvailableEntityIDs
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the game module this player instance belongs to.
		/// </summary>
		public GameModule ParentModule
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the locally signed in gamer for this player.
		/// Pass-thru of LocalGamer on NetworkGamer if there is one.
		/// </summary>
		public SignedInGamer LocalGamer
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the network gamer for this player, can be null to indicate local-only game module.
		/// NOTE: even when this is null, the LocalGamer might not be.
		/// </summary>
		public NetworkGamer NetGamer
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the gaming profile for this player.
		/// </summary>
		public GamerProfile Profile
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets pad(controller) index for this player.
		/// </summary>
		public PlayerIndex LocalPlayerIndex
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the state of this playersGamePad during the last frame's update.
		/// </summary>
		public GamePadState LastPadState
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the current state of this players GamePad during an update.
		/// </summary>
		public GamePadState CurrentPadState
		{
			get;
			private set;
		}

		public RumbleManager RumbleManager
		{
			get;
			private set;
		}

		public PlayerInput Input
		{
			get;
			private set;
		}

		public void SetSetting(int index, int value)
		{
			if (!IsLocal)
				throw new Exception("You can only set settings on local players!");

			if (index < 0 ||
				index >= Settings.Length)
				return;

			Settings[index] = value;

			if (CanSaveData)
				SaveSettings();
		}

		private String GetSettingsPath(StorageContainer container)
		{ return System.IO.Path.Combine(container.Path, GlobalStorage ? String.Format("{0}_settings.dat", Name) : "settings_cache.dat"); }
		private void SaveSettings()
		{
			var container = GetStorageContainer();
			try
			{
				var file = System.IO.File.Open(GetSettingsPath(container), System.IO.FileMode.OpenOrCreate);
				file.Seek(0, System.IO.SeekOrigin.Begin);
				System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);
				for (var i = 0; i < Settings.Length; ++i)
					writer.Write(Settings[i]);
				writer.Close();
				file.Dispose();
			}
			catch { }

			ReleaseStorageContainer(container);
		}
		private void LoadSettings(StorageContainer container)
		{
			var name = GetSettingsPath(container);

			try
			{
				if (System.IO.File.Exists(name))
				{
					var file = System.IO.File.Open(name, System.IO.FileMode.Open);
					var reader = new System.IO.BinaryReader(file);
					Int32 i = 0;
					while (reader.BaseStream.Position != reader.BaseStream.Length)
						Settings[i++] = reader.ReadInt32();
					reader.Close();
					file.Dispose();
				}
			}
			catch { }
		}

		public static Player StoragePreference
		{
			get;
			private set;
		}

		public StorageContainer GetStorageContainer()
		{
			//if there is already a container opened, we need to wait
			if (IsContainerOutstanding)
				throw new Exception("Current container is outstanding!");

			//if it is an instance
			if(Player.GlobalStorage)
				return GlobalStorageManager.GetContainer();
			//not global and we have a device (save no matter what)
			else
				return StorageDevice.OpenContainer(PrireBex.Settings.Environment.GameName + "_" + Name);
		}
		public void ReleaseStorageContainer(StorageContainer container)
		{
			IsContainerOutstanding = false;
			if (Player.GlobalStorage)
				GlobalStorageManager.ReleaseContainer(container);
			else
				container.Dispose();
		}

		/// <summary>
		/// Gets if this player can currently save their data.
		/// </summary>
		public bool CanSaveData
		{
			get
			{
				if (Player.GlobalStorage)
					return GlobalStorageManager.CanSaveData;
				else
					return StorageDevice != null &&
						StorageDevice.IsConnected &&
						!IsContainerOutstanding;
			}
		}

		private void OnStorageDeviceSelected(IAsyncResult result)
		{
			StorageDevice = Guide.EndShowStorageDeviceSelector(result);

			//we got out, set us to need data load again... its possible we didnt actually receive a response (ie we didnt select a device)
			if (StorageDevice != null)
				NeedsDataLoad = true;
			else
				IsStorageWarningPending = true;

			//we DID select a device
			this.DidSelectStorageDevice = true;

			//no matter what, we dont have pending inits
			GlobalStorageManager.IsDeviceSelectActive = false;
		}

		private void OnStorageSelectFailPromptFinished(IAsyncResult result)
		{
			var r = Guide.EndShowMessageBox(result);

			//we want to try and select a different device
			if(r == 0)
			{
				ResetStorageDevice();	//set us back

				//And... we want to take this to be our preference!
				Player.StoragePreference = this;	//this forces a select prompt the next time ANY call to update is made.
                                                    //since this player has to be local (no massive message box pop up of that from being server),
                                                    //we can do this
			}
		}
		public void ResetStorageDevice()
		{
			if (StorageDevice != null)
				StorageDevice = null;
			DidSelectStorageDevice = false;
			IsStorageWarningPending = false;
		}

		private void LoadInitialPlayerData()
		{
			var container = GetStorageContainer();
			LoadAwards(container);
			LoadSettings(container);
			ReleaseStorageContainer(container);

			NeedsDataLoad = false;
		}

		public static event AwardUnlockedDelegate OnAwardUnlocked;
		public void UnlockAward(UInt16 awardID)
		{
			UnlockAward(awardID, false, false);
		}
		public void UnlockAward(UInt16 awardID, Boolean ignoreUnlock, Boolean isNetworkMessage)
		{
			//should never happen to player.. but might happen to guests!
			//we should never prompt them to save their progress... ever (what if their trial runs out while playing?)
			if (Awards == null)
				return;

			if (LocalGamer != null && LocalGamer.IsGuest)
				return;

			if (NetGamer != null && NetGamer.IsGuest)
				return;

			for (var i = 0; i < Awards.Count; ++i)
			{
				if (Awards[i].ID == awardID && !Awards[i].Unlocked)
				{
					Awards[i].Unlocked = true;

					//Only SAVE and be notified if we didnt ignore the unlock
					if (!ignoreUnlock)
					{
						//SAVE!!
						if(CanSaveData)
							SaveAwards();

						//inform the whole game
						if (OnAwardUnlocked != null)
							OnAwardUnlocked.Invoke(this, Awards[i]);
					}

					//tell the remote peers unless the unlock came from them
					if (!isNetworkMessage)
						SendAwardUnlockMessage(awardID, ignoreUnlock);

					//we found it, quit out
					break;
				}
			}
		}

		private void LoadDefaultAwards()
		{
			Awards = new List<Award>();

			foreach (var a in DefaultAwardList)
				Awards.Add(Award.Create(a.ID, a.Title, a.Description));
		}

		private string GetAwardsPath(StorageContainer container)
		{ return System.IO.Path.Combine(container.Path, GlobalStorage ? String.Format("{0}_awards.dat", Name) : "awards_cache.dat"); }
		public void LoadAwards(StorageContainer container)
		{
			//Only load actual awards... :ph34r: who cares if we fail at this point, just progress might be lost
			if (Player.DefaultAwardList.Count > 0)
			{
				var name = GetAwardsPath(container);
				
				if (System.IO.File.Exists(name))
				{
					var file = System.IO.File.Open(name, System.IO.FileMode.Open);
					var reader = new System.IO.BinaryReader(file);
					try
					{
						while (file.Position != file.Length)
						{
							//unlock the respective award WITHOUT saving progress and WITHOUT telling online clients
							this.UnlockAward(reader.ReadUInt16(), true, true);
						}
					}
					//a truncated file keeps the awards read before its last odd byte
					catch (System.IO.EndOfStreamException) { }
					reader.Close();
					file.Dispose();
				}
			}
		}
		private static Boolean HasPromptedTrialAwardWarning = false;
		public void SaveAwards()
		{
			//Can't save in trial mode
			if (Guide.IsTrialMode)
			{
				if (!HasPromptedTrialAwardWarning)
				{
					MessageBox.Show(null, "Award progress is not saved while playing in trial mode!");
					HasPromptedTrialAwardWarning = true;
				}
			}
			else
			{
				var container = GetStorageContainer();
				var name = GetAwardsPath(container);
				if (System.IO.File.Exists(name))
					System.IO.File.Delete(name);

				//open and save us
				var file = System.IO.File.Open(name, System.IO.FileMode.OpenOrCreate);
				var writer = new System.IO.BinaryWriter(file);
				foreach (var a in Awards)
				{
					if (a.Unlocked)
						writer.Write(a.ID);
				}
				writer.Close();
				file.Dispose();

				//release our lock on saving
				ReleaseStorageContainer(container);
			}
		}

		/// <summary>
		/// Sets the presence mode for this local player.
		/// This function has no meaning for remote players.
		/// </summary>
		/// <param name="mode">Mode in which the player is in.</param>
		/// <param name="value">optional, if the game has modes over time.</param>
		public void SetPresenceMode(GamerPresenceMode mode, int? value)
		{
			var sg = SignedInGamer.SignedInGamers[LocalPlayerIndex];
			if (sg != null)
			{
				sg.Presence.PresenceMode = mode;
				if (value.HasValue)
					sg.Presence.PresenceValue = value.Value;
				else
					sg.Presence.PresenceValue = 0;
			}
		}

		public String Name
		{
			get
			{
				if (NetGamer != null)
					return NetGamer.Gamertag;
				else if (LocalGamer != null)
					return LocalGamer.Gamertag;
				else
					return String.Format("Player{0}", (Int32)LocalPlayerIndex);
			}
		}
		public Boolean IsHost
		{
			get
			{
				//IsHost is only VALID for remote players!
				return NetGamer != null && NetGamer.IsHost;
			}
		}
		public Boolean IsLocal
		{
			get
			{
				//NetGamer is not NULL and is locally active
				//OR
				//NULL which means a local sp/sp mp instance
				return NetGamer == null || NetGamer.IsLocal;
			}
		}

		//This is the color of the player, basically, what team the AVATARS are going to be!
		public PlayerColorInformation Color { get; set; }

		public static PlayerColorInformation[] PlayerColors = new PlayerColorInformation[]
			{
				new PlayerColorInformation("Red",		new Color(231, 30,  37)),
				new PlayerColorInformation("Blue",		new Color( 63, 129,195)),
				new PlayerColorInformation("Green",		new Color( 92, 186, 71)),
				new PlayerColorInformation("Yellow",	new Color(231, 228, 31)),
				new PlayerColorInformation("Purple",	new Color(123, 79, 160)),
				new PlayerColorInformation("Orange",	new Color(231, 135, 37)),
				new PlayerColorInformation("Pink",		new Color(207,  74,155)),
				new PlayerColorInformation("Aqua",		new Color( 83, 198,215))
			};

		public Byte Team
		{
			get;
			private set;
		}
		public void SetTeam(Byte t)
		{ Team = t; }
		public Boolean IsLeader
		{
			get;
			set;
		}

		public UInt32 TotalScore
		{
			get;
			private set;
		}
		public UInt16 TotalKills
		{
			get;
			private set;
		}

		public UInt16 RoundScore
		{
			get;
			private set;
		}
		public Byte RoundKills
		{
			get;
			private set;
		}

		public UInt16 RoundMoney
		{
			get;
			private set;
		}
		public UInt16 TotalMoney
		{
			get;
			private set;
		}

		//Score network sync using the NM_PlayerScoreChange
		private NM_PlayerScoreChange ScoreChangeMessage = new NM_PlayerScoreChange();

		/// <summary>
		/// Gives a player a kill.
		/// </summary>
		/// <param name="fromNetwork">if this kill is being given because of a network sync request (ie remote peer) TRUE, else FALSE (so we tell everyone)</param>
		public void GiveKill(Boolean fromNetwork)
		{
			TotalKills += 1;
			RoundKills += 1;

			if (!fromNetwork)
				lock (ScoreChangeMessage)
					ScoreChangeMessage.KillsChange++;
		}
		public void ConsumeKill(Boolean fromNetwork)
		{
			//Wouldnt really make sense to give a negative kill and say "Yea i did it!"
			if (TotalKills > 0)
				TotalKills -= 1;
			if (RoundKills > 0)
				RoundKills -= 1;

			if (!fromNetwork)
				lock (ScoreChangeMessage)
					ScoreChangeMessage.KillsChange--;
		}

		/// <summary>
		/// Gives a player a value of score.
		/// </summary>
		/// <param name="value">a value of 0 or more.</param>
		/// <param name="fromNetwork">if this score is being given because of a network sync request (ie remote peer) TRUE, else FALSE (so we tell everyone)</param>
		public void GiveScore(UInt16 value, Boolean fromNetwork)
		{
			if (value < 0)
				throw new Exception("Cannot give a negative value of score! Use the ConsumeScore method instead!");

			TotalScore += value;
			RoundScore += value;

			if (!fromNetwork)
				lock (ScoreChangeMessage)
					ScoreChangeMessage.ScoreChange += value;
		}
		/// <summary>
		/// Consumes a player's score.
		/// </summary>
		/// <param name="value">a non-negative value of score to consume.</param>
		/// <param name="fromNetwork">if this score is being given because of a network sync request (ie remote peer) TRUE, else FALSE (so we tell everyone)</param>
		public void ConsumeScore(UInt16 value, Boolean fromNetwork)
		{
			if (value < 0)
				throw new Exception("Cannot consume a negative value of score! Use the GiveScore method instead!");

			if (TotalScore > value)
				TotalScore -= value;
			else
				TotalScore = 0;

			if (RoundScore > value)
				RoundScore -= value;
			else
				RoundScore = 0;

			if (!fromNetwork)
				lock (ScoreChangeMessage)
					ScoreChangeMessage.ScoreChange -= value;
		}

		/// <summary>
		/// Gives the player money.
		/// </summary>
		/// <param name="value">a non-negative value of money.</param>
		/// <param name="fromNetwork">if this money is being given because of a network sync request (ie remote peer) TRUE, else FALSE (so we tell everyone)</param>
		public void GiveMoney(UInt16 value, Boolean fromNetwork)
		{
			if (value < 0)
				throw new Exception("Cannot give a negative value of money! Use the ConsumeMoney method instead!");

			TotalMoney += value;
			RoundMoney += value;

			if (!fromNetwork)
				lock (ScoreChangeMessage)
					ScoreChangeMessage.MoneyChange += value;
		}
		/// <summary>
		/// Consumes the player's money if they have enough of it.
		/// </summary>
		/// <param name="value">a non-negative value of money to be consumed.</param>
		/// <param name="fromNetwork">if this money is being given because of a network sync request (ie remote peer) TRUE, else FALSE (so we tell everyone)</param>
		/// <returns>if TRUE, they successfully bought something, else they didnt have enough money.</returns>
		public Boolean ConsumeMoney(UInt16 value, Boolean fromNetwork)
		{
			if (value < 0)
				throw new Exception("Cannot consume a negative value of money! Use the GiveMoney method instead!");

			if (TotalMoney < value)
				return false;

			TotalMoney -= value;

			if (!fromNetwork)
				lock (ScoreChangeMessage)
					ScoreChangeMessage.MoneyChange -= value;

			return true;
		}

		public void ResetRoundStates()
		{
			//reset round states
			RoundScore = 0;
			RoundKills = 0;
			RoundMoney = 0;
		}
		public void ResetAllStates()
		{
			ResetRoundStates();

			//reset global states
			TotalScore = 0;
			TotalKills = 0;
			TotalMoney = 0;

			//and your leadership responsibilities
			IsLeader = false;
		}
	
		/// <summary>
		/// Gets the player's spawn point specified by the given index.
		/// </summary>
		/// <param name="index">index of spawn point to use.</param>
		/// <returns></returns>
		public Vector2 GetSpawnPoint(Int32 index)
		{
			SpawnPointSearchList.Clear();
			ParentModule.EntityManager.Search(typeof(PrireBex.Game.Spawn.PlayerSpawnPoint), ref SpawnPointSearchList);

			//wrap the index first so the user doesnt have to deal with that crap
			index = DreamMath.WrapIndex(SpawnPointSearchList.Count, index);

			return SpawnPointSearchList[index].Position;
		}

		/// <summary>
		/// Gets a random spawn point.
		/// </summary>
		public Vector2 GetRandomSpawnLocation()
		{
			SpawnPointSearchList.Clear();
			ParentModule.EntityManager.Search(typeof(PrireBex.Game.Spawn.PlayerSpawnPoint), ref SpawnPointSearchList);

			//we need to weed out any non-valid team spawn points
			//(-1 going down to 0) to make sure valid entity!
			int i = SpawnPointSearchList.Count - 1;
			while (i >= 0)
			{
				if ((SpawnPointSearchList[i] as PrireBex.Game.Spawn.PlayerSpawnPoint).Team != this.Team)
					SpawnPointSearchList.RemoveAt(i);

				i--;
			}
			//no entity spawns!
			if (SpawnPointSearchList.Count == 0)
				return new Vector2(100);
			//only one
			else if (SpawnPointSearchList.Count == 1)
				return SpawnPointSearchList[0].Position;
			//had at least two!
			else
				return SpawnPointSearchList[DreamRandom.Integer(0, SpawnPointSearchList.Count - 1)].Position;
		}

		private void SendAwardUnlockMessage(ushort awardID, bool announce)
		{
			if (NetGamer != null)
			{
				lock(UnlockAwardsMessage)
				{
					UnlockAwardsMessage.GamerID = NetGamer.Id;
					UnlockAwardsMessage.IgnoreAnnouncement = announce;
					UnlockAwardsMessage.AwardsToUnlock.Add(awardID);
					ParentModule.NetworkManager.MessageManager.SendMessageToAllClients(ParentModule.NetworkManager.ActiveSession.LocalGamers[0], UnlockAwardsMessage, Microsoft.Xna.Framework.Net.SendDataOptions.InOrder | Microsoft.Xna.Framework.Net.SendDataOptions.Reliable);
				}
			}
		}

		#region Player Synchronization
		private NM_UnlockAwards UnlockAwardsMessage = new NM_UnlockAwards();
		private NM_PlayerSettings PlayerSettingsSyncMessage = new NM_PlayerSettings();
		private Queue<NetworkGamer> PendingSyncRequests = new Queue<NetworkGamer>();

		public Boolean HasPendingSyncRequests
		{ get { return PendingSyncRequests.Count > 0; } }
		public void SyncAllInformationToGamer(NetworkGamer gamer)
		{
			//invalid for us... dont do anything through this (could happen in limbo state)
			if (gamer.IsDisposed || gamer.Session.SessionState == NetworkSessionState.Ended)
				return;

			if (NetGamer != null)
			{
				//Unlock the achievements we have!
				lock (UnlockAwardsMessage)
				{
					UnlockAwardsMessage.GamerID = NetGamer.Id;
					UnlockAwardsMessage.IgnoreAnnouncement = true;

					foreach (var a in Awards)
					{
						if (a.Unlocked)
							UnlockAwardsMessage.AwardsToUnlock.Add(a.ID);
					}

					if (UnlockAwardsMessage.AwardsToUnlock.Count > 0)
						ParentModule.NetworkManager.MessageManager.SendMessageToClient(ParentModule.NetworkManager.ActiveSession.LocalGamers[0], UnlockAwardsMessage, gamer, Microsoft.Xna.Framework.Net.SendDataOptions.Reliable);
				}

				//Sync up our Settings!
				lock (PlayerSettingsSyncMessage)
				{
					PlayerSettingsSyncMessage.GamerID = NetGamer.Id;
					PlayerSettingsSyncMessage.Settings = this.Settings;
					ParentModule.NetworkManager.MessageManager.SendMessageToClient(ParentModule.NetworkManager.ActiveSession.LocalGamers[0], PlayerSettingsSyncMessage, gamer, Microsoft.Xna.Framework.Net.SendDataOptions.Reliable);
				}
			}
			//we cant send during this time... will have to wait 
			else
			{
				if (!PendingSyncRequests.Contains(gamer))
					PendingSyncRequests.Enqueue(gamer);
			}
		}
		private void HandlePendingSyncRequests()
		{
			SyncAllInformationToGamer(PendingSyncRequests.Dequeue());
		}
		#endregion

		private Boolean IsPurchasePending = false;
		private Boolean ThrownControllerDisconnectMessage = false;
		public static Boolean MasterOnlyControllerMessage = false;
		public static Boolean CanPrompt = true;
		public static Boolean GlobalStorage = false;
		public static List<Award> DefaultAwardList = new List<Award>();
		public Player(GameModule pm)
		{
			ParentModule = pm;
			Color = PlayerColors[0];
			Input = new PlayerInput();

			LoadDefaultAwards();
		}

		public void SetPlayerIndex(PlayerIndex index)
		{
			if (AvailableEntityIDs == null)
				AvailableEntityIDs = new DreamIDManager(250);	//by default

			if (RumbleManager == null)
				RumbleManager = new RumbleManager();

			LocalPlayerIndex = index;
			if(IsLocal)
				LocalGamer = SignedInGamer.SignedInGamers[index];
		}
		public void SetGamer(NetworkGamer gamer)
		{
			NetGamer = gamer;
			if (NetGamer != null)
				GetProfile();
		}
		private void GetProfile()
		{
			NetGamer.BeginGetProfile(
				new AsyncCallback(EndGetProfile), NetGamer);
		}
		private void EndGetProfile(IAsyncResult result)
		{
			try
			{
				Profile = (result.AsyncState as Gamer).EndGetProfile(result);
			}
			catch
			{
				Console.WriteLine("Failed to get profile for {0}.", NetGamer.Gamertag);
			}
		}

		public void UpdateLocal(float elapsed)
		{
			//update the rumbling state
			if (RumbleManager != null)
			{
				RumbleManager.UpdateRumble(elapsed);

				//an update pass can only be done locally!
				GamePad.SetVibration(LocalPlayerIndex, RumbleManager.CurrentRumble, RumbleManager.CurrentRumble);
			}

			//Process any sync requests
			if (PendingSyncRequests.Count > 0)
				HandlePendingSyncRequests();
			
			//Make sure we can save and we are not already
			{
				if (Player.CanPrompt
					&& !Player.GlobalStorage
					&& LocalGamer != null
					&& !LocalGamer.IsGuest
					&& !GlobalStorageManager.IsDeviceSelectActive
					&& !Guide.IsVisible
					&& (Player.StoragePreference == null || Player.StoragePreference == this))
				{
					//Handle prompting of the user if the storage device is invalid
					if (StorageDevice == null && !DidSelectStorageDevice)
					{
						//Set our flage before prompt
						Player.StoragePreference = null;
						GlobalStorageManager.IsDeviceSelectActive = true;
						Guide.BeginShowStorageDeviceSelector(LocalPlayerIndex, new AsyncCallback(OnStorageDeviceSelected), null);
					}
					//We attempted to select a device but failed
					else if (IsStorageWarningPending)
					{
						Guide.BeginShowMessageBox(LocalPlayerIndex,
							"Failure to Save Data",
							String.Format("{0}, you have failed to select a valid storage device. If you do not select a storage device no player related data can be saved. Would you like to to select a storage device now?", this.Name),
							new String[]{"Yes, Select a storage device", "No, Do not save my progress"},
							0,
							MessageBoxIcon.Warning,
							new AsyncCallback(OnStorageSelectFailPromptFinished),
							null);
						IsStorageWarningPending = false;
					}
				}
			}

			//process any purchase requests from the user
			if (IsPurchasePending)
			{
				if (Guide.IsTrialMode && !Guide.IsVisible)
				{
					IsPurchasePending = false;

					if (LocalGamer == null ||
						!LocalGamer.IsSignedInToLive ||
						!LocalGamer.Privileges.AllowPurchaseContent)
					{
						Guide.BeginShowMessageBox(
							LocalPlayerIndex,
							"Invalid Account for Purchase",
							"Your current account is not allowed to purchase online games. Make sure you are signed into Xbox LIVE and that your parental controls have downloadable content enabled.",
							new[] { "Ok" },
							0,
							MessageBoxIcon.Error,
							null,
							null);
					}
					else
						Guide.ShowMarketplace(GameModule.MasterPlayer.LocalPlayerIndex);
				}
			}

			//Attempt to load the initial data of this player
			if (CanSaveData && NeedsDataLoad)
				LoadInitialPlayerData();

			//update the input
			UpdateGamerInput();
		}
		private void UpdateGamerInput()
		{
			//save last state for useful properties
			LastPadState = CurrentPadState;

			//Get current state of this players controller
			CurrentPadState = GamePad.GetState(LocalPlayerIndex);

			//Update the input wrapper
			Input.Update(CurrentPadState);

			//See if the pad is disconnected
			if (!CurrentPadState.IsConnected && !ThrownControllerDisconnectMessage && Player.CanPrompt)
			{
				SignedInGamer sg = SignedInGamer.SignedInGamers[LocalPlayerIndex];
				//this player is signed in, and our pad is disconnected
				if (sg != null)
				{
					//we just want to throw the message ONCE
					ThrownControllerDisconnectMessage = true;

					//we only prompt master-player if wanted to!
					if (!Player.MasterOnlyControllerMessage || this == GameModule.MasterPlayer)
						MessageBox.Show(this, string.Format("{0}, please re-connect your controller.", sg.Gamertag));
				}
			}
			else if (CurrentPadState.IsConnected)
				ThrownControllerDisconnectMessage = false;
		}

		/// <summary>
		/// Send internal data to world peers.
		/// This can ONLY be done in-game (for the synchronization of less critical info, ie score/kills/name).
		/// </summary>
		public void SendNetworkInformation()
		{
			if (ScoreChangeMessage.HasData && NetGamer != null)
			{
				ScoreChangeMessage.GamerID = NetGamer.Id;
				ParentModule.NetworkManager.MessageManager.SendMessageToAllClients(ParentModule.NetworkManager.ActiveSession.LocalGamers[0], ScoreChangeMessage, Microsoft.Xna.Framework.Net.SendDataOptions.InOrder | Microsoft.Xna.Framework.Net.SendDataOptions.Reliable);
				ScoreChangeMessage.Reset();
			}
		}

		public void PurchaseGame()
		{ IsPurchasePending = true; }
	}
}
