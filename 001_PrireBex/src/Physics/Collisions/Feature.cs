/*
 * Collision feature: a contact position, a normal and a distance, compared by exact equality of
 * all three.
 */
using System;

using Microsoft.Xna.Framework;

namespace PrireBex.Physics.Collisions {

	public struct Feature {
		public Vector2 Position;
		public Vector2 Normal;
		public float Distance;

		/// <summary>
		/// When only a position is given, the normal is zero and Distance is float.MaxValue.
		/// </summary>
		public Feature(Vector2 position) {
			Position = position;
			Normal = new Vector2(0, 0);
			Distance = float.MaxValue;
		}

		public Feature(Vector2 position, Vector2 normal, float distance) {
			Position = position;
			Normal = normal;
			Distance = distance;
		}

		public override int GetHashCode() {
			// The sum is truncated toward zero. For example, position (1.5, 2), normal (0, 1) and
			// distance 0.4 sum to 4.9 and hash to 4, and equal features always hash alike.
			return (int)(this.Normal.X + this.Normal.Y + this.Position.X + this.Position.Y + this.Distance);
		}

		public override bool Equals(object obj) {
			if (!(obj is Feature)) return false;

			return Equals((Feature)obj);
		}

		public bool Equals(Feature other) {
			return this.Normal == other.Normal && this.Position == other.Position && this.Distance == other.Distance;
		}

		public static bool operator ==(Feature first, Feature second) {
			return first.Equals(second);
		}

		public static bool operator !=(Feature first, Feature second) {
			return !first.Equals(second);
		}
	}
}
