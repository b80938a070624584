/*
 * Holds a level's layout blocks and draws them by layer: parallax, background, playfield and
 * foreground. Initialize must run first, because it resolves each block's source rectangle from
 * its sprite sheet, computes the block's bounds, runs any animation batch and can build a spatial
 * tree from the non-parallax blocks. When the tree is in use, background, playfield and foreground
 * drawing go through it. Otherwise every block in the list is tested against the clip rectangle.
 * Parallax blocks are always drawn from the list.
 */
using System.Collections.Generic;

using PrireBex.Game;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Game.Level.Layout {

	public class LevelLayout {

		//--- Members

		// LayoutBlocks
			public List<LevelLayoutBlock> LayoutBlocks;

		// LayoutSize
			[ContentSerializerIgnore]
			public Vector2 LayoutSize = Vector2.Zero;

		// UseLevelTree
			private bool UseLevelTree;

		// LevelTree
			private LevelLayoutTreeNode LevelTree;

		//--- Functions

		public LevelLayout() {
			LayoutBlocks = new List<LevelLayoutBlock>();
		}

		/// <summary>
		/// useTree decides whether drawing goes through the tree, and missionSize becomes the
		/// tree's root rectangle, truncated to whole units.
		/// </summary>
		public void Initialize(GameModule module, bool useTree, Vector2 missionSize, LevelResources resources) {
			UseLevelTree = useTree;

			LayoutSize.X = missionSize.X;
			LayoutSize.Y = missionSize.Y;

			// Calculate the source rectangle for each block, and execute any required animations
			for (int i = 0; i < LayoutBlocks.Count; i++) {
				// SourceSheet is an index into the resources' active sprite sheets, so
				// that sheet must already be present when this runs.
				LayoutBlocks[i].SourceRectangle = resources.ActiveSpriteSheets[LayoutBlocks[i].SourceSheet].SourceRectangle(LayoutBlocks[i].SourceImage);
				LayoutBlocks[i].CalculateBounds();

				if (LayoutBlocks[i].AnimationBatch != null) {
					LayoutBlocks[i].AnimationBatch.RegisterGameModule(module);
					LayoutBlocks[i].AnimationBatch.Execute(LayoutBlocks[i]);
				}
			}

			// Build the tree, make sure to exclude parallax blocks
			if (UseLevelTree) {
				LevelTree = new LevelLayoutTreeNode(4, null, new Rectangle(0, 0, (int)LayoutSize.X, (int)LayoutSize.Y));

				for (int i = 0; i < LayoutBlocks.Count; i++) {
					if (LayoutBlocks[i].Order == LevelLayoutBlock.BlockLocationType.Parallax) continue;

					LevelTree.AddBlock(LayoutBlocks[i]);
				}
			}
		}

		public void AddBlock(LevelLayoutBlock block) {
			// The tree is built once in Initialize, so a block added later would never be drawn
			// through it. In list mode, blocks added here do not get their source rectangle or
			// bounds computed.
			if (UseLevelTree) throw new System.Exception("Blocks should not be dynamically added when using a layout tree!");

			LayoutBlocks.Add(block);
		}

		public void DrawBackground(SpriteBatch sb, LevelResources resources, RectangleF clip, bool parallax, bool drawBackground) {
			RectangleF bgClip = new RectangleF(clip.X, clip.Y, clip.Width, clip.Height);
			LevelLayoutBlock block;

			// Parallax blocks are drawn first, before the background and playfield layers, and
			// when drawBackground is false those later layers are skipped entirely.
			for (int i = 0; i < LayoutBlocks.Count; i++) {
				block = LayoutBlocks[i];

				if (block.Order != LevelLayoutBlock.BlockLocationType.Parallax) continue;

				// bgClip is reset to the unshifted clip for each block, because the parallax shift
				// below differs from block to block.
				bgClip.X = clip.X;
				bgClip.Y = clip.Y;

				// Calculate background block's position with parallax offset
				Vector2 position = block.Position;
				Vector2 parallaxOffset = Vector2.Zero;

				if (parallax) {
					// Example: a clip.X of 100 with a ParallaxStrength.X of 0.5 gives an offset of
					// 50, so the block is tested against a clip starting at 150 and drawn at its
					// position minus 50.
					parallaxOffset.X = clip.X * block.ParallaxStrength.X;
					parallaxOffset.Y = clip.Y * block.ParallaxStrength.Y;

					bgClip.X += parallaxOffset.X;
					bgClip.Y += parallaxOffset.Y;
				}

				if (bgClip.Intersect(block.WorldBounds)) {
					if (parallax) {
						position.X -= parallaxOffset.X;
						position.Y -= parallaxOffset.Y;
					}

					sb.Draw(
						resources.ActiveSpriteSheets[block.SourceSheet].Texture,
						position,
						block.SourceRectangle,
						Color.White,
						block.Rotation,
						block.Origin,
						block.Scale,
						block.Effect,
						0.0f);
				}
			}

			// Non-parallax %BACKGROUND% blocks
			if (drawBackground) {
				// If method is quadtree, go straight to that
				if (UseLevelTree) LevelTree.DrawBackground(sb, resources, clip);
				else {
					for (int i = 0; i < LayoutBlocks.Count; i++) {
						block = LayoutBlocks[i];

						if (block.Order != LevelLayoutBlock.BlockLocationType.Background) continue;

						if (clip.Intersect(block.WorldBounds)) {
							// Draw all the background stuff
							sb.Draw(
								resources.ActiveSpriteSheets[block.SourceSheet].Texture,
								block.Position,
								block.SourceRectangle,
								Color.White,
								block.Rotation,
								block.Origin,
								block.Scale,
								block.Effect,
								0.0f);
						}
					}
				}

				// PLAYFIELD stuff...
				if (UseLevelTree) LevelTree.DrawPlayfield(sb, resources, clip);
				else {
					for (int i = 0; i < LayoutBlocks.Count; i++) {
						block = LayoutBlocks[i];

						if (block.Order != LevelLayoutBlock.BlockLocationType.Playfield) continue;

						if (clip.Intersect(block.WorldBounds)) {
							// Draw all the level stuff
							sb.Draw(
								resources.ActiveSpriteSheets[block.SourceSheet].Texture,
								block.Position,
								block.SourceRectangle,
								Color.White,
								block.Rotation,
								block.Origin,
								block.Scale,
								block.Effect,
								0.0f);
						}
					}
				}
			}
		}

		public void DrawForeground(SpriteBatch sb, LevelResources resources, RectangleF clip) {
			// Foreground drawing is kept apart from DrawBackground, so callers can draw other
			// content between the two calls.
			if (UseLevelTree) LevelTree.DrawForeground(sb, resources, clip);
			else {
				for (int i = 0; i < LayoutBlocks.Count; i++) {
					LevelLayoutBlock block = LayoutBlocks[i];

					if (block.Order != LevelLayoutBlock.BlockLocationType.Foreground) continue;

					if (clip.Intersect(block.WorldBounds)) {
						sb.Draw(
							resources.ActiveSpriteSheets[block.SourceSheet].Texture,
							block.Position,
							block.SourceRectangle,
							Color.White,
							block.Rotation,
							block.Origin,
							block.Scale,
							block.Effect,
							0.0f);
					}
				}
			}
		}
	}
}
