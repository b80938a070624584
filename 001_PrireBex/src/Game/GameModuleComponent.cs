using System;

namespace PrireBex.Game
{
    public abstract class GameModuleComponent : IDisposable
    {
        GameModule m_parent;

        public GameModule ParentModule
        {
            get { return m_parent; }
            private set { m_parent = value; }
        }
        public GameModuleComponent(GameModule module)
        {
            ParentModule = module;
        }
        public virtual void Update(float elapsed)
        {
            throw new NotImplementedException("Update(float elapsed) method not implemented!");
        }
        public virtual void Draw()
        {
            throw new NotImplementedException("Draw() method not implemented!");
        }
        // Could add IDisposable functionality - not needed, but one should not have to continuously dispose fields of type GameModuleComponent... IDisposable is easier
        public abstract void Dispose();
    }
}
