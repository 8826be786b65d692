/*
 * Shows the three mini-game modes as icons in one row and passes the chosen mode on to
 * BHCharSelect. Bash Ball needs a level first: the first confirm opens an eight-row level list
 * over the screen, and the next confirm stores the level in the static BHMatchBalls.level and
 * moves on. Left and right move across the modes while the list is closed; up and down move
 * through the levels while it is open. B or Back returns to the main menu from either state.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using BattleHighSB.Characters;

namespace BattleHighSB.Menu
{
    /// <summary>
    /// BHMiniGameSelect
    /// 
    /// Allows a player to choose which kind of Mini Game to play
    /// </summary>
    public class BHMiniGameSelect : DrawableGameComponent
    {
        /// <summary>
        /// Static sheet holding the three mode icons side by side, each 320 by 184.
        /// </summary>
        public static Texture2D icons;
        BHInput input;
        BHMenuList _menuList, _ballList;
        /// <summary>
        /// True once Bash Ball has been confirmed without a level; it switches input to the level
        /// list and makes Draw show it.
        /// </summary>
        bool _showBallLevels;
        
        //Constructor
        public BHMiniGameSelect(Game game)
            : base(game)
        {
            // -1 means no level chosen yet; MakeSelection opens the level list while the level is
            // below zero.
            BHMatchBalls.level = -1;
            input = new BHInput(game, BHRoot.ControllingPlayer);
            // One row of three cells, so only left and right move the cursor. The values are
            // BHModeType codes, read back by MakeSelection and DrawMiniGameDesc.
            var modeChoices = new int[1][] {
                new int[3] {(int)BHModeType.ExCar, (int)BHModeType.ExVolley, (int)BHModeType.ExBall}
            };

            // Eight one-cell rows holding levels 0 to 7, which match BALL_LEVEL_NAMES and
            // BallGameScores in Draw.
            var ballChoices = new int[8][] {
                new int[1] {0},
                new int[1] {1},
                new int[1] {2},
                new int[1] {3},
                new int[1] {4},
                new int[1] {5},
                new int[1] {6},
                new int[1] {7},
            };
            _ballList = new BHMenuList(ballChoices, true);
            _menuList = new BHMenuList(modeChoices, true);
            // When the save data has no car scores, InitExtraScore runs before Draw reads any
            // score table.
            if (BHSaveLoad.GameData.CarGameScores == null)
            {
                BHSaveLoad.InitExtraScore();
            }
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }
            input.Update(gameTime);
            if(_showBallLevels == false)
            {
                if (input.CheckGamePadPress(Buttons.DPadLeft) ||
                    input.CheckGamePadPress(Buttons.LeftThumbstickLeft)
                    )
                {
                    _menuList.moveLeft();
                    // The click volume is the SFX setting as a 0 to 1 fraction, so 80 gives 0.8;
                    // the last two arguments differ with the direction of the move.
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100F, 0, -1);
                }
                else if(
                    input.CheckGamePadPress(Buttons.DPadRight) ||
                    input.CheckGamePadPress(Buttons.LeftThumbstickRight)
                    )
                {
                    _menuList.moveRight();
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100F, 0, 1);
                }
            }
            else
            {
                if (input.CheckGamePadPress(Buttons.DPadUp) ||
                    input.CheckGamePadPress(Buttons.LeftThumbstickUp)
                    )
                {
                    _ballList.moveUp();
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100F, -.1f, 0);
                }
                else if (
                    input.CheckGamePadPress(Buttons.DPadDown) ||
                    input.CheckGamePadPress(Buttons.LeftThumbstickDown)
                    )
                {
                    _ballList.moveDown();
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100F, .1f, 0);
                }
            }
            // Confirm and cancel are checked after movement, in the same frame.
            if (input.CheckGamePadPress(Buttons.A) ||
            input.CheckGamePadPress(Buttons.Start)
            )
            {
                MakeSelection();
            }
            else if (
                input.CheckGamePadPress(Buttons.B) ||
                input.CheckGamePadPress(Buttons.Back)
                )
            {
                // base.Dispose runs the Dispose(bool) override, which disposes input; a new main
                // menu then replaces this screen. Cancel behaves the same while the level list is
                // open.
                base.Dispose();
                Game.Components.Remove(this);

                BHMainMenu main = new BHMainMenu(Game);
                Game.Components.Add(main);
            }
        }
        void MakeSelection()
        {
            // The mode is the grid value under the cursor.
            BHModeType choice = (BHModeType)_menuList.CurrentChoice;

            switch (choice)
            {
                case BHModeType.ExBall:
                    {
                        if (_showBallLevels)
                        {
                            // On the second confirm the level becomes the list value (0 to 7), so
                            // the check below passes. On the first confirm the level is still -1,
                            // so the list opens and the method returns.
                            BHMatchBalls.level = _ballList.CurrentChoice;
                        }
                        if (BHMatchBalls.level < 0)
                        {
                            _showBallLevels = true;
                            return;
                        }
                    }
                    break;
            }

            // Other modes, and Bash Ball once it has a level, go on to character select; the new
            // component is added before this one is removed and disposed.
            BHCharSelect charSelect = new BHCharSelect(Game, choice, false);
            Game.Components.Add(charSelect);
            Game.Components.Remove(this);
            base.Dispose();
        }
        protected override void Dispose(bool disposing)
        {
            if (input != null)
            {
                input.Dispose();
            }
            base.Dispose(disposing);
        }
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            Game.GraphicsDevice.Clear(Color.DarkRed);
            // Deferred mode draws in call order, so each later draw covers the earlier ones; the
            // layer depths passed here do not reorder them.
            sb.Begin(
                SpriteSortMode.Deferred,
                BlendState.NonPremultiplied
                );
            sb.Draw(
                BHMainMenu.backgroundTexture,
                BHRoot.RECT_GAME_WINDOW,
                null,
                Color.White,
                0,
                Vector2.Zero,
                SpriteEffects.None,
                1f
                );
            sb.Draw(
                BHMainMenu.backgroundTextureInk,
                BHRoot.RECT_GAME_WINDOW,
                null,
                Color.White,
                0,
                Vector2.Zero,
                SpriteEffects.None,
                .999f
                );
            // Title cell taken from ModesRects for Extracurriculars, drawn at x 640, y 50, with an
            // origin of half the sheet's width.
            sb.Draw(
                BHMainMenu.selections,
                new Vector2(640, 50),
                BHMainMenu.ModesRects[(int)BHModeType.Extracurriculars],
                Color.White,
                0,
                new Vector2(BHMainMenu.selections.Width / 2F, 0),
                1,
                SpriteEffects.None,
                0
                );
            {
                // Draw takes the destination first: destRect is where each icon goes on screen, 320 by
                // 184 and 390 apart from x 90 at y 120, so the row is centred; icon 2 is at x 870.
                var destRect = new Rectangle(90, 120, 320, 184);
                var srcRect = new Rectangle(0, 0, 320, 184);
                for (int i = 0; i < 3; ++i)
                {
                    destRect.X = 90 + (320 + 70) * i;
                    // srcRect is the icon's cell in the sheet; the cells sit side by side at x 0, 320
                    // and 640 with no gap.
                    srcRect.X = (320) * i;
                    // The selected icon is drawn in full colour and the others are tinted gray.
                    sb.Draw(icons, destRect, srcRect, _menuList.CurrentCol == i ? Color.White : Color.Gray);
 
                }
            }

            DrawMiniGameDesc(ref sb, _menuList.CurrentChoice);
            if (_showBallLevels)
            {
                // Black at alpha 192 of 255, about 75%, darkens everything under the level list.
                sb.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, new Color(0, 0, 0, 192));
                                    
                for (int i = 0; i < 8; ++i)
                {
                    // Each name is drawn first in black one pixel up and left as a shadow, then in
                    // place. Row i sits at y 100 + 60i, so level 7 is at y 520; the selected row
                    // is red.
                    sb.DrawString(GameObserver.ChallengeFont, BHMatchBalls.BALL_LEVEL_NAMES[i], new Vector2(100, 100 + 60 * i) - Vector2.One, Color.Black);
                    sb.DrawString(GameObserver.ChallengeFont, BHMatchBalls.BALL_LEVEL_NAMES[i], new Vector2(100, 100 + 60 * i), _ballList.CurrentChoice == i ? Color.Red : Color.White);

                    // The score is padded to 48 characters, and using its full measured width as
                    // the origin right-aligns it at x 1100. Y is zeroed so its top matches the
                    // row.
                    var textStr = BHSaveLoad.GameData.BallGameScores[i].ToString().PadLeft(48);
                    var size = GameObserver.ChallengeFont.MeasureString(textStr);
                    size.Y = 0;
                    sb.DrawString(GameObserver.ChallengeFont, BHSaveLoad.GameData.BallGameScores[i].ToString().PadLeft(48), new Vector2(1100, 100 + 60 * i) - Vector2.One, Color.Black, 0, size, 1, SpriteEffects.None, 0);
                    sb.DrawString(GameObserver.ChallengeFont, BHSaveLoad.GameData.BallGameScores[i].ToString().PadLeft(48), new Vector2(1100, 100 + 60 * i), _ballList.CurrentChoice == i ? Color.Red : Color.White, 0, size, 1, SpriteEffects.None, 0);

                }
            }
            DrawInstruction(ref sb);

            sb.End();
            base.Draw(gameTime);
        }
        void DrawMiniGameDesc(ref SpriteBatch sb, int choice)
        {
            // The box is centred on x 640 with its top at y 350.
            Vector2 pos = new Vector2(640 - BHWinScreen.winBoxTex.Width / 2F, 350);
            sb.Draw(BHWinScreen.winBoxTex, pos, Color.White);

            string desc = "", display = "";
            // An unknown choice leaves both the title and the text empty.
            switch (choice)
            {
                case (int)BHModeType.ExCar:
                    {
                        display = "Shop Smash";
                        desc += "Shop class just got a lot more brutal!\nDestroy the car in under 45 seconds!";
                        desc += "\n1 to 2 Players";
                    }
                    break;
                case (int)BHModeType.ExVolley:
                    {
                        display = "Tether-Barrel";
                        desc += "Push the barrel back and forth with attacks!\nWhoever destroys the barrel wins!";
                        desc += "\n2 Players Only";
                    }
                    break;
                case (int)BHModeType.ExBall:
                    {
                        display = "Bash Ball";
                        desc += "Now is not the time to dodge!\nAttack incoming projectiles or just simply get out of the way!";
                        desc += "\n1 Player Only";
                    }
                    break;
            }
            pos += new Vector2(20, 12);
            var pos2 = new Vector2(640, pos.Y);
            // The origin is half the title's width, which centres it on x 640 at y 362. The body
            // text starts 20 px inside the box's left edge, at y 424 (350 + 12 + 62).
            var size = BHRoot.fontLarge.MeasureString(display) * new Vector2(.5f, 0);
            sb.DrawString(BHRoot.fontLarge, display, pos2, Color.White, 0, size, 1F, SpriteEffects.None, 0);
            pos.Y += 62;
            sb.DrawString(BHRoot.fontMedium, desc, pos, Color.White);
        }
        void DrawInstruction(ref SpriteBatch sb)
        {
            // Labels sit at y 610. The ButtonFont glyphs are drawn at half scale 30 px higher,
            // placed after the label's width as measured with one extra space.
            sb.DrawString(BHRoot.fontMedium, "Select:  ", new Vector2(125, 610), Color.White);
            sb.DrawString(BHRoot.ButtonFont, "hof", new Vector2(125 + BHRoot.fontMedium.MeasureString("Select:   ").X, 580), Color.White, 0, Vector2.Zero, .5F, SpriteEffects.None, 0);
            sb.DrawString(BHRoot.fontMedium, "Exit:  ", new Vector2(425, 610), Color.White);
            sb.DrawString(BHRoot.ButtonFont, "jod", new Vector2(425 + BHRoot.fontMedium.MeasureString("Exit:   ").X, 580), Color.White, 0, Vector2.Zero, .5F, SpriteEffects.None, 0);
        }
    }
}
