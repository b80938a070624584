/*
 * Stores level layout blocks in a fixed-depth tree of rectangles and draws them in three layers,
 * culled against a clip rectangle. The constructor builds the whole tree up front, splitting each
 * node into four quarters sub_div times. AddBlock then pushes each block down into a child when
 * one passes the IsContained test, and otherwise keeps it at the node that received it. The three
 * Draw methods walk the tree with the same clip rectangle and skip any node whose Bounds fail the
 * clipR test. Nodes is assigned only in the constructor, so the tree shape is fixed before any
 * block is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PrireBex.Game.Level.Layout
{
    public class LevelLayoutTreeNode
    {
        public Rectangle Bounds { get; private set; }

        private LevelLayoutTreeNode Parent;
        /// <summary>
        /// Null for a leaf (sub_div of 0); otherwise four children with corners at (X,Y), (X+w,Y),
        /// (X,Y+h) and (X+w,Y+h) of this node's Bounds.
        /// </summary>
        private LevelLayoutTreeNode[] Nodes;

        private List<LevelLayoutBlock> ForegroundBlocks;
        private List<LevelLayoutBlock> PlayfieldBlocks;
        private List<LevelLayoutBlock> BackgroundBlocks;

        public LevelLayoutTreeNode(int sub_div, LevelLayoutTreeNode parent, Rectangle bounds)
        {
            // Depth is capped at 5, which already gives 4^5 = 1024 leaves; a larger value throws
            // before any child is built.
            if (sub_div > 5)
                throw new Exception("Should it really be sub divided this many times!??");

            if (sub_div > 0)
            {
                // Integer halving drops an odd pixel: Bounds 101 wide gives two children 50 wide,
                // covering X to X+99, so the last column lies in no child's Bounds.
                int width = bounds.Width / 2,
                    height = bounds.Height / 2;
                this.Nodes = new LevelLayoutTreeNode[4];
                Nodes[0] = new LevelLayoutTreeNode(sub_div-1, this, new Rectangle(bounds.X, bounds.Y, width, height));
                Nodes[1] = new LevelLayoutTreeNode(sub_div-1, this, new Rectangle(bounds.X + width, bounds.Y, width, height));
                Nodes[2] = new LevelLayoutTreeNode(sub_div-1, this, new Rectangle(bounds.X, bounds.Y + height, width, height));
                Nodes[3] = new LevelLayoutTreeNode(sub_div-1, this, new Rectangle(bounds.X + width, bounds.Y + height, width, height));
            }

            this.Parent = parent;
            this.Bounds = bounds;
            this.ForegroundBlocks = new List<LevelLayoutBlock>();
            this.PlayfieldBlocks = new List<LevelLayoutBlock>();
            this.BackgroundBlocks = new List<LevelLayoutBlock>();
        }

        public void AddBlock(LevelLayoutBlock block)
        {
            if (Nodes != null)
            {
                for (int i = 0; i < Nodes.Length; i++)
                {
                    // Only the first child that passes the test takes the block; a block for which
                    // no child passes is stored at this node instead.
                    if (block.WorldBounds.IsContained(Nodes[i].Bounds))
                    {
                        Nodes[i].AddBlock(block);
                        return;
                    }
                }
            }

            // A block whose Order matches none of the three layers is not stored anywhere.
            if (block.Order == LevelLayoutBlock.BlockLocationType.Background)
                this.BackgroundBlocks.Add(block);
            else if (block.Order == LevelLayoutBlock.BlockLocationType.Foreground)
                this.ForegroundBlocks.Add(block);
            else if (block.Order == LevelLayoutBlock.BlockLocationType.Playfield)
                this.PlayfieldBlocks.Add(block);
        }

        /// <summary>
        /// Hands the same rect to CombineWith for every block in this node's three lists, then to
        /// each child, so the whole subtree is covered.
        /// </summary>
        public void GenerateOverallBounds(RectangleF rect)
        {
            for (int i = 0; i < BackgroundBlocks.Count; i++) rect.CombineWith(BackgroundBlocks[i].WorldBounds);
            for (int i = 0; i < ForegroundBlocks.Count; i++) rect.CombineWith(ForegroundBlocks[i].WorldBounds);
            for (int i = 0; i < PlayfieldBlocks.Count; i++) rect.CombineWith(PlayfieldBlocks[i].WorldBounds);
            if (Nodes != null)
                for (int i = 0; i < Nodes.Length; i++) Nodes[i].GenerateOverallBounds(rect);
        }

        public void DrawForeground(SpriteBatch sb, LevelResources resources, RectangleF clipR)
        {
            // A failed node test skips the whole subtree; blocks are still tested one by one
            // below, since a node's Bounds can reach well past the visible area.
            if (!clipR.Intersect(Bounds)) return;
            for (int i = 0; i < this.ForegroundBlocks.Count; i++)
            {
                var block = ForegroundBlocks[i];
                if (clipR.Intersect(block.WorldBounds))
                {
                    // Each block is drawn untinted at layer depth 0, with the texture of the
                    // sprite sheet its SourceSheet selects from resources.ActiveSpriteSheets.
                    sb.Draw(resources.ActiveSpriteSheets[block.SourceSheet].Texture, block.Position, block.SourceRectangle, Color.White,
                        block.Rotation, block.Origin, block.Scale, block.Effect, 0f);
                }
            }

            // Children are visited after this node's own blocks, so a node's blocks reach the
            // SpriteBatch before those of its descendants.
            if(Nodes != null)
                for(int i = 0; i < Nodes.Length; i++) Nodes[i].DrawForeground(sb, resources, clipR);
        }

        public void DrawPlayfield(SpriteBatch sb, LevelResources resources, RectangleF clipR)
        {
            if (!clipR.Intersect(Bounds)) return;
            for (int i = 0; i < this.PlayfieldBlocks.Count; i++)
            {
                var block = PlayfieldBlocks[i];
                if (clipR.Intersect(block.WorldBounds))
                {
                    sb.Draw(resources.ActiveSpriteSheets[block.SourceSheet].Texture, block.Position, block.SourceRectangle, Color.White,
                        block.Rotation, block.Origin, block.Scale, block.Effect, 0f);
                }
            }

            if (Nodes != null)
                for (int i = 0; i < Nodes.Length; i++) Nodes[i].DrawPlayfield(sb, resources, clipR);
        }

        public void DrawBackground(SpriteBatch sb, LevelResources resources, RectangleF clipR)
        {
            if (!clipR.Intersect(Bounds)) return;
            for (int i = 0; i < this.BackgroundBlocks.Count; i++)
            {
                var block = BackgroundBlocks[i];
                if (clipR.Intersect(block.WorldBounds))
                {
                    sb.Draw(resources.ActiveSpriteSheets[block.SourceSheet].Texture, block.Position, block.SourceRectangle, Color.White,
                        block.Rotation, block.Origin, block.Scale, block.Effect, 0f);
                }
            }

            if (Nodes != null)
                for (int i = 0; i < Nodes.Length; i++) Nodes[i].DrawBackground(sb, resources, clipR);
        }
    }
}
