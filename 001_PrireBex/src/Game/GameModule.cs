using System;
using System.Collections.Generic;
using System.Linq;
using PrireBex.Networking;
using PrireBex.Physics.Collisions;
using PrireBex.Game.Objects;
using PrireBex.Game.Entities;
using PrireBex.Game.Level;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Sound;
using Microsoft.Xna.Framework.GamerServices;
using PrireBex.Networking.Messaging.Messages;
using Microsoft.Xna.Framework.Net;
using System.Threading;
using PrireBex.Networking.Sync;
using PrireBex.Game.Entities.Management;
using PrireBex.Physics;
using PrireBex.Drawing;
using PrireBex.Effects.Particles;
using PrireBex.Networking.Messaging;
using PrireBex.Networking.Messaging.MessageHandlers;
using PrireBex.Animation;
using PrireBex.Effects;
using PrireBex.Game.Objects.Devices;
using PrireBex.Game.Objects.Devices.Management;
using PrireBex.Game.Level.Collision;
using PrireBex.Physics.Dynamics;

namespace PrireBex.Game
{
    public abstract class GameModule : SystemComponent
    {
        private static PlayerInput DefaultPlayerInput = new PlayerInput();

        protected bool IsLogicChangeActive = false;

        public float TimeScale = 1.0f;
        protected Logic.ILogic CurrentLogic = null;


        /// <summary>
        /// NEW: When a player adds a player to the game instantly this function is called by default whic informs everyone
        /// else including the host of the players actions. The host then calls the function to inform everyone else.
        /// </summary>
        public delegate void PlayerRegistrationDelegate(Player p);


        /// <summary>
        /// Whenever a player joins the network and they are waiting the players object is placed
        /// in here until they are no longer pending.
        /// </summary>
        Queue<SignedInGamer> WaitingGamers = new Queue<SignedInGamer>();


        /// <summary>
        /// If accepted invite goes true then we need to wait for the drawing of the connection
        /// loading - we will wait until the logic is IsDoneInitializing until we let the drawing
        /// start - this is because there will be a blocking connection and we do not want to
        /// prevent the game from drawing.
        /// </summary>
        protected bool AcceptedInvitePending = false;


        /// <summary>
        /// When new gamers are added to the game we should make sure there is a master player.
        /// </summary>
        public bool AutoSelectMasterPlayer = true;


        /// <summary>
        /// Message used to request the initial data sync between machines.
        /// </summary>
        private NM_InitialDataRequest InitialDataRequestMessage = new NM_InitialDataRequest();


        /// <summary>
        /// Set when the client accepts that server is allowing a connection. This value is used
        /// to determine if the game loading screen should be allowed to be displayed from the start.
        /// </summary>
        public bool HasConnectionBeenAccepted = false;


        /// <summary>
        /// When a game event occurs that does not require a parameter then send the game event, we cannot send it but
        /// once because the client will believe the server sent two commands (or process twice if the same machine).
        /// This is also used to send the message to the client that their connection has been accepted and proceed
        /// to send the game loading screen command.
        /// </summary>
        /// <param name="eid"></param>
        public void SendGameEvent(ushort eid)
        {
            this.SendGameEvent((LocalNetworkGamer)Players.GetHost().NetGamer, eid);
        }
        public void SendGameEvent(LocalNetworkGamer src, ushort eid)
        {
            if (!this.NetworkManager.IsServer)
                throw new Exception("The server should be the only one sending game events to all clients!");

            lock (this.NetworkManager.MessageManager.PacketWriter)
            {
                this.NetworkManager.MessageManager.PacketWriter.Write((ushort)SystemMessageTypes.GameModuleEvent);
                this.NetworkManager.MessageManager.PacketWriter.Write(eid);
                src.SendData(this.NetworkManager.MessageManager.PacketWriter, SendDataOptions.ReliableInOrder);
            }
        }

        /// <summary>
        /// Send a game event to a specifc gamer
        /// </summary>
        /// <param name="eid"></param>
        /// <param name="dest"></param>
        public void SendGameEvent(ushort eid, NetworkGamer dest)
        {
            this.SendGameEvent((LocalNetworkGamer)Players.GetHost().NetGamer, eid, dest);
        }
        public void SendGameEvent(LocalNetworkGamer src, ushort eid, NetworkGamer dest)
        {
            if (!this.NetworkManager.IsServer)
                throw new Exception("The server should be the only one sending game events to all clients!");

            lock (this.NetworkManager.MessageManager.PacketWriter)
            {
                this.NetworkManager.MessageManager.PacketWriter.Write((ushort)SystemMessageTypes.GameModuleEvent);
                this.NetworkManager.MessageManager.PacketWriter.Write(eid);
                src.SendData(this.NetworkManager.MessageManager.PacketWriter, SendDataOptions.ReliableInOrder, dest);
            }
        }



