using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Animation;
using PrireBex.Drawing;
using PrireBex.Drawing.Sprites;
using PrireBex.Effects;
using PrireBex.Effects.Particles;
using PrireBex.Effects.Post;
using PrireBex.Game;
using PrireBex.Game.Entities;
using PrireBex.Game.Entities.Management;
using Xunit;

namespace PrireBex.Tests
{
    /// <summary>A caller's own post effect: keeps what the post-process buffer and screen sampler hold.</summary>
    public class ScreenGrab : IPostProcessEffect
    {
        public Color[] Screen;
        public bool BoundAsScreenSampler;

        public void Process(PostProcessBuffer buffer, Matrix viewTransform)
        {
            Screen = new Color[buffer.CurrentScreenTexture.Width * buffer.CurrentScreenTexture.Height];
            buffer.CurrentScreenTexture.GetData(Screen);
            BoundAsScreenSampler = buffer.CurrentScreenTexture.GraphicsDevice.Textures[1] == buffer.CurrentScreenTexture;
        }

        public void Dispose() { }
    }

    /// <summary>
    /// The caller's part for effects: renders its world through a SplitScreenRenderManager. Each camera's
    /// scene is a blue square on the black screen, the effect manager's passes and then the post effects.
    /// </summary>
    public class EffectModule : TestModule
    {
        public Vector2 WorldSize = new Vector2(1280, 720);
        public Rectangle Square = new Rectangle(0, 0, 100, 100);
        public readonly List<Rectangle> Viewports = new List<Rectangle>();
        public readonly ScreenGrab Grab = new ScreenGrab();
        private readonly Texture2D White;

        public EffectModule(IDreamscapeGame game) : base(game)
        {
            White = Content.Load<Texture2D>(ResourcePool.Game, "Textures\\Interface\\white_1px");
            EffectManager.ParticleManager.LoadParticleResources(Content.Load<DynamicSpriteSheet>(ResourcePool.Game, "TestData\\ParticleSheet"));
            RenderManager = new SplitScreenRenderManager(this);
            RenderManager.RenderScene = RenderScene;
        }

        public override Vector2 GetWorldSize()
        {
            return WorldSize;
        }

        /// <summary>An entity standing where the world places it.</summary>
        public Entity Place(float x, float y)
        {
            Entity e = EntityFactory.Request(EntityTypeLibrary.GetType("PlayerSpawnPoint"), null, 0, true, true);
            e.SetPosition(new Vector2(x, y));
            return e;
        }

        public override void Draw()
        {
            Viewports.Clear();
            ParentGame.GraphicsDevice.Clear(Color.Black);
            RenderManager.RenderScreen();
            base.Draw();
        }

        private void RenderScene(Camera camera)
        {
            Viewports.Add(ParentGame.GraphicsDevice.Viewport.Bounds);
            SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, camera.Transform);
            SpriteBatch.Draw(White, Square, Color.Blue);
            EffectManager.Draw(camera.Transform);
            SpriteBatch.End();
            EffectManager.ExecutePostProcessEffects(camera.Transform);
            EffectManager.ExecutePostProcessEffect(Grab, camera.Transform);
        }

