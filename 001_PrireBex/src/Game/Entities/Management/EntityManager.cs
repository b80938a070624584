/*
 * Holds the list of live game objects and drives their per-frame update and drawing. Removal works
 * in two phases: Remove is called on an entity, and Update later drops any entry whose
 * IsFlaggedForRemoval is set, unless the caller asks for immediate removal. Loops that may delete
 * entries run from the end so RemoveAt does not shift items not yet visited. Lookups are linear
 * scans by runtime type, type number, local ID, network ID, editor GUID or reference ID.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PrireBex.Game.Level;

namespace PrireBex.Game.Entities.Management
{
    public class EntityManager : SystemComponent
    {
        public List<Entity> ActiveEntities { get; private set; }

        /// <summary>
        /// True while any network shadow has not yet received a sync.
        /// </summary>
        public bool AreEntitiesWaitingForSync
        {
            get
            {
                for (int i = 0; i < ActiveEntities.Count; i++)
                {
                    //if this is a netshadow, and we haven't recieved a sync call
                    if (ActiveEntities[i].IsNetworkShadow && !ActiveEntities[i].ReceivedNetworkSync) return true;
                }
                return false;
            }
        }

        public EntityManager(IDreamscapeGame game)
            : base(game)
        {
            ActiveEntities = new List<Entity>();
        }

        public void RegisterEntity(Entity e)
        {
            // A null entry would break every loop below that reads entity members.
            if (e == null) throw new Exception("Cannot register a null entity!");
            ActiveEntities.Add(e);
        }

        public void RemoveTemporaryEntities(bool immediate)
        {
            for (int i = ActiveEntities.Count - 1; i >= 0; i--)
            {
                // Remove is called at most once per entity. With immediate set, the entry also
                // leaves the list now instead of on the next Update.
                if (ActiveEntities[i].IsTemporary && !ActiveEntities[i].IsFlaggedForRemoval) ActiveEntities[i].Remove();
                if (immediate && ActiveEntities[i].IsTemporary) ActiveEntities.RemoveAt(i);
            }
        }

        public void RefreshAllEntities()
        {
            for (int i = ActiveEntities.Count - 1; i >= 0; i--)
            {
                ActiveEntities[i].Refresh();
            }
        }

        public void RemoveAllEntities(bool immediate, params Type[] excludedTypes)
        {
            for (int i = ActiveEntities.Count - 1; i >= 0; i--)
            {
                // Exclusion compares exact runtime types, so a subclass of an excluded type is
                // still removed.
                bool isExcludedType = false;
                for (int j = 0; j < excludedTypes.Length; j++)
                {
                    if (ActiveEntities[i].GetType() == excludedTypes[j])
                    {
                        isExcludedType = true;
                        break;
                    }
                }
                if (isExcludedType) continue;

                if (!ActiveEntities[i].IsFlaggedForRemoval) ActiveEntities[i].Remove();
                if (immediate) ActiveEntities.RemoveAt(i);
            }
        }

        public override void Update(float elapsed)
        {
            for (int i = ActiveEntities.Count - 1; i >= 0; i--)
            {
                // Flagged entries are dropped instead of updated. Entries with IgnoreUpdate set
                // stay in the list but are skipped.
                if (ActiveEntities[i].IsFlaggedForRemoval) ActiveEntities.RemoveAt(i);
                else if (!ActiveEntities[i].IgnoreUpdate) ActiveEntities[i].Update(elapsed);
            }
        }

        public override void Draw()
        {
            for (int i = 0; i < ActiveEntities.Count; i++)
            {
                // Flagged entries are not drawn, even before Update drops them from the list.
                if (ActiveEntities[i].IsFlaggedForRemoval) continue;
                if (ActiveEntities[i].Visible) ActiveEntities[i].Draw();
            }
        }

        public override void Dispose()
        {
            // No types are excluded here, so every entity is removed and the list is emptied
            // before it is released.
            RemoveAllEntities(true);
            ActiveEntities = null;
        }

        //list must not be null!
        public void Search(Type type, ref List<Entity> list)
        {
            // Matches are added to the caller's list, which is not cleared first. Only exact
            // runtime types match, not subclasses.
            for (int i = 0; i < ActiveEntities.Count; i++)
            {
                if (ActiveEntities[i].GetType() == type) list.Add(ActiveEntities[i]);
            }
        }

        //list must not be null!
        public void Search(ushort type, ref List<Entity> list)
        {
            // Matches by the entity's numeric Type and adds the matches in list order.
            for (int i = 0; i < ActiveEntities.Count; i++)
            {
                if (ActiveEntities[i].Type == type) list.Add(ActiveEntities[i]);
            }
        }

        /// <summary>
        /// Checks masters by local ID and shadows by shadow ID in one pass, so either side of a
        /// mirrored entity counts.
        /// </summary>
        public bool DoesEntityExist(ushort shadowID)
        {
            for (int i = 0; i < ActiveEntities.Count; i++)
            {
                if (ActiveEntities[i].IsNetworkMaster && ActiveEntities[i].ID == shadowID) return true;
                if (ActiveEntities[i].IsNetworkShadow && ActiveEntities[i].NetworkShadowID == shadowID) return true;
            }
            return false;
        }

        /// <summary>
        /// Two passes let a shadow with this network ID win over a master whose local ID is the
        /// same number.
        /// </summary>
        public Entity GetNetworkEntity(ushort eid)
        {
            for (int i = 0; i < ActiveEntities.Count; i++)
            {
                var entity = ActiveEntities[i];
                if (entity.NetworkShadowID == eid && entity.IsNetworkShadow)
                {
                    return entity;
                }
            }

            for (int i = 0; i < ActiveEntities.Count; i++)
            {
                var entity = ActiveEntities[i];
                if (entity.ID == eid && entity.IsNetworkMaster)
                {
                    return entity;
                }
            }

            return null;
        }

        public Entity GetLocalEntity(ushort id)
        {
            for (int i = 0; i < ActiveEntities.Count; i++)
            {
                var entity = ActiveEntities[i];
                // Matches on ID whatever the network role, so the first entry in list order with
                // this ID is returned.
                if (entity.ID == id) return entity;
            }

            return null;
        }

        public Entity GetEntity(Guid editorguid)
        {
            for (int i = 0; i < ActiveEntities.Count; i++)
            {
                // Returns the first entry with this GUID, or null when there is none.
                if (ActiveEntities[i].EditorGUID == editorguid) return ActiveEntities[i];
            }
            return null;
        }

        public Entity GetEntityByReferenceID(ushort refID)
        {
            for (int i = 0; i < ActiveEntities.Count; i++)
            {
                if (ActiveEntities[i].ReferenceID == refID) return ActiveEntities[i];
            }
            return null;
        }
    }
}
