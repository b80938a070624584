/*
 * Describes a named particle effect with a lifetime and one emitter, and hands drawing setup and
 * per-frame updates, with the instance being updated, to that emitter.
 */
using PrireBex.Drawing.Sprites;
using PrireBex.Game;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Effects.Particles {
	public class ParticleEffect {

		private string _name;

		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		private ParticleEmitter _emitter;

		public ParticleEmitter Emitter {
			get { return _emitter; }
			set {
				_emitter = value;

				// The value must not be null, because it is dereferenced to give the emitter a
				// back-reference to this effect.
				_emitter.ParentEffect = this;
			}
		}

		// Life
			private float _life;

			public float Life {
				get { return _life; }
				set { _life = value; }
			}

		public ParticleEffect() {
		}

		public void InitializeDefaultValues() {
			Life = 0.5f;

			Emitter = new ParticleEmitter();
			Emitter.InitializeDefaultValues();
		}

		/// <summary>
		/// InitializeDrawing and Update both need Emitter to be set first, for example by
		/// InitializeDefaultValues.
		/// </summary>
		public void InitializeDrawing(DynamicSpriteSheet sheet) {
			Emitter.InitializeDrawing(sheet);
		}

		public void Update(float elapsed, ParticleEffectInstance instance) {
			Emitter.Update(elapsed, instance);
		}
	}
}