        public Color ScreenAt(int x, int y)
        {
            Color[] pixel = new Color[1];
            ParentGame.GraphicsDevice.GetBackBufferData(new Rectangle(x, y, 1, 1), pixel, 0, 1);
            return pixel[0];
        }
    }

    public class EffectJobTests
    {
        /// <summary>A caller's animated sprite: keeps every position an animation gives it.</summary>
        private class Sprite : IAnimatable
        {
            public readonly List<Vector2> Positions = new List<Vector2>();
            public string[] AnimatableFields { get { return new[] { "Position" }; } }
            public void Animate(string property, float value) { }
            public void Animate(string property, Vector2 value) { Positions.Add(value); }
            public void Animate(string property, Vector3 value) { }
            public void Animate(string property, Vector4 value) { }
        }

        /// <summary>
        /// A caller's effect: counts its updates. Unless Reached is set beforehand, the first read of
        /// IsActive (on the update thread) sets Reached and holds that thread until Released or half a second.
        /// </summary>
        private class Stall : IEffect
        {
            public readonly ManualResetEventSlim Reached = new ManualResetEventSlim(), Released = new ManualResetEventSlim();
            public int Updates;
            public bool IsAdditive { get { return false; } }
            public bool IsActive
            {
                get
                {
                    if (!Reached.IsSet)
                    {
                        Reached.Set();
                        Released.Wait(500);
                    }
                    return true;
                }
            }
            public void Update(float elapsed) { Updates++; }
            public void Draw(SpriteBatch sb) { }
        }

        private static void Run(Action<TestGame, EffectModule> test)
        {
            using (var game = new TestGame(g => new EffectModule(g)))
            {
                game.Frames(1);
                test(game, (EffectModule)game.ActiveModule);
            }
        }

        /// <summary>A chase camera in a 4000x4000 world that puts world (940,560) at the screen's centre.</summary>
        private static void Chase(EffectModule m)
        {
            m.WorldSize = new Vector2(4000, 4000);
            m.RenderManager.RegisterCamera(new SimpleChaseCamera(m) { Target = m.Place(940, 560) });
        }

        [Fact]
        public void ParticleTrailSpawnsAlongItsPathAndReleasesItsParticles()
        {
            Run((game, m) =>
            {
                var trail = m.EffectManager.ParticleManager.RequestTrail("TestData\\ParticleTrail");
                trail.SetPosition(new Vector2(100, 100));

                // Under a unit of path, nothing is spawned yet.
                trail.UpdatePosition(new Vector2(100.5f, 100));
                Thread.Sleep(1200);
                Assert.Equal(0, trail.ActiveParticles.Count);

                // One particle a unit (the test type's quantity), both ends of the path included.
                trail.UpdatePosition(new Vector2(110.5f, 100));
                Assert.True(SpinWait.SpinUntil(() => trail.ActiveParticles.Count == 11, 2000));
                m.Draw();

                // Each lives 0.5 to 1.5 s, then goes back to the factory.
                Assert.True(SpinWait.SpinUntil(() => trail.ActiveParticles.Count == 0, 3000));
                m.EffectManager.ParticleManager.Retire(trail);

                // A trail of six types keeps a start point for each: three particles each over 2.5 units.
                var wide = new ParticleTrailInstance();
                wide.Initialize(new ParticleTrail { ParticleTypes = Enumerable.Repeat(trail.Trail.ParticleTypes[0], 6).ToList() });
                wide.SetPosition(new Vector2(100, 100));
                wide.UpdatePosition(new Vector2(102.5f, 100));
                wide.Update(0f);
                Assert.Equal(18, wide.ActiveParticles.Count);
            });
        }

        [Fact]
        public void ShockwaveRefractsTheResolvedScreenGrowingThenEnds()
        {
            Run((game, m) =>
            {
                Chase(m);
                m.Square = new Rectangle(940, 560, 100, 100);
                var wave = new Shockwave(m, "Textures\\Interface\\white_1px");
                wave.Initialize(new Vector2(600, 400), 10, 50, 1f, 2f);
                m.EffectManager.RegisterEffect(wave);
                Effect shader = m.Content.Load<Effect>(ResourcePool.Shared, "Shaders\\Refraction");

                m.Draw();
                Assert.Equal(new Vector2(1280, 720), shader.Parameters["ViewportSize"].GetValueVector2());
                Assert.Equal(new Vector2(10, 10), shader.Parameters["TextureSize"].GetValueVector2());
                Assert.Equal(2f, shader.Parameters["RefractionStrength"].GetValueSingle());
                // The wave's top-left corner on the screen: world (595,395) seen by the camera.
                Assert.Equal(new Vector2(295, 195), shader.Parameters["ViewportOffset"].GetValueVector2());
                // The screen sampler holds the scene as it was before the wave: the square at the centre.
                Assert.True(m.Grab.BoundAsScreenSampler);
                Assert.Equal(Color.Blue, m.Grab.Screen[370 * 1280 + 650]);
                Assert.Equal(Color.Black, m.Grab.Screen[200 * 1280 + 300]);

                m.Update(0.5f);
                m.Draw();
                Assert.Equal(new Vector2(30, 30), shader.Parameters["TextureSize"].GetValueVector2());
                Assert.Equal(2f, shader.Parameters["RefractionStrength"].GetValueSingle());

                m.Update(0.6f);
                Assert.False(wave.IsActive);
            });
        }

        [Fact]
        public void EffectsClearedWhileTheUpdateThreadWalksThemLeaveItUpdatingTheNext()
        {
            Run((game, m) =>
            {
                // The scene clears its effects while the update thread is inside the list.
                var stall = new Stall();
                m.EffectManager.RegisterEffect(stall);
                Assert.True(stall.Reached.Wait(3000));
                m.EffectManager.ClearGenericEffects();
                stall.Released.Set();
                Thread.Sleep(200);

                // It goes on to update what is registered next.
                var next = new Stall();
                next.Reached.Set();
                m.EffectManager.RegisterEffect(next);
                Assert.True(SpinWait.SpinUntil(() => next.Updates > 0, 2000));
            });
        }

        [Fact]
        public void BlurRedrawsEachSplitScreenViewInPlace()
        {
            Run((game, m) =>
            {
                // The top view has the square at its centre, the bottom one looks elsewhere.
                Chase(m);
                m.RenderManager.RegisterCamera(new SimpleChaseCamera(m) { Target = m.Place(3000, 3000) });
                m.Square = new Rectangle(940, 560, 100, 100);
                m.EffectManager.BlurEffect.Enabled = true;

                m.Draw();
                Assert.Equal(Color.Blue, m.ScreenAt(650, 190));
                Assert.Equal(Color.Black, m.ScreenAt(350, 10));
                Assert.Equal(Color.Black, m.ScreenAt(650, 550));
            });
        }

        [Fact]
        public void AnimationBatchPlaysItsInstructionThereAndBack()
        {
            Run((game, m) =>
            {
                var batch = m.Content.Load<AnimationBatch>(ResourcePool.Game, "TestData\\AnimationBatch");
                var sprite = new Sprite();
                batch.RegisterGameModule(m);
                batch.Execute(sprite);

                // Reverse: out, then back from the frame the way out ends in, then out again.
                m.Update(1f);
                m.Update(1f);
                m.Update(1f);
                Assert.Equal(new[] { new Vector2(5, 10), new Vector2(10, 20), new Vector2(5, 10), Vector2.Zero, new Vector2(5, 10) }, sprite.Positions);

                // A running instruction is not started twice; ended, it stays where it was.
                Assert.Throws<Exception>(() => batch.ExecuteInstruction(sprite, batch.Instructions[0]));
                batch.EndAllAnimations();
                m.Update(1f);
                Assert.Equal(5, sprite.Positions.Count);

                // A finish delegate runs when the run it came with ends; the replay runs without it.
                int finished = 0;
                batch.ExecuteInstruction(sprite, batch.Instructions[0], () => finished++);
                for (int i = 0; i < 4; i++)
                    m.Update(1f);
                Assert.Equal(1, finished);
            });
        }

        [Fact]
        public void SpriteSheetAnimatorStepsToItsEndFrameThenStopsOrLoops()
        {
            Run((game, m) =>
            {
                var sheet = m.Content.Load<DynamicSpriteSheet>(ResourcePool.Game, "TestData\\Sheet");
                var animator = new DynamicSpriteSheetAnimator(sheet);
                int finished = 0;
                animator.SetFPS(0.1f);

                animator.Play("red", "blue", false, () => finished++);
                Assert.Equal(sheet.SourceRectangle("red"), animator.FrameRectangle);
                animator.Update(0.1f);
                Assert.Equal(sheet.SourceRectangle("blue"), animator.FrameRectangle);
                animator.Update(0.1f);
                animator.Update(0.1f);
                Assert.True(animator.IsStopped);
                Assert.Equal(1, finished);
                Assert.Equal(sheet.SourceRectangle("blue"), animator.FrameRectangle);

                // Looping: after the end frame comes the start frame again.
                animator.Play("red", "blue", true, () => finished++);
                animator.Update(0.1f);
                Assert.Equal(sheet.SourceRectangle("red"), animator.GetOffsetFrame(1));
                animator.Update(0.1f);
                Assert.Equal(sheet.SourceRectangle("red"), animator.FrameRectangle);
                Assert.Equal(2, finished);
                Assert.False(animator.IsStopped);
            });
        }

        [Fact]
        public void PositionalSoundIsQuieterAndPannedWithDistanceFromTheListeners()
        {
            Run((game, m) =>
            {
                var sound = m.Content.Load<SoundEffect>(ResourcePool.Audio, "TestData\\Silence");
                var far = m.Place(500, 0);
                m.SoundManager.RegisterListener(m.Place(100, 0));
                m.SoundManager.RegisterListener(far);

                // Listeners at 100 and 500 hear from 300: a sound 750 to the left is at half volume, half left.
                var left = m.SoundManager.PlayPositionalSound(sound, new Vector2(-450, 0), 0.8f, true);
                Assert.Equal(0.4f, left.Volume, 4);
                Assert.Equal(-0.5f, left.Pan, 4);

                // A sound follows its source; 1500 or more away it is silent and fully to one side.
                var source = m.Place(300, 0);
                var carried = m.SoundManager.PlayPositionalSound(sound, source, 1f, true);
                Assert.Equal(1f, carried.Volume);
                Assert.Equal(0f, carried.Pan);
                source.SetPosition(new Vector2(2000, 0));
                m.Update(0.016f);
                Assert.Equal(0f, carried.Volume);
                Assert.Equal(1f, carried.Pan);

                // A listener leaving moves where the others are heard from: now 550 to the left of 100.
                m.SoundManager.UnRegisterListener(far);
                m.Update(0.016f);
                Assert.Equal(0.8f * 950 / 1500, left.Volume, 4);
                Assert.Equal(-550f / 1500, left.Pan, 4);

                // A caller's stopped instance played again starts at once, heard from where it is now.
                left.Stop();
                m.SoundManager.PlayPositionalSound(left, new Vector2(850, 0), 1f, true);
                Assert.Equal(SoundState.Playing, left.State);
                Assert.Equal(0.5f, left.Volume, 4);
                Assert.Equal(0.5f, left.Pan, 4);

                // Played again to loop, a stopped instance that played once loops.
                var once = m.SoundManager.PlayPositionalSound(sound, new Vector2(300, 0), 1f);
                once.Stop();
                m.SoundManager.PlayPositionalSound(once, new Vector2(300, 0), 1f, true);
                Assert.True(once.IsLooped);

                // An instance the caller disposes gives its slot back at the next update: more plays than slots.
                for (int i = 0; i < 60; i++)
                {
                    m.SoundManager.PlayPositionalSound(sound, new Vector2(300, 0), 1f).Dispose();
                    m.Update(0.016f);
                }
            });
        }

        [Fact]
        public void SplitScreenGivesEachChaseCameraItsShareOfTheScreen()
        {
            Run((game, m) =>
            {
                Rectangle full = game.GraphicsDevice.Viewport.Bounds;
                m.WorldSize = new Vector2(2000, 1000);
                Entity a = m.Place(1000, 500), b = m.Place(100, 980);
                var chase = new SimpleChaseCamera(m) { Target = a };
                var bound = new ScreenBoundChaseCamera(m) { Target = b };
                m.RenderManager.RegisterCamera(chase);
                m.RenderManager.RegisterCamera(bound);

                m.Draw();
                Assert.Equal(new[] { new Rectangle(0, 0, 1280, 360), new Rectangle(0, 360, 1280, 360) }, m.Viewports);
                Assert.Equal(full, game.GraphicsDevice.Viewport.Bounds);
                // The chase camera keeps its target at the centre of its half...
                Assert.Equal(new Vector2(640, 180), Vector2.Transform(a.Position, chase.Transform));
                // ...the bound one stops at the world's left and bottom edges.
                Assert.Equal(new Vector2(0, 640), new Vector2(bound.ScreenClip.X, bound.ScreenClip.Y));
                Assert.Equal(new Vector2(100, 340), Vector2.Transform(b.Position, bound.Transform));

                // Three or four cameras share the screen's quarters; a fifth is refused.
                m.RenderManager.RegisterCamera(new SimpleChaseCamera(m) { Target = a });
                m.Draw();
                Assert.Equal(new[] { new Rectangle(0, 0, 640, 360), new Rectangle(640, 0, 640, 360), new Rectangle(0, 360, 640, 360) }, m.Viewports);
                m.RenderManager.RegisterCamera(new SimpleChaseCamera(m) { Target = a });
                m.RenderManager.RegisterCamera(new SimpleChaseCamera(m) { Target = a });
                Assert.Throws<NotImplementedException>(() => m.RenderManager.RenderScreen());
                m.RenderManager.UnRegisterCamera(bound);

                // A world the size of the screen is drawn whole by the default camera.
                m.WorldSize = new Vector2(full.Width, full.Height);
                m.Draw();
                Assert.Equal(new[] { full }, m.Viewports);
                Assert.IsType<DefaultCamera>(m.RenderManager.ActiveCamera);
            });
        }

        [Fact]
        public void ScreenShakeMovesTheDefaultCameraThenSettlesBackToRest()
        {
            Run((game, m) =>
            {
                CameraFramework.ShakeCamera(0.5f, 10, 20);
                bool moved = false;
                for (int i = 0; i < 10; i++)
                {
                    m.Update(0.05f);
                    m.Draw();
                    Vector2 offset = CameraFramework.ShakeOffset;
                    moved |= offset != Vector2.Zero;
                    Assert.InRange(offset.X, -10f, 10f);
                    Assert.InRange(offset.Y, -10f, 0f);
                    Assert.Equal(-offset, new Vector2(m.RenderManager.ActiveCamera.Transform.Translation.X, m.RenderManager.ActiveCamera.Transform.Translation.Y));
                }
                Assert.True(moved);

                for (int i = 0; i < 100; i++)
                    m.Update(0.05f);
                m.Draw();
                Assert.Equal(Vector2.Zero, CameraFramework.ShakeOffset);
                Assert.Equal(Matrix.Identity, m.RenderManager.ActiveCamera.Transform);
            });
        }
    }
}