        /// <summary>
        /// If a network game event comes in this function is called
        /// </summary>
        /// <param name="eventID"></param>
        public virtual void HandleSystemEvent(ushort eventID)
        {

        }
        public virtual void HandleGameEvent(ushort eventID)
        {
            switch (eventID)
            {
                case (ushort)GameModuleEvent.ConnectionAccepted:
                    // Send a command to the server to start sending us data about entities in the current game world.
                    this.ConnectionAccepted();
                    break;
            }
        }

        /// <summary>
        /// Called when the client receives a message from the host that their connection has been accepted.
        /// If the client does not receive this message it means they did not get accepted.
        /// This triggers the sending of the initial data request to all other machines.
        /// </summary>
        protected virtual void ConnectionAccepted()
        {
            // Indicate that the connection has been accepted.
            this.HasConnectionBeenAccepted = true;

            // Ask everyone else to send us their data.
            lock (this.InitialDataRequestMessage)
            {
                this.InitialDataRequestMessage.GamerID = this.NetworkManager.ActiveSession.LocalGamers[0].Id;
                this.InitialDataRequestMessage.IsResponse = false;
                this.NetworkManager.MessageManager.SendMessageToAllClients(
                    this.NetworkManager.ActiveSession.LocalGamers[0],
                    this.InitialDataRequestMessage,
                    SendDataOptions.Reliable);
            }
        }


        /// <summary>
        /// If the client does not request data they would only receive game events.
        /// </summary>
        public virtual void HandleInitialDataSyncRequest(NetworkGamer gamer, bool isResponse)
        {
            // Send all the local players information to them.
            lock (this.Players)
            {
                foreach (Player p in this.Players)
                    if (p.IsLocal)
                        p.SyncAllInformationToGamer(gamer);
            }

            // Sync everything that we are in charge of to them.
            for (int i = 0; i < this.EntityManager.ActiveEntities.Count; i++)
            {
                Entity e = this.EntityManager.ActiveEntities[i];

                // Skip all network shadows - only send local information to them about what
                // we control.
                if (e.IsNetworkShadow)
                    continue;

                if (e.IsNetworkMaster)
                {
                    // Send all the entities to this gamer.
                    this.NetworkManager.SyncEntityToGamer(e, gamer);
                }
            }

            // If this is not a response to a previous handshake then send a response so the
            // client will send us their data.
            if (!isResponse)
            {
                lock (this.InitialDataRequestMessage)
                {
                    this.InitialDataRequestMessage.GamerID = this.NetworkManager.ActiveSession.LocalGamers[0].Id;
                    this.InitialDataRequestMessage.IsResponse = true;
                    this.NetworkManager.MessageManager.SendMessageToClient(
                        this.NetworkManager.ActiveSession.LocalGamers[0],
                        this.InitialDataRequestMessage,
                        gamer,
                        SendDataOptions.Reliable);
                }
            }
        }
        

        /// <summary>
        /// Called when the network session has ended (leave/end/unexpected disconnection)
        /// </summary>
        /// <param name="reason">The reason.</param>
        public virtual void CurrentNetworkSessionEnded(NetworkSessionEndReason reason)
        {
            // Reset any data for next time, especially for a reconnection.
            this.HasConnectionBeenAccepted = false;
        }


        /// <summary>
        /// Gets the size of the world in pixels. Typically this is returned as (ActualWidth * gridWidth)
        /// and (ActualHeight * gridHeight).
        /// </summary>
        /// <returns></returns>
        public virtual Vector2 GetWorldSize()
        {
            throw new NotImplementedException();
        }



        /// <summary>
        /// Unloading the game calls dispose which cleans up everything and does
        /// not call the destructor.
        /// </summary>
        public virtual void UnloadGame()
        {
            this.Dispose();
        }



        #region Game Players


