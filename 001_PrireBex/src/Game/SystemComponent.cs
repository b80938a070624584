using System;

namespace PrireBex.Game
{
    /// <summary>
    /// Defines an interface by which PrireBex uses internal communication between components, which
    /// is useful in creating access between managers, rather than a medial class trying to access multiple
    /// managers and their properties. This should also act as a base class for all entities, such that any
    /// newly created manager would utilize this interface.
    /// </summary>
    public abstract class SystemComponent : IDisposable
    {
        private IDreamscapeGame m_parent_game;

        public IDreamscapeGame ParentGame
        {
            get
            {
                return m_parent_game;
            }
            private set
            {
                m_parent_game = value;
            }
        }

        public SystemComponent(IDreamscapeGame pe)
        {
            ParentGame = pe;
        }

        public virtual void Update(float elapsed)
        {
            throw new System.NotImplementedException("Update(float elapsed) method not implemented!");
        }

        public virtual void Draw()
        {
            throw new System.NotImplementedException("Draw() method not implemented!");
        }

        public abstract void Dispose();
    }
}
