/*
 * Pairs a Geom with a list of points as a line intersection result. Both are set once in the
 * constructor and exposed without setters, though the list is the caller's own object and can
 * still be modified.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PrireBex.Physics.Collisions
{
    public class LineIntersectInfo
    {
        private Geom _geom;
        public Geom Geom
        {
            get { return _geom; }
        }
        private List<Vector2> _points;
        public List<Vector2> Points
        {
            get { return _points; }
        }

        public LineIntersectInfo(Geom geom, List<Vector2> points)
        {
            _geom = geom;
            _points = points;
        }
    }
}