        /// <summary>
        /// When a new player has been found and connected to the game, this function is called
        /// </summary>
        /// <param name="p">The p.</param>
        public virtual void RegisterNewPlayer(Player p, bool isNewMachine)
        {
            // Add the new player to our list.
            this.Players.Add(p);

            // When we add a new player we sort all the players. This should be done when a player
            // joins a machine as well. When they do they get sorted again - although it would be better to wait until
            // they are finished with the machine or server confirmation before adding.
            this.Players.SortPlayersByNetworkGamer();

            // If this is the server then tell the new machine that its connection has been accepted.
            if (isNewMachine && this.NetworkManager.IsServer)
                this.SendGameEvent((ushort)GameModuleEvent.ConnectionAccepted, p.NetGamer);
        }


        /// <summary>
        /// When a player no longer exists this function is called.
        /// </summary>
        /// <param name="p"></param>
        public virtual void UnRegisterPlayer(Player p)
        {
            if (p == null)
                return;

            if (!p.IsLocal)
            {
                // If this is a remote player, then remote them from the array. This is because if it is a local player
                // we do not want to delete them because they may rebuy.
                this.Players.Remove(p);
            }
            else
            {
                // If this is a local player, then set their gamer to null. This is because we could reuse the array for them and not lose
                // information such as their achievements, etc.
                p.SetGamer(null);
            }
        }


        /// <summary>
        /// Container for all player information in the game.
        /// </summary>
        public PlayerList Players { get; private set; }


        #endregion


        /// <summary>
        /// Manages the sound player, songs, data, etc. Because there is only one speaker system you should only have
        /// one sound manager - that is the purpose behind having it global.
        /// </summary>
        public PrireBex.Sound.SoundManager SoundManager { get; private set; }
        
        
        /// <summary>
        /// Manages our network code()
        /// </summary>
        public PrireBex.Networking.NetworkManager NetworkManager { get; private set; }


        /// <summary>
        /// Manages all the shadows on the network dedicated to this game module. Could be cheaply
        /// replaced by just having one instance in the game for all modules, I have it implemented
        /// here since it does not create much overhead to do so.
        /// </summary>
        public PrireBex.Networking.Sync.NetworkShadowManager ShadowManager { get; private set; }


        #region ManagersFactorys


        /// <summary>
        /// The entity manager in charge of all objects placed in the world
        /// </summary>
        public PrireBex.Game.Entities.Management.EntityManager EntityManager { get; private set; }


        /// <summary>
        /// The entity factory is used to create instances of entities
        /// </summary>
        public PrireBex.Game.Entities.Management.EntityFactory EntityFactory { get; private set; }


        /// <summary>
        /// The device factory is used to create devices
        /// </summary>
        public PrireBex.Game.Objects.Devices.Management.DeviceFactory DeviceFactory { get; private set; }


        /// <summary>
        /// The physics simulator handles collisions
        /// </summary>
        public PrireBex.Physics.PhysicsSimulator PhysicsSimulator { get; protected set; }

        
        /// <summary>
        /// Handles rendering of objects
        /// </summary>
        public PrireBex.Drawing.RenderManager RenderManager { get; protected set; }


        /// <summary>
        /// Manages drawing and updating of particles, effects, etc.
        /// </summary>
        public PrireBex.Effects.EffectManager EffectManager { get; protected set; }


        /// <summary>
        /// The task scheduler handles any game pausing, tweening, and timed things. For example, if you want something to
        /// do in a puzzle game so that the timer will start then create a task schedule for when your puzzle finally
        /// gets a complete image - it might have a sound and actions to play like the level changing, pausing, etc.
        /// </summary>
        public TaskScheduler TaskScheduler { get; protected set; }
        
        
        /// <summary>
        /// Manages all animations in the game.
        /// </summary>
        public PrireBex.Animation.Animator Animator { get; protected set; }


        /// <summary>
        /// NEW: Manage all overlays being drawn to the screen.
        /// </summary>
        public PrireBex.Drawing.ImageOverlayManager ImageOverlayManager { get; protected set; }


        /// <summary>
        /// The sprite batch of the parent game.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.SpriteBatch SpriteBatch { get { return this.ParentGame.SpriteBatch; } }


        /// <summary>
        /// The resource manager of the parent game.
        /// </summary>
        public ResourceManager Content { get { return this.ParentGame.ResourceManager; } }


        #endregion


        #region Logic


