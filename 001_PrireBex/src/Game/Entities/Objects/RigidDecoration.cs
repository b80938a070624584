/*
 * Textured, optionally collidable scene object that starts with a static orientation and no
 * physics. Assigning CollisionVertices once builds a polygon body and geometry, makes the body the
 * orientation source, and implements collision if the entity is already implemented.
 * ImportCollisionData tears existing collision down and rebuilds it from world-space points.
 * Physics-backed properties return defaults and ignore writes until a body or geometry exists.
 * Update can derive velocities from frame-to-frame movement, and collisions can apply timed
 * passive damage to destroyable entities.
 */
using System;
using System.Collections.Generic;
using PrireBex.Extensions;
using PrireBex.Game;
using PrireBex.Physics.Collisions;
using PrireBex.Physics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Game.Entities.Objects
{
    public class RigidDecoration : Entity, ICollisionDataContainer
    {
        #region FIELDS

        /// <summary>
        /// Body-local polygon points; a non-null list means collision has been built from them.
        /// </summary>
        protected List<Vector2> m_collision_vertices = null;
        protected Texture2D Texture;
        protected Vector2 Origin;
        private string m_texture_path = string.Empty;
        /// <summary>
        /// Per-axis scale passed to the sprite draw; a value of one draws the texture at its native
        /// size.
        /// </summary>
        protected Vector2 m_texture_scale = Vector2.One;

        private SpriteEffects m_effects = SpriteEffects.None;
        private Color m_draw_color;

        private bool m_auto_calc_velocities = false;
        private bool m_enable_passive_damage = false;
        private ushort m_passive_damage = 0;

        /// <summary>
        /// Seconds left before passive damage may be dealt again; it is counted down in Update and
        /// shared by all collisions.
        /// </summary>
        private float PassiveDamageDelay = 0;

        #endregion FIELDS

        #region PROPERTIES

        //Provides an implementation of the ICollisionDataContainer interface
        //to ensure packaging. Custom collision polygons is clone data that
        //is inherintly not saved on a per instance basis. Only newly crafted
        //collision polygons are saved. Classes which override this would
        //take care of saving that data.

        [EntityFieldSave()]
        public List<Vector2> CollisionVertices
        {
            get
            {
                return m_collision_vertices;
            }
            set
            {
                // Null or empty lists are ignored without error.
                if (value == null || value.Count == 0)
                    return;

                // The setter builds collision only once; later changes must go through
                // ImportCollisionData, which clears this state first.
                if(m_collision_vertices != null || CollisionImplemented)
                    throw new Exception("Collision information already present. For changing collision you should use the ImportCollisionData method.");

                m_collision_vertices = value;

                Vertices collision_vertices = new Vertices(m_collision_vertices);

                // The body has mass 1, is static and auto-idling, and is placed at the current
                // orientation's position and rotation, so building collision does not move the
                // object.
                CollisionBody = BodyFactory.Instance.CreatePolygonBody(collision_vertices, 1);
                CollisionBody.IsStatic = true;
                CollisionBody.Position = OrientationObject.Position;
                CollisionBody.Rotation = OrientationObject.Rotation;
                CollisionBody.IsAutoIdle = true;

                //Reassign the orientation object to the body.
                OrientationObject = CollisionBody;

                // The geometry is put in collision group 1 and routes its contacts to OnCollision.
                CollisionGeometry = GeomFactory.Instance.CreatePolygonGeom(CollisionBody, collision_vertices, 5f, false);
                CollisionGeometry.CollisionGroup = 1;
                CollisionGeometry.OnCollision = new Physics.Collisions.Geom.CollisionEventHandler(OnCollision);

                // The hook runs after the body and geometry exist, so an override can adjust them
                // before collision is implemented.
                OnCreateCollision();

                // If the entity is already implemented, collision is implemented at once;
                // otherwise this setter leaves it unimplemented.
                if (IsImplemented)
                {
                    ImplementCollision();
                }
            }
        }

        /// <summary>
        /// Imports a list of verts into the collision data. You should always use this method if
        /// you intend on changing the collision data after the object's initial creation.
        /// </summary>
        /// <param name="vertices"></param>
        public void ImportCollisionData(List<Vector2> vertices)
        {
            if (vertices == null || vertices.Count == 0)
                return;

            //De and re-implement
            if (CollisionImplemented)
            {
                // Collision is de-implemented while the body and geometry still exist, and only
                // then are they disposed and nulled.
                DeImplementCollision();

                if (CollisionBody != null)
                    CollisionBody.Dispose();

                if (CollisionGeometry != null)
                    CollisionGeometry.Dispose();
                 
                CollisionBody = null;
                CollisionGeometry = null;
            }

            //DeAllocate collision vertices
            if (m_collision_vertices != null)
            {
                // The old list is emptied unless it is the very list passed in, which is then
                // converted and reused.
                if (m_collision_vertices != vertices)
                    m_collision_vertices.Clear();
                m_collision_vertices = null;
            }

            //Calculate new collision positions in body
            for (int i = 0; i < vertices.Count; i++)
                vertices[i] = new Vector2(vertices[i].X - this.Position.X, vertices[i].Y - this.Position.Y);

            //Set collision vertices and recreate collision.
            CollisionVertices = vertices;
        }

        [EntityFieldSave()]
        public bool IsStatic
        {
            get
            {
                // Without a body the object reports itself static and gravity-free and drops
                // writes. IgnoreGravity and Friction below follow the same pattern, with friction
                // reading 0 when there is no geometry.
                return CollisionBody == null ? true : CollisionBody.IsStatic;
            }

            set
            {
                if (CollisionBody != null)
                    CollisionBody.IsStatic = value;
            }
        }

        [EntityFieldSave()]
        public bool IgnoreGravity
        {
            get
            {
                return CollisionBody == null ? true : CollisionBody.IgnoreGravity;
            }

            set
            {
                if (CollisionBody != null)
                    CollisionBody.IgnoreGravity = value;
            }
        }

        [EntityFieldSave()]
        public float Friction
        {
            get
            {
                return CollisionGeometry == null ? 0 : CollisionGeometry.FrictionCoefficient;
            }
            set
            {
                if (CollisionGeometry != null)
                    CollisionGeometry.FrictionCoefficient = value;
            }
        }


        [EntityFieldSave()]
        public SpriteEffects Effects
        {
            get
            {
                return m_effects;
            }
            set
            {
                m_effects = value;
            }
        }

        [EntityFieldSave()]
        public Color DrawColor
        {
            get
            {
                return m_draw_color;
            }
            set
            {
                m_draw_color = value;
            }
        }

        [EntityFieldSave()]
        public string TexturePath
        {
            get
            {
                return m_texture_path;
            }
            set
            {
                // Null or empty clears both the path and the texture.
                if (String.IsNullOrEmpty(value))
                {
                    m_texture_path = string.Empty;
                    Texture = null;
                    return;
                }

                // A failed load is swallowed, and the previous texture, origin and path stay in
                // place.
                try
                {
                    Texture = ParentModule.Content.Load<Texture2D>(ResourcePool.Game, value);

                    // The origin is the texture centre, found by integer division: a 65 by 33
                    // texture gives (32, 16).
                    Origin = new Vector2(Texture.Width / 2, Texture.Height / 2);

                    m_texture_path = value;
                }
                catch
                {
                    
                }
            }
        }

        [EntityFieldSave()]
        public Vector2 TextureScale
        {
            get
            {
                return m_texture_scale;
            }

            set
            {
                m_texture_scale = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this platform should auto
        /// calculate its values for position and rotation given previous values from
        /// position and rotation.
        /// </summary>
        [EntityFieldSave(LocalOnly = true)]
        public bool AutoCalcVelocities
        {
            get
            {
                return m_auto_calc_velocities;
            }
            set
            {
                m_auto_calc_velocities = value;
            }
        }

        /// <summary>
        /// Gets or sets whether this rigid decoration will damage other entities which are destroyable in a collision state.
        /// </summary>
        [EntityFieldSave()]
        public bool PassiveDamageEnabled
        {
            get
            {
                return m_enable_passive_damage;
            }
            set
            {
                m_enable_passive_damage = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum amount of passive damage to deal out.
        /// </summary>
        [EntityFieldSave()]
        public ushort PassiveDamage
        {
            get
            {
                return m_passive_damage;
            }
            set
            {
                m_passive_damage = value;
            }
        }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        public RigidDecoration(GameModule gm, Player p, ushort t)
            : base(gm, p, t)
        {
            // Every new decoration starts with the generic entity icon and an untinted white
            // colour.
            TexturePath = "Textures\\Objects\\icon_entity";
            this.DrawColor = Color.White;
        }

        #endregion CONSTRUCTORS

        #region INHERITED METHODS

        /// <summary>
        /// Initializes the Physics and Collision data for this object.
        /// </summary>
        protected override void InitializePhysicsAndCollision()
        {
            OrientationObject = new StaticEntityOrientation();
        }

        public override void Update(float elapsed)
        {
            if (PassiveDamageDelay > 0)
                PassiveDamageDelay -= elapsed;

            // Velocities come from how far the body moved since the previous mark: moving (3, 0)
            // over 0.5 seconds gives a linear velocity of (6, 0). Resetting the previous position
            // and rotation right after keeps each measurement to one frame. Network shadows skip
            // this.
            if (CollisionBody != null && AutoCalcVelocities)
            {
                if (!IsNetworkShadow)
                {
                    LinearVelocity = Vector2.Divide(CollisionBody.Position - CollisionBody.PreviousPosition, elapsed);
                    CollisionBody.SetPreviousPosition(CollisionBody.Position);

                    AngularVelocity = (CollisionBody.Rotation - CollisionBody.PreviousRotation) / elapsed;
                    CollisionBody.SetPreviousRotation(CollisionBody.Rotation);
                }
            }

            base.Update(elapsed);
        }

        protected virtual void OnCreateCollision()
        {
        }

        /// <summary>
        /// Readies a recycled decoration to take the next mission's collision vertices
        /// </summary>
        public override void ReCondition(Player p)
        {
            // Only references are dropped, not disposed, and a fresh static orientation replaces
            // the body, so the next CollisionVertices assignment finds no stored vertices.
            if (m_collision_vertices != null)
            {
                m_collision_vertices = null;
                CollisionBody = null;
                CollisionGeometry = null;
                InitializePhysicsAndCollision();
            }
            base.ReCondition(p);
        }

        /// <summary>
        /// Draws the Entity.
        /// </summary>
        public override void Draw()
        {
            // The position is passed through ToIntVector2 before drawing, with the origin at the
            // texture centre and layer depth 1.
            ParentModule.SpriteBatch.Draw(Texture,
                   SimulationPosition.ToIntVector2(),
                   null,
                   DrawColor,
                   Rotation,
                   Origin,
                   m_texture_scale,
                   Effects,
                   1);
        }

        protected override bool OnCollision(Geom g1, Geom g2, ContactList cList)
        {
            if (PassiveDamageEnabled && PassiveDamageDelay <= 0)
            {
                // Picks whichever of the two geometries is not this one.
                Geom g = (g1 == CollisionGeometry) ? g2 : g1;

                // Damage goes only to a non-shadow, destroyable entity that owns the other body.
                // The 0.5 second delay then blocks damage to every entity, so of two objects
                // touching at once only the first one handled is hit.
                if (g.Body.SourceEntity != null && !g.Body.SourceEntity.IsNetworkShadow && g.Body.SourceEntity.IsDestroyable)
                {
                    g.Body.SourceEntity.DamageModule.ApplyDamage(PassiveDamage, this);
                    PassiveDamageDelay = 0.5f;
                }
            }

            // The collision is reported as accepted in every case, whether or not damage was
            // applied.
            return true;
        }

        public override RectangleF CreateBoundsRectangleF()
        {
            // Without geometry the bounds are texture-sized with the texture centre at Position: a
            // 64 by 32 texture at (100, 100) gives a box whose top-left is (68, 84). This path
            // needs a loaded texture.
            if (CollisionGeometry == null)
                return new RectangleF(this.Position - Origin, new Vector2(Texture.Width, Texture.Height));
            else
                return base.CreateBoundsRectangleF();
        }

        #endregion INHERITED METHODS

        #region INTERFACE IMPLEMENTATIONS

        /// <summary>
        /// Refreshes graphics.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            // After the base refresh, the entity is implemented if it is not implemented yet.
            if (!IsImplemented)
                Implement();
        }

        #endregion INTERFACE IMPLEMENTATIONS
    }
}
