/*
 * Holds the bodies and geometries of a game module's physics world. Removal is deferred: Remove
 * marks a geometry removed at once and puts the item on a remove list, and the remove lists are
 * emptied out of BodyList and GeomList before anything is added and whenever those lists are read.
 * Nothing in the code steps the simulator: it only keeps its bodies and geometry.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PrireBex.Physics.Collisions;
using PrireBex.Physics.Dynamics;

namespace PrireBex.Physics
{
    public class PhysicsSimulator : IDisposable
    {
        public Vector2 Gravity;
        public bool Enabled = true;

        /// <summary>
        /// Turns on the timing figures below. Nothing steps this simulator, so they stay 0.
        /// </summary>
        public bool EnableDiagnostics;
        public float broadPhaseCollisionTime;
        public float narrowPhaseCollisionTime;
        public float updatePositionsTime;

        public List<Body> bodyRemoveList = new List<Body>();
        public List<Geom> geomRemoveList = new List<Geom>();

        private List<Body> bodyList = new List<Body>();
        private List<Geom> geomList = new List<Geom>();

        /// <summary>
        /// Creates a simulator without gravity.
        /// </summary>
        public PhysicsSimulator()
            : this(Vector2.Zero)
        {
        }

        public PhysicsSimulator(Vector2 gravity)
        {
            Gravity = gravity;
        }

        public List<Body> BodyList
        {
            get
            {
                ProcessRemovedItems();
                return bodyList;
            }
        }

        public List<Geom> GeomList
        {
            get
            {
                ProcessRemovedItems();
                return geomList;
            }
        }

        public void Add(Body body)
        {
            ProcessRemovedItems();
            if (!bodyList.Contains(body))
                bodyList.Add(body);
        }

        public void Add(Geom geom)
        {
            ProcessRemovedItems();
            if (!geomList.Contains(geom))
                geomList.Add(geom);
            geom.isRemoved = false;
        }

        public void Remove(Body body)
        {
            if (!bodyRemoveList.Contains(body))
                bodyRemoveList.Add(body);
        }

        public void Remove(Geom geom)
        {
            if (!geomRemoveList.Contains(geom))
                geomRemoveList.Add(geom);
            geom.isRemoved = true;
        }

        private void ProcessRemovedItems()
        {
            for (int i = 0; i < bodyRemoveList.Count; i++)
                bodyList.Remove(bodyRemoveList[i]);
            for (int i = 0; i < geomRemoveList.Count; i++)
                geomList.Remove(geomRemoveList[i]);
            bodyRemoveList.Clear();
            geomRemoveList.Clear();
        }

        public void Dispose()
        {
            for (int i = 0; i < geomList.Count; i++)
                geomList[i].isRemoved = true;
            bodyList.Clear();
            geomList.Clear();
            bodyRemoveList.Clear();
            geomRemoveList.Clear();
        }
    }
}
