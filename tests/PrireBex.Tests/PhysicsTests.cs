/*
 * Exercises the physics layer through the engine's own callers rather than directly. Level
 * collision turns vertex blocks into a single body with one geom per polygon. Entities get a body
 * and geom once they are given collision vertices, recycled entities enter the simulator again,
 * and a console command toggles the simulator. StartGame runs one frame so the game and its
 * TestModule are loaded before the module's factory or simulator is touched. Each entity test uses
 * its own TestGame and disposes it, so simulator state does not carry from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PrireBex.Game.Entities.Objects;
using PrireBex.Game.Level.Collision;
using PrireBex.Physics;
using PrireBex.Physics.Collisions;
using PrireBex.Physics.Factories;
using Xunit;

namespace PrireBex.Tests
{
    /// <summary>
    /// The physics classes as the engine's own callers use them: entities, level collision and the console.
    /// </summary>
    public class PhysicsTests
    {
        /// <summary>
        /// Type id passed to the entity factory; the result is cast to RigidDecoration, so the
        /// factory must map this id to that class.
        /// </summary>
        private const ushort RigidDecorationType = 1001;

        private static TestGame StartGame()
        {
            // One frame is enough for LoadContent to run and set the module as active, which every
            // caller relies on before reaching ActiveModule.
            var game = new TestGame(g => new TestModule(g));
            game.Frames(1);
            return game;
        }

        private static RigidDecoration RequestDecoration(TestGame game)
        {
            return (RigidDecoration)game.ActiveModule.EntityFactory.Request(RigidDecorationType, null, 0, true, false);
        }

        private static List<Vector2> Box(float halfWidth, float halfHeight)
        {
            // Corners go in order around the origin, giving a box 2*halfWidth by 2*halfHeight
            // centred on the entity; Box(20, 10) is 40 by 20.
            return new List<Vector2> { new Vector2(-halfWidth, -halfHeight), new Vector2(halfWidth, -halfHeight),
                                       new Vector2(halfWidth, halfHeight), new Vector2(-halfWidth, halfHeight) };
        }

        [Fact]
        public void LevelCollisionMakesAGeomPerPolygonAndRegistersThem()
        {
            var level = new LevelCollision();
            level.CollisionBlocks.Add(new LevelCollisionBlock { Vertices = { new Vector2(0, 0), new Vector2(10, 0), new Vector2(5, 8) } });
            // Two vertices make no polygon, and the test expects CreateCollision to drop this
            // block, leaving only the triangle.
            level.CollisionBlocks.Add(new LevelCollisionBlock { Vertices = { new Vector2(0, 0), new Vector2(1, 1) } });

            level.CreateCollision();
            Assert.Single(level.CollisionBlocks);
            Geom geom = Assert.Single(level.LevelGeometry);
            // The triangle spans x 0 to 10 and y 0 to 8, so its bounding box runs from (0,0) to
            // (10,8).
            Assert.Equal(new Vector2(0, 0), geom.AABB.Min);
            Assert.Equal(new Vector2(10, 8), geom.AABB.Max);

            var simulator = new PhysicsSimulator();
            // Registering adds the level's one body and every geom to the simulator; unregistering
            // disposes the geoms and clears LevelBody.
            level.RegisterCollision(simulator);
            Assert.Same(level.LevelBody, Assert.Single(simulator.BodyList));
            Assert.Same(geom, Assert.Single(simulator.GeomList));
            Assert.False(geom.isRemoved);

            level.UnRegisterCollision();
            Assert.True(geom.IsDisposed);
            Assert.Null(level.LevelBody);
        }

        [Fact]
        public void RigidDecorationGetsABodyAndGeomThatCoverItsTurnedShape()
        {
            using (var game = StartGame())
            {
                var decoration = RequestDecoration(game);
                decoration.SetPosition(new Vector2(200, 300));
                // A quarter turn swaps the box's width and height in its bounds.
                decoration.SetRotation(MathHelper.PiOver2);

                decoration.CollisionVertices = Box(20, 10);

                Assert.Same(decoration.CollisionBody, decoration.OrientationObject);
                Assert.Contains(decoration.CollisionGeometry, game.ActiveModule.PhysicsSimulator.GeomList);
                RectangleF bounds = decoration.CreateBoundsRectangleF();
                // The 40 by 20 box turned 90 degrees covers 20 by 40 about (200, 300), so X = 200
                // - 10 = 190 and Y = 300 - 20 = 280.
                Assert.Equal(190, bounds.X, 3);
                Assert.Equal(280, bounds.Y, 3);
                Assert.Equal(20, bounds.Width, 3);
                Assert.Equal(40, bounds.Height, 3);
            }
        }

        [Fact]
        public void RecycledEntityIsInTheSimulatorOnceWhenRequestedAgain()
        {
            using (var game = StartGame())
            {
                PhysicsSimulator simulator = game.ActiveModule.PhysicsSimulator;
                var decoration = RequestDecoration(game);
                decoration.CollisionVertices = Box(5, 5);
                Geom geom = decoration.CollisionGeometry;

                // Remove marks the geom removed at once; FinalizeRecycle then lets the factory
                // hand the same instance back on the next request.
                decoration.Remove();
                Assert.True(geom.isRemoved);
                game.ActiveModule.EntityFactory.FinalizeRecycle();

                // Requested again, it leaves its old geometry out and takes the next vertices.
                Assert.Same(decoration, RequestDecoration(game));
                decoration.CollisionVertices = Box(5, 5);
                Assert.DoesNotContain(geom, simulator.GeomList);
                // Counting rather than Contains catches a body or geom added twice when the
                // recycled entity builds its collision again.
                Assert.Equal(1, simulator.GeomList.Count(g => g == decoration.CollisionGeometry));
                Assert.Equal(1, simulator.BodyList.Count(b => b == decoration.CollisionBody));

                decoration.Remove();
                Assert.DoesNotContain(decoration.CollisionGeometry, simulator.GeomList);
            }
        }

        [Fact]
        public void TogglePhysicsCommandFlipsTheSimulator()
        {
            using (var game = StartGame())
            {
                game.InitializeDiagnostics();
                var console = game.DiagnosticsManager.ConsoleObject;
                // The console is opened first so the typed keys go to it.
                console.ToggleConsole();
                // Each letter is uppercased and parsed as a Keys member, so 't' becomes Keys.T,
                // and Enter submits the command.
                Action type = () => console.HandlePressedKeys(false, new KeyboardState(),
                    "togglephysics".Select(c => Enum.Parse<Keys>(char.ToUpper(c).ToString())).Append(Keys.Enter).ToArray());

                type();
                // The simulator starts enabled, so one command turns it off and a second turns it
                // back on.
                Assert.False(game.ActiveModule.PhysicsSimulator.Enabled);
                type();
                Assert.True(game.ActiveModule.PhysicsSimulator.Enabled);
            }
        }
    }
}
