/*
 * Turns a list of animations into one sprite sheet. Process walks the animations in order,
 * building each distinct image file through LoadImage only once and recording which image every
 * frame shows. Frame indices run 0, 1, 2 ... across all animations, so SpriteOrigins and
 * SpriteRectangles stay aligned by index. Pack then lays the images out, they are copied into one
 * Color bitmap that becomes the sheet's only mip level, and FindPalette scans that finished bitmap
 * last.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

using BattleHighLibrary.Animation;

namespace BattleHighPipeline
{
    /// <summary>
    /// Builds a BHSpriteSheet from an XML list of animations (imported with XmlImporter). Every
    /// distinct sprite image is built with the stock TextureProcessor (so alpha is premultiplied
    /// as for any texture), then all are packed in rows into one texture. Each frame of each
    /// animation gets its own sprite index, carrying the animation's origin.
    /// </summary>
    [ContentProcessor(DisplayName = "Sprite Sheet - BattleHigh")]
    public class BHSpriteSheetProcessor : ContentProcessor<BHAnimation[], BHSpriteSheetContent>
    {
        /// <summary>
        /// Gap in pixels to the right of and below each image; it counts in both the area estimate
        /// and the placement.
        /// </summary>
        const int Padding = 1;
        const int MaxPaletteColors = 256;

        public override BHSpriteSheetContent Process(BHAnimation[] input, ContentProcessorContext context)
        {
            // Sprite paths in the XML are resolved against the XML file's own folder.
            string folder = Path.GetDirectoryName(context.SourceIdentity.SourceFilename);
            var files = new List<string>();
            var images = new List<PixelBitmapContent<Color>>();
            var sheet = new BHSpriteSheetContent();
            var frameImages = new List<int>();

            // Loads each distinct image once and gives every frame an index.
            foreach (BHAnimation animation in input)
            {
                BHSprite[] sprites = animation.Sprites ?? new BHSprite[0];
                int[] frames = new int[sprites.Length];

                for (int i = 0; i < sprites.Length; i++)
                {
                    // Backslashes become forward slashes and the path is made absolute, so one
                    // file written two ways (for example "a\b.png" and "a/b.png") still matches in
                    // files and is built only once.
                    string file = Path.GetFullPath(Path.Combine(folder, sprites[i].FileName.Replace('\\', '/')));
                    int image = files.IndexOf(file);

                    if (image < 0)
                    {
                        image = files.Count;
                        files.Add(file);
                        images.Add(LoadImage(file, context));
                    }

                    // Example: an animation of 3 frames that follows one of 2 gets frame indices
                    // 2, 3 and 4. frameImages maps each of them to its image, and the same index
                    // is used for the origin here and for the rectangle later.
                    frames[i] = frameImages.Count;
                    frameImages.Add(image);
                    sheet.SpriteOrigins.Add(new Vector2(animation.OriginX, animation.OriginY));
                }

                // An animation whose name repeats replaces the earlier entry, but the earlier
                // frames keep their indices and origins.
                sheet.Animations[animation.Name] = frames;
            }

            Rectangle[] places = Pack(images, out int width, out int height);
            var packed = new PixelBitmapContent<Color>(width, height);

            for (int i = 0; i < images.Count; i++)
            {
                // The source is the whole image, since places[i] has the image's own size.
                BitmapContent.Copy(images[i], new Rectangle(0, 0, places[i].Width, places[i].Height), packed, places[i]);
            }

            // One rectangle per frame, in frame order, so frames that share an image share a
            // rectangle.
            foreach (int image in frameImages)
            {
                sheet.SpriteRectangles.Add(places[image]);
            }

            sheet.Texture.Mipmaps.Add(packed);
            sheet.Palette = FindPalette(packed);
            return sheet;
        }

        static PixelBitmapContent<Color> LoadImage(string file, ContentProcessorContext context)
        {
            var texture = context.BuildAndLoadAsset<TextureContent, TextureContent>(
                new ExternalReference<TextureContent>(file), new TextureImporter(), new TextureProcessor());

            // Converting first makes the cast below hold whatever format TextureProcessor
            // produced; only the first face's top mip level is used.
            texture.ConvertBitmapType(typeof(PixelBitmapContent<Color>));
            return (PixelBitmapContent<Color>)texture.Faces[0][0];
        }

        /// <summary>
        /// Places the images left to right in rows no wider than about the square root of their
        /// total area (or the widest image), with a pixel of space between them.
        /// </summary>
        static Rectangle[] Pack(List<PixelBitmapContent<Color>> images, out int width, out int height)
        {
            // Example: two 10x10 images give area 2 * 11 * 11 = 242 and rowWidth = max(10,
            // ceil(15.56)) = 16. The second image would end at 11 + 10 = 21 > 16, so it starts a
            // new row at y = 11, and the sheet is 10 wide and 21 high.
            int area = 0;
            int maxWidth = 1;

            foreach (var image in images)
            {
                area += (image.Width + Padding) * (image.Height + Padding);
                maxWidth = Math.Max(maxWidth, image.Width);
            }

            int rowWidth = Math.Max(maxWidth, (int)Math.Ceiling(Math.Sqrt(area)));
            var places = new Rectangle[images.Count];
            int x = 0;
            int y = 0;
            int rowHeight = 0;
            width = 1;

            for (int i = 0; i < images.Count; i++)
            {
                // The first image of a row is always placed, whatever its width.
                if (x > 0 && x + images[i].Width > rowWidth)
                {
                    x = 0;
                    y += rowHeight + Padding;
                    rowHeight = 0;
                }

                places[i] = new Rectangle(x, y, images[i].Width, images[i].Height);
                x += images[i].Width + Padding;
                rowHeight = Math.Max(rowHeight, images[i].Height);
                // Trailing padding does not count toward the width.
                width = Math.Max(width, x - Padding);
            }

            // With no images the bitmap is still 1x1, because width starts at 1 and height is at
            // least 1.
            height = Math.Max(1, y + rowHeight);
            return places;
        }

        static List<Color> FindPalette(PixelBitmapContent<Color> bitmap)
        {
            var palette = new List<Color>();
            var seen = new HashSet<Color>();

            // Keeps the first 256 distinct colours in row-major order and drops any later ones;
            // the outer check ends the scan once the palette is full.
            for (int y = 0; y < bitmap.Height && palette.Count < MaxPaletteColors; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color color = bitmap.GetPixel(x, y);

                    if (palette.Count < MaxPaletteColors && seen.Add(color))
                    {
                        palette.Add(color);
                    }
                }
            }

            return palette;
        }
    }
}
