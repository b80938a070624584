/*
 * Defines a shell that deals radius damage, a boost that cannot stack with itself, and a crate
 * that hands out the boost. A factory plugin registers them under numeric ids, and a module adds
 * that plugin and updates and draws the entity manager and its debris each frame. The tests run
 * this module in a test game and go through Run, which steps one frame so the module exists. They
 * check how mission-placed entities are created, removed and handed back on the next request. They
 * also cover radius damage, the damage module's rules, projectile explosions, powerup pickup and
 * the debris pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Animation;
using PrireBex.Drawing.Sprites;
using PrireBex.Effects;
using PrireBex.Effects.Debris;
using PrireBex.Game;
using PrireBex.Game.Damage;
using PrireBex.Game.Entities;
using PrireBex.Game.Entities.Management;
using PrireBex.Game.Entities.Objects;
using PrireBex.Game.Entities.Objects.Emitters;
using PrireBex.Game.Level;
using PrireBex.Game.Spawn;
using PrireBex.Physics.Collisions;
using PrireBex.Physics.Factories;
using Xunit;

namespace PrireBex.Tests
{
    /// <summary>The caller's shell: explodes with radius damage.</summary>
    public class JobShell : SimpleProjectile
    {
        /// <summary>
        /// One-pixel white texture from the game pool, stamped at the shell's position each time it
        /// is drawn.
        /// </summary>
        private readonly Texture2D Texture;

        /// <summary>
        /// The base damage is fixed at 20, and the launch test expects GetDamage to report 40 once
        /// the source's modifier of 2 applies.
        /// </summary>
        public JobShell(GameModule gm, Player p, ushort type) : base(gm, p, type)
        {
            Damage = 20;
            DamageRadius = 30;
            Texture = gm.Content.Load<Texture2D>(ResourcePool.Game, "Textures\\Interface\\white_1px");
        }

        protected override void InitializePhysicsAndCollision()
        {
            CollisionBody = BodyFactory.Instance.CreateRectangleBody(4, 4, 1);
            // Pointing the body back at the shell lets a collision on the body be traced to this
            // entity; the geometry is built on that body with the same 4x4 size.
            CollisionBody.SourceEntity = this;
            CollisionGeometry = GeomFactory.Instance.CreateRectangleGeom(CollisionBody, 4, 4);
        }

        protected override void DrawProjectile()
        {
            // The Position overload of SpriteBatch.Draw puts the pixel's top-left corner at the
            // shell's position, with no origin or scaling.
            ParentModule.SpriteBatch.Draw(Texture, Position, Color.White);
        }
    }

    /// <summary>The caller's powerup: may not stack with itself.</summary>
    public class JobBoost : Powerup
    {
        /// <summary>
        /// A duration of 1 is what the pickup test outlasts with UpdatePowerups(1.5f). Listing its
        /// own type as not stackable makes a second AddPower fail while a boost is held.
        /// </summary>
        public JobBoost() { Duration = 1; NotStackable = new[] { typeof(JobBoost) }; }
    }

    /// <summary>The caller's powerup container: glows and hands out a boost.</summary>
    public class JobCrate : PowerupContainer
    {
        public JobCrate(GameModule gm, Player p, ushort type) : base(gm, p, type)
        {
            EmitterPath = "TestData\\EmitterJob";
            InitializeIcon("Textures\\Objects\\icon_entity");
        }

        protected override void InitializePhysicsAndCollision()
        {
            CollisionBody = BodyFactory.Instance.CreateRectangleBody(10, 10, 1);
            CollisionBody.SourceEntity = this;
            CollisionGeometry = GeomFactory.Instance.CreateRectangleGeom(CollisionBody, 10, 10);
        }

        public override bool GivePowerup(Entity e)
        {
            // Passes AddPower's answer straight back, so a runner that already holds a boost
            // refuses it, and the pickup test then expects the crate to stay unflagged.
            return e.AddPower(new JobBoost());
        }
    }

    public class JobEntityPlugin : EntityFactoryPlugin
    {
        public override void RegisterEntityTypes()
        {
            // These ids must match the cases in CreateEntity, and these names are the strings
            // Place looks up, so a change here must be made in all three places.
            EntityTypeLibrary.CreateLookup("JobShell", 2001);
            EntityTypeLibrary.CreateLookup("JobCrate", 2002);
        }

        public override void UnRegisterEntityTypes()
        {
            // Drops both names that RegisterEntityTypes added.
            EntityTypeLibrary.DestroyLookup("JobShell");
            EntityTypeLibrary.DestroyLookup("JobCrate");
        }

        public override Entity CreateEntity(ushort t, GameModule game, Player p)
        {
            // Any id other than the two registered here yields null.
            switch (t)
            {
                case 2001: return new JobShell(game, p, t);
                case 2002: return new JobCrate(game, p, t);
            }
            return null;
        }
    }

    /// <summary>
    /// The caller's part for entities: adds its plugin and, as a game's logic does, updates and draws the
    /// entity manager and its debris every frame.
    /// </summary>
    public class EntityModule : TestModule
    {
        /// <summary>
        /// This debris manager belongs to the module and is updated and drawn alongside the
        /// entities; the debris test also drives it directly.
        /// </summary>
        public DebrisManager Debris;

        public EntityModule(IDreamscapeGame game) : base(game)
        {
            // The plugin is added in the constructor so the job types can already be requested
            // when Run hands the module to a test.
            EntityFactory.AddPlugin(new JobEntityPlugin());
            Debris = new DebrisManager(this);
        }

        public override void Update(float elapsed)
        {
            // The base update runs first, then entities, then debris.
            base.Update(elapsed);
            EntityManager.Update(elapsed);
            Debris.Update(elapsed);
        }

        public override void Draw()
        {
            // Entities and debris share one alpha-blended pass; deferred sorting keeps them in
            // call order, so debris lands over entities. The base draw comes after End, outside
            // this batch.
            SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            EntityManager.Draw();
            Debris.Draw();
            SpriteBatch.End();
            base.Draw();
        }

        /// <summary>Mission.Load's request for an entity a mission places, here at a position.</summary>
        public T Place<T>(string type, float x, float y) where T : Entity
        {
            // The factory's result is cast to T, so a name whose entity is not a T throws
            // InvalidCastException here rather than later.
            var e = (T)EntityFactory.Request(EntityTypeLibrary.GetType(type), null, 0, true, true);
            e.SetPosition(new Vector2(x, y));
            return e;
        }

        /// <summary>A destroyable crate with a 20x20 collision box, as a mission sets one up.</summary>
        public DestructableRigidDecoration Crate(string type, float x, ushort hitpoints)
        {
            // Crates sit on the line y = 0, and hitpoints are set only after placement.
            var e = Place<DestructableRigidDecoration>(type, x, 0);
            e.CollisionVertices = Box(10);
            e.Hitpoints = hitpoints;
            return e;
        }

        public static List<Vector2> Box(float h)
        {
            // Corners run top-left, top-right, bottom-right, bottom-left with y growing downward;
            // h = 10 gives a 20x20 square centred on the entity.
            return new List<Vector2> { new Vector2(-h, -h), new Vector2(h, -h), new Vector2(h, h), new Vector2(-h, h) };
        }
    }

    public class EntityJobTests
    {
        /// <summary>
        /// The mission test expects ActiveEntities in exactly this order, and it reads indices 3, 4
        /// and 7 as Door, PlayerSpawnPoint and SoundEmitter.
        /// </summary>
        private static readonly string[] MissionTypes = { "RigidDecoration", "ParticleEmitter", "Platform", "Door",
            "PlayerSpawnPoint", "DestructableRigidDecoration", "TriggerEntity", "SoundEmitter" };

        private static void Run(Action<TestGame, EntityModule> test)
        {
            using (var game = new TestGame(g => new EntityModule(g)))
            {
                // One frame runs before the test body so that ActiveModule is the EntityModule
                // built above.
                game.Frames(1);
                test(game, (EntityModule)game.ActiveModule);
            }
        }

        private static ContactList ContactAt(Vector2 position)
        {
            // A single contact at the given point whose normal points up the screen, since y grows
            // downward.
            return new ContactList(1) { new Contact { Position = position, Normal = -Vector2.UnitY } };
        }

        /// <summary>
        /// Opens the door as a touch does, with the next level's batch that turns it, and runs the opening out.
        /// </summary>
        private static void OpenDoor(EntityModule m, Door door)
        {
            var batch = new AnimationBatch();
            // Turns SimulationRotation from 0 to 1 over half a second; the Update of one full
            // second is twice that long, so the tween must have reached its end value.
            batch.Instructions.Add(new AnimationBatchInstruction { PropertyName = "SimulationRotation", Duration = 0.5f, StartValue = 0f, EndValue = 1f });
            door.AnimationBatch = batch;
            door.OpenDoor();
            m.Update(1f);
            Assert.Equal(1f, door.SimulationRotation);
        }

        [Fact]
        public void MissionPlacedEntitiesAreCreatedRemovedAndRecycled()
        {
            Run((game, m) =>
            {
                // TestData\Mission places one entity of each type, the rigid ones with a collision box.
                Mission mission = m.Content.Load<Mission>(ResourcePool.Level, "TestData\\Mission");
                mission.Load(m);
                game.Frames(2);

                // Copied because ActiveEntities empties on removal; the copy keeps the first-load
                // instances for comparison after the reload.
                var placed = new List<Entity>(m.EntityManager.ActiveEntities);
                Assert.Equal(MissionTypes.Select(t => EntityTypeLibrary.GetType(t)), placed.Select(e => e.Type));
                Assert.IsType<Door>(placed[3]);
                Assert.IsType<PlayerSpawnPoint>(placed[4]);
                Assert.IsType<SoundEmitter>(placed[7]);
                var rigid = placed.OfType<RigidDecoration>().ToList();
                // The first geometry is kept so the test can later tell that the reload built new
                // geometry rather than reusing these objects.
                var firstGeometry = rigid.Select(e => e.CollisionGeometry).ToList();
                // Five of the eight placed entities are RigidDecoration or a subclass of it.
                Assert.Equal(5, rigid.Count);
                Assert.All(firstGeometry, g => Assert.Contains(g, m.PhysicsSimulator.GeomList));
                OpenDoor(m, (Door)placed[3]);

                // The frame after removal lets the manager's update run before the checks.
                m.EntityManager.RemoveAllEntities(false);
                game.Frames(1);
                Assert.Empty(m.EntityManager.ActiveEntities);
                Assert.All(firstGeometry, g => Assert.DoesNotContain(g, m.PhysicsSimulator.GeomList));

                // Loaded again, each type hands back its removed instance, placed with the mission's
                // vertices in new geometry, and the recycled door opens.
                mission.Load(m);
                // Same instances in the same order shows that each type's removed entity was
                // handed back by the reload.
                Assert.Equal(placed, m.EntityManager.ActiveEntities);
                foreach (RigidDecoration e in rigid)
                {
                    // The mission's vertex list is expected to be the very object placed on the
                    // entity, not a copy.
                    Assert.Same(mission.Entities[placed.IndexOf(e)].Properties[0].Value, e.CollisionVertices);
                    Assert.Contains(e.CollisionGeometry, m.PhysicsSimulator.GeomList);
                    Assert.DoesNotContain(e.CollisionGeometry, firstGeometry);
                }
                OpenDoor(m, (Door)placed[3]);
                // Assert.Throws matches the exact type, so the factory must throw a plain
                // Exception for the unregistered id 999.
                Assert.Throws<Exception>(() => m.EntityFactory.Request(999, null, 0, true, true));
            });
        }

        [Fact]
        public void RadiusDamageFallsOffWithDistanceAndDestroysATriggerThatFiresItsLinks()
        {
            Run((game, m) =>
            {
                // Placed 300 below the blast, outside its 40 radius, so it can only be removed
                // through the trigger's link to ReferenceID 7.
                var linked = m.Place<RigidDecoration>("RigidDecoration", 3000, 300);
                linked.ReferenceID = 7;
                var near = m.Crate("DestructableRigidDecoration", 3000, 100);
                // Ten hitpoints, so the first blast destroys it and it calls Remove on the linked
                // entity.
                var trigger = (TriggerEntity)m.Crate("TriggerEntity", 3000, 10);
                trigger.LinkReferenceID1 = 7;
                trigger.LinkMethodName1 = "Remove";
                var mid = m.Crate("DestructableRigidDecoration", 3030, 100);
                var far = m.Crate("DestructableRigidDecoration", 3060, 100);

                // Expected losses are 40 for the crate under the blast, 20 for the one 30 away,
                // and none for the one 60 away beyond the 40 radius.
                DamageFramework.ApplyRadiusDamage(40, new Vector2(3000, 0), 40, true, null);
                Assert.Equal(new[] { 60, 80, 100 }, new int[] { near.DamageModule.CurrentHitpoints, mid.DamageModule.CurrentHitpoints, far.DamageModule.CurrentHitpoints });
                Assert.True(trigger.IsDestroyed);
                Assert.True(linked.IsFlaggedForRemoval);

                // With the fourth argument false, both crates inside the radius lose the full 5,
                // while the far crate is still untouched.
                DamageFramework.ApplyRadiusDamage(5, new Vector2(3000, 0), 40, false, null);
                Assert.Equal(new[] { 55, 75, 100 }, new int[] { near.DamageModule.CurrentHitpoints, mid.DamageModule.CurrentHitpoints, far.DamageModule.CurrentHitpoints });

                // The level ends; the next one places a trigger again and gets the fired one back, ready to fire.
                m.EntityManager.RemoveAllEntities(false);
                game.Frames(1);
                var again = m.Place<TriggerEntity>("TriggerEntity", 3000, 0);
                var relinked = m.Place<RigidDecoration>("RigidDecoration", 3000, 300);
                relinked.ReferenceID = 8;
                again.LinkReferenceID1 = 8;
                // The fired trigger comes back from the request, and after relinking to
                // ReferenceID 8 a 10-point hit fires the new link.
                Assert.Same(trigger, again);
                again.DamageModule.ApplyDamage(10, null);
                Assert.True(relinked.IsFlaggedForRemoval);
            });
        }

        [Fact]
        public void DamageModuleGuardsArmorInvulnerabilityDestructionAndRepair()
        {
            Run((game, m) =>
            {
                var crate = m.Crate("DestructableRigidDecoration", 0, 100);
                DamageModule module = crate.DamageModule;
                int destroyed = 0;
                // Counts OnDestroyed raises, to show destruction is reported once.
                module.OnDestroyed += (d, delta, source) => destroyed++;

                module.ArmorModifier = 0.5f;
                // An armor modifier of 0.5 halves the 40, so 100 drops to 80; while invulnerable,
                // the same hit changes nothing.
                module.ApplyDamage(40, null);
                Assert.Equal(80, module.CurrentHitpoints);
                module.IsInvulnerable = true;
                module.ApplyDamage(40, null);
                Assert.Equal(80, module.CurrentHitpoints);

                module.IsInvulnerable = false;
                module.ArmorModifier = 1;
                // The overkill of 500 clamps hitpoints at 0. Later local and network hits on the
                // destroyed crate must not raise OnDestroyed again, and destruction takes its
                // geometry out of the simulator.
                module.ApplyDamage(500, null);
                module.ApplyDamage(5, null);
                module.ApplyDamage(5, null, true);      // a network update for the destroyed crate
                Assert.Equal(1, destroyed);
                Assert.Equal(0, module.CurrentHitpoints);
                Assert.DoesNotContain(crate.CollisionGeometry, m.PhysicsSimulator.GeomList);

                // Repairs of 30 and then 300 cap at the crate's 100 hitpoints and put its geometry
                // back into the simulator.
                module.Repair(30, null);
                module.Repair(300, null);
                Assert.Equal(100, module.CurrentHitpoints);
                Assert.Contains(crate.CollisionGeometry, m.PhysicsSimulator.GeomList);

                // A refresh repairs the crate and passes over a decoration placed without hitpoints.
                m.Place<DestructableRigidDecoration>("DestructableRigidDecoration", 0, 0);
                module.ApplyDamage(40, null);
                m.EntityManager.RefreshAllEntities();
                Assert.Equal(100, module.CurrentHitpoints);
            });
        }

        [Fact]
        public void LaunchedProjectileExplodesOnTheWorldWithItsSourcesDamageModifier()
        {
            Run((game, m) =>
            {
                m.NetworkManager.CreateSinglePlayerGame(1, 1);
                var gun = m.Crate("DestructableRigidDecoration", 5000, 100);
                gun.DamageModule.DamageModifier = 2;
                var target = m.Crate("DestructableRigidDecoration", 5200, 100);
                // The live count is static and shared, so the test compares against its value at
                // the start rather than against zero.
                int live = Projectile.LiveProjectiles;

                var shell = m.Place<JobShell>("JobShell", 0, 0);
                // Launching with the gun as source counts the shell as live, and GetDamage doubles
                // its 20 to 40 through the gun's DamageModifier of 2.
                shell.Launch(gun, new Vector2(5200, -50), new Vector2(0, 300));
                shell.OnReachApex();
                game.Frames(1);
                Assert.Equal(live + 1, Projectile.LiveProjectiles);
                Assert.Equal(new Vector2(5200, -50), shell.Position);
                Assert.Equal(40, shell.GetDamage());

                // The contact the physics would report where the shell meets the ground under the target.
                Assert.False(shell.OnWorldCollision(null, ContactAt(new Vector2(5200, 0))));
                // The target under the impact loses the full 40. The shell is flagged, and the
                // live count drops at once, before the next frame.
                Assert.Equal(60, target.DamageModule.CurrentHitpoints);
                Assert.True(shell.IsFlaggedForRemoval);
                Assert.Equal(live, Projectile.LiveProjectiles);
                game.Frames(1);
                // After a frame the next request hands back the same shell with its apex flag
                // cleared.
                Assert.Same(shell, m.Place<JobShell>("JobShell", 0, 0));
                Assert.False(shell.HasReachedApex);
            });
        }

        [Fact]
        public void PowerupContainerGivesOneBoostThatExpires()
        {
            Run((game, m) =>
            {
                m.NetworkManager.CreateSinglePlayerGame(1, 1);
                var runner = m.Crate("DestructableRigidDecoration", 0, 100);
                runner.IsStatic = false;
                // Static and shared like the projectile count, so it is compared relative to its
                // value at the start.
                int live = PowerupContainer.LivePowerups;
                var crate = m.Place<JobCrate>("JobCrate", 0, 0);
                Assert.Equal(live + 1, PowerupContainer.LivePowerups);

                // Touching the runner gives it the boost, flags the crate for removal, and lowers
                // the live count.
                Assert.False(crate.OnEntityCollision(runner.CollisionGeometry, ContactAt(Vector2.Zero)));
                Assert.NotNull(runner.GetPowerup(typeof(JobBoost)));
                Assert.True(crate.IsFlaggedForRemoval);
                Assert.Equal(live, PowerupContainer.LivePowerups);
                // The held boost is not stackable, so a second one is refused.
                Assert.False(runner.AddPower(new JobBoost()));

                game.Frames(1);
                var second = m.Place<JobCrate>("JobCrate", 0, 0);
                // The recycled crate meets a runner that already holds a boost, so GivePowerup
                // fails and the crate is not flagged.
                Assert.Same(crate, second);
                Assert.False(second.OnEntityCollision(runner.CollisionGeometry, ContactAt(Vector2.Zero)));
                Assert.False(second.IsFlaggedForRemoval);

                // 1.5 s is past the boost's duration of 1, so the update drops it.
                runner.UpdatePowerups(1.5f);
                Assert.Null(runner.GetPowerup(typeof(JobBoost)));
            });
        }

        [Fact]
        public void DebrisFliesFromThePoolAndReturnsToItWhenFaded()
        {
            Run((game, m) =>
            {
                // Debris resources come from a sprite sheet and must be loaded before any debris
                // is created.
                m.Debris.LoadDebrisResources(m.Content.Load<DynamicSpriteSheet>(ResourcePool.Game, "TestData\\Sheet"));
                int geoms = m.PhysicsSimulator.GeomList.Count;
                var blast = new Explosion();
                // Setting the minimum and maximum to the same value fixes the burst at exactly 4
                // pieces, each adding one geometry.
                blast.DebrisInformation.MinNumberDebris = blast.DebrisInformation.MaxNumberDebris = 4;

                m.Debris.CreateDebris(new Vector2(10, 10), blast);
                game.Frames(1);
                Assert.Equal(geoms + 4, m.PhysicsSimulator.GeomList.Count);

                // Two seconds of life, half a second of fading, then back in the pool.
                m.Debris.Update(1.5f);
                m.Debris.Update(1.5f);
                Assert.Equal(geoms, m.PhysicsSimulator.GeomList.Count);

                // The pool holds fifty pieces; a larger burst is cut short.
                for (int i = 0; i < 60; i++)
                    m.Debris.CreateDebris(Vector2.Zero, Vector2.UnitX);
                // Sixty requests against the pool of fifty leave exactly fifty pieces in the
                // simulator.
                Assert.Equal(geoms + 50, m.PhysicsSimulator.GeomList.Count);
            });
        }
    }
}
