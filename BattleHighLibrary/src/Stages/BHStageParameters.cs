/*
 * Plain data for a stage: its name, bounds, background, song and animation file names, and a color
 * that defaults to gray.
 */
using Microsoft.Xna.Framework;

namespace BattleHighLibrary.Stages
{
    public class BHStageParameters
    {
        public string Name = "undefined";
        public Rectangle Bounds = new Rectangle();
        public string BackgroundFile = "undefined";
        public string SongFile = "undefined";
        public string[] AnimationFiles = new string[0];
        public Color Color = new Color(0xC0, 0xC0, 0xC0);
    }
}
