/*
 * A rigid decoration that can take damage, switching its sprite through damage-stage textures as
 * its life falls. When destroyed it drops its collision and can start a particle effect and a
 * positional sound. Setting Hitpoints creates and registers the damage module the first time, and
 * setting DestructableTexturePaths loads one stage per non-empty path. The damage and repair
 * callbacks reselect the stage, repair restores collision, and Refresh asks the module for a full
 * repair.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using PrireBex.Game.Entities.Objects.Emitters;
using PrireBex.Game.Damage;

namespace PrireBex.Game.Entities.Objects
{
    public class DestructableRigidDecoration : RigidDecoration, ICollisionDataContainer
    {
        /// <summary>
        /// One damage stage: its texture, the texture's centre used as the draw origin, and the
        /// life fraction at or below which the stage can apply.
        /// </summary>
        private class DestructionStage
        {
            public Texture2D Texture;
            public Vector2 Origin;
            public float DestructionPercent;
        }

        //Local
        
        private ushort CurrentStage = 0;
        List<DestructionStage> Stages = new List<DestructionStage>();


        // Entity Data Saves
        private string[] m_destructable_texture_paths = new string[1] /* 1 is always empty... needed for saving */;
        private string m_destroyed_sound_path = null;
        private string m_destroyed_effect_path = null;
        private SoundEffect DestroyedSoundEffect = null;

        [EntityFieldSave(LocalOnly=false)]
        public string[] DestructableTexturePaths
        {
            get { return m_destructable_texture_paths; }
            set {
                // Non-empty paths are counted first so the stored array holds them packed
                // together, with one extra null slot at the end that the stage loop skips.
                int len = 0; int c = 0;
                for (; c < value.Length; c++)
                    if (!String.IsNullOrEmpty(value[c]))
                        len++;
                m_destructable_texture_paths = new string[len + 1];
                len = 0; c = 0;
                for (; c < value.Length; c++)
                {
                    if (!String.IsNullOrEmpty(value[c])) {
                        m_destructable_texture_paths[len] = value[c];
                        len++;
                    }
                }
                
                // Stages are rebuilt from scratch on every assignment, so the list always matches
                // the stored paths.
                Stages.Clear();
                for (c = 0; c < m_destructable_texture_paths.Length - 1 /* -1 because that one has no texture */; c++)
                {
                    DestructionStage ds = new DestructionStage();
                    ds.Texture = ParentModule.Content.Load<Texture2D>(ResourcePool.Level, m_destructable_texture_paths[c]);
                    ds.Origin = new Vector2(ds.Texture.Width * 0.5f, ds.Texture.Height * 0.5f);
                    // Stage c applies from life (len - c) / len downwards; with three paths the
                    // thresholds are 1.0, 0.667 and 0.333, so the first texture shows at full
                    // health.
                    ds.DestructionPercent = (float)(len - c) / (float)(len);
                    Stages.Add(ds);
                }
            }
        }
        [EntityFieldSave(LocalOnly=false)]
        public ushort Hitpoints {
            get {
                // Reports the damage module's maximum, or 0 while no damage module exists yet.
                if (IsDestroyable)
                    return DamageModule.MaxHitpoints;
                else return 0;
            }
            set {
                // A value of 0 is ignored, so an entity saved with 0 stays indestructible.
                if (value == 0)
                    return;      //Something must be wrong with Content (perhaps not const)
                // The first nonzero value creates the module, hides hitpoint-change display and
                // registers it with DamageFramework; later values only change the maximum and
                // return the sprite to the first stage.
                if (!IsDestroyable)
                {
                    InitializeDamageModule(value);
                    DamageModule.ShowHitpointChanges = false;
                    DamageFramework.RegisterModule(DamageModule);
                } else
                {
                    DamageModule.ChangeMaxHitpoints(value);
                    CurrentStage = 0;
                }
            }
        }
        [EntityFieldSave(LocalOnly=false)]
        public string DestroyedParticleEffectPath
        {
            get { return m_destroyed_effect_path; }
            set { m_destroyed_effect_path = value; }


        }
        [EntityFieldSave(LocalOnly = false)]
        public string DestroyedSoundEffectPatch
        {
            get { return m_destroyed_sound_path; }
            set {
                // The sound is loaded from the Game pool whenever a path is set and cleared on
                // null, so the stored path and the loaded sound stay paired.
                if (value == null)
                    DestroyedSoundEffect = null;
                else DestroyedSoundEffect = ParentModule.Content.Load<SoundEffect>(ResourcePool.Game, value);
                m_destroyed_sound_path = value;
            }
        }
        public DestructableRigidDecoration(GameModule gm, Player p, ushort t) : base(gm, p, t)
        {
        }

        /// <summary>
        /// Points the collision body back at this entity so a collision can be traced to it; if no
        /// body exists, nothing is set.
        /// </summary>
        protected override void OnCreateCollision()
        {
            if (CollisionBody != null)
                CollisionBody.SourceEntity = this;
        }
        public override void Draw()
        {
            // A destroyed entity draws nothing; with no stages or no damage module, the plain
            // decoration sprite is drawn instead.
            if (IsDestroyed)
                return;
            else if (Stages.Count == 0 || !IsDestroyable)
                base.Draw();
            else
            {
                ParentModule.SpriteBatch.Draw(Stages[CurrentStage].Texture, SimulationPosition, null, DrawColor, Rotation, Stages[CurrentStage].Origin, m_texture_scale, SpriteEffects.None, 1.0f);
            }
        }
        private void SelectDamageTexture()
        {
            // Chooses the first stage whose threshold is at or above current life and whose next
            // threshold is below it, or else the last qualifying stage. With thresholds 1.0,
            // 0.667, 0.333 and life 0.5: stage 0 qualifies, but 0.667 is not below 0.5; stage 1
            // qualifies and 0.333 is below 0.5, so stage 1 is chosen. If no stage qualifies,
            // CurrentStage keeps its value.
            for (ushort i = 0; i < Stages.Count; i++)
            {
                if (Stages[i].DestructionPercent >= DamageModule.LifePercentage)
                    if (Stages.Count == i + 1) {
                        CurrentStage = i;
                        return;
                    }
                    else if (Stages[i + 1].DestructionPercent < DamageModule.LifePercentage) {
                        CurrentStage = i;
                        return;
                    }
            }
        }
        protected override void OnDamage(DamageModule module, float damage_delta, Entity source)
        {
            base.OnDamage(module, damage_delta, source);
            SelectDamageTexture();
        }
        /// <summary>
        /// Drops collision so the wreck stops blocking, then spawns the effect and the sound at
        /// Position when each one is set.
        /// </summary>
        protected override void OnDestroyed(DamageModule module, float damage_delta, Entity source)
        {
            base.OnDestroyed(module, damage_delta, source);
            if (CollisionImplemented)
                DeImplementCollision();
            if (DestroyedParticleEffectPath != null)
                ParentModule.EffectManager.ParticleManager.CreateParticleEmitter(DestroyedParticleEffectPath, Position, false);
            if (DestroyedSoundEffect != null)
                ParentModule.SoundManager.PlayPositionalSound(DestroyedSoundEffect, Position, 1.0f, false);
        }
        /// <summary>
        /// Collision comes back on any repair, after the stage has been reselected for the new
        /// life.
        /// </summary>
        protected override void OnRepair(DamageModule module, float repair_delta, Entity source)
        {
            base.OnRepair(module, repair_delta, source);
            SelectDamageTexture();
            if (!CollisionImplemented)
                ImplementCollision();
        }
        /// <summary>
        /// Only a destroyable entity is repaired; without a damage module Refresh does nothing.
        /// </summary>
        public override void Refresh()
        {
            if (IsDestroyable)
                DamageModule.Repair(); // Repair entirely. This will reset what textures we need as well.
        }

    }
}
