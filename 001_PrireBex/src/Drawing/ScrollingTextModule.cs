/*
 * Shows short text labels that drift under a constant acceleration and fade out, using a fixed
 * pool of items built in the constructor. PostText takes a free item from the queue and resets it,
 * and drops the text when the pool is empty. Update moves living items and returns each one to the
 * free queue on the update where it expires. Draw renders an optional background, an optional
 * shadow and the text, with alpha taken from DurationScale. Unless overlap is allowed, a new item
 * is pushed up or down, always the way it was first pushed, until it clears the living items it
 * touches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using PrireBex.Game;

namespace PrireBex.Drawing
{
	public class ScrollingTextModule : SystemComponent
	{
		public bool DrawShadow = true;

		public Vector2 ShadowOffset = Vector2.One;
		/// <summary>
		/// Only the RGB of the shadow is set here; its alpha comes from each item's fade.
		/// </summary>
		public Vector3 ShadowColor = Vector3.Zero;

		protected SpriteFont DefaultFont;
		/// <summary>
		/// Every pooled item lives in this array whether alive or not, while FreeTextItems holds
		/// only the items that can be reused.
		/// </summary>
		protected ScrollingTextItem[] TextItems;
		protected Queue<ScrollingTextItem> FreeTextItems;
		protected int ItemCount;

		private bool AllowOverlap;

		public ScrollingTextModule(IDreamscapeGame parent, SpriteFont defaultFont, int maxTextItems, bool allowOverlap)
			: base(parent)
		{
			AllowOverlap = allowOverlap;
			DefaultFont = defaultFont;
			FreeTextItems = new Queue<ScrollingTextItem>();
			TextItems = new ScrollingTextItem[maxTextItems];
			ItemCount = maxTextItems;

			for(int i = 0; i < maxTextItems; i++)
			{
				TextItems[i] = new ScrollingTextItem();
				// Every item starts free: Duration and LifeTime are both zero, so IsAlive is false
				// and Update and Draw skip them.
				FreeTextItems.Enqueue(TextItems[i]);
			}
		}

		public void PostText(string text, Color c, Vector2 position)
		{
			// Defaults are scale 1, a two-second life and a constant upward acceleration of 75
			// px/s², since negative Y points up on screen. Starting from rest, the text rises 0.5
			// × 75 × 2² = 150 px over its life.
			PostText(text, c, position, 1f, 2f, new Vector2(0, -75), null);
		}
		public void PostText(string text, Color c, Vector2 position, Texture2D background)
		{
			PostText(text, c, position, 1f, 2f, new Vector2(0, -75), background);
		}
		public void PostText(string text, Color c, Vector2 position, float scale)
		{
			PostText(text, c, position, scale, 2f, new Vector2(0, -75), null);
		}
		public void PostText(string text, Color c, Vector2 position, float scale, float life, Vector2 acceleration, Texture2D background = null)
		{
			ScrollingTextItem item;
			lock(FreeTextItems)
			{
				// When every item is alive, the new text is dropped without notice.
				if(FreeTextItems.Count > 0)
				{
					item = FreeTextItems.Dequeue();
					item.TextFont = DefaultFont;
					item.Text = text;
					item.TextColor = c;
					item.Position = position;
					// The origin is half the measured size, so Position marks the text's centre.
					// Bounds also uses it as the half-width and half-height.
					item.Origin = item.TextFont.MeasureString(text) * 0.5f;
					item.Scale = scale;
					item.Rotation = 0;
					item.Velocity = new Vector2(0, 0);
					item.Acceleration = acceleration;
					item.LifeTime = life;
					// A zero Duration with a positive life makes the item alive from this point
					// on.
					item.Duration = 0;
					item.BackgroundTexture = background;
					if(!AllowOverlap)
					{
						// Bounds must be rebuilt from the new position and origin before the
						// overlap test reads them.
						item.UpdateBounds();
						FixOverlap(item); // Let's try and avoid text overlapping
					}
					if(background != null)
					{
						// Centres the background on the same point as the text.
						item.BackgroundOrigin = new Vector2(background.Width * 0.5f, background.Height * 0.5f);
					}
				}
			}
		}
		private void FixOverlap(ScrollingTextItem item, int direction = 0)
		{
			for(int i = 0; i < TextItems.Length; i++)
			{
				if(TextItems[i].IsAlive == false || TextItems[i] == item) continue;
				if(item.Bounds.Intersects(TextItems[i].Bounds))
				{
					// Once pushed one way the item keeps going that way, so it cannot bounce
					// between two items whose gap is too small for it.
					if(direction > 0 || (direction == 0 && item.Position.Y >= TextItems[i].Position.Y))
					{
						// When the new item is level with or below the other, it is moved down
						// until its top sits 1 px below the other's bottom. With the other at Y
						// 100 and half-height 10, and the new item at Y 105 and half-height 10,
						// the offset is 110 - 95 = 15, giving Y 121 and a top of 111.
						float offset = (TextItems[i].Position.Y + TextItems[i].Origin.Y) - (item.Position.Y - item.Origin.Y);
						item.Position.Y = (item.Position.Y + offset + 1);
						direction = 1;
					}
					else
					{
						// When the new item is above the other, it is moved up until its bottom
						// sits 1 px above the other's top.
						float offset = (item.Position.Y + item.Origin.Y) - (TextItems[i].Position.Y - TextItems[i].Origin.Y);
						item.Position.Y = (item.Position.Y - offset - 1);
						direction = -1;
					}
					item.UpdateBounds();
					// Moving the item can create an overlap with an item the loop already passed,
					// so the whole scan runs again until nothing intersects.
					FixOverlap(item, direction);
				}
			}
		}

		public override void Update(float elapsed)
		{
			for(int i = 0; i < ItemCount; i++)
			{
				ScrollingTextItem item = TextItems[i];
				if(!item.IsAlive) continue;
				// Velocity is updated before position, so this frame's acceleration already
				// affects this frame's movement.
				item.Velocity.X += item.Acceleration.X * elapsed;
				item.Velocity.Y += item.Acceleration.Y * elapsed;

				item.Position.X += item.Velocity.X * elapsed;
				item.Position.Y += item.Velocity.Y * elapsed;
				item.Duration += elapsed;
				// Bounds are refreshed only when overlap is avoided, because only FixOverlap reads
				// them.
				if(!AllowOverlap) item.UpdateBounds();
				// Dead items are skipped at the top of the loop, so each item is queued once, on
				// the update where its Duration reaches LifeTime.
				if(!item.IsAlive) // If this item just stopped being alive, recycle it
				{
					FreeTextItems.Enqueue(item);
				}
			}
		}
		public override void Draw()
		{
			for(int i = 0; i < ItemCount; i++)
			{
				ScrollingTextItem item = TextItems[i];
				if(!item.IsAlive) continue;
				// Every layer fades with DurationScale as its alpha. The background is drawn
				// first, then the shadow, then the text on top.
				if(item.BackgroundTexture != null) ParentGame.SpriteBatch.Draw(item.BackgroundTexture, item.Position, null, new Color(new Vector4(1, 1, 1, item.DurationScale)), item.Rotation, item.BackgroundOrigin, item.Scale, SpriteEffects.None, 0);
				// The shadow uses the same origin, rotation and scale as the text, shifted only by
				// ShadowOffset.
				if(DrawShadow) ParentGame.SpriteBatch.DrawString(item.TextFont, item.Text, item.Position + ShadowOffset, new Color(new Vector4(ShadowColor, item.DurationScale)), item.Rotation, item.Origin, item.Scale, SpriteEffects.None, 0);
				ParentGame.SpriteBatch.DrawString(item.TextFont, item.Text, item.Position, new Color(new Vector4(item.TextColor.ToVector3(), item.DurationScale)), item.Rotation, item.Origin, item.Scale, SpriteEffects.None, 0);
			}
		}

		public void RecycleAllItems()
		{
			for(int i = 0; i < ItemCount; i++)
			{
				ScrollingTextItem item = TextItems[i];
				if(!item.IsAlive) continue;
				// Setting Duration to LifeTime makes the item dead, so Update skips it and will
				// not queue it a second time.
				item.Duration = item.LifeTime;
				FreeTextItems.Enqueue(item);
			}
		}

		public override void Dispose()
		{
			// Drops the pool and clears the text and font references in each item, so the module
			// cannot post or draw afterwards.
			FreeTextItems.Clear();
			FreeTextItems = null;
			for(int i = 0; i < ItemCount; i++)
			{
				TextItems[i].Dispose();
			}
			TextItems = null;
		}

		protected class ScrollingTextItem : IDisposable
		{
			public string Text;
			public SpriteFont TextFont;
			public Color TextColor;

			public Texture2D BackgroundTexture;
			public Vector2 BackgroundOrigin;

			public float Scale;
			public float Rotation;
			public Vector2 Origin;
			public Vector2 Position;
			public Vector2 Velocity;
			public Vector2 Acceleration;

			public float LifeTime;
			public float Duration;

			public bool IsAlive
			{
				// An item is alive only while Duration is strictly below LifeTime, so an item with
				// zero life is never alive.
				get { return Duration < LifeTime; }
			}
			public float DurationScale
			{
				// Stays fully opaque for the first 80% of the item's life, then fades linearly to
				// zero. With a life of 2 and a Duration of 1.8, it gives (1 - 0.9) × 5 = 0.5.
				get { return Math.Min((1f - (Duration / LifeTime)) * 5f, 1); }
			}

			public Rectangle Bounds = Rectangle.Empty;
			public void UpdateBounds()
			{
				// Bounds are axis-aligned and built from the unscaled origin, so they ignore Scale
				// and Rotation.
				Bounds.X = (int)(Position.X - Origin.X);
				Bounds.Y = (int)(Position.Y - Origin.Y);
				Bounds.Width = (int)(Origin.X * 2);
				Bounds.Height = (int)(Origin.Y * 2);
			}

			public void Dispose()
			{
				Text = null;
				TextFont = null;
			}
		}
	}
}
