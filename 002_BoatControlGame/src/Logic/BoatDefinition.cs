using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using PrireBex;
using PrireBex.Drawing.Sprites;
using System.Linq;

namespace BoatControl.Game.Logic
{
    class BoatDefinition
    {
        #region Properties

        //Maximum travel speed in pixels per update
        public float Speed { get; private set; }

        //Distance that this boat should be from a waypoint before it moves onto the next one
        public float WaypointDistance { get; private set; }

        //Reference to the port this boat wants to reach
        public Port Port { get; private set; }

        //The sprite sheet containing the boat graphic and color masks
        public DynamicSpriteSheet BoatSheet { get; private set; }

        //The sprite sheet for the boats corresponding selector graphic
        public DynamicSpriteSheet SelectorSheet { get; private set; }

        //The sound played when a boat spawns
        public SoundEffect SpawnSound { get; private set; }

        //Path to the XML file for this boat's wake particle
        public string WakeParticlePath { get; private set; }

        public Vector2 BoatOrigin { get; private set; }

        //Origin coordinates for the selection graphic
        public Vector2 SelectorOrigin { get; private set; }

        //Radius of a boat for selection
        public float SelectionRadius { get; private set; }

        //Size of the collision boundary
        public Point CollisionSize { get; private set; }

        //Per-pixel collision data
        public bool[] CollisionData;

        //Radius a boat uses for collisions with other boats
        public float CollisionRadius { get; private set; }


        #endregion

        #region Initialization

        public BoatDefinition(DynamicSpriteSheet boat_texture, Vector2 boatOrigin, DynamicSpriteSheet selector, Vector2 selectorOrigin, float speed, Port port, float collisionRadius, float selectionRadius, SoundEffect spawnSound, string wakeParticlePath)
        {
            BoatSheet = boat_texture;
            BoatOrigin = boatOrigin;

            SelectorSheet = selector;
            SelectorOrigin = selectorOrigin;

            //Read in per-pixel collision data
            ReadCollisionData();

            //Setup misc. members
            CollisionRadius = collisionRadius;
            Speed = speed;
            Port = port;
            SelectionRadius = selectionRadius;
            SpawnSound = spawnSound;
            WakeParticlePath = wakeParticlePath;
        }

        private void ReadCollisionData()
        {
            //Attempt to find the collision graphic
            Rectangle source = BoatSheet.SourceRectangle("collision");

            //Initialize the per-pixel data arrays
            CollisionData = new bool[source.Width * source.Height];
            CollisionSize = new Point(source.Width, source.Height);

            //Fetch the graphics data
            Color[] data = new Color[source.Width * source.Height];
            BoatSheet.Texture.GetData<Color>(0, source, data, 0, data.Length);

            //Store the relevant pixel data in the boolean arrays
            for (int i = 0; i < data.Length; ++i)
            {
                if (data[i].A > 0)
                    CollisionData[i] = true;
            }
        }

        #endregion


    }
}
