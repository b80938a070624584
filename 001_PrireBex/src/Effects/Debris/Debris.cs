/*
 * Runs one bouncing, fading piece of debris. It owns a small physics body and geometry, and it
 * draws itself from a bound sprite sheet. The owner must call BindDebrisSheet before Initialize,
 * because Initialize reads sprite sizes from the sheet and then adds the body to the module's
 * physics simulator. Update counts down Life and then fades alpha to zero, at which point Remove
 * takes it out of the simulator and sets IsFlaggedForRemoval for the owning manager. Draw uses
 * CurrentFade as the sprite's alpha.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using PrireBex.Game;
using PrireBex.Drawing.Sprites;
using PrireBex.Physics.Collisions;
using PrireBex.Physics.Factories;
using PrireBex.Physics.Dynamics;

namespace PrireBex.Effects.Debris
{
    /// <summary>
    /// provides a debris entity that gets launched in the world with simple physics and sprite rendering, used in other effects or to
    /// scatter across particle explosions etc
    /// </summary>
    public class Debris 
    {
        #region Data
        /// <summary>
        /// parent module for this debris
        /// </summary>
        GameModule Module;
        /// <summary>
        /// manager controlling this debris
        /// </summary>
        DebrisManager Manager;
        /// <summary>
        /// sprite sheet debris is rendered from
        /// </summary>
        DynamicSpriteSheet DebrisSpriteSheet;
        /// <summary>
        /// life timer, how long this debris should persist
        /// </summary>
        float Life;
        /// <summary>
        /// size
        /// </summary>
        float Scale; 
        /// <summary>
        /// per-second alpha decay rate, used when Life reaches 0
        /// </summary>
        float FadePerSecond;
        /// <summary>
        /// fade amount with the exponential duration based value for alpha decay passed in
        /// </summary>
        float CurrentFade;
        /// <summary>
        /// sprite rendering
        /// </summary>
        private int DebrisSpriteIndex;
        private Vector2 DebrisSpriteOrigin;
        /// <summary>
        /// debris physics
        /// </summary>
        Body CollisionBody;
        Geom CollisionGeometry; 
        #endregion

        public void BindDebrisSheet(DynamicSpriteSheet debrisSheet)
        {
            DebrisSpriteSheet = debrisSheet;
        }
        /// <summary>
        /// gets if this is an active piece of debris
        /// </summary>
        public bool IsActive
        {
            // Reads the geometry's removed state, so this turns false once Remove has taken the
            // geometry out of the simulator.
            get { return !CollisionGeometry.isRemoved; }
        }
        /// <summary>
        /// flagged for being removed
        /// </summary>
        public bool IsFlaggedForRemoval { get; set; }

        /// <summary>
        /// Gets/Sets rotation
        /// </summary>
        public float Rotation
        {
            get { return CollisionBody.Rotation; }
            set { CollisionBody.Rotation = value; }
        }
        /// <summary>
        /// Gets/Sets angular velocity
        /// </summary>
        public float RotationalVelocity
        {
            get { return CollisionBody.angularVelocity; }
            set { CollisionBody.angularVelocity = value; }
        }
        /// <summary>
        /// Gets/ Sets linear velocity
        /// </summary>
        public Vector2 Velocity
        {
            get { return CollisionBody.linearVelocity; }
            set { CollisionBody.linearVelocity = value; }
        }
        /// <summary>
        /// Gets/Sets linear position
        /// </summary>
        public Vector2 Position
        {
            get { return CollisionBody.Position; }
            set { CollisionBody.Position = value; }
        }
        /// <summary>
        /// constructs a new debirs objec with physics
        /// </summary>
        /// <param name="module">parent module</param>
        /// <param name="manager">manager controlling this debris</param>
        public Debris(GameModule module, DebrisManager manager)
        {
            Module = module;
            Manager = manager;

            // Creates a 2 by 2 rectangle body with mass .1 and a matching geometry.
            CollisionBody = BodyFactory.Instance.CreateRectangleBody(2, 2, .1f);
            CollisionGeometry = GeomFactory.Instance.CreateRectangleGeom(CollisionBody, 2, 2);
            CollisionGeometry.CollisionResponseEnabled = true;
            CollisionGeometry.CollisionEnabled = true;
            CollisionGeometry.collisionGroup = 500;
            // A restitution of 1.0 keeps bounces at full speed.
            CollisionGeometry.RestitutionCoefficient = 1.0f; 
            CollisionGeometry.OnCollision = OnCollision;
        }
        /// <summary>
        /// Initialize the debris for launch
        /// </summary>
        /// <param name="life">base life expectantcy before fading</param>
        /// <param name="fadeDuration">time for how long to fade after life = 0</param>
        /// <param name="scale">scale</param>
        public void Initialize(int spriteIndex, float life, float fadeDuration, float scale)
        {
            Scale = scale;
            Life = life;
            CurrentFade = 1.0f;
            // Alpha drops by this much per second. For example, a fadeDuration of 0.5 gives 2 per
            // second, so full opacity reaches zero in half a second.
            FadePerSecond = 1/fadeDuration;
            DebrisSpriteIndex = spriteIndex;
            // The origin is the sprite's centre, so rotation happens around the middle. Integer
            // division drops half pixels on odd sizes.
            DebrisSpriteOrigin = new Vector2(DebrisSpriteSheet.SourceRectangle(spriteIndex).Width / 2,
                DebrisSpriteSheet.SourceRectangle(spriteIndex).Height / 2);
            Module.PhysicsSimulator.Add(CollisionBody); 
            Module.PhysicsSimulator.Add(CollisionGeometry);
        }
        /// <summary>
        /// gets called back when this debris hits something (world or entity)
        /// </summary>
        /// <param name="g1">this geom</param>
        /// <param name="g2">other geom</param>
        /// <param name="cList">collision data list</param>
        private bool OnCollision(Geom g1, Geom g2, ContactList cList)
        {
            // Reports a collision only when neither body belongs to an entity, so debris reacts to
            // plain geometry and ignores entities.
            return g1.Body.SourceEntity == null && g2.Body.SourceEntity == null;
        }
        /// <summary>
        /// removes this debris and pulls it out of the physics simulator
        /// </summary>
        public void Remove()
        {
            Module.PhysicsSimulator.Remove(CollisionGeometry);
            Module.PhysicsSimulator.Remove(CollisionBody); 
            // The flag tells the owner this piece is finished. The physics objects are already out
            // of the simulator at this point.
            IsFlaggedForRemoval = true; 
        }
        /// <summary>
        /// update this debris in time
        /// </summary>
        /// <param name="elapsed"></param>
        public void Update(float elapsed)
        {
            #region Fading
            // Once both Life and CurrentFade reach zero, the whole block is skipped, so Remove is
            // not called a second time.
            if (Life > 0 || CurrentFade > 0)
            {
                if (Life > elapsed)
                    Life -= elapsed;
                else if (Life > 0 && Life <= elapsed)
                {
                    // Carries the time left over after Life runs out into the fade in the same
                    // step. For example, Life 0.05 with elapsed 0.1 leaves 0.05 seconds, and at 2
                    // per second that takes CurrentFade from 1 to 0.9.
                    elapsed -= Life;
                    Life = 0;    
                }
                if (Life == 0f && CurrentFade > 0f)
                {
                    float fadeOut = FadePerSecond * elapsed;
                    // When a step's fade would reach or pass zero, alpha is set to exactly 0 and
                    // the debris removes itself.
                    if (fadeOut >= CurrentFade)
                    {
                        CurrentFade = 0;
                        Remove();
                    }
                    else
                        CurrentFade -= fadeOut;
                }
            }   
            #endregion
        }
        /// <summary>
        /// render this piece of debris
        /// </summary>
        public void Draw()
        {
            // White tint with alpha from CurrentFade, so the sprite fades from opaque to
            // invisible.
            Color drawColor = new Color(new Vector4(1, 1, 1, CurrentFade));
            Module.SpriteBatch.Draw(DebrisSpriteSheet.Texture, CollisionBody.Position,
                DebrisSpriteSheet.SourceRectangle(DebrisSpriteIndex), drawColor, CollisionBody.Rotation,
                DebrisSpriteOrigin, Scale, SpriteEffects.None, 1.0f);
        }
    }
}
