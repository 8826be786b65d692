/*
 * Shows a versus screen while a background thread loads both fighters, the stage and the match
 * textures, then hands the game to the match, to an ending, or back to the main menu. The
 * constructor starts the thread at once. The thread raises percentLoaded as it goes and sets
 * readyToPlay only after the match exists, while Update, on the game's thread, slides the
 * portraits and versus symbol and watches those fields. In Arcade mode the thread also asks the
 * shared observer for the next opponent, and when the run is over it records a high score and
 * builds an ending instead of a match.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using BattleHighLibrary.Animation;
using BattleHighLibrary.Characters;
using BattleHighLibraryTwo;
using BattleHighSB.Characters;

namespace BattleHighSB.Menu
{
    public class BHPreMatchLoader : DrawableGameComponent
    {
        /// <summary>
        /// Supplies the third argument, 0 to 7, to BHCharSelect.CreateData when an Arcade opponent
        /// is set up.
        /// </summary>
        Random random = new Random();
        /// <summary>
        /// Shared by every loader and set through the static properties below; they must be
        /// assigned before a loader runs, since Draw and the load thread use them directly.
        /// </summary>
        static Texture2D _vsSymbol;
        static SoundEffect _vsSound;
        /// <summary>
        /// Grows by one dot each Draw and is reset once it passes 30 characters.
        /// </summary>
        string loading = "Loading";
        private BHEnding Ending;
        /// <summary>
        /// The versus symbol slides straight up at x 422, from y 748 to y 256.
        /// </summary>
        private Vector2 _versusVector = new Vector2(422, 748);
        private Vector2 _versusGoal = new Vector2(422, 256);
        /// <summary>
        /// p2 starts as the menu's choice but CreateData may overwrite it in Arcade mode before its
        /// content is loaded.
        /// </summary>
        BHFighterData p1, p2;
        BHFighterBase p1fb, p2fb;
        bool readyToPlay;
        /// <summary>
        /// Progress milestones from 2 to 100, written by the thread and only printed by Draw.
        /// </summary>
        int percentLoaded;
        BHModeType modeType;
        /// <summary>
        /// Seconds the screen must stay up; it counts down from the first Update even while
        /// loading, so the match starts at whichever comes later, load end or 2.5 seconds.
        /// </summary>
        private float _timeLeft = 2.5f;
        Thread loadThread;
        private bool _fromContinue;

        /// <summary>
        /// Player one's fields are set in the constructor; player two's stay null or zero until the
        /// thread knows the opponent, and Update and Draw skip that portrait while its texture is
        /// null.
        /// </summary>
        private Texture2D _p1Texture, _p2Texture;
        private Vector2 _p1Position, _p2Position;
        private Vector2 _p1Origin, _p2Origin;
        private Vector2 _p1Goal, _p2Goal;

        public static Texture2D VSSymbol
        {
            get { return _vsSymbol; }
            set { _vsSymbol = value; }
        }

        public static SoundEffect VSSound
        {
            get { return _vsSound; }
            set { _vsSound = value; }
        }

        /// <summary>
        /// Every field the thread reads has to be set before the last line here, because the thread
        /// may run before Initialize or the first Update.
        /// </summary>
        public BHPreMatchLoader(Game game, BHModeType modeType, BHFighterData playerOne, BHFighterData playerTwo, bool fromContinue):
            base(game)
        {
            _fromContinue = fromContinue;
            p1 = playerOne;
            p2 = playerTwo;
            this.modeType = modeType;

            _p1Texture = BHRoot.CharLargePortraits[p1.index];
            // Bottom-left origin: the portrait starts one width past the left edge and slides
            // until its left edge is at x 0, its bottom resting on the window's bottom.
            _p1Origin = new Vector2(0, _p1Texture.Height);
            _p1Position = new Vector2(-_p1Texture.Width, BHRoot.RECT_GAME_WINDOW.Height);
            _p1Goal = new Vector2(0, BHRoot.RECT_GAME_WINDOW.Height);

            // Content loads off the game thread so Update and Draw keep animating the screen
            // meanwhile.
            ThreadStart loadFunc = new ThreadStart(LoadFuncForThread);
            loadThread = new Thread(loadFunc);
            loadThread.Start();
        }

        public void LoadFuncForThread()
        {
            LoadContentThroughThread();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Player one loads first because each mode's observer is built from player one's extras;
        /// only then is the opponent settled, so player two's content, the stage, inputs, fighters
        /// and match follow in that order.
        /// </summary>
        protected void LoadContentThroughThread()
        {
            // Everything here goes through this one manager, so the Unload in the trial stop drops
            // all content loaded so far.
            ContentManager manager = (Game as BHRoot).contentImage;
            percentLoaded = 2;
            BHSpriteSheet charOneSpriteSheet = manager.Load<BHSpriteSheet>(p1.spriteString);
            percentLoaded = 16;
            BHFighterParameters charOneParameters = manager.Load<BHFighterParameters>(p1.parameterString);
            BHFighterExtras charOneExtras = manager.Load<BHFighterExtras>(p1.extraString);
            percentLoaded = 32;
            Texture2D charOnePalette = manager.Load<Texture2D>(p1.paletteString);
            percentLoaded = 33;

            #region ModeSetupLine
            switch (modeType)
            {
                case BHModeType.Arcade:
                    // A new run gets a new observer; an observer with no controlling character
                    // takes player one's extras and resets its progress, told whether this came
                    // from Continue; otherwise the run carries on unchanged.
                    if (BHMatch.observer == null)
                    {
                        BHMatch.observer = new GameObserver(BHModeType.Arcade, Game, charOneExtras);
                    }
                    else if (BHMatch.observer.controllingCharExtras == null)
                    {
                        BHMatch.observer.controllingCharExtras = charOneExtras;
                        BHMatch.observer.resetProgress(_fromContinue);
                    }


                    // int.MinValue means no opponent is left, which is handled below as the end of
                    // the run.
                    int oPonent = BHMatch.observer.getProgressOpponent();

                    if (Guide.IsTrialMode && BHMatch.observer.arcadeWins >= 3)
                    {
                        manager.Unload();
                        // Set to 100 with readyToPlay still false and Ending null, so Update
                        // neither starts a match nor shows an ending: once this thread has ended,
                        // it goes back to the main menu, on the game's thread.
                        percentLoaded = 100;
                        new BHMainMenu(Game);
                        if (BHMatch.observer != null)
                        {
                            BHMatch.observer.Dispose();
                        }
                        BHMatch.observer = null;
                        if (BHFighterBase.Match != null)
                        {
                            BHFighterBase.Match.Dispose();
                        }
                        return;
                    }

                    // The run is over: update the high-score table, build the ending and skip
                    // loading a match.
                    if (oPonent == int.MinValue)
                    {
                        if (BHSaveLoad.GameData.ArcadeCharacters == null)
                        {
                            BHSaveLoad.InitArcadeData();
                        }

                        List<long> scores;
                        List<string> names, chars;

                        // Work on list copies so the saved arrays change only if the new score
                        // makes the table.
                        scores = BHSaveLoad.GameData.ArcadeScores.ToList<long>();
                        names = BHSaveLoad.GameData.ArcadeNames.ToList<string>();
                        chars = BHSaveLoad.GameData.ArcadeCharacters.ToList<string>();

                        // Reading the gamertag can throw, for example when no profile is signed in
                        // at that index; then the score is not recorded but the ending is still
                        // shown.
                        Exception e = null;

                        string name = "";
                        try
                        {
                            name = Gamer.SignedInGamers[BHRoot.ControllingPlayer].Gamertag;
                        }
                        catch (Exception u)
                        {
                            e = u;
                        }
                        if (e == null)
                        {

                            bool mustChange = false;
                            // Inserts at the first of five slots whose stored score is lower, then
                            // trims back to five. With 900, 700, 500, 300, 100 and a run of 600, i
                            // is 2, giving 900, 700, 600, 500, 300, 100, and RemoveAt(5) drops
                            // 100. A tie does not beat the stored entry.
                            for (int i = 0; i < 5; i++)
                            {
                                if (BHMatch.observer.ARCADE_score > BHSaveLoad.GameData.ArcadeScores[i])
                                {
                                    mustChange = true;
                                    scores.Insert(i, BHMatch.observer.ARCADE_score);
                                    names.Insert(i, name);
                                    string charName = BHCharSelect.CharNames[BHMatch.observer.controllingCharExtras.CharIndex].Replace(".", "");
                                    chars.Insert(i, charName);
                                    // A new first place also saves which character set it.
                                    if (i == 0)
                                    {
                                        BHSaveLoad.GameData.ArcadeTopCharacter = BHMatch.observer.controllingCharExtras.CharIndex;
                                    }
                                    break;
                                }
                            }
                            if (mustChange)
                            {
                                scores.RemoveAt(5);
                                names.RemoveAt(5);
                                chars.RemoveAt(5);
                                BHSaveLoad.GameData.ArcadeScores = scores.ToArray();
                                BHSaveLoad.GameData.ArcadeNames = names.ToArray();
                                BHSaveLoad.GameData.ArcadeCharacters = chars.ToArray();
                            }
                        }
                        // readyToPlay stays false, so Update sees the non-null Ending and switches
                        // to it once percentLoaded is 100.
                        Ending = new BHEnding(Game, BHCharSelect.CharNames[BHMatch.observer.controllingCharExtras.CharIndex].Replace(".", ""), false);
                        percentLoaded = 100;
                        return;
                    }

                    // Fills p2 for the chosen opponent before its content is loaded below.
                    BHCharSelect.CreateData(ref p2, oPonent, random.Next(0, 8));
                    BHStageSelect.chosenIndex = 0;
                    break;
                case BHModeType.Challenge:
                    if (BHMatch.observer == null)
                    {
                        BHMatch.observer = new GameObserver(BHModeType.Challenge, Game, charOneExtras);
                    }
                    else if (BHMatch.observer.controllingCharExtras == null)
                    {
                        BHMatch.observer.controllingCharExtras = charOneExtras;
                        BHMatch.observer.resetChallengeProgress();
                    }
                    break;
                // These modes always make a fresh observer, replacing any earlier one.
                case BHModeType.Versus:
                case BHModeType.ExCar:
                case BHModeType.ExVolley:
                case BHModeType.ExBall:
                    BHMatch.observer = new GameObserver(modeType, Game, charOneExtras);
                    break;
                // Training keeps an existing observer across matches.
                case BHModeType.Training:
                    if (BHMatch.observer == null)
                    {
                        BHMatch.observer = new GameObserver(BHModeType.Training, Game, charOneExtras);
                    }
                    break;
            }
            #endregion

            // Queues the versus sound; saved volume runs 0 to 100 and is scaled to 0 to 1, so 80
            // plays at 0.8.
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, VSSound, BHSaveLoad.GameData.SFXVol / 100.0f, 0f, 0f); 

            // Loaded from p2 as it stands now, after any Arcade replacement above.
            BHSpriteSheet charTwoSpriteSheet = manager.Load<BHSpriteSheet>(p2.spriteString);
            percentLoaded = 55;
            BHFighterParameters charTwoParameters = manager.Load<BHFighterParameters>(p2.parameterString);
            BHFighterExtras charTwoExtras = manager.Load<BHFighterExtras>(p2.extraString);
            percentLoaded = 65;
            Texture2D charTwoPalette = manager.Load<Texture2D>(p2.paletteString);
            percentLoaded = 66;

            // The portrait comes from the loaded extras' index, which also covers an Arcade
            // opponent chosen above. Its bottom-right origin and start one width past the right
            // edge mirror player one's slide; Draw flips it.
            _p2Texture = BHRoot.CharLargePortraits[charTwoExtras.CharIndex];
            _p2Origin = new Vector2(_p2Texture.Width, _p2Texture.Height);
            _p2Position = new Vector2(BHRoot.RECT_GAME_WINDOW.Width + _p2Texture.Width, BHRoot.RECT_GAME_WINDOW.Height);
            _p2Goal = new Vector2(BHRoot.RECT_GAME_WINDOW.Width, BHRoot.RECT_GAME_WINDOW.Height);

            // In Arcade the stage follows the opponent's character index.
            if (modeType == BHModeType.Arcade)
            {
                BHStageSelect.chosenIndex = charTwoExtras.CharIndex;
            }

            BHStage tempStage = new BHStage(Game, BHStageSelect.Stages[BHStageSelect.chosenIndex]);
            percentLoaded = 89;

            // Player one always reads the controlling pad. Player two reads a second pad when one
            // was chosen, otherwise a fake input, driven by the AI class in Arcade.
            BHMatchInput[] _input = new BHMatchInput[2];
            _input[0] = new BHMatchInput(Game, new BHInput(Game, BHRoot.ControllingPlayer), -1, 0);
            if (BHRoot.ControllingPlayer != BHRoot.SubPlayer)
            {
                _input[1] = new BHMatchInput(Game, new BHInput(Game, BHRoot.SubPlayer), 1, 1);
            }
            else
            {
                switch (modeType)
                {
                    case BHModeType.Arcade:
                        _input[1] = new BHArtificialIntelligence(Game, new BHFakeInput(Game), 1, 1);
                        break;
                    default:
                        _input[1] = new BHMatchInput(Game, new BHFakeInput(Game), 1, 1);
                        break;
                }
            }

            // The order of these arguments must match the fighter class's first constructor; the
            // cast yields null if the built object is not a BHFighterBase.
            object[] parametersOne = new object[] { Game, charOneParameters, charOneExtras, charOneSpriteSheet, charOnePalette, p1.paletteID, 0, _input[0] };
            object[] parametersTwo = new object[] { Game, charTwoParameters, charTwoExtras, charTwoSpriteSheet, charTwoPalette, p2.paletteID, 1, _input[1] };

            p1fb = p1.type.GetConstructors()[0].Invoke(parametersOne) as BHFighterBase;
            p2fb = p2.type.GetConstructors()[0].Invoke(parametersTwo) as BHFighterBase;

            BHMatch thisMatch;

            // The extra modes each use their own match subclass; every other mode uses BHMatch
            // itself.
            switch (modeType)
            {
                case BHModeType.ExBall:
                    thisMatch = new BHMatchBalls(Game, modeType, p1fb, p2fb, tempStage);
                    break;
                case BHModeType.ExCar:
                    thisMatch = new BHMatchCar(Game, modeType, p1fb, p2fb, tempStage);
                    break;
                case BHModeType.ExVolley:
                    thisMatch = new BHMatchVolley(Game, modeType, p1fb, p2fb, tempStage);
                    break;
                default:
                    thisMatch = new BHMatch(Game, modeType, p1fb, p2fb, tempStage);
                    break;
            }
            
            // Loads ComboElements_01 through ComboElements_11: i runs 0 to 10 and PadLeft turns 1
            // into "01" while 11 stays "11".
            Texture2D[] ca = new Texture2D[11];
            for (int i = 0; i < 11; i++)
            {
                ca[i] = manager.Load<Texture2D>("Interface\\ComboElements\\ComboElements_" + (1 + i).ToString().PadLeft(2, '0'));
            }
            thisMatch.comboCounter.addTextures(ref ca);
            thisMatch.textureGroundShadow = manager.Load<Texture2D>("Effects\\GroundShadow");
            // Centred origin so the shadow sits under a point on the stage floor.
            thisMatch.groundShadowOrigin = new Vector2(thisMatch.textureGroundShadow.Width * 0.5f, thisMatch.textureGroundShadow.Height * 0.5f);
            thisMatch.groundShadowPosition[0] = new Vector2(0, BHMatch.STAGE_RECT.Height);
            thisMatch.groundShadowPosition[1] = new Vector2(0, BHMatch.STAGE_RECT.Height);

            thisMatch.CharPortraits[0] = manager.Load<Texture2D>("Interface\\SmallPortraits\\" + p1fb.Parameters.Name + "_SML");
            thisMatch.CharPortraits[1] = manager.Load<Texture2D>("Interface\\SmallPortraits\\" + p2fb.Parameters.Name + "_SML");

            // readyToPlay is set last, after all match setup, because Update starts the match as
            // soon as it sees it; Update takes the match from BHFighterBase.Match, not from
            // thisMatch.
            percentLoaded = 100;

            readyToPlay = true;

            base.LoadContent();
        }

        /// <summary>
        /// Each slide moves 2 × elapsed seconds of its remaining distance per frame; at 60 frames a
        /// second that is about 3.3% of the gap, so movement eases out near the goal.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float step = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _timeLeft -= step;

            if (_p1Position != _p1Goal)
            {
                Vector2.Lerp(ref _p1Position, ref _p1Goal, step * 2f, out _p1Position);
            }
            // Player two's slide waits until the thread has set its texture.
            if (_p2Texture != null && _p2Position != _p2Goal)
            {
                Vector2.Lerp(ref _p2Position, ref _p2Goal, step * 2f, out _p2Position);
            }
            if (_versusVector != _versusGoal)
            {
                Vector2.Lerp(ref _versusVector, ref _versusGoal, step * 2f, out _versusVector);
            }

            // Order matters: the loader leaves the components before the match and any dialogue
            // are added, and the song starts last.
            if (readyToPlay)
            {
                if (_timeLeft <= 0)
                {
                    Game.Components.Remove(this);
                    this.Dispose();
                    Game.Components.Add(BHFighterBase.Match);
                    if (BHMatch.dialogue != null)
                    {
                        Game.Components.Add(BHMatch.dialogue);
                    }
                    BHFighterBase.Match.PlaySong();
                    return;
                }
            }
            else
            {
                // The thread built an ending for a finished Arcade run; it replaces the loader.
                if (Ending != null)
                {
                    Game.Components.Remove(this);
                    Game.Components.Add(Ending);
                    this.Dispose();
                }
                else if (!loadThread.IsAlive && !readyToPlay && Ending == null)
                {
                    // The trial stop: the thread ended with neither a match nor an ending (both
                    // read again once it has ended), so the main menu and the demo reminder
                    // replace the loader.
                    Game.Components.Remove(this);
                    this.Dispose();
                    Game.Components.Add(new BHMainMenu(Game));
                    // Centred on x 640, moving from y 0 to y 400.
                    BHDemoReminder reminder = new BHDemoReminder(Game, new Vector2(640 - BHDemoReminder.DemoTexture.Width / 2f, 0), new Vector2(640 - BHDemoReminder.DemoTexture.Width / 2f, 400), 7.5f);
                }
            }
        }

        /// <summary>
        /// The opponent's portrait and the versus symbol are hidden for ExBall, and for ExCar when
        /// only one pad is in use.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Game.GraphicsDevice.Clear(Color.Blue);

            SpriteBatch mainSB = (Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch);
            mainSB.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            mainSB.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.White);
            mainSB.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.White);
            mainSB.Draw(_p1Texture, _p1Position, null, Color.White, 0f, _p1Origin, 1f, SpriteEffects.None, 0f);

            bool draw = true;

            switch (modeType)
            {
                case BHModeType.ExCar:
                    if (BHRoot.ControllingPlayer == BHRoot.SubPlayer)
                    {
                        draw = false;
                    }
                    break;
                case BHModeType.ExBall:
                    draw = false;
                    break;
            }

            if (draw)
            { 
                if (_p2Texture != null)
                {
                mainSB.Draw(_p2Texture, _p2Position, null, Color.White, 0f, _p2Origin, 1f, SpriteEffects.FlipHorizontally, 0f);
                }
                mainSB.Draw(VSSymbol, _versusVector, null, Color.White);
            }

            mainSB.DrawString(BHRoot.fontDebug, "Percent " + percentLoaded, new Vector2(80, 60), Color.White);
            mainSB.DrawString(BHRoot.fontDebug, loading, new Vector2(80, 80), Color.White);
            // One dot per frame: drawn lengths run 7 to 30, so the text cycles every 24 frames.
            loading += ".";
            if (loading.Length > 30)
                loading = "Loading";
            mainSB.End();

            base.Draw(gameTime);
        }
    }
}