        /// <summary>
        /// Deactivates the current logic and activates the new one on a separate thread.
        /// While the new logic is activating the loading screen is active.
        /// </summary>
        /// <param name="newLogic">The logic to switch to.</param>
        public void ChangeLogic(Logic.ILogic newLogic)
        {
            if (this.IsLogicChangeActive)
                return;

            this.IsLogicChangeActive = true;

            if (this.CurrentLogic != null)
                this.CurrentLogic.DeActivate();

            this.CurrentLogic = newLogic;

            if (this.CurrentLogic != null)
            {
                Thread loadingThread = new Thread(() =>
                {
                    Thread.CurrentThread.SetProcessorAffinity(new int[] { 3 });
                    this.CurrentLogic.Activate();
                    this.IsLogicChangeActive = false;
                });
                loadingThread.Start();
            }
            else
                this.IsLogicChangeActive = false;
        }


        #endregion


        #region Constructor


        public GameModule(IDreamscapeGame pg) : base(pg)
        {
            // NEW: If there are not enough gamers active or players displaying a message box may not work!
            MessageBox.Initialize(this);

            // Allow us to create any player index we want plus it could be used to initalize
            // players that did not sign in right away.
            this.Players = new PlayerList();

            // called when an achievement (now called awards) will be unlocked. Allows us to display the achievement on the screen.
            Player.OnAwardUnlocked += OnAwardUnlocked;

            // Start up the sound manager for this game.
            this.SoundManager = new PrireBex.Sound.SoundManager(this);

            // Setup the network and default handlers for this game module
            this.NetworkManager = new PrireBex.Networking.NetworkManager(this);

            // Setup the shadow manager which holds down the network shadows
            this.ShadowManager = new PrireBex.Networking.Sync.NetworkShadowManager();

            // Setup the entity manager to handle world objects.
            this.EntityManager = new PrireBex.Game.Entities.Management.EntityManager(pg);
            
            // This is used to assist in the creation of entity objects.
            this.EntityFactory = new EntityFactory(this.EntityManager, this, this.ShadowManager);
            this.DeviceFactory = new DeviceFactory(this);
            this.TaskScheduler = new TaskScheduler();

            // Animation manager
            this.Animator = new PrireBex.Animation.Animator(200);
            
            // NEW: Manage how images are drawn to the screen.
            this.ImageOverlayManager = new ImageOverlayManager(this);

            // NEW: Used to keep track of all particle effects in the game.
            this.EffectManager = new EffectManager(this);

            // Setup the physics simulator.
            this.InitializePhysics();
            
            // Load the default entity plugin.
            this.EntityFactory.AddPlugin(new Entities.Management.DefaultEntityPlugin());
            
            // When a player signs into the game
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInGamer_SignedIn);

            // When a player signs out of the game.
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedInGamer_SignedOut);

