/*
 * Each test starts a TestGame running a TestModule and advances it one frame. It then loads one
 * asset through the module's content manager from the Game resource pool and checks every value
 * the engine's reader filled in. Assets are named by path under the content root with backslash
 * separators. AssertInOrder uses reflection to show that each LinearProperty landed in the member
 * it was written for, and AssertParticleType applies that check to a particle type and its
 * over-life settings. Each test disposes its game with a using block, so no state carries between
 * them.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Animation;
using PrireBex.Drawing.Sprites;
using PrireBex.Effects.Particles;
using PrireBex.Game.Level;
using PrireBex.Game.Objects.Devices;
using PrireBex.Physics.Collisions;
using PrireBex.Physics.Dynamics;
using Xunit;

namespace PrireBex.Tests
{
    /// <summary>
    /// The engine's content types, built from the XML in Content/TestData by the content pipeline
    /// extension and loaded back through the engine's readers by the module's ResourceManager.
    /// </summary>
    public class ContentTests
    {
        /// <summary>
        /// The game is advanced one frame before it is handed back; the caller owns it and must
        /// dispose it.
        /// </summary>
        static TestGame Start()
        {
            TestGame game = new TestGame(g => new TestModule(g));
            game.Frames(1);
            return game;
        }

        /// <summary>
        /// Every asset in these tests comes from the Game pool, so only the path varies.
        /// </summary>
        static T Load<T>(TestGame game, string name)
        {
            return game.ActiveModule.Content.Load<T>(ResourcePool.Game, name);
        }

        /// <summary>
        /// Each LinearProperty in the test data is described by its member's name, so a value read
        /// out of order carries the wrong description.
        /// </summary>
        static void AssertInOrder(object owner)
        {
            // GetMembers with no flags returns public members only, so the check covers just the
            // public fields and properties of the owner's own type.
            foreach (MemberInfo member in owner.GetType().GetMembers())
            {
                // A member that is neither a LinearProperty property nor a LinearProperty field
                // yields null here.
                object value = member is PropertyInfo p && p.PropertyType == typeof(LinearProperty) ? p.GetValue(owner)
                    : member is FieldInfo f && f.FieldType == typeof(LinearProperty) ? f.GetValue(owner) : null;
                // Null marks a member of another type (or an unset LinearProperty), and it is
                // skipped rather than failing the test.
                if (value == null) continue;
                LinearProperty property = (LinearProperty)value;
                // The test data names each property after the member it belongs to, so a value
                // read into the wrong member shows up as a mismatched name.
                Assert.Equal(member.Name, property.Description);
                // Every LinearProperty in the test data has the same bounds, -1 to 2, so these are
                // checked against constants.
                Assert.Equal(-1f, property.BoundsLower);
                Assert.Equal(2f, property.BoundsUpper);
            }
        }

        /// <summary>
        /// Checks the scalar fields, then every LinearProperty on the type itself and on its
        /// OverLifeSettings, then one known key from each list.
        /// </summary>
        static void AssertParticleType(ParticleType type, string name, string textureName, bool additive)
        {
            Assert.Equal(name, type.Name);
            Assert.Equal(textureName, type.TextureName);
            Assert.Equal(additive, type.Additive);
            AssertInOrder(type);
            // The first key of Life must be (0, 1).
            Assert.Equal(new Vector2(0, 1), type.Life.Values[0]);
            AssertInOrder(type.OverLifeSettings);
            // Opacity must hold exactly these two keys in this order; a missing, extra or
            // reordered key fails the sequence comparison.
            Assert.Equal(new[] { new Vector2(0, 1), new Vector2(1, 0.5f) }, type.OverLifeSettings.Opacity.Values);
        }

        [Fact]
        public void SpriteSheetLoadsWithItsImageRectanglesAndNames()
        {
            using (TestGame game = Start())
            {
                // The sheet holds two named images packed into one texture.
                DynamicSpriteSheet sheet = Load<DynamicSpriteSheet>(game, "TestData\\Sheet");

                // Red sits at index 0 and blue at index 1, starting at x 2, each 2 by 2.
                Assert.Equal(2, sheet.Length);
                Assert.Equal(1, sheet.GetIndex("blue"));
                Assert.Equal(new Rectangle(2, 0, 2, 2), sheet.SourceRectangle("blue"));
                Assert.Equal("red", sheet.GetNameFromIndex(0));
                // GetData must be given the texture's full pixel count. Blue's rectangle reaches x
                // 3 and is 2 high, so eight pixels means a 4 by 2 texture; index 0 is red's
                // top-left pixel and index 3 is the top-right pixel, inside blue.
                Color[] pixels = new Color[8];
                sheet.Texture.GetData(pixels);
                Assert.Equal(Color.Red, pixels[0]);
                Assert.Equal(Color.Blue, pixels[3]);
            }
        }

        [Fact]
        public void ParticleEffectLoadsItsEmitterTypesAndShape()
        {
            using (TestGame game = Start())
            {
                ParticleEffect effect = Load<ParticleEffect>(game, "TestData\\ParticleEffect");

                Assert.Equal("Burst", effect.Name);
                Assert.Equal(1.5f, effect.Life);
                ParticleEmitter emitter = effect.Emitter;
                // The reader links the emitter back to the effect that owns it, and (below) the
                // shape back to its emitter; these are checked as the same instances.
                Assert.Same(effect, emitter.ParentEffect);
                Assert.Equal("GlobalOpacity", emitter.GlobalOpacity.Description);
                Assert.Equal(new Vector2(0, 0.75f), emitter.GlobalOpacity.Values[0]);
                Assert.Same(emitter, emitter.Shape.ParentEmitter);
                Assert.Equal(EmitterShape.EmitterShapeType.Ellipse, emitter.Shape.Type);
                Assert.Equal(new Vector2(8, 4), emitter.Shape.Size);
                Assert.Equal(new Vector2(1, 2), emitter.Shape.Offset);
                // PossibleOffsets is read as a list and compared in order.
                Assert.Equal(new[] { new Vector2(3, 4), new Vector2(5, 6) }, emitter.Shape.PossibleOffsets);
                // The reader keeps the texture's name without folder or extension.
                AssertParticleType(Assert.Single(emitter.ParticleTypes), "spark", "spark", true);
            }
        }

        [Fact]
        public void ParticleTrailLoadsItsTypes()
        {
            using (TestGame game = Start())
            {
                // A trail is loaded through the same particle type reader as an emitter, here with
                // Additive false.
                ParticleTrail trail = Load<ParticleTrail>(game, "TestData\\ParticleTrail");

                Assert.Equal("Smoke", trail.Name);
                AssertParticleType(Assert.Single(trail.ParticleTypes), "puff", "puff", false);
            }
        }

        [Fact]
        public void AnimationBatchLoadsItsInstructions()
        {
            using (TestGame game = Start())
            {
                AnimationBatch batch = Load<AnimationBatch>(game, "TestData\\AnimationBatch");

                // Assert.Single fails unless the batch read exactly one instruction.
                AnimationBatchInstruction instruction = Assert.Single(batch.Instructions);
                Assert.True(instruction.AutoExecute);
                Assert.Equal(2f, instruction.Duration);
                Assert.Equal(AnimationBatchInstructionEndEvent.Reverse, instruction.EndEvent);
                Assert.Equal(new Vector2(10, 20), instruction.EndValue);
                Assert.Equal("Position", instruction.PropertyName);
                Assert.Equal(Vector2.Zero, instruction.StartValue);
                // The curve must have both of its keys, and evaluating it at 1 must give 1.
                Assert.Equal(2, instruction.AnimationCurve.Keys.Count);
                Assert.Equal(1f, instruction.AnimationCurve.Evaluate(1f));
            }
        }

        [Fact]
        public void PhysicsTypesLoad()
        {
            using (TestGame game = Start())
            {
                AABB box = Load<AABB>(game, "TestData\\AABB");
                Assert.Equal(new Vector2(1, 2), box.Min);
                Assert.Equal(new Vector2(3, 4), box.Max);

                // The vertices are compared as an ordered sequence of three points.
                Assert.Equal(new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 3) }, Load<Vertices>(game, "TestData\\Vertices"));

                Body body = Load<Body>(game, "TestData\\Body");
                // Each flag and number in the body data has a distinct value, so a field read into
                // the wrong property would change at least one of these checks.
                Assert.False(body.Enabled);
                Assert.True(body.IgnoreGravity);
                Assert.True(body.IsStatic);
                Assert.Equal(0.25f, body.LinearDragCoefficient);
                Assert.Equal(new Vector2(7, 8), body.LinearVelocity);
                Assert.Equal(2f, body.Mass);
                Assert.Equal(3f, body.MomentOfInertia);
                Assert.Equal(new Vector2(5, 6), body.Position);
                Assert.Equal(0.5f, body.Rotation);
                Assert.Equal(0.75f, body.RotationalDragCoefficient);
            }
        }

        [Fact]
        public void DeviceShopLoadsItemsWithAndWithoutADeviceId()
        {
            using (TestGame game = Start())
            {
                DeviceShop shop = Load<DeviceShop>(game, "TestData\\DeviceShop");

                // Items keep the order they have in the data file.
                Assert.Equal(2, shop.SaleItems.Count);
                DeviceShopItem booster = shop.SaleItems[0];
                Assert.Equal("Booster", booster.Name);
                Assert.Equal("Goes fast.", booster.Description);
                // This record carries an explicit device ID of 3.
                Assert.Equal(3, booster.DeviceID);
                Assert.Equal("icon_booster", booster.DeviceIcon);
                Assert.Equal(150, booster.Price);
                Assert.Equal(2.5f, booster.Amount);
                Assert.True(booster.AllowInTrial);

                // With no ID the record holds a lookup name as well; the fields after it still line up.
                DeviceShopItem spare = shop.SaleItems[1];
                // With no ID in the record, DeviceID is left at 0.
                Assert.Equal(0, spare.DeviceID);
                Assert.Equal("icon_spare", spare.DeviceIcon);
                Assert.Equal(20, spare.Price);
                Assert.Equal(1f, spare.Amount);
                Assert.False(spare.AllowInTrial);
            }
        }
    }
}
