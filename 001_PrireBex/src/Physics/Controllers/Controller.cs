/*
 * Abstract base class for physics controllers: subclasses provide Validate and Update, and it adds
 * an Enabled flag, a free Tag, and the standard dispose pattern.
 */
using System;

namespace PrireBex.Physics.Controllers
{
    public abstract class Controller : IDisposable
    {
        public bool IsDisposed;
        public Boolean Enabled = true;
        object tag;
        public object Tag { get { return tag; } set { tag = value; } }

        public abstract void Validate();
        public abstract void Update(float dt);


        /// <summary>
        /// Subclasses override this to release resources; IsDisposed becomes true even when this is
        /// called again after disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    // nothing to do here
                }
            }
            IsDisposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
