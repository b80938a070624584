/*
 * Content pipeline reader that fills a physics Body from serialized data, reusing the given
 * instance or creating a new one when none is passed.
 */
using PrireBex.Physics.Dynamics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Physics.Dynamics {

	public class BodyReader : ContentTypeReader<Body> {

		protected override Body Read(ContentReader input, Body existingInstance) {
			if (existingInstance == null) existingInstance = new Body();

			// Fields are read in a fixed order that must match the order the content writer stored
			// them in, or every later value is misread.
			existingInstance.Enabled = input.ReadBoolean();
			existingInstance.IgnoreGravity = input.ReadBoolean();
			existingInstance.IsStatic = input.ReadBoolean();
			existingInstance.LinearDragCoefficient = input.ReadSingle();
			existingInstance.linearVelocity = input.ReadVector2();
			existingInstance.Mass = input.ReadSingle();
			existingInstance.MomentOfInertia = input.ReadSingle();
			existingInstance.Position = input.ReadVector2();
			existingInstance.Rotation = input.ReadSingle();
			existingInstance.RotationalDragCoefficient = input.ReadSingle();

			return existingInstance;
		}
	}
}
