using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using BattleHighLibrary.Stages;

namespace BattleHighSB
{
    /// <summary>
    /// The stage a match is fought on, built from one entry of the stage list: its background and
    /// animation layers come through contentImage and its song through contentAudio, so both are
    /// released when the match unloads those managers.
    /// </summary>
    public class BHStage : IDisposable
    {
        public BHStageParameters parameters;
        public Song song;

        private Texture2D background;
        private Texture2D[] layers;

        public BHStage(Game game, BHStageParameters parameters)
        {
            this.parameters = parameters;
            BHRoot root = (BHRoot)game;

            background = root.contentImage.Load<Texture2D>(parameters.BackgroundFile);
            layers = new Texture2D[parameters.AnimationFiles.Length];
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i] = root.contentImage.Load<Texture2D>(parameters.AnimationFiles[i]);
            }
            song = root.contentAudio.Load<Song>(parameters.SongFile);
        }

        /// <summary>
        /// Draws the background, then each layer over it, into the stage rectangle as the match
        /// camera sees it.
        /// </summary>
        public void DrawSelf(ref GameTime gameTime, ref SpriteBatch sb, ref Matrix camMatrix, ref Rectangle stageDrawRect)
        {
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camMatrix);
            sb.Draw(background, stageDrawRect, Color.White);
            foreach (Texture2D layer in layers)
            {
                sb.Draw(layer, stageDrawRect, Color.White);
            }
            sb.End();
        }

        public void Dispose()
        {
            background = null;
            layers = null;
            song = null;
        }
    }
}
