using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

namespace BattleHighPipeline
{
    /// <summary>
    /// Build-time form of BHSpriteSheet. The fields match the runtime type's [ContentSerializer]
    /// fields in order and type, so the default reflective writer writes what the runtime
    /// reflective reader reads back into BHSpriteSheet.
    /// </summary>
    [ContentSerializerRuntimeType("BattleHighLibrary.Animation.BHSpriteSheet, BattleHighLibrary")]
    public class BHSpriteSheetContent
    {
        [ContentSerializer]
        public Texture2DContent Texture = new Texture2DContent();

        [ContentSerializer]
        public List<Rectangle> SpriteRectangles = new List<Rectangle>();

        [ContentSerializer]
        public List<Vector2> SpriteOrigins = new List<Vector2>();

        [ContentSerializer]
        public List<Color> Palette = new List<Color>();

        [ContentSerializer]
        public Dictionary<String, int[]> Animations = new Dictionary<String, int[]>();
    }
}
