/*
 * Keeps a list of physics controllers that raises the Added and Removed callbacks when items pass
 * through its own Add and Remove. It can also sweep out controllers marked disposed.
 */
using System.Collections.Generic;

namespace PrireBex.Physics.Controllers
{
    /// <summary>
    ///   Specialized list class for the Controller class.
    /// </summary>
    public class ControllerList : List<Controller>
    {
        public delegate void ContentsChangedEventHandler(Controller controller);

        public ContentsChangedEventHandler Added;
        public ContentsChangedEventHandler Removed;

        private List<Controller> _markedForRemovalList = new List<Controller>();

        /// <summary>
        /// Hides rather than overrides the base method, so adds made through a
        /// List&lt;Controller&gt; reference raise no callback.
        /// </summary>
        public new void Add(Controller controller)
        {
            base.Add(controller);

            if (Added != null)
            {
                Added(controller);
            }
        }

        public new void Remove(Controller controller)
        {
            base.Remove(controller);

            if (Removed != null)
            {
                Removed(controller);
            }
        }

        /// <summary>
        /// Collects disposed controllers first and removes them afterwards, because removing inside
        /// the index loop would shift later items and skip one. Removal goes through Remove, so
        /// Removed fires for each.
        /// </summary>
        public void RemoveDisposed()
        {
            for (int i = 0; i < Count; i++)
            {
                if (IsDisposed(this[i]))
                {
                    _markedForRemovalList.Add(this[i]);
                }
            }

            for (int i = 0; i < _markedForRemovalList.Count; i++)
            {
                Remove(_markedForRemovalList[i]);
            }

            _markedForRemovalList.Clear();
        }

        internal static bool IsDisposed(Controller controller)
        {
            return controller.IsDisposed;
        }
    }
}
