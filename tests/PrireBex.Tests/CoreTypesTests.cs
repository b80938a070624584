/*
 * These tests call the engine's core value types and helpers directly. They pin down edge
 * behaviour that other engine code depends on: whether boundaries count as inside for RectangleF
 * and Circle, how rectangles combine, rotate and round, value equality and hashing, the half-open
 * ranges of DreamRandom, the averaging window of DreamRollingAverage, slot reuse in TaskScheduler,
 * and the keys of Curve2D. Every expected value is worked out from the literal inputs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PrireBex.Animation;
using PrireBex.Game;
using Xunit;

namespace PrireBex.Tests
{
    /// <summary>
    /// Rules of the engine's small core types that the rest of the engine rests on; none needs a game.
    /// </summary>
    public class CoreTypesTests
    {
        [Fact]
        public void RectangleFIntersectsWhenTouchingAndNeverANull()
        {
            var r = new RectangleF(0, 0, 10, 10);

            // The two rectangles meet only at the corner (10,10), and that still counts as
            // intersecting because edges are inclusive.
            Assert.True(r.Intersect(new RectangleF(10, 10, 5, 5)));
            // A gap of 0.5 between right edge 10 and left edge 10.5 means no intersection.
            Assert.False(r.Intersect(new RectangleF(10.5f, 0, 5, 5)));
            // Null gives false rather than throwing.
            Assert.False(r.Intersect((RectangleF)null));
            // The integer Rectangle overload spans x -5 to 0 and y 9 to 14, so it touches r along
            // its left edge at x 0.
            Assert.True(r.Intersect(new Rectangle(-5, 9, 5, 5)));
        }

        [Fact]
        public void RectangleFContainmentIncludesItsEdges()
        {
            var r = new RectangleF(0, 0, 10, 10);

            // The far corner (10,10) is inside, so both right and bottom edges are included.
            Assert.True(r.Contains(new Vector2(10, 10)));
            Assert.False(r.Contains(new Vector2(10.01f, 5)));
            Assert.True(r.Contains(new RectangleF(0, 0, 10, 10)));
            // IsContained asks whether r lies inside the argument; an identical rectangle counts.
            Assert.True(r.IsContained(new Rectangle(0, 0, 10, 10)));
            // Starting at x 1, the argument leaves r's left edge at 0 outside.
            Assert.False(r.IsContained(new Rectangle(1, 0, 10, 10)));
        }

        [Fact]
        public void RectangleFCombinesRotatesAndRoundsInPlace()
        {
            var r = new RectangleF(2, 2, 2, 2);
            // The union of x 2..4, y 2..4 with x -1..0, y 3..8 is x -1..4 and y 2..8, which is
            // width 5 and height 6.
            r.CombineWith(new RectangleF(-1, 3, 1, 5));
            Assert.Equal(new RectangleF(-1, 2, 5, 6), r);
            // Adding x 5..6, y 0..1 stretches the union to x -1..6 and y 0..8, which is 7 by 8.
            r.CombineWith(new Rectangle(5, 0, 1, 1));
            Assert.Equal(new RectangleF(-1, 0, 7, 8), r);

            var turned = new RectangleF(0, 0, 4, 2);
            // A quarter turn about the centre (2,1) turns the 4 by 2 box into a 2 by 4 box
            // spanning x 1..3 and y -1..3.
            turned.TransformToRotation(MathHelper.PiOver2);
            // Four decimal places of tolerance absorb float error from the trigonometry.
            Assert.Equal(1, turned.X, 4);
            Assert.Equal(-1, turned.Y, 4);
            Assert.Equal(2, turned.Width, 4);
            Assert.Equal(4, turned.Height, 4);

            // Rounding goes outward: the left and top edges are floored (0.5 to 0, -0.5 to -1) and
            // the right and bottom edges are ceiled (1.7 to 2, 1.6 to 2), giving width 2 and
            // height 3.
            Assert.Equal(new Rectangle(0, -1, 2, 3), new RectangleF(0.5f, -0.5f, 1.2f, 2.1f).Round());
        }

        [Fact]
        public void RectangleFAndCircleAreEqualByValueAsKeysAndUnequalToOtherTypes()
        {
            // Equals(object) returns false for null or for an object of another type, without
            // throwing.
            Assert.False(new RectangleF().Equals((object)"rect"));
            Assert.False(new RectangleF().Equals((object)null));
            Assert.False(new Circle().Equals((object)null));
            Assert.False(new Circle().Equals((object)new RectangleF()));
            Assert.False(new Circle(Vector2.Zero, 1) == null);

            // The hash code must agree with value equality for an equal, separately built value to
            // be found as a key.
            Assert.True(new HashSet<RectangleF> { new RectangleF(1, 2, 3, 4) }.Contains(new RectangleF(1, 2, 3, 4)));
            Assert.True(new HashSet<Circle> { new Circle(new Vector2(1, 2), 3) }.Contains(new Circle(new Vector2(1, 2), 3)));
        }

        [Fact]
        public void CircleContainsItsEdgeButTouchingCirclesDoNotIntersect()
        {
            var c = new Circle(Vector2.Zero, 5);

            // The point (3,4) is exactly 5 from the centre, so the boundary counts as contained.
            Assert.True(c.Contains(new Vector2(3, 4)));
            Assert.False(c.Contains(new Vector2(3, 4.1f)));
            // The radii 4 and 6 sum to exactly the distance 10, and touching circles do not
            // intersect.
            Assert.False(new Circle(Vector2.Zero, 4).Intersects(new Circle(new Vector2(10, 0), 6)));
            // At distance 9.9, less than the radius sum of 10, the circles overlap.
            Assert.True(new Circle(Vector2.Zero, 4).Intersects(new Circle(new Vector2(9.9f, 0), 6)));
        }

        [Fact]
        public void DreamRandomStaysInsideItsHalfOpenRanges()
        {
            bool sawMin = false, sawTop = false;
            // 2000 draws make it all but certain that both integer results appear.
            for (int i = 0; i < 2000; i++)
            {
                float f = DreamRandom.Float(2, 6);
                Assert.InRange(f, 2, 6);
                // The float range excludes its upper end.
                Assert.NotEqual(6, f);

                int n = DreamRandom.Integer(3, 5);
                // Integer(3, 5) excludes 5, so only 3 and 4 can come back.
                Assert.InRange(n, 3, 4);
                sawMin |= n == 3;
                sawTop |= n == 4;

                Assert.InRange(DreamRandom.Float(), 0, 1);
                Assert.InRange(DreamRandom.AngleInDegrees(), 0, 360);
                Assert.InRange(DreamRandom.AngleInRadians(), 0, MathHelper.TwoPi);
            }
            // Seeing both 3 and 4 shows the range is not shifted or narrowed.
            Assert.True(sawMin && sawTop);
        }

        [Fact]
        public void RollingAverageCountsOnlyFilledSamplesThenDropsTheOldest()
        {
            // The window holds three samples.
            var avg = new DreamRollingAverage(3);
            // With no samples the average is 0 rather than a division by zero.
            Assert.Equal(0, avg.AverageValue);

            avg.AddValue(2);
            avg.AddValue(4);
            // Only the two filled samples count: (2 + 4) / 2 = 3, not divided by 3.
            Assert.Equal(3, avg.AverageValue);

            avg.AddValue(6);
            avg.AddValue(8);
            // The fourth value pushes out the oldest, 2, leaving (4 + 6 + 8) / 3 = 6.
            Assert.Equal(6, avg.AverageValue);
        }

        [Fact]
        public void TaskThatCancelsItselfWhileRunningIsFreedOnlyOnce()
        {
            // A door's auto-close task runs CloseDoor, which cancels the same task ID.
            var scheduler = new TaskScheduler(2);
            uint id = 0;
            // The lambda captures id by reference, and the assignment finishes before Update runs
            // the task, so the task cancels its own ID.
            id = scheduler.ScheduleTask(0.5f, () => scheduler.CancelTask(id));
            // An elapsed time of 1.0 passes the 0.5 delay, so the task runs and cancels itself
            // during this update.
            scheduler.Update(1.0f, false);

            scheduler.ScheduleTask(1.0f, () => { });
            scheduler.ScheduleTask(1.0f, () => { });
            // The capacity is 2, so two tasks fit and a third throws; a slot freed twice would let
            // this third schedule through.
            Assert.Throws<Exception>(() => scheduler.ScheduleTask(1.0f, () => { }));
        }

        [Fact]
        public void Curve2DPassesThroughItsKeysAndClears()
        {
            // As the gophers' pop-up curves are made: out from a start point to a peak and back.
            var start = new Vector2(640, 570);
            var peak = new Vector2(640, 300);
            var curve = new Curve2D();
            curve.AddKey(0.0f, start);
            curve.AddKey(0.5f, peak);
            curve.AddKey(1.0f, start);
            // Smooth tangents give curved segments between keys, yet the curve still passes
            // through each key exactly.
            curve.ComputeTangents(CurveTangent.Smooth);

            Assert.Equal(start, curve.Evaluate(0f));
            Assert.Equal(peak, curve.Evaluate(0.5f));
            // At 0.25 the point lies between the start height 570 and the peak height 300.
            Assert.InRange(curve.Evaluate(0.25f).Y, 300, 570);
            Assert.Equal(start, curve.Evaluate(1f));

            curve.Clear();
            // After Clear, evaluation gives the zero vector.
            Assert.Equal(Vector2.Zero, curve.Evaluate(0.5f));
        }
    }
}