            // Called when the given player has accepted an invite.
            NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(NetworkSession_InviteAccepted);
        }


        #endregion


        #region Gamers Signing Out/In


        /// <summary>
        /// Handles the InviteAccepted event of the NetworkSession control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Microsoft.Xna.Framework.Net.InviteAcceptedEventArgs"/> instance containing the event data.</param>
        void NetworkSession_InviteAccepted(object sender, InviteAcceptedEventArgs e)
        {
            this.AcceptedInvitePending = true;
        }


        /// <summary>
        /// Gets called by the XNA GS framework when a gamer joins the game. The framework will assign a gamer to a controller even
        /// in servers - for example, in city rivals is you boot up the game no profiles will be signed in but the framework will
        /// assign each player to a controller - thus we simply wait for a player to sign on before marking them as playing our game.
        /// They may not be playing our game but they have joined the series of possible games they could play.
        /// </summary>
        /// <param name="p"></param>
        protected virtual void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            this.WaitingGamers.Enqueue(e.Gamer);
        }


        /// <summary>
        /// Called when a gamer signs out of the game or is disconnected.
        /// </summary>
        protected virtual void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            Player p = this.Players.GetPlayer(e.Gamer.PlayerIndex);

            if (this.NetworkManager.ActiveSession == null && p != null)
            {
                this.Players.Remove(p);
                if (p == MasterPlayer)
                    MasterPlayer = null;
            }
        }


        /// <summary>
        /// Whenever a player wins an achievement in the game this function is activated
        /// </summary>
        /// <param name="p">The p.</param>
        protected virtual void OnAwardUnlocked(Player p, Award achv)
        {
            // No default action for this function.
        }
        
        #endregion


        #region Physics Simulator


        public virtual void InitializePhysics()
        {
            this.PhysicsSimulator = new PrireBex.Physics.PhysicsSimulator(new Vector2(0, 9.8f * 10f));
        }


        #endregion



        #region Network Events


        /// <summary>
        /// Called when a mission is loaded. For each entity placed by the mission that has a GUID then the game module
        /// must store the entity in memory so it can access it via this function if the server ever needs to sync to a new
        /// client.
        /// </summary>
        /// <param name="guid">The unique GUID that identifies the entity.</param>
        public virtual void MissionEntityCreated(Guid guid)
        {
            throw new NotImplementedException("If you are using networking and levels make sure you implement this method!");
        }

        

        #endregion



        /// <summary>
        /// Intended to be used when a player joins your game. This function is to be used as a
        /// primary means of initializing your game - if you wish to load in the first level
        /// of the mission for example you can simply call LoadLevel().
        /// </summary>
        public abstract void LoadGame();




        #region Pausing/Windows


        /// <summary>
        /// By default the game can have players added.
        /// </summary>
        public virtual bool CanAddGamers { get { return true; } }


        /// <summary>
        /// Pausing in general just stops all logic from being updated.
        /// </summary>
        public virtual bool IsGamePaused { get { return (m_isPaused == true || 
            PrireBex.MessageBox.IsVisible || this.IsLoadingActive ||
            ImageOverlayManager.IsOverlayActive || (PrireBex.Settings.Environment.IsEditor == false && Guide.IsVisible == true)); } protected set { m_isPaused = value; } }
        protected bool m_isPaused = false;


        /// <summary>
        /// When this value is set to true then all task schedulers will continue to function even when the game has been paused.
        /// </summary>
        public bool AllowEffectPause { get; protected set; }


        /// <summary>
        /// Called when the game is paused. The player index passed can still update the game
        /// and do other fun things.
        /// </summary>
        /// <param name="player"></param>
        public virtual void PauseGame(Player p)
        {
            if (this.IsGamePaused)
                throw new Exception("Cannot pause the game when it is already paused!");

            this.IsGamePaused = true;
            this.PausePlayer = p;
        }


        /// <summary>
        /// If a player is the one who paused the game, they can continue the game and
        /// let everyone else move as well
        /// </summary>
        /// <param name="p"></param>
        public virtual void ResumeGame(Player p)
        {
            if (!this.IsGamePaused)
                throw new Exception("Game is not currently paused!");

            if (this.PausePlayer == p)
            {
                this.IsGamePaused = false;
                this.PausePlayer = null;
            }
        }

        protected Player PausePlayer { get; set; }


        /// <summary>
        /// What player has control over the pause menu - this is the master player by default of the entire game module.
        /// </summary>
        public static Player MasterPlayer { get; protected set; }


        /// <summary>
        /// Gets the master player's input object so that it can be used in all functions across the game quickly.
        /// </summary>
        public static PlayerInput MasterPlayerInput { get { if (MasterPlayer == null) return DefaultPlayerInput; else return MasterPlayer.Input; } }
                

        /// <summary>
        /// Used to set the master player object.
        /// </summary>
        /// <param name="p"></param>
        public static void SetMasterPlayer(Player p)
        {
            GameModule.MasterPlayer = p;
        }



        
        /// <summary>
        /// When true this determines if a loading screen should be displayed - do not send
        /// logic change requests when this is true - EVER.
        /// </summary>
        public virtual bool IsLoadingActive { get { return (m_isLoading || this.IsLogicChangeActive); } set { m_isLoading = value; } }
        private bool m_isLoading = false;


        #endregion


        #region Update/Draw



        /// <summary>
        /// Update everything - this does not include drawing which is done at the end of a game loop.
        /// </summary>
        /// <param name="elapsed"></param>
        public override void Update(float elapsed)
        {
            // Update the scheduler prior to anything else to make sure any effects are enabled/disabled.
            this.TaskScheduler.Update(elapsed, this.AllowEffectPause && this.IsGamePaused);

            // If this is not motion related don't scale it.
            if (this.TimeScale != 1.0f)
                elapsed *= this.TimeScale;


            #region Camera Update


            // Update the camera even when we are in the editor - this allows us to do things like drawing
            // the editor at different frame rates without the camera shaking around.
            CameraFramework.UpdateCameraFramework(elapsed);


            #endregion


            #region Player/Gamer Updates


            // Update the players (progression counters, etc.)
            this.Players.UpdatePlayers(elapsed);



            // Send any network information about players to other machines.
            this.Players.SendNetworkInformation();

            #endregion


            #region Networking


            // Update the networking
            this.NetworkManager.Update(elapsed);


            #endregion


            #region Utility Updates


            // Update the animator
            this.Animator.Update(elapsed);
            
            
            #endregion


            #region Sound/Message Updates


            // Update the sound manager to make sure songs are ending and other general music has been played
            this.SoundManager.Update();



            // Update the message box
            MessageBox.Update(elapsed);


            #endregion


            // Garbage collect any entities that want to be removed in the entities factory.
            // This must be done after user updates because if we are in a loading screen right now then
            // we have no current Active/Game/Impact Entities affected by anything.
            // ALSO this is done before the entities update since the entities get updated last and this assures us
            // they will not go back into the list.
            this.EntityFactory.FinalizeRecycle();


            #region Automatic Player Selection


            // Auto resetting of the master player
            if (this.AutoSelectMasterPlayer && this.IsLoadingActive == false)
            {
                if (MasterPlayer == null || Gamer.SignedInGamers[MasterPlayer.LocalPlayerIndex] == null)
                {
                    for (int i = 0; i < this.Players.Count; i++)
                    {
                        // Look for players only that are active.
                        if (Gamer.SignedInGamers[this.Players[i].LocalPlayerIndex] == null)
                            continue;


                        // We just need any player to be selected.
                        MasterPlayer = this.Players[i];
                        break;
                    }
                }
            }

            #endregion



            #region Logins

            // Sign in any pending gamers
            if (this.CanAddGamers == true)
            {
                // Look for any gamers who signed in and added themselves to the pending queue, then
                // remove them from the queue and add them to the list.
                while (WaitingGamers.Count > 0)
                {
                    SignedInGamer gamer = WaitingGamers.Dequeue();

                    Player p = this.Players.GetPlayer(gamer.PlayerIndex);

                    if (p == null)
                    {
                        p = new Player(this);
                        p.SetPlayerIndex(gamer.PlayerIndex);
                        this.Players.Add(p);

                        if (MasterPlayer == null)
                            MasterPlayer = p;
                    }
                    else
                        p.SetPlayerIndex(gamer.PlayerIndex);
                }
            }

            #endregion



            #region Overlays
            

            ImageOverlayManager.Update(elapsed);


            #endregion


            #region Game Settings


            // Saving/Loading the game module's configuration.
            if (PrireBex.Settings.Game.IsLoaded == false)
                PrireBex.Settings.Game.Load();
            else if (PrireBex.Settings.Game.IsSaveRequired == true)
                PrireBex.Settings.Game.Save();


            #endregion


            #region Logic


            if (this.CurrentLogic != null)
                this.CurrentLogic.Update(elapsed);


            #endregion
        }


        /// <summary>
        /// Called every frame when the game wants to draw the designer or other objects.
        /// </summary>
        public override void Draw()
        {
            #region Logic


            // Draw the logic which handles the actual game.
            if (this.CurrentLogic != null)
                this.CurrentLogic.Draw();


            #endregion


            #region Effect Drawing


            // Begin drawing special effects over all game content.
            this.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);


            // NEW: Cutscenes and other fancy things now a have a chance to be drawn before the message box.
            ImageOverlayManager.Draw();


            // Draw the message box.
            MessageBox.Draw(this.SpriteBatch);
            
            this.SpriteBatch.End();


            #endregion
        }

        #endregion



        #region IDisposable Members


        /// <summary>
        /// Dispose of anything that is being kept in memory globally for the game module - such as music.
        /// Since this is a component it also calls GC.SuppressFinalize(this).
        /// </summary>
        public override void Dispose()
        {
            // If logic is loading now do not attempt to tell it to deactivate because it is going to finish any
            // pending loading and then it will deactivate.
            if (this.IsLogicChangeActive == false)
            {
                if (this.CurrentLogic != null)
                {
                    this.CurrentLogic.DeActivate();
                }
            }

            // Leave the static events, so a disposed module no longer handles them and can be freed.
            Player.OnAwardUnlocked -= OnAwardUnlocked;
            SignedInGamer.SignedIn -= SignedInGamer_SignedIn;
            SignedInGamer.SignedOut -= SignedInGamer_SignedOut;
            NetworkSession.InviteAccepted -= NetworkSession_InviteAccepted;

            this.SoundManager.Dispose();
            this.NetworkManager.Dispose();
            this.EntityManager.Dispose();
            this.EffectManager.Dispose();
            this.Animator.Dispose();

            if (this.PhysicsSimulator != null)
                this.PhysicsSimulator.Dispose();

            PrireBex.GlobalStorageManager.IsRunning = false;
        }

        #endregion
    }
}
