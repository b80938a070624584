/*
 * Abstract camera base that keeps the module it belongs to, a screen clip rectangle, and a
 * transform matrix that only subclasses can set. The per-frame recalculation is left to
 * UpdateCamera.
 */
using PrireBex.Game;
using Microsoft.Xna.Framework;

namespace PrireBex.Drawing
{
    public abstract class Camera
    {
        private GameModule m_parent;
        private Matrix m_transform;
        
        public RectangleF ScreenClip = new RectangleF();
        
        public GameModule ParentModule
        {
            get
            {
                return m_parent;
            }

            private set
            {
                m_parent = value;
            }
        }

        public Matrix Transform
        {
            get
            {
                return m_transform;
            }
            protected set
            {
                m_transform = value;
            }
        }

        public Camera(GameModule gm)
        {
            ParentModule = gm;
        }

        /// <summary>
        /// Subclasses implement this to recompute Transform through its protected setter.
        /// </summary>
        public abstract void UpdateCamera();
    }
}
