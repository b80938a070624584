/*
 * Runs the boats on the water from a fixed pool: every boat is created up front in a free queue,
 * moved into ActiveBoats when spawned at a random edge point, and moved back by Recycle. Each
 * Update advances ports and boats, puts a boat that reaches its port on autopilot along a short
 * path into the harbour, and awards points. It then checks boat–boat and boat–block collisions,
 * handing the first hit to the scene logic. Last, it runs a spawn timer whose delay shrinks over
 * time. Reset sets the starting spawn delay, and Update leaves ActiveBoats sorted by Y, the order
 * in which Draw walks it.
 */
using System;
using System.Collections.Generic;
using PrireBex;
using PrireBex.Drawing.Sprites;
using PrireBex.Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace BoatControl.Game.Logic
{
    class BoatManager
    {
        /// <summary>
        /// One of these is picked at random on each docking and posted just above the docked boat.
        /// </summary>
        private readonly string[] DockMessages =
        {
            "WE'RE SAVED",
            "HOME SWEET HOME",
            "THANK YOU",
            "I FEEL SEASICK",
            "VERY IMPRESSIVE",
            "YOU GOT DOCKIN' SKILLS",
            "YIPPEE",
        };

        /// <summary>
        /// A ring of points on a rectangle from (-80,-80) to (1350,800): along the top, down the
        /// right side, back along the bottom and up the left, corners included.
        /// </summary>
        private readonly Vector2[] SpawnPoints =
        {
            new Vector2(-80, -80),
            new Vector2(50, -80),
            new Vector2(150, -80),
            new Vector2(250, -80),
            new Vector2(350, -80),
            new Vector2(450, -80),
            new Vector2(550, -80),
            new Vector2(650, -80),
            new Vector2(750, -80),
            new Vector2(850, -80),
            new Vector2(950, -80),
            new Vector2(1050, -80),
            new Vector2(1150, -80),
            new Vector2(1250, -80),
            new Vector2(1350, -80),
            new Vector2(1350, 50),
            new Vector2(1350, 150),
            new Vector2(1350, 250),
            new Vector2(1350, 350),
            new Vector2(1350, 450),
            new Vector2(1350, 550),
            new Vector2(1350, 650),
            new Vector2(1350, 800),
            new Vector2(1250, 800),
            new Vector2(1150, 800),
            new Vector2(1050, 800),
            new Vector2(950, 800),
            new Vector2(850, 800),
            new Vector2(750, 800),
            new Vector2(650, 800),
            new Vector2(550, 800),
            new Vector2(450, 800),
            new Vector2(350, 800),
            new Vector2(250, 800),
            new Vector2(150, 800),
            new Vector2(50, 800),
            new Vector2(-80, 800),
            new Vector2(-80, 650),
            new Vector2(-80, 550),
            new Vector2(-80, 450),
            new Vector2(-80, 350),
            new Vector2(-80, 250),
            new Vector2(-80, 150),
            new Vector2(-80, 50),
        };

        private BoatModule ParentModule;
        private SceneLogic ParentLogic;
        private CommandInterface CommandInterface;
        private WorldManager WorldManager;

        /// <summary>
        /// Counts down by elapsed time each Update; a boat spawns once it reaches zero or below.
        /// </summary>
        private float SpawnTimer;
        /// <summary>
        /// Base interval between spawns; Reset restores it and Update shrinks it toward
        /// C_BOAT_SPAWN_MIN.
        /// </summary>
        private float SpawnDelay;

        /// <summary>
        /// Boats currently on the water, re-sorted by Y at the end of each full Update.
        /// </summary>
        public List<Boat> ActiveBoats;
        /// <summary>
        /// Idle pooled boats; boats only move between this queue and ActiveBoats, never being
        /// created after construction.
        /// </summary>
        private Queue<Boat> FreeBoats;
        private SoundEffect BoatDockedSound;

        /// <summary>
        /// Each boat definition holds one of these by index, so the order here decides which boat
        /// type docks at which port.
        /// </summary>
        public List<Port> Ports;
        /// <summary>
        /// Boat types; one is chosen at random for every spawn.
        /// </summary>
        private List<BoatDefinition> ActiveDefinitions;

        public BoatManager(BoatModule module, SceneLogic logic)
        {
            ParentModule = module;
            ParentLogic = logic;
            WorldManager = ParentLogic.WorldManager;
            CommandInterface = ParentLogic.CommandInterface;

            BoatDockedSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.SOUND_EFFECTS, "Sounds\\Effects\\ship_docked");

            // Prepare the boat recyling stuff.
            FreeBoats = new Queue<Boat>(Constants.C_BOAT_MAX_BOATS);
            ActiveBoats = new List<Boat>(Constants.C_BOAT_MAX_BOATS);
            // Pre-allocating all C_BOAT_MAX_BOATS boats caps the fleet: SpawnBoat does nothing
            // once the queue is empty.
            for (int i = 0; i < Constants.C_BOAT_MAX_BOATS; ++i)
            {
                FreeBoats.Enqueue(new Boat(this));
            }

            // Create the ports.
            Ports = new List<Port>();
            // Each port colour keeps the named colour's RGB but takes its alpha from
            // C_BOAT_PATH_COLOR.
            Ports.Add(
                new Port(new Vector2(825, 272), 54, 45, 30,
                new Color(
                    Color.Yellow.R, Color.Yellow.G, Color.Yellow.B,
                    Constants.C_BOAT_PATH_COLOR.A
                ), 
                module.Content.Load<DynamicSpriteSheet>(ResourcePool.INTERFACE, "Textures\\Boats\\Ports\\YellowPort"))
                );

            Ports.Add(
                new Port(new Vector2(387, 324), -43.6f, 30, 25,
                new Color(
                    Color.LimeGreen.R, Color.LimeGreen.G, Color.LimeGreen.B,
                    Constants.C_BOAT_PATH_COLOR.A
                ), 
                module.Content.Load<DynamicSpriteSheet>(ResourcePool.INTERFACE, "Textures\\Boats\\Ports\\GreenPort"))
                );

            Ports.Add(
                new Port(new Vector2(713, 457), -111f, 45, 40,
                new Color(
                    Color.Aqua.R, Color.Aqua.G, Color.Aqua.B,
                    Constants.C_BOAT_PATH_COLOR.A
                ), 
                module.Content.Load<DynamicSpriteSheet>(ResourcePool.INTERFACE, "Textures\\Boats\\Ports\\TealPort"))
                );

            // Create all boat definitions.
            ActiveDefinitions = new List<BoatDefinition>();
            // Every definition is bound to one entry of Ports, so a boat's target port is fixed by
            // its type.
            ActiveDefinitions.Add(new BoatDefinition(
                module.Content.Load<DynamicSpriteSheet>(ResourcePool.INTERFACE, "Textures\\Boats\\Barge\\Sheet"),
                new Vector2(32, 32),
                module.Content.Load<DynamicSpriteSheet>(ResourcePool.INTERFACE, "Textures\\Boats\\Barge\\Selector\\Sheet"),
                new Vector2(37, 37),
                0.4f,
                Ports[0],
                32,
                35,
                module.Content.Load<SoundEffect>(ResourcePool.SOUND_EFFECTS, "Sounds\\Effects\\barge_horn"),
                "Effects\\Particles\\barge_wake"));
            ActiveDefinitions.Add(new BoatDefinition(
                module.Content.Load<DynamicSpriteSheet>(ResourcePool.INTERFACE, "Textures\\Boats\\Sailboat\\Sheet"),
                new Vector2(19, 38),
                module.Content.Load<DynamicSpriteSheet>(ResourcePool.INTERFACE, "Textures\\Boats\\Sailboat\\Selector\\Sheet"),
                new Vector2(30, 30),
                0.3f,
                Ports[1],
                19,
                30,
                module.Content.Load<SoundEffect>(ResourcePool.SOUND_EFFECTS, "Sounds\\Effects\\sailboat_bell"),
                "Effects\\Particles\\sailboat_wake"));
            ActiveDefinitions.Add(new BoatDefinition(
                module.Content.Load<DynamicSpriteSheet>(ResourcePool.INTERFACE, "Textures\\Boats\\CruiseShip\\Sheet"),
                new Vector2(52, 52),
                module.Content.Load<DynamicSpriteSheet>(ResourcePool.INTERFACE, "Textures\\Boats\\CruiseShip\\Selector\\Sheet"),
                new Vector2(45, 45),
                0.5f,
                Ports[2],
                39,
                40,
                module.Content.Load<SoundEffect>(ResourcePool.SOUND_EFFECTS, "Sounds\\Effects\\cruiseship_horn"),
                "Effects\\Particles\\cruiseship_wake"));
        }

        /// <summary>
        /// Recycle removes from ActiveBoats, so this drains index 0 repeatedly; a foreach would
        /// fail on the modified list. With SpawnTimer at 0, the next Update spawns a boat at once.
        /// </summary>
        public void Reset()
        {
            while (ActiveBoats.Count > 0)
                Recycle(ActiveBoats[0]);

            foreach (var port in Ports)
            {
                port.IsSelected = false;
            }

            SpawnDelay = Constants.C_BOAT_SPAWN_DELAY;
            SpawnTimer = 0;
        }

        /// <summary>
        /// Linear scan for the closest boat the player can still steer, skipping autopilot and
        /// off-screen boats. It returns null when none qualify, and the strict comparison keeps the
        /// earlier boat on a tie.
        /// </summary>
        public Boat GetNearestBoat(Vector2 pos)
        {
            Boat nearest = null;
            float dist = float.PositiveInfinity;
            foreach (var boat in ActiveBoats)
            {
                if (boat.IsAutoPilot)
                    continue;
                if (!boat.IsOnScreen)
                    continue;
                float d = Vector2.Distance(pos, boat.Position);
                if (d < dist)
                {
                    dist = d;
                    nearest = boat;
                }
            }

            return nearest;
        }

        /// <summary>
        /// Spawns a random boat with random direction, while
        /// ensuring it doesn't spawn to close to other boats.
        /// </summary>
        private void SpawnRandomBoat()
        {
            BoatDefinition def = ActiveDefinitions[DreamRandom.Integer(0,
                ActiveDefinitions.Count)];
            bool success = false;
            Vector2 spawnPos = Vector2.Zero;

            // Redraws random spawn points until one lies at least 200 units from every active
            // boat; with no active boats the first pick is accepted.
            while (!success)
            {
                success = true;
                spawnPos = SpawnPoints[DreamRandom.Integer(0, SpawnPoints.Length)];
                foreach (var boat in ActiveBoats)
                {
                    if (Vector2.Distance(spawnPos, boat.Position) < 200f)
                    {
                        success = false;
                        break;
                    }
                }
            }

            // If the pool is empty, SpawnBoat returns false and this spawn is simply skipped.
            SpawnBoat(def, spawnPos);
        }

        /// <summary>
        /// Spawns a boat at the given position, with the given definition.
        /// </summary>
        /// <param name="def">The boat definition to use.</param>
        /// <param name="position">The position to spawn at.</param>
        /// <returns>Whether a boat was spawned; false if the pool is empty.</returns>
        private bool SpawnBoat(BoatDefinition def, Vector2 position)
        {
            // Check for free boat
            if (FreeBoats.Count == 0)
                return false;

            // Create random sailing angle (towards port)
            Vector2 angle = Vector2.Zero;
            // The heading points from the spawn position toward a random point taken from X
            // 280–1000 and Y 300–420. For example, spawning at (-80,-80) with a target of
            // (640,360) gives (720,440), which normalises to about (0.853,0.521).
            angle.X = DreamRandom.Float(280, 1000) - position.X;
            angle.Y = DreamRandom.Float(300, 420) - position.Y;
            // Every spawn point lies outside the target range, so the vector is never zero before
            // normalising.
            angle.Normalize();

            // Fetch free boat
            Boat b = FreeBoats.Dequeue();

            // Spawn boat
            b.Spawn(def, position, angle);
            // Each spawn gets its own looping wake effect, set after Spawn; Recycle disposes it,
            // so every active boat must have one.
            b.WakeEffect = ParentModule.EffectManager.ParticleManager.RequestEffect(def.WakeParticlePath);
            b.WakeEffect.LoopEffect = true;
            ActiveBoats.Add(b);

            // Register with command interface
            CommandInterface.RegisterIncomingBoat(b);
            return true;
        }

        /// <summary>
        /// Retires a boat into the pool.
        /// </summary>
        /// <param name="b">The boat instance to retire.</param>
        public void Recycle(Boat b)
        {
            // Callers looping over ActiveBoats by index must step back one after calling this, as
            // Update does.
            b.IsActive = false;
            b.WakeEffect.Dispose();
            FreeBoats.Enqueue(b);
            ActiveBoats.Remove(b);
        }

        #region Update
        public void Update(float elapsed)
        {
            // Ports advance before boats within the same frame.
            foreach (var p in Ports)
                p.Update(elapsed);

            // Counts boats still being steered that did not dock this frame; each one adds
            // C_BOAT_SPAWN_UNDOCKED_DELAY to the next spawn wait.
            int undockedBoatCount = 0;

            for (int i = 0; i < ActiveBoats.Count; ++i)
            {
                Boat boat = ActiveBoats[i];
                boat.Update(elapsed);

                if (boat.IsAutoPilot)
                {
                    // An autopilot boat that has reached its final waypoint and wants a new one
                    // has finished its harbour path, so it returns to the pool; --i keeps the
                    // following boat from being skipped.
                    if (boat.CurrentWaypoint >= boat.Path.WaypointCount - 1 && boat.FindNewWaypoint)
                    {
                        Recycle(boat);
                        --i;
                    }
                }
                else if (boat.IsDockBound && Vector2.Distance(boat.Position, boat.Definition.Port.Location) < boat.Definition.Port.Size)
                {
                    // Docking: a dock-bound boat within Port.Size of the port location gets a new
                    // two-point path, first the port location and then a point HarborDepth further
                    // along the port's Direction. With location (100,100), Direction (1,0) and
                    // depth 30, that point is (130,100).
                    Vector2 nextPos = boat.Definition.Port.Location;
                    
                    // Set start pos to the harbor
                    nextPos.X += boat.Definition.Port.Direction.X * boat.Definition.Port.HarborDepth;
                    nextPos.Y += boat.Definition.Port.Direction.Y * boat.Definition.Port.HarborDepth;
                    boat.ClearPath();

                    // Create path to harbor.
                    boat.Path.RecordPosition(boat.Definition.Port.Location);
                    boat.Path.RecordPosition(nextPos, true);

                    ParentLogic.BoatAnnouncer.PostText(DockMessages[
                        DreamRandom.Integer(0, DockMessages.Length)],
                        Color.White,
                        new Vector2(boat.Position.X, boat.Position.Y - 25), 1f, 1f,
                        new Vector2(0, -35));
                    // Autopilot takes the boat out of collision checks, nearest-boat picks and the
                    // undocked count, and leads to its recycling once the path ends.
                    boat.IsAutoPilot = true;
                    ParentLogic.ScoreManager.AwardBoatDocked();
                    BoatDockedSound.Play();

                    // Zeroing the timer makes this same Update spawn a boat, since elapsed is
                    // subtracted before the spawn check.
                    if (DreamRandom.Float() < Constants.C_BOAT_QUICKSPAWN_PROBABILITY)
                    {
                        SpawnTimer = 0;
                    }
                    // In trial mode, a docking that leaves the score at exactly 12 points ends the
                    // game.
                    if (Guide.IsTrialMode && ParentLogic.ScoreManager.Points == 12)
                        ParentLogic.EndGame();
                }
                else
                    ++undockedBoatCount;
            }

            // Test for collision
            for (int i = 0; i < ActiveBoats.Count; ++i)
            {
                // Pairs are tested once each (j starts at i+1), and autopilot boats are skipped on
                // both sides. The first hit is reported at the midpoint of the two boats and
                // Update returns at once, skipping the spawn logic and the sort for this frame.
                Boat boat = ActiveBoats[i];
                if (boat.IsAutoPilot)
                    continue;
                for (int j = i + 1; j < ActiveBoats.Count; ++j)
                {
                    Boat bt = ActiveBoats[j];
                    if (bt.IsAutoPilot)
                        continue;
                    if (boat.CheckCollision(bt))
                    {
                        ParentLogic.HandleBoatCollision(
                            Vector2.Lerp(boat.Position, bt.Position, 0.5f)
                        );
                        return;
                    }
                }
                // A hit against a world block is reported at the steered boat's own position.
                foreach (var wb in WorldManager.Blocks)
                {
                    if (boat.CheckCollision(wb))
                    {
                        ParentLogic.HandleBoatCollision(boat.Position);
                        return;
                    }
                }
            }

            // Each frame cuts the delay by the fraction C_BOAT_SPAWN_ACCEL×elapsed, giving
            // exponential decay floored at C_BOAT_SPAWN_MIN. With a delay of 5, ACCEL 0.01 and
            // elapsed 0.016, it becomes 4.9992.
            SpawnDelay = Math.Max(Constants.C_BOAT_SPAWN_MIN, SpawnDelay - SpawnDelay * Constants.C_BOAT_SPAWN_ACCEL * elapsed);
            SpawnTimer -= elapsed;

            // With no boats on the water, shorten a long
            // wait for the next boat to spawn.
            if (ActiveBoats.Count == 0 && SpawnTimer > 1.5f)
                SpawnTimer = DreamRandom.Float(0.25f, 1.5f);

            // Keep spawning until a boat hits a wall or another boat.
            if (SpawnTimer <= 0)
            {
                // The next wait is SpawnDelay plus a random extra of up to
                // SpawnDelay×C_BOAT_SPAWN_RANDOM, plus a penalty per undocked boat. With a delay
                // of 4, a RANDOM of 0.5 and 3 undocked boats at 1 each, the wait falls between 7
                // and 9.
                float delayVary = SpawnDelay * Constants.C_BOAT_SPAWN_RANDOM;
                SpawnTimer = SpawnDelay + DreamRandom.Float(0, delayVary);
                SpawnTimer += undockedBoatCount * Constants.C_BOAT_SPAWN_UNDOCKED_DELAY;
                SpawnRandomBoat();

                // this is to ensure random burst periods
                // wherein boats spawn quickly.
                if (DreamRandom.Float() < Constants.C_BOAT_DOUBLESPAWN_PROBABILITY)
                    SpawnTimer = 0.25f;
            }

            // The ascending-Y order is what Draw iterates and what decides ties in GetNearestBoat.
            ActiveBoats.Sort(SortBoats);
        }

        private int SortBoats(Boat b1, Boat b2)
        {
            return b1.Position.Y.CompareTo(b2.Position.Y);
        }
        #endregion

        #region Draw
        /// <summary>
        /// Boats on autopilot or off screen are tinted C_BOAT_AUTOPILOT_COLOR. Orientation comes
        /// from the sheet frame chosen by RotationFrame, so the sprite rotation stays 0. The caller
        /// must have begun the sprite batch.
        /// </summary>
        public void Draw()
        {
            foreach (var boat in ActiveBoats)
            {
                Color c = Color.White;
                if (boat.IsAutoPilot || !boat.IsOnScreen)
                    c = Constants.C_BOAT_AUTOPILOT_COLOR;
                ParentModule.SpriteBatch.Draw(boat.Definition.BoatSheet.Texture, boat.Position,
                    boat.Definition.BoatSheet.SourceRectangle(boat.RotationFrame),
                    c,
                    0, boat.Definition.BoatOrigin, 1.0f, SpriteEffects.None, 1.0f);
            }
        }
        #endregion
    }
}
