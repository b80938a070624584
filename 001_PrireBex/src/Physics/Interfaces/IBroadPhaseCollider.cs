/*
 * Contract for a broad-phase collision stage: geoms are added, pending removals and disposals
 * processed, and updates raise an event for geom pairs.
 */
using PrireBex.Physics.Collisions;

namespace PrireBex.Physics.Interfaces
{
    public delegate bool BroadPhaseCollisionHandler(Geom geometry1, Geom geometry2);

    public interface IBroadPhaseCollider
    {
        void ProcessRemovedGeoms();

        void ProcessDisposedGeoms();

        void Add(Geom geom);

        void Update();

        event BroadPhaseCollisionHandler OnBroadPhaseCollision;
    }
}
