/*
 * Title screen that plays a video over the menu background, fades it out when it ends, replays it
 * after five minutes and blinks a start prompt. Pressing Start on any pad makes that pad the
 * controlling player, starts save handling, stops media and swaps in the main menu. The video and
 * its player are static: AssignVideo must set them before a splash is built, and each new splash
 * starts playback on the existing player or a new one.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace BattleHighSB.Menu
{
    public class BHSplashScreen : DrawableGameComponent
    {
        /// <summary>
        /// A byte that wraps from 255 to 0; 256 divides by 64, so the blink keeps its rhythm across
        /// the wrap.
        /// </summary>
        private byte counter;

        private Vector2 PressStartOrigin;
        private Vector2 PressStartPosition;

        /// <summary>
        /// Minutes since the video stopped; playback restarts once it passes 5.
        /// </summary>
        private float _videoCounter;

        /// <summary>
        /// Both alphas move together, starting opaque so the video fully covers the title.
        /// </summary>
        private Color _videoColor = new Color(255, 255, 255, 255);
        private Color _mainColor = new Color(0, 0, 0, 255);

        private static Microsoft.Xna.Framework.Media.Video _video;
        private static VideoPlayer _vP;
        private bool _videoIsPlaying;


        public BHSplashScreen(Game game):
            base(game)
        {
            PressStartOrigin = new Vector2(0.5f * BHMainMenu.pressStart.Width, 0.5f * BHMainMenu.pressStart.Height);
            PressStartPosition = new Vector2(640, 550);
            // The player is null after a previous Start press disposed it, so a new one is made
            // here.
            if (_vP != null)
            {
                _vP.Play(_video);
                _videoIsPlaying = true;
            }
            else
            {
                _vP = new VideoPlayer();
                _vP.Play(_video);
                _videoIsPlaying = true;
            }
        }

        /// <summary>
        /// Must be called before any splash is built, since the constructor plays this video.
        /// </summary>
        public static void AssignVideo(Video video)
        {
            _video = video;
            _vP = new VideoPlayer();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            counter++;
            // The first pad found with Start down wins this frame.
            for (PlayerIndex i = 0; i <= PlayerIndex.Four; i++)
            {
                if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed)
                {
                    if (Guide.IsTrialMode)
                    {
                        if (BHDemoReminder.DemoTexture == null)
                        {
                            BHDemoReminder.DemoTexture = Game.Content.Load<Texture2D>("Interface\\DemoReminder");
                        }
                        BHCharSelect.CharIcons[1] = Game.Content.Load<Texture2D>("Interface\\CharSelectIcons_DEMO");
                    }
                    // Controlling and sub player are the same pad, so the pre-match loader later
                    // gives player two a fake input.
                    BHRoot.ControllingPlayer = i;
                    if (BHRoot.GlobalSaveLoad == null)
                    {
                        BHRoot.GlobalSaveLoad = new BHSaveLoad();
                    }
                    BHRoot.GlobalSaveLoad.RequestDevice(false);
                    // Saved volume is 0 to 100; MediaPlayer takes 0 to 1.
                    MediaPlayer.Volume = BHSaveLoad.GameData.BGMVol / 100.0f;
                    MediaPlayer.Stop();
                    // The player is disposed and cleared so the next splash makes its own; the
                    // return below keeps the rest of Update from using it.
                    _vP.Stop();
                    _vP.Dispose();
                    _vP = null;
                    BHRoot.SubPlayer = i;
                    this.Dispose();
                    Game.Components.Remove(this);
                    BHMainMenu newMenu = new BHMainMenu(Game);
                    Game.Components.Add(newMenu);
                    return;
                }
            }


            if (_videoIsPlaying)
            {
                // One step of alpha per frame, so a full fade takes 255 frames, about 4.25 seconds
                // at 60 frames a second.
                if (_videoColor.A < 255)
                {
                    _videoColor.A += 1;
                    _mainColor.A = _videoColor.A;
                }
                if (_vP.State == MediaState.Stopped)
                {
                    _videoCounter = 0;
                    _videoIsPlaying = false;
                }
            }
            else
            {
                if (_videoColor.A > 0)
                {
                    _videoColor.A -= 1;
                    _mainColor.A = _videoColor.A;
                }
                _videoCounter += (float)gameTime.ElapsedGameTime.TotalMinutes;
                if (_videoCounter > 5.0f)
                {
                    _vP.Play(_video);
                    _videoIsPlaying = true;
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch mainSB = (Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch);

            Game.GraphicsDevice.Clear(Color.Black);
            mainSB.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            mainSB.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.White);
            mainSB.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.White);

            mainSB.Draw(BHMainMenu.gameTitle, Vector2.Zero, null, Color.White);

            // A black layer with the video's alpha hides the title while the video shows and fades
            // with it.
            mainSB.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, _mainColor);
            mainSB.Draw(_vP.GetTexture(), BHRoot.RECT_GAME_WINDOW, _videoColor);
            // Prompt shows for 32 frames, then hides for 32.
            if (counter%64 < 32)
            {
                mainSB.Draw(BHMainMenu.pressStart, PressStartPosition, null, Color.White, 0.0f, PressStartOrigin, 1.0f, SpriteEffects.None, 0.0f);
            }
            mainSB.End();

            base.Draw(gameTime);
        }
    }
}
