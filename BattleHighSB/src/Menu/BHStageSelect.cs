/*
 * Runs the stage picker that sits between character select and a match. Stage thumbnails sit on a
 * rotating ellipse. Left and right presses step a shared menu list and a goal angle, and the drawn
 * angle eases toward that goal on every Update. Confirming copies the list's current choice into
 * the static chosenIndex, and the same Update then swaps this screen for a BHPreMatchLoader
 * carrying both fighters' data. Backing out swaps to BHCharSelect instead, and either swap removes
 * and disposes this component along with the one or two BHInput readers it created.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BattleHighLibrary;
using BattleHighLibrary.Stages;
using BattleHighSB.Characters;


namespace BattleHighSB.Menu
{
    public class BHStageSelect : DrawableGameComponent
    {
        #region Constants
        public const int STAGE_CAR =10, STAGE_GYM=11, STAGE_CAFETERIA = 12;
        #endregion

        //Variables
        public static int chosenIndex = -1;
        private BHModeType modeType;
        private BHFighterData p1;
        private BHFighterData p2;
        /// <summary>
        /// Angular step between neighbouring thumbnails; nine slots at 40 degrees make exactly one
        /// full turn, so the ring closes evenly.
        /// </summary>
        private readonly float angleMargin = MathHelper.ToRadians(40.0f);
        /// <summary>
        /// Draw uses currentAngle, while goalAngle jumps a whole step per press and currentAngle
        /// chases it.
        /// </summary>
        private float currentAngle;
        private float goalAngle;
        private BHMenuList stageList;

        //Menus
        //The oh so difficult circular menus
        
        #region Circular Menus


        private Vector2 curDrawPos = Vector2.Zero;
        private float curDrawScale = 1.0f;
        private Rectangle curDrawRect = new Rectangle(0, 0, 425, 260);
        /// <summary>
        /// Centre of one 425x260 thumbnail cell, so each thumbnail scales about its middle.
        /// </summary>
        private Vector2 origin = new Vector2(212.5f, 130.0f);
        
        /// <summary>
        /// Sheet cell for each ring slot i; Draw reads cell v as column v % 4 and row v / 4, so the
        /// sheet is four cells wide.
        /// </summary>
        private int[] DrawRectX = { 2, 1, 0, 8, 7, 6, 5, 4, 3 };

        #endregion
        
        //Textures
        public static Texture2D StageThumbs;

        //Parameters
        public static BHStageParameters[] Stages;


        //Input
        private BHInput[] inputs = new BHInput[2];

        public BHStageSelect(Game game, BHModeType modeType, BHFighterData playerOne, BHFighterData playerTwo)
            : base(game)
        {
            this.modeType = modeType;

            // Reset because the field is static and would still hold the last pick; any value
            // above -1 makes Update leave this screen at once.
            chosenIndex = -1;
            
            p1 = playerOne;
            p2 = playerTwo;

            inputs[0] = new BHInput(game, BHRoot.ControllingPlayer);

            // A second reader exists only for a distinct sub player; otherwise inputs[1] stays
            // null, and both Update and Dispose skip it.
            if(BHRoot.SubPlayer != BHRoot.ControllingPlayer)
            {
                inputs[1] = new BHInput(game, BHRoot.SubPlayer);
            }

            // One row of nine entries, matching the nine slots of DrawRectX; Draw loops over the
            // list's columns and indexes DrawRectX, so the row must not grow past nine.
            int[][] stageRows = {
                                    new int[]{0,9,8,1,6,5,4,7,STAGE_CAR}
                                };
            
            stageList = new BHMenuList(stageRows, true);
           
            // Only an even slot count shifts the ring by half a step; with nine slots, both angles
            // start at zero.
            if (DrawRectX.Length % 2 == 0)
            {
                this.currentAngle += angleMargin * 0.5f;
                this.goalAngle = this.currentAngle;
            }
            
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // While the system guide is open, input is ignored and the ring stops easing.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            foreach (BHInput input in inputs)
            {
                if (input != null)
                {
                    input.Update(gameTime);

                    if (BHOptionsMenu.checkLeftPress(input))
                    {
                        stageList.moveLeft();

                        // Only the goal moves here; the visible rotation follows through the
                        // easing after the input loop.
                        goalAngle -= angleMargin;

                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, 1, .1f, -1f);
                    }

                    if (BHOptionsMenu.checkRightPress(input))
                    {
                        stageList.moveRight();

                        goalAngle += angleMargin;

                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, 1, -.1f, 1f);
                    }

                    
                    if (input.CheckGamePadPress(Buttons.A))
                    {
                        // In trial mode the choices 6, 5, 4 and 1 are refused with a buzz and a
                        // demo reminder. The return skips the rest of this Update, including the
                        // other reader and the easing.
                        if (Guide.IsTrialMode)
                        {
                            if (stageList.CurrentChoice == 6 || 
                                stageList.CurrentChoice == 5 ||
                                stageList.CurrentChoice == 4 ||
                                stageList.CurrentChoice == 1)
                            {
                                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Buzz, BHSaveLoad.GameData.SFXVol / 100.0f, 0, 0);
                                    new BHDemoReminder(Game, new Vector2(BHRoot.RECT_GAME_WINDOW.Width / 2.0f - BHDemoReminder.DemoTexture.Width / 2.0f, 0), 
                                                              new Vector2(BHRoot.RECT_GAME_WINDOW.Width / 2.0f - BHDemoReminder.DemoTexture.Width / 2.0f, 200.0f), 
                                                              5.25f);
                                return;
                            }
                        }

                        // Setting this is the only commit step; the screen change happens after
                        // the input loop.
                        chosenIndex = stageList.CurrentChoice;
                        
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol / 100.0f, 0, 0);
                    }

                    if (input.CheckGamePadPress(Buttons.B) || input.CheckGamePadPress(Buttons.Back))
                    {
                        Game.Components.Remove(this);
                        BHCharSelect charSelect = new BHCharSelect(Game, modeType, false);
                        Game.Components.Add(charSelect);
                        this.Dispose();
                        // The disposed inputs are read no more, and no match follows.
                        return;
                    }
                }
            }

            // Exponential easing: each Update closes a tenth of the remaining gap. From 0 toward a
            // goal of 40 degrees, the angle reads 4, then 7.6, then 10.84 degrees.
            this.currentAngle = this.currentAngle * .9f + this.goalAngle * .1f;

            if (chosenIndex > -1)
            {
                // Hands the fighter data given to the constructor on to the pre-match loader, then
                // drops this screen.
                Game.Components.Remove(this);
                BHPreMatchLoader preMatch = new BHPreMatchLoader(Game, modeType, p1, p2, false);
                Game.Components.Add(preMatch);
                this.Dispose();
            }

            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            foreach (BHInput input in inputs)
            {
                if (input != null)
                    input.Dispose();
            }

            base.Dispose(disposing);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

            Game.GraphicsDevice.Clear(Color.DarkRed);

            // BackToFront sorting lets the depths below decide overlap: background at 1.0, ink
            // just in front of it, thumbnails by their height on screen, and text at 0.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);

            spriteBatch.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, 1.0f);

            spriteBatch.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, null, Color.White, 0, Vector2.Zero, SpriteEffects.None, .999f);

            for (int i = 0; i < stageList.Cols; i++)
            {
                // Places slot i on an ellipse 300 wide and 75 tall around x 580 and the title-safe
                // centre height, i steps ahead of the current angle.
                this.curDrawPos.X = (float)Math.Cos(this.currentAngle + (i * angleMargin)) * 300.0f + 580.0f;
                this.curDrawPos.Y = (float)Math.Sin(this.currentAngle + (i * angleMargin)) * 75.0f + BHRoot.RECT_TITLE_SAFE.Center.Y;

                // Picks the sheet cell: DrawRectX[3] is 8, which gives column 0 and row 2, so the
                // source rectangle starts at (0, 520).
                this.curDrawRect.X = (this.DrawRectX[i] % 4) * 425;
                this.curDrawRect.Y = (int)Math.Floor(this.DrawRectX[i] / 4.0f) * 260;
                
                // Lower thumbnails count as nearer. At the bottom of the ellipse the depth is 0
                // and the scale is 75 * 0.005 + 0.625 = 1.0. At the top the scale falls to 0.25
                // and the depth rises.
                float curDrawDepth = 1 - (this.curDrawPos.Y / (BHRoot.RECT_TITLE_SAFE.Center.Y + 75.0f));
                this.curDrawScale = (this.curDrawPos.Y - BHRoot.RECT_TITLE_SAFE.Center.Y) * .005f + .625f;
                // In trial mode, slots past index 3 are tinted black.
                Color drawColor = Guide.IsTrialMode && i > 3 ? Color.Black : Color.White;
                spriteBatch.Draw(StageThumbs, this.curDrawPos, this.curDrawRect, drawColor, 0, this.origin, this.curDrawScale, SpriteEffects.None, curDrawDepth);
            }
            
            // The current choice also indexes the static Stages array for the name, which is
            // centred by half its measured size.
            spriteBatch.DrawString(BHRoot.fontLarge, Stages[stageList.CurrentChoice].Name,
                                   new Vector2(BHRoot.RECT_TITLE_SAFE.Center.X, 160), Color.White, 0,
                                   BHRoot.fontLarge.MeasureString(Stages[stageList.CurrentChoice].Name) * 0.5f, 1, SpriteEffects.None, 0);

            spriteBatch.Draw(BHMainMenu.selections, new Vector2(BHRoot.RECT_GAME_WINDOW.Width / 2.0f, 50), BHMainMenu.ModesRects[7], Color.White,
                             0, new Vector2(BHMainMenu.selections.Width * 0.5f, 0), 1, SpriteEffects.None, 0);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
