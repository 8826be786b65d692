/*
 * Plays a character's ending. The constructor loads that character's ending data, its animation
 * sets with their textures, its dialogue and its theme song, then starts the first animation set
 * and shows the first line. Update steps through the dialogue on a timer and moves to the next
 * animation set only when a set's lines have run out and its animation has stopped. After the last
 * set it fades the picture and the music out. Draw paints the current set's children, the current
 * line and the fade overlay. Pressing B, or reaching the end of the fade, disposes the component
 * and, unless it was opened from the journal, adds the credits. Helpers for choosing three
 * initials sit beside this flow.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using BattleHighSB.Characters;
using BattleHighSB.Menu;
using Flash2XNA;
using BattleHighLibraryTwo;


namespace BattleHighSB
{
    //Handles all endings for all characters
    public class BHEnding : DrawableGameComponent
    {
        /// <summary>
        /// Each "*" is replaced by the character name, so a name "Kai" gives
        /// Characters\Kai\Ending\KaiEnding.
        /// </summary>
        const string EndingDataPath = @"Characters\*\Ending\*Ending";
        const string BlackPixelName = "pixel";
        private static SpriteFont font;
        private SpriteBatch spriteBatch;

        FlashAnimPlayer _endingPlayer;
        FlashAnimData[] _endingDataSets;
        /// <summary>
        /// There are only three slots, so the ending data can list at most three animation files;
        /// each slot gets one texture per child of that file.
        /// </summary>
        Texture2D[][] _endingTextureSet = new Texture2D[3][];

        /// <summary>
        /// Index of the animation set now playing; Draw picks children and textures with it, so it
        /// must stay in range even after the last set.
        /// </summary>
        int _dataSetCurrent;
        string[][] _endingTexts;
        /// <summary>
        /// Together with _endTextLine, this points at the dialogue line on screen:
        /// _endingTexts[_endTextSet][_endTextLine].
        /// </summary>
        int _endTextSet;
        int _endTextLine;
        /// <summary>
        /// Seconds until the next line. It starts at 0.5, so the first line is replaced after half
        /// a second, and each later line gets _endTextTimerMax, 3 s.
        /// </summary>
        float _endTextTimer = .5F;
        float _endTextTimerMax = 3F;

        protected int _currentTexture;
        protected Texture2D[] _textures;

        protected int _currentText;
        protected int _currentSet;
        protected BHFighterEndingData _endingData;

        protected float _timer = .5f;
        protected float _timerLength = 3f;

        protected int _textIndex;
        protected string _textCurrent = "";
        protected string _textGoal = "";
        protected float _textTimer = .1f;
        protected float _textTimerMax = .1f;

        Vector2 _textMeasurement;
        /// <summary>
        /// Anchor for the dialogue: the window's horizontal centre at y 525.
        /// </summary>
        Vector2 _textPosition = new Vector2(BHRoot.RECT_GAME_WINDOW.Width * .5F, 525);
        BHInput input;
        /// <summary>
        /// fromJournal suppresses the credits and the initials; _beginFadeOut switches Update from
        /// playback to the fade.
        /// </summary>
        bool fromJournal, _beginFadeOut;
        Song _song;

        /// <summary>
        /// Drawn over the whole window last in Draw, so it tints everything beneath it; Update
        /// blends it toward black during the fade.
        /// </summary>
        Color _fadeOutColor = BHRoot.TRANS_BLACK;

        /// <summary>
        /// Table of characters for initials. _initialChoices holds three indices into it and
        /// _currentInitialSet is the slot being edited (0 to 2); both arrays stay null when the
        /// ending is opened from the journal.
        /// </summary>
        char[] _initialCharacters;
        int[] _initialChoices;
        int _currentInitialSet;

        //Provide character name to load proper ending
        public BHEnding(Game game, string characterName, bool fromJournal) :
            base(game)
        {
            // font is static and loaded only once for all instances, so the line spacing is cut by
            // 4 only once.
            if (font == null)
            {
                font = game.Content.Load<SpriteFont>(@"Fonts\endingFont");
                font.LineSpacing -= 4;
            }
            
            this.fromJournal = fromJournal;
            input = new BHInput(game, BHRoot.ControllingPlayer);
            //Set ending data
            string path = EndingDataPath.Replace("*", characterName);
            _endingData = ((BHRoot)game).contentImage.Load<BHFighterEndingData>(path);

            // An empty first file name means no animation files: one empty set stands in, so the
            // dialogue plays over black.
            if (_endingData.FlashDataFiles[0] != "")
            {
                // One entry per animation file, in order; set i also owns texture array i.
                _endingDataSets = new FlashAnimData[(_endingData.FlashDataFiles.Length)];
                for (int i = 0; i < _endingData.FlashDataFiles.Length; ++i)
                {
                    _endingDataSets[i] = ((BHRoot)game).contentImage.Load<FlashAnimData>(_endingData.FlashDataFiles[i]);
                    _endingTextureSet[i] = new Texture2D[_endingDataSets[i].Children.Length];
                    for (int j = 0; j < _endingDataSets[i].Children.Length; ++j)
                    {
                        // Children named "pixel" reuse the shared black pixel instead of loading a
                        // texture.
                        if (_endingDataSets[i].Children[j].Name == BlackPixelName)
                        {
                            _endingTextureSet[i][j] = BHRoot.pixelBlack;
                        }
                        else
                        {
                            _endingTextureSet[i][j] = ((BHRoot)game).contentImage.Load<Texture2D>(_endingDataSets[i].Children[j].Name);
                        }
                    }
                }
            }
            else
            {
                _endingDataSets = new FlashAnimData[] { new FlashAnimData() { Children = new FlashAnimChild[0] } };
            }
            _endingTexts = _endingData.Dialogue;

            _song = ((BHRoot)game).contentAudio.Load<Song>("Music\\" + characterName + "Theme");
            // BGMVol is a percentage, so 80 becomes 0.8; the song repeats until Dispose stops it.
            MediaPlayer.Volume = BHSaveLoad.GameData.BGMVol / 100F;
            MediaPlayer.Stop();
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(_song);
            
            _textCurrent = "";
            // The first line appears at once, before Update runs.
            _textCurrent = _endingTexts[_endTextSet][_endTextLine];
            // Half the measured width, with Y set to 0, becomes the DrawString origin. This
            // centres the line on _textPosition with its top at y 525; a 400 px line starts 200 px
            // left of centre.
            _textMeasurement = font.MeasureString(_textCurrent) * .5F;
            _textMeasurement.Y = 0;
            spriteBatch = game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

            // The player does not loop, so Update can wait on IsPlaying before stepping to the
            // next set.
            _endingPlayer = new FlashAnimPlayer(_endingDataSets[0], true);
            _endingPlayer.Loop = false;

            if (fromJournal == false)
            {
                // Each of the three choices starts at index 0, which gives "AAA".
                _initialCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!@#$%^&*()_+.? ".ToCharArray();
                _initialChoices = new int[3];
            }
        }

        /// <summary>
        /// Builds three solid, opaque 500 by 300 textures. Texture 0 is filled with (64, 64, 0),
        /// texture 1 with (128, 128, 64) and texture 2 with (192, 192, 128).
        /// </summary>
        protected virtual void LoadTextures()
        {
            _textures = new Texture2D[3];
            for (int i = 0; i < 3; i++)
            {
                _textures[i] = new Texture2D(Game.GraphicsDevice, 500, 300);

                Color[] colors = new Color[500 * 300];
                (_textures[i]).GetData<Color>(colors);

                for (int j = 0; j < colors.Length; j++)
                {
                    colors[j] = new Color(64 + i * 64, 64 + i * 64, i * 64, 255);
                }

                (_textures[i]).SetData<Color>(colors);
            }
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        protected override void Dispose(bool disposing)
        {
            input.Dispose();
            // MediaPlayer may throw InvalidOperationException here; it is only written to the
            // console, so the song and the audio content are still released.
            try
            {
                MediaPlayer.Stop();
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine(ex);
            }
            // After the song is disposed, the whole contentAudio manager is unloaded, which drops
            // every asset loaded through it and not just this theme.
            if (_song != null)
            {
                _song.Dispose();
            }

            ((BHRoot)this.Game).contentAudio.Unload();
            _song = null;
            base.Dispose(disposing);
        }
        public override void Update(GameTime gameTime)
        {
            // While the system guide is open nothing advances, not even input.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }
            float time;
            time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            input.Update(gameTime);
            // B skips the ending at any point, even during the fade; the return keeps the
            // now-disposed component from running on.
            if (input.CheckGamePadPress(Buttons.B))
            {
                LeaveEnding();
                return;
            }

            if (!_beginFadeOut)
            {
                // _timer counts during playback, but it is reset to 0 when the fade starts, so
                // only the fade uses its value.
                _timer += time;

                _endingPlayer.Update(time);

                // The typing helper shared with BHWinScreen receives the text fields by ref every
                // frame, along with the frame's elapsed seconds.
                BHWinScreen.PrintOutText(ref this._textCurrent, ref this._textGoal, ref this._textIndex, ref this._textTimer, this._textTimerMax, (float)gameTime.ElapsedGameTime.TotalSeconds);


                _endTextTimer -= time;
                if (_endTextTimer <= 0)
                {
                    _endTextTimer = _endTextTimerMax;
                    _endTextLine++;

                    // When the set's lines are used up but the animation still plays, the method
                    // returns with _endTextLine past the end. The timer was already reset, so this
                    // check comes back every 3 s while the last line stays on screen.
                    if (_endTextLine >= _endingTexts[_endTextSet].Length)
                    {
                        if (_endingPlayer.IsPlaying)
                        {
                            base.Update(gameTime);
                            return;
                        }
                        _dataSetCurrent++;
                        if (_dataSetCurrent >= _endingDataSets.Length)
                        {
                            // Stepping back keeps _dataSetCurrent valid for Draw; the fade then
                            // starts from a zeroed _timer.
                            --_dataSetCurrent;
                            _timer = 0;
                            _beginFadeOut = true;
                            base.Update(gameTime);
                            return;
                        }
                        else
                        {
                            _endingPlayer = new FlashAnimPlayer(_endingDataSets[_dataSetCurrent], true);
                            _endingPlayer.Loop = false;
                        }
                        _endTextLine = 0;
                        // Dialogue sets follow the animation sets one for one. With no set left,
                        // the index steps back and the last line stays while the animations play.
                        _endTextSet++;
                        if (_endTextSet >= _endingTexts.Length)
                        {
                            --_endTextSet;
                            _endTextLine = _endingTexts[_endTextSet].Length;
                            base.Update(gameTime);
                            return;
                        }
                    }

                    _textCurrent = _endingTexts[_endTextSet][_endTextLine];
                    if (_textCurrent == string.Empty)
                    {
                        _endTextTimer = .5F;
                        // An empty entry shows the previous line again and keeps it for only 0.5 s
                        // more. So {"Hi", "", "Bye"} shows "Hi" for 3.5 s, then "Bye". An empty
                        // entry must not come first in its set, because index -1 would throw.
                        _textCurrent = _endingTexts[_endTextSet][_endTextLine - 1];
                    }

                    _textMeasurement = font.MeasureString(_textCurrent) * .5F;
                    _textMeasurement.Y = 0;
                }
            }
            else
            {
                // Each frame the volume is multiplied by (1 - time). At 60 frames per second that
                // is 59/60 per frame, which leaves about 13% of the starting volume after 2 s.
                _timer += time;
                // Each frame blends from the already blended colour, by an amount _timer / 2 that
                // reaches 1 at 2 s, so the overlay closes in on black quickly.
                _fadeOutColor = Color.Lerp(_fadeOutColor, Color.Black, _timer / 2);

                //Decrease Volume
                MediaPlayer.Volume = MathHelper.Lerp(MediaPlayer.Volume, 0, time);

                // After 2 s of fade, the overlay is forced to full black and the ending is left.
                if (_timer > 2)
                {
                    _fadeOutColor = Color.Black;
                    LeaveEnding();
                    return;
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Acts only when initials exist, which is never the case from the journal. It joins the
        /// three chosen characters, and if they match an entry in the blocked list, it resets the
        /// choices to indices 9, 17 and 10, which the table maps to J, R and K.
        /// </summary>
        void CheckForBadInitials()
        {
            if (_initialChoices != null)
            {
                string init = String.Format("{0}{1}{2}", _initialCharacters[_initialChoices[0]], _initialCharacters[_initialChoices[1]], _initialCharacters[_initialChoices[2]]);
                switch (init)
                {
                    case "@SS":
                    case "@$$":
                    case "A$$":
                    case "F@G":
                    case "A$S":
                    case "AS$":
                    case "@S$":
                    case "@$S":
                    case "ASS":
                    case "CUM":
                    case "FUK":
                    case "FUC":
                    case "FAG":
                        {
                            _initialChoices[0] = 9;
                            _initialChoices[1] = 17;
                            _initialChoices[2] = 10;
                            init = "JRK";
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Needs _initialChoices, so it applies only when the ending was not opened from the
        /// journal. Down moves the current slot forward through the table (A to B) and up moves it
        /// back, both wrapping at the ends. Left and right cycle through the three slots, wrapping
        /// from 0 to 2 and from 2 to 0, and can act in the same frame as up or down.
        /// </summary>
        void InitialUpdate()
        {
            if (input.CheckGamePadPress(Buttons.DPadDown) ||
                input.CheckGamePadPress(Buttons.LeftThumbstickDown))
            {
                _initialChoices[_currentInitialSet]++;
                if (_initialChoices[_currentInitialSet] >= _initialCharacters.Length)
                {
                    _initialChoices[_currentInitialSet] = 0;
                }
            }
            else if(
                input.CheckGamePadPress(Buttons.DPadUp) ||
                input.CheckGamePadPress(Buttons.LeftThumbstickUp))
            {
                _initialChoices[_currentInitialSet]--;
                if (_initialChoices[_currentInitialSet] < 0)
                {
                    _initialChoices[_currentInitialSet] = _initialCharacters.Length - 1;
                }
            }

            if (input.CheckGamePadPress(Buttons.DPadLeft) ||
                input.CheckGamePadPress(Buttons.LeftThumbstickLeft))
            {
                _currentInitialSet--;
                if (_currentInitialSet < 0)
                {
                    _currentInitialSet = 2;
                }
            }
            else if(
                input.CheckGamePadPress(Buttons.DPadRight) ||
                input.CheckGamePadPress(Buttons.LeftThumbstickRight))
            {
                _currentInitialSet++;
                if (_currentInitialSet > 2)
                {
                    _currentInitialSet = 0;
                }
            }
        }

        //Exits ending component and goes to credits
        void LeaveEnding()
        {
            // Disposal comes first, so callers must return right after this call. The credits
            // follow only a normal playthrough; from the journal the component simply removes
            // itself.
            this.Dispose(true);
            this.Game.Components.Remove(this);

            if (fromJournal == false)
            {
                this.Game.Components.Add(new BHCredits(this.Game, null));
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Deferred mode draws in call order: the animation children, then the line, then the
            // fade overlay on top. The layer depths passed below do not reorder them.
            this.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Child i is drawn with the texture the constructor loaded for index i of the same
            // set.
            int childrenCount = _endingDataSets[_dataSetCurrent].Children.Length;
            for (int i = 0; i < childrenCount; ++i)
            {
                Texture2D texture = _endingTextureSet[_dataSetCurrent][i];
                _endingPlayer.Draw(ref spriteBatch, ref texture, i);
            }
            spriteBatch.DrawString(font, _textCurrent, _textPosition, Color.White, 0, _textMeasurement, 1, SpriteEffects.None, .1F);
            spriteBatch.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, _fadeOutColor);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the three chosen initials 30 px apart from x 30, at y 30, with the slot being
        /// edited in red. It must run between spriteBatch's Begin and End.
        /// </summary>
        void DrawInitals()
        {
            if (_initialChoices != null)
            {
                Vector2 initialPos = new Vector2(30, 30);
                for (int i = 0; i < 3; ++i)
                {
                    spriteBatch.DrawString(GameObserver.ChallengeFont, string.Format("{0}", _initialCharacters[_initialChoices[i]]), initialPos, _currentInitialSet == i ? Color.Red : Color.White);
                    initialPos.X += 30;
                }
            }
        }
    }
}
