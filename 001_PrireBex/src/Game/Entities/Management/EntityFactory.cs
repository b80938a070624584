/*
 * Builds entities through registered plugins, reuses entities that were destroyed, and sets up
 * their network shadowing. Request takes a pooled entity of the requested type if there is one and
 * otherwise asks the plugins to build it. It then raises OnEntityCreated and registers implemented
 * entities with the EntityManager. A network master is synced to all gamers, and a shadow asks its
 * owning gamer for an initial sync. DestroyEntity only parks entities in a pending list, and they
 * become reusable once FinalizeRecycle moves them into per-type queues after their collision
 * geometry is removed. ClearRecycleBin disposes both pending and pooled entities.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using PrireBex.Networking.Sync;
using PrireBex.Networking.Messaging.Messages;

namespace PrireBex.Game.Entities.Management
{
    public class EntityFactory
    {
        public delegate void EntityCreatedDelegate(Entity newEntity);
        public event EntityCreatedDelegate OnEntityCreated;
        /// <summary>
        /// Raised by DestroyEntity before the entity enters the pending recycle list, with the same
        /// delegate signature as creation.
        /// </summary>
        public event EntityCreatedDelegate OnEntityDestroyed;

        public List<EntityFactoryPlugin> Plugins;
        /// <summary>
        /// Destroyed entities waiting for FinalizeRecycle, still holding their IDs until their
        /// collision geometry is gone.
        /// </summary>
        private List<Entity> RecycleList;
        /// <summary>
        /// Per-type pools keyed by the entity type id; the lock on this dictionary also guards
        /// RecycleList in RecycleEntity and FinalizeRecycle.
        /// </summary>
        private Dictionary<ushort, Queue<Entity>> RecycledEntities;
        /// <summary>
        /// A single message instance is reused for every sync request, so its ID is set and sent
        /// under a lock on it.
        /// </summary>
        private NM_RequestEntityInitialSync RequestEntitySync;

        private GameModule ParentModule { get; set; }
        private EntityManager EntityManager { get; set; }
        private NetworkShadowManager ShadowManager { get; set; }
        
        public EntityFactory(EntityManager manager, GameModule game, NetworkShadowManager shadowManager)
        {
            EntityManager = manager;
            ParentModule = game;
            ShadowManager = shadowManager;
            Plugins = new List<EntityFactoryPlugin>();
            RequestEntitySync = new NM_RequestEntityInitialSync();
            RecycledEntities = new Dictionary<ushort, Queue<Entity>>();
            RecycleList = new List<Entity>();
        }
        
        /// <summary>
        /// The plugin's entity types are registered as soon as it is added, and unregistered when
        /// it is removed.
        /// </summary>
        public void AddPlugin(EntityFactoryPlugin plugin)
        {
            Plugins.Add(plugin);
            plugin.RegisterEntityTypes();
        }

        public void RemovePlugin(EntityFactoryPlugin plugin)
        {
            Plugins.Remove(plugin);
            plugin.UnRegisterEntityTypes();
        }

        /// <summary>
        /// Returns null when the type has no queue yet or its queue is empty, which sends Request
        /// down the CreateEntity path.
        /// </summary>
        private Entity GetRecycledEntity(ushort type)
        {
            lock (RecycledEntities)
            {
                if(RecycledEntities.ContainsKey(type))
                    if (RecycledEntities[type].Count > 0) 
                        return RecycledEntities[type].Dequeue();
            }
            return null;
        }

        private void RecycleEntity(Entity e)
        {
            lock (RecycledEntities)
            {
                // The queue is created here so that FinalizeRecycle's RecycledEntities[e.Type]
                // lookup always finds one.
                if (!RecycledEntities.ContainsKey(e.Type))
                    RecycledEntities.Add(e.Type, new Queue<Entity>());
                // A fired trigger, or an entity requested without implementing, is not implemented.
                if (e.IsImplemented) e.DeImplement();
                RecycleList.Add(e);
            }
        }

        public void PreloadEntity(string type)
        {
            this.PreloadEntity(EntityTypeLibrary.GetType(type));
        }
        /// <summary>
        /// Requests a local, unimplemented entity with shadow ID 0 and no shadows, then calls
        /// Remove on it at once.
        /// </summary>
        public void PreloadEntity(ushort type)
        {
            this.Request(type, null, 0, true, false).Remove();
        }
        
        public Entity Request(ushort type, Player p, ushort nsid, bool implement, bool createShadows)
        {
            // A nonzero nsid means this entity mirrors one that is owned and mastered elsewhere.
            bool nonNetworkMaster = nsid > 0;
            if(createShadows && nonNetworkMaster)
                throw new Exception("A network shadow cannot be a network master!");
            // A given player must be local exactly when nsid is 0: a local player with nsid 5
            // throws, and so does a remote player with nsid 0.
            if (p != null && p.IsLocal == nonNetworkMaster) throw new Exception("Cannot create shadow for a local player!");
            Entity e;
            // Both branches set the network fields first; a fresh entity then gets Initialize,
            // while a pooled one is reset with ReCondition for the new player.
            if ((e = GetRecycledEntity(type)) == null)
            {
                e = CreateEntity(type, p);
                e.IsNetworkMaster = createShadows;
                e.SetNetworkShadowID(nsid);
                e.ShouldImplementSelf = implement;
                e.Initialize();
            }
            else 
            {
                e.IsNetworkMaster = createShadows;
                e.SetNetworkShadowID(nsid);
                e.ShouldImplementSelf = implement;
                e.ReCondition(p);
            }
            if (OnEntityCreated != null) OnEntityCreated(e);
            if (implement) EntityManager.RegisterEntity(e);

            if (createShadows)
            {
                // Syncs only when this machine owns the entity, meaning a local player, or no
                // player and a local host, and the session is not of type Local.
                if (((p != null && p.IsLocal) ||
                    (p == null && ParentModule.NetworkManager.ActiveSession != null &&
                    ParentModule.NetworkManager.ActiveSession.Host.IsLocal)) &&
                    ParentModule.NetworkManager.ActiveSession.SessionType != NetworkSessionType.Local)
                {
                    ParentModule.NetworkManager.SyncEntityToAllGamers(e);
                }
            }
            else if(nonNetworkMaster)
            {
                // With no player, the session host is taken as the owner to ask for the initial
                // state.
                NetworkGamer otherGamer = 
                    p == null ? 
                    ParentModule.NetworkManager.ActiveSession.Host : 
                    p.NetGamer;
                if(otherGamer != null)
                    lock(RequestEntitySync)
                    {
                        RequestEntitySync.ID = nsid;
                        // Sent from the first local gamer with reliable delivery, so the request
                        // is not dropped.
                        ParentModule.NetworkManager.MessageManager.SendMessageToClient(ParentModule.NetworkManager.ActiveSession.LocalGamers[0], RequestEntitySync, otherGamer, SendDataOptions.Reliable);
                    }
            }

            return e;
        }

        private Entity CreateEntity(ushort type, Player p)
        {
            Entity ret = null;
            // Plugins are tried in the order they were added, and the first non-null result wins.
            for (int i = 0; i < Plugins.Count; i++)
            {
                ret = Plugins[i].CreateEntity(type, ParentModule, p);
                if (ret != null) return ret;
            }
            throw new Exception("Unhandled entity type, entity could NOT be created!");
        }

        public void DestroyEntity(Entity e)
        {
            if (OnEntityDestroyed != null) OnEntityDestroyed(e);
            RecycleEntity(e);
        }

        public void FinalizeRecycle()
        {
            lock (RecycledEntities)
            {
                // Walks backwards so that RemoveAt does not skip items; entities whose collision
                // geometry still exists and is not removed stay for a later call.
                for (int i = RecycleList.Count - 1; i >= 0; i--)
                {
                    Entity e = RecycleList[i];
                    if (e.CollisionGeometry != null && !e.CollisionGeometry.isRemoved)
                        continue;
                    e.ReleaseID();
                    RecycledEntities[e.Type].Enqueue(e);
                    RecycleList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Pending entities are disposed and release their IDs here, while pooled ones already
        /// released theirs in FinalizeRecycle.
        /// </summary>
        public void ClearRecycleBin()
        {
            while (RecycleList.Count > 0)
            {
                RecycleList[0].Dispose();
                RecycleList[0].ReleaseID();
                RecycleList.RemoveAt(0);
            }
            foreach(ushort t in RecycledEntities.Keys)
                while (RecycledEntities[t].Count > 0)
                    RecycledEntities[t].Dequeue().Dispose();
            RecycledEntities.Clear();
        }
    }
}
