/*
 * Builds a DynamicSpriteSheet from XML that names its image, the sprites' source rectangles and the
 * indices of the sprites looked up by name. DynamicSpriteSheetReader reads the image as an embedded
 * Texture2D, so the processor builds it from the image file into the sheet.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using PrireBex.Drawing.Sprites;

namespace PrireBex.ContentPipeline
{
    /// <summary>
    /// The XML source of a sprite sheet.
    /// </summary>
    public class DynamicSpriteSheetContent
    {
        /// <summary>The image file, relative to the XML file.</summary>
        public string Texture;

        /// <summary>The sprites' source rectangles; a sprite's index is its place here.</summary>
        public Rectangle[] Rectangles;

        /// <summary>Sprite name to index.</summary>
        public Dictionary<string, int> Names;

        /// <summary>The image built by DynamicSpriteSheetProcessor.</summary>
        [ContentSerializerIgnore]
        public TextureContent TextureContent;
    }

    [ContentProcessor(DisplayName = "DynamicSpriteSheet - PrireBex")]
    public class DynamicSpriteSheetProcessor : ContentProcessor<DynamicSpriteSheetContent, DynamicSpriteSheetContent>
    {
        public override DynamicSpriteSheetContent Process(DynamicSpriteSheetContent input, ContentProcessorContext context)
        {
            string image = Path.Combine(Path.GetDirectoryName(context.SourceIdentity.SourceFilename), input.Texture);
            input.TextureContent = context.BuildAndLoadAsset<TextureContent, TextureContent>(
                new ExternalReference<TextureContent>(image), new TextureImporter(),
                // Plain alpha, as the XNA 3.1 blend modes the engine draws with expect.
                new TextureProcessor { PremultiplyAlpha = false });
            return input;
        }
    }

    [ContentTypeWriter]
    public class DynamicSpriteSheetWriter : EngineWriter<DynamicSpriteSheetContent, DynamicSpriteSheetReader>
    {
        protected override void Write(ContentWriter output, DynamicSpriteSheetContent value)
        {
            output.WriteObject(value.TextureContent);
            output.WriteObject(value.Rectangles);
            output.WriteObject(value.Names);
        }
    }
}
