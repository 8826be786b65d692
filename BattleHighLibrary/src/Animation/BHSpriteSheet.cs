using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace BattleHighLibrary.Animation
{
    /// <summary>
    /// Sprite sheet loaded by the content pipeline; the private fields are filled through
    /// ContentSerializer, and nothing here changes them afterwards.
    /// </summary>
    public class BHSpriteSheet
    {
        #region Data Members

        [ContentSerializer]
        private Texture2D texture;

        [ContentSerializer]
        private List<Rectangle> spriteRectangles;

        [ContentSerializer]
        private List<Vector2> spriteOrigins;

        [ContentSerializer]
        private List<Color> palette;

        /// <summary>
        /// The key is an animation name, and the value is the ordered sprite indices into
        /// spriteRectangles and spriteOrigins.
        /// </summary>
        [ContentSerializer]
        private Dictionary<String, int[]> animations;

        #endregion

        #region Properties

        /// <summary>
        /// A dictionary containing all the animations this sprite
        /// sheet is capable of. Animation strings form keys in the
        /// dictionary while their frames form the values
        /// </summary>
        [ContentSerializerIgnore]
        public Dictionary<String, int[]> Animations
        {
            // This returns the live dictionary, so callers can change its contents even though
            // there is no setter.
            get
            {
                return animations;
            }
        }

        //Read Only property so we can get to the texture, but not mess with it on the fly
        public Texture2D Texture
        {
            get
            {
                return texture;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Retrieves the source rectangle for the indicated sprite
        /// </summary>
        /// <param name="spriteIndex">The numeric index of the sprite to retrieve
        /// the source rectangle from</param>
        public Rectangle GetRectangle(int spriteIndex)
        {
            // The index is checked so an out-of-range index raises ArgumentOutOfRangeException
            // naming the parameter, instead of the list's own exception.
            if (spriteIndex < 0 || spriteIndex >= spriteRectangles.Count)
            {
                throw new ArgumentOutOfRangeException("spriteIndex");
            }

            return spriteRectangles[spriteIndex];
        }

        /// <summary>
        /// Retrieves the assigned drawing origin for a given sprite
        /// </summary>
        /// <param name="spriteIndex">The numeric index of the sprite to retrieve
        /// the drawing origin from</param>
        public Vector2 GetOrigin(int spriteIndex)
        {
            // Origins are checked against their own list count, so that list and spriteRectangles
            // are expected to have the same length.
            if (spriteIndex < 0 || spriteIndex >= spriteOrigins.Count)
            {
                throw new ArgumentOutOfRangeException("spriteIndex");
            }

            return spriteOrigins[spriteIndex];
        }

        //List of our values
        [ContentSerializerIgnore]
        public List<Color> SourcePalette
        {
            // This returns the live list, so edits by callers affect the sheet's palette.
            get
            {
                return palette;
            }
        }
        #endregion
    }
}
