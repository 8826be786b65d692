/*
 * Runs a single two-fighter match as a drawable game component: a finite state machine steps
 * through match intro, round intro, gameplay, round outro, round end and match end, while Update
 * advances fighters, timers, particles and the camera, and Draw composes the frame. Drawing goes
 * first into two 640x360 render targets, one for particles and one for stage, HUD and fighters,
 * and these are then scaled to the 1280x720 output and tinted by screenBlend for fades. The
 * activateSuper byte is state shared between update and draw: any value other than 255 freezes
 * normal fighter updates, and the values 0, 1 and 250 also steer the camera and turn on the
 * full-screen overlay. Timer callbacks chain the round flow, and leaving the match end state
 * removes the component, adds the next screen and disposes the match, which releases targets,
 * sounds and both content managers. The camera position, pause flag, dialogue and observer are
 * public statics, so any code reading them sees the current match's values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using BattleHighLibrary.Characters;
using BattleHighSB.Characters;
using BattleHighSB.Menu;

namespace BattleHighSB
{
    public class BHMatch : DrawableGameComponent
    {
        #region Variables

        // Universal Rectangles
        public static Rectangle FINAL_DRAW_RECT = new Rectangle(0, 0, 1280, 720);
        /// <summary>
        /// Internal render size; both render targets are 640x360 and the final draw doubles that to
        /// FINAL_DRAW_RECT, so one game pixel covers 2x2 output pixels.
        /// </summary>
        public static Rectangle GAME_RECT = new Rectangle(0, 0, 640, 360);
        /// <summary>
        /// Replaced in the constructor with the chosen stage's bounds, so after construction it
        /// holds the most recently built match's stage.
        /// </summary>
        public static Rectangle STAGE_RECT = new Rectangle(0, 0, 800, 324);
        /// <summary>
        /// X stays 50 while the constructor sets Width to the stage width minus 100, which leaves a
        /// 50-pixel margin at each side; an 800-wide stage gives 50 to 750.
        /// </summary>
        public static Rectangle CHARACTER_BOUNDS = new Rectangle(50, 0, 700, 324);
        /// <summary>
        /// Translation used by camMatrix; only X is ever written, by the CamCenter setter, so the
        /// camera pans only horizontally.
        /// </summary>
        public static Vector3 camPosition = Vector3.Zero;

        // Needed values for pausing, dialogue, and other things.
        public static bool pause = false;
        /// <summary>
        /// Arcade boss dialogue for the current match; the constructor clears it in every mode
        /// except Training and Challenge, and Dispose destroys and clears it.
        /// </summary>
        public static BHMatchDialogue dialogue = null;
        public static List<BHEffect> effectList = new List<BHEffect>();

        #region Match State Constants

        /// <summary>
        /// Values of activateSuper: 255 means normal play, 0 and 1 mark a super by player one or
        /// two, and 250 marks a KO. Tests written as "&lt; BYTE_NORMAL" mean any of these special
        /// states.
        /// </summary>
        protected const byte BYTE_NORMAL = 255;
        protected const byte BYTE_SUPER_P1 = 0;
        protected const byte BYTE_SUPER_P2 = 1;
        protected const byte BYTE_KO = 250;

        /// <summary>
        /// State ids for fsm: the 100s are match-level, the 200s round-level, and 0 is live
        /// gameplay.
        /// </summary>
        public const int STATE_MATCH_INTRO = 100;
        public const int STATE_MATCH_OUTRO = 101;
        public const int STATE_MATCH_END = 102;
        public const int STATE_ROUND_INTRO = 200;
        public const int STATE_ROUND_OUTRO = 201;
        public const int STATE_ROUND_END = 202;
        public const int STATE_GAMEPLAY = 0;

        //Default TimeSpan - For tracking fastforward function during KO.
        protected TimeSpan timeSpanDefault;
        /// <summary>
        /// Twice the millisecond part of the default frame time; a default of 16.67 ms has a
        /// millisecond part of 16, which gives 32 ms. InitKO installs it, and DetermineWinner and
        /// Dispose restore the default.
        /// </summary>
        protected TimeSpan timeSpanHalf;
        /// <summary>
        /// Clock value carried into the time bonus: 0 when the round times out, and the remaining
        /// timer when a KO starts.
        /// </summary>
        protected float _finalTime;

        #endregion

        #region ComboCounter
        //ComboCounter & Score
        public BHComboCounter comboCounter;
        /// <summary>
        /// Static and possibly null; the Arcade score carry-over, the Dispose records, Update and
        /// Draw all check it before use.
        /// </summary>
        public static GameObserver observer;

        #endregion

        #region Winners

        /// <summary>
        /// Set by DetermineWinner and left null after a tie, which is how ScoreTallyDone and the
        /// ExCar branch of exitMatchEnd recognise a draw.
        /// </summary>
        protected BHFighterBase winner;
        public bool determinedWinner = false;

        #endregion

        #region FSM Controller Declaration

        //FSM Controller
        public BHEffectSystem ParticleSystem;
        protected BHFiniteStateMachine fsm;
        /// <summary>
        /// Number shown in the "Round n" banner; enterMatchIntro sets it to zero and each round
        /// intro increments it, so the first round shows 1.
        /// </summary>
        protected byte round;
        public Texture2D[] PlayerMoveLists = new Texture2D[2];
        protected Texture2D textureHealth, textureEnergyContainer, textureKO;
        public Texture2D textureGroundShadow;
        public Vector2 groundShadowOrigin;
        protected string roundMessage = string.Empty;
        protected float deltaTime = 0;

        /// <summary>
        /// Tint for the final scaled draw; the outro, round-end and match-end updates lerp it
        /// between white (normal) and black to fade the screen.
        /// </summary>
        public Color screenBlend = Color.White;
        /// <summary>
        /// Faded toward white while showKO is true and back toward transparent otherwise; Reset
        /// snaps it to transparent.
        /// </summary>
        protected Color colorKO = Color.Transparent;  //  KO Color

        public Vector2[] groundShadowPosition = new Vector2[2];
        public Texture2D[] CharPortraits = new Texture2D[2];

        //start
        protected Rectangle[] rectEnergySymbol = new Rectangle[2] {
                new Rectangle(0,  41, 182, 40),
                new Rectangle(0, 41, 182, 40) };
        /// <summary>
        /// Pulse colors for the super-token symbol; DrawEnergy changes them on every frame in which
        /// a fighter holds a token.
        /// </summary>
        protected Color[] SuperTokenColors = new Color[2] { BHRoot.TRANS_WHITE, BHRoot.TRANS_WHITE };

        //Different for each side:  Bar w/ Element and Health.
        protected Rectangle[] rectEnergyContainer = new Rectangle[2] {
                new Rectangle(0, 0, 182, 40),
                new Rectangle(0, 0, 182, 40) };
        /// <summary>
        /// Screen-space energy fills; their widths are recomputed on every draw, and player one's X
        /// is moved so its bar grows from a fixed right edge.
        /// </summary>
        protected Rectangle[] rectEnergyBar = new Rectangle[2] {
                new Rectangle(52, 329, 131, 7),
                new Rectangle(402, 329, 131, 7) };

        //Static Health Bar.
        protected Vector2[] vecHealthContainer = new Vector2[2] { new Vector2(58, 26), new Vector2(320, 26) };

        //Health Bar Positions
        protected Vector2[] vecHealthBarPositions = new Vector2[2] {
            new Vector2 ( 99, 46 ),
            new Vector2 ( 411, 46 ) };

        //Character Name Positions
        protected Vector2[] vecCharacterNames = new Vector2[2] {
            new Vector2(112, 57),
            new Vector2(528, 57) };

        //Timer Positions
        protected Vector2 vecTimePosition = new Vector2(319, 50);
        protected Vector2[] vecDrawScore = new Vector2[2] {
            new Vector2(119, 29),
            new Vector2(521, 29) };

        protected Rectangle[] rectHealthPortraits = new Rectangle[2] { new Rectangle(66, 31, 35, 40), new Rectangle(540, 31, 35, 40) };
        protected Rectangle rectHealthContainer = new Rectangle(0, 0, 262, 50);
        /// <summary>
        /// Source rectangles for the health fills, cut to 198 * HealthPercent pixels on each draw.
        /// </summary>
        protected Rectangle[] rectHealthBar = new Rectangle[2] { new Rectangle(0, 50, 198, 8), new Rectangle(0, 50, 198, 8) };
        protected Rectangle rectWinIcon = new Rectangle(199, 50, 9, 7);

        /// <summary>
        /// Win markers: entries 0 and 1 belong to player one and entries 2 and 3 to player two,
        /// indexed by the win count.
        /// </summary>
        protected Vector2[] WinIconPositions = new Vector2[4] {
            new Vector2(262, 62),
            new Vector2(276, 62),
            new Vector2(369, 62),
            new Vector2(355, 62) };

        protected Vector2 originEnergyContainer = new Vector2(197, 24);
        protected Vector2 originEnergyBar = new Vector2(0, 0);

        protected Vector2 originHealthContainer = new Vector2(197, 24);
        protected Vector2 originHealthBar = new Vector2(0, 4);

        //end

        #endregion

        //Stage pieces
        protected Rectangle stageDrawRect = new Rectangle(0, 0, 800, 360);
        protected float deltaX = 0;
        protected BHStage stage;
        /// <summary>
        /// Half the stage width; used as the camera's starting X, as the panning divisor and as the
        /// X at which one-player mini-games park the second fighter.
        /// </summary>
        protected float stageMiddle = 0;
        protected Vector2 camCenter;
        /// <summary>
        /// The hit-box debug overlay, for the match and the projectiles, shows only in Training
        /// with collisions switched on.
        /// </summary>
        public bool ShowCollisions
        {
            get { return BHPauseMenu.ViewCollisions && modeType == BHModeType.Training; }
        }
        public bool IsInGamePlay
        {
            get { return fsm.State == STATE_GAMEPLAY; }
        }
        public int State
        {
            get { return fsm.State; }
        }
        public Vector2 CamCenter
        {
            get { return camCenter; }
            set
            {
                camCenter = value;
                // Translation is the view's half width minus the center, truncated to int: a
                // center of 400 gives -400 + 320 = -80, which shifts the world 80 pixels left.
                // Assigning the camCenter field directly skips this, so Reset and UpdateCamera go
                // through the property.
                camPosition.X = (int)(-CamCenter.X + GAME_RECT.Center.X);
                camMatrix.Translation = camPosition;
            }
        }
        /// <summary>
        /// Toggled by TurnOnKO; while it is true, Draw fades the KO symbol in.
        /// </summary>
        protected bool showKO = false;

        //Score Tally 
        protected BHScoreTallier _scoreTallier;

        //Edited Stuff
        public BHModeType modeType;

        //For Super Intro
        protected Vector2 superPos = Vector2.Zero, superGoal = Vector2.Zero, superOrigin = Vector2.Zero;

        //Render Targets
        protected RenderTarget2D renderTarget, projTarget;

        #endregion
        #region Fighty Stuff: Timer, Fighters, Input

        /// <summary>
        /// Seconds, reused per state: the match-intro delay, the round clock during gameplay and
        /// the wait after DetermineWinner. NormalUpdate counts it down only outside Training and
        /// Challenge.
        /// </summary>
        protected float timer = 2;
        protected BHFighterBase[] fighters = new BHFighterBase[2];

        protected BHMatchInput[] fighterInput = new BHMatchInput[2] ;
        protected List<Object> listProjectiles = new List<object>() { };
        protected Matrix camMatrix = Matrix.Identity;

        /// <summary>
        /// Three independent callback timers ticked in Update while unpaused: curBHTimer drives
        /// round banners and fades, koBHTimer the KO sequence, and superBHTimer the end of a super
        /// freeze. Each starts with a float.MaxValue duration and a null callback until it is
        /// reinitialized.
        /// </summary>
        protected BHTimer curBHTimer = new BHTimer(float.MaxValue, null, true), koBHTimer = new BHTimer(float.MaxValue, null, true), superBHTimer = new BHTimer(float.MaxValue, null, true);
        protected string curMessage = string.Empty;
        #endregion
        #region Unimportant Graphic Stuff

        private readonly Color HIT_BOX_RED       = new Color(1, 0, 0, .3735f);
        private Color HALF_TRANS_BLACK           = new Color(0, 0, 0, 0.5f);

        #endregion

        public byte endMatch = 0;
        /// <summary>
        /// Holds one of the BYTE_ constants; InitKO and DeactivateSuper change it, and because it
        /// is public, outside code can change it too.
        /// </summary>
        public byte activateSuper = BYTE_NORMAL;

        /// <summary>
        /// Builds the match: makes the fighters each other's opponents, sizes the shared rectangles
        /// to the stage, positions the fighters, picks HUD art by element, loads interface textures
        /// and enters the first state. The FSM must exist before any ChangeState call here.
        /// </summary>
        public BHMatch(Game game, BHModeType mT, BHFighterBase playerOne, BHFighterBase playerTwo, BHStage stage)
            : base(game)
        {
            //Score Event
            _scoreTallier = new BHScoreTallier(game);

            // Static back-reference for fighters; it points to the most recently constructed match
            // until Dispose sets it to null.
            BHFighterBase.Match = this;
            ParticleSystem = new BHEffectSystem();

            //Edited Stuff
            modeType = mT;
            #region Combo Counter Initialize
            //ComboCounter & Score;
            comboCounter = new BHComboCounter();

            #endregion
            #region Fighters

            //Made Changes To declare FSM Before to prevent ToTrain/ToFight logic error.
            fsm = new BHFiniteStateMachine("Match", this);
            // Each state is given, as strings, the names of its enter, exit and update methods on
            // this class, so renaming one of those methods means changing its string as well.
            fsm.AddState(STATE_MATCH_INTRO, "enterMatchIntro", "exitMatchIntro", "updateMatchIntro");
            fsm.AddState(STATE_MATCH_OUTRO, "enterMatchOutro", "exitMatchOutro", "updateMatchOutro");
            fsm.AddState(STATE_MATCH_END, "enterMatchEnd", "exitMatchEnd", "updateMatchEnd");

            fsm.AddState(STATE_ROUND_INTRO, "enterRoundIntro", "exitRoundIntro", "updateRoundIntro");
            fsm.AddState(STATE_ROUND_OUTRO, "enterRoundOutro", "exitRoundOutro", "updateRoundOutro");
            fsm.AddState(STATE_ROUND_END, "enterRoundEnd", "exitRoundEnd", "updateRoundEnd");

            fsm.AddState(STATE_GAMEPLAY, "enterGameplay", "exitGameplay", "updateGameplay");

            fighters[0] = playerOne;
            fighters[1] = playerTwo;

            fighters[0].opponent = fighters[1];
            fighters[1].opponent = fighters[0];

            // Only the second fighter is checked for an AI input; an AI input is given the game
            // and its own fighter.
            if (fighters[1].Input is BHArtificialIntelligence)
                ((BHArtificialIntelligence)fighters[1].Input).AssignFighter(game as BHRoot, fighters[1]);


            #endregion
            #region Stage setup
            //Stage Stuff.
            this.stage = stage;
            // For an 800-wide stage this is 400.
            stageMiddle = stage.parameters.Bounds.Width * .5f;

            STAGE_RECT = stage.parameters.Bounds;
            CHARACTER_BOUNDS.Width = stage.parameters.Bounds.Width - 100;
            stageDrawRect.Width = stage.parameters.Bounds.Width;
            #endregion
            #region Render Targets
            // Not used. Both targets below are hard-coded to the 640x360 internal resolution so
            // they match GAME_RECT; Dispose releases them.
            PresentationParameters pp = game.GraphicsDevice.PresentationParameters;
            renderTarget = new RenderTarget2D(game.GraphicsDevice, 640, 360);
            projTarget = new RenderTarget2D(game.GraphicsDevice, 640, 360);
            #endregion
            #region Camera Setup

            // Starts the camera centered on the stage; the fighters stand 100 pixels to either
            // side and face each other through Side 1 and -1.
            CamCenter = new Vector2(stageMiddle, 0);

            //Fighter Setup.
            fighters[0].Position.X = camCenter.X - 100;         // Left Side.
            fighters[1].Position.X = CamCenter.X + 100;          // Right Side.
            #endregion
            fighters[0].Position.Y = BHFighterBase.MAIN_LANGING_Y;
            fighters[1].Position.Y = BHFighterBase.MAIN_LANGING_Y;
            fighters[0].Side = 1;
            fighters[1].Side = -1;

            //Energy Containers.
            rectEnergyContainer[0].X = rectEnergyContainer[0].Width * (int)fighters[0].Parameters.Element;
            // Each element owns one 182-pixel column of the energy-bar sheet, so element value 2
            // selects X = 364. The symbol rectangles below reuse that X but read the row that
            // starts at Y 41.
            rectEnergyContainer[1].X = rectEnergyContainer[1].Width * (int)fighters[1].Parameters.Element;

            //Energy Symbols.
            rectEnergySymbol[0].X = rectEnergyContainer[0].X;
            rectEnergySymbol[1].X = rectEnergyContainer[1].X;

            //Healthbar Texture.
            textureHealth = ((BHRoot)game).contentImage.Load<Texture2D>("Interface\\HealthBar");
            //End

            //Heath bar textures
            textureEnergyContainer = ((BHRoot)game).contentImage.Load<Texture2D>("Interface\\EnergyBar");
            textureKO = ((BHRoot)game).contentImage.Load<Texture2D>("Interface\\KO-Symbol");
            //End

            if (modeType != BHModeType.Training && modeType != BHModeType.Challenge)
            {
                dialogue = null;
                if (modeType == BHModeType.Arcade)
                {
                    // A null array means there is no boss conversation, and the match intro starts
                    // at once; otherwise the dialogue receives fsm by reference and no state is
                    // entered here.
                    string[] arr = observer.getBossDialogue();
                    if (arr != null)
                        dialogue = new BHMatchDialogue(game, ref arr, ref fsm);
                    else
                    {
                        fsm.ChangeState(STATE_MATCH_INTRO);
                    }
                    
                }
                else
                {
                    fsm.ChangeState(STATE_MATCH_INTRO);
                }
            }
            else
            {
                // Training and Challenge skip the intros and go straight to gameplay, where
                // enterGameplay gives them an infinite clock.
                fsm.ChangeState(STATE_GAMEPLAY);
            }

            //Fastforward Timing
            timeSpanDefault = base.Game.TargetElapsedTime;
            timeSpanHalf = TimeSpan.FromMilliseconds(timeSpanDefault.Milliseconds * 2);
        }

        public override void Initialize()
        {
            base.Initialize();
        }


        /// <summary>
        /// Restores the frame rate changed by a KO and stops the music. It disposes the render
        /// targets, the stage, the input devices and the sound instances, and records Arcade
        /// clears. It then unloads both shared content managers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Puts the normal frame time back in case the match ends during a KO slowdown.
            base.Game.TargetElapsedTime = timeSpanDefault;
            MediaPlayer.Stop();
            ParticleSystem.Dispose();
            renderTarget.Dispose();
            projTarget.Dispose();
            stage.Dispose();
            BHFighterBase.Match = null;

            fighters[0].Input.Dispose();
            fighters[1].Input.Dispose();

            fighters[0].RemoveSFX();
            fighters[1].RemoveSFX();

            // Empties the global list of sound-effect instances.
            BHSFXList.EmptySFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);

            // Arcade records are written once the observer counts at least seven Arcade wins: a
            // plain clear, a clear at Difficulty 8, and a clear with no continues at Difficulty 4
            // or higher. Each flag is set only if it is not already true, and each new flag adds a
            // journal entry.
            if (observer != null && modeType == BHModeType.Arcade && observer.arcadeWins >= 7)
            {
                if (!BHSaveLoad.GameData.StoryData[observer.controllingCharExtras.CharIndex][(int)BHSaveLoad.CharMemories.Victory])
                {
                    GameObserver.UpdateJournal(": " + " Completed Arcade Mode with " + BHCharSelect.CharNames[observer.controllingCharExtras.CharIndex], BHCharSelect.CharNames[observer.controllingCharExtras.CharIndex]);
                    BHSaveLoad.GameData.StoryData[observer.controllingCharExtras.CharIndex][(int)BHSaveLoad.CharMemories.Victory] = true;
                }
                if (BHSaveLoad.GameData.Difficulty == 8 && !BHSaveLoad.GameData.StoryData[observer.controllingCharExtras.CharIndex][(int)BHSaveLoad.CharMemories.HardVictory])
                {
                    GameObserver.UpdateJournal(": " + " Completed Arcade Mode on Hardest Difficulty with " + BHCharSelect.CharNames[observer.controllingCharExtras.CharIndex], "HD_" + BHCharSelect.CharNames[observer.controllingCharExtras.CharIndex]);
                    BHSaveLoad.GameData.StoryData[observer.controllingCharExtras.CharIndex][(int)BHSaveLoad.CharMemories.HardVictory] = true;
                }
                if (observer.continuesUsed == 0 && BHSaveLoad.GameData.Difficulty >= 4 && !BHSaveLoad.GameData.StoryData[observer.controllingCharExtras.CharIndex][(int)BHSaveLoad.CharMemories.NoContinueVictory])
                {
                    GameObserver.UpdateJournal(": " + " Completed Arcade Mode Without Using Continues with " + BHCharSelect.CharNames[observer.controllingCharExtras.CharIndex], "NC_" + BHCharSelect.CharNames[observer.controllingCharExtras.CharIndex]);
                    BHSaveLoad.GameData.StoryData[observer.controllingCharExtras.CharIndex][(int)BHSaveLoad.CharMemories.NoContinueVictory] = true;
                }
                foreach (string[] s in BHSaveLoad.GameData.Journal)
                {
                }
            }
            #region Update Highscore

            BHRoot.GlobalSaveLoad.RequestDevice(true);

            #endregion

            if (dialogue != null)
            {
                dialogue.Destroy(false);
                dialogue = null;
            }
            // Unloads the shared image and audio content managers, which disposes every asset
            // loaded through them, the stage song included; PlaySong reloads a disposed song.
            UnloadContentImage();
            base.Dispose(disposing);
        }

        private void UnloadContentImage()
        {
            ((BHRoot)Game).contentImage.Unload();
            ((BHRoot)Game).contentAudio.Unload();
        }

        /// <summary>
        /// Recenters the camera, puts both fighters 100 pixels either side of the stage center and
        /// resets them; BeginFadeOut and updateOutro call it between rounds, and ResetStats calls
        /// it after refilling the stats.
        /// </summary>
        public virtual void Reset()
        {
            determinedWinner = false;



            CamCenter = new Vector2(stageMiddle, 0);

            fighters[0].Position.X = CamCenter.X - 100;
            fighters[1].Position.X = camCenter.X + 100;
            fighters[0].Reset();
            fighters[1].Reset();

            colorKO = Color.Transparent;
        }

        public void ResetStats()
        {
            foreach (BHFighterBase b in fighters)
            {
                b.ShadowLength = 0;
                // Starting values: 300 energy and 1000 health, with the shadow length cleared.
                b.Energy = 300;
                b.Health = 1000;
            }

            Reset();
        }
        #region State Machine

        public void enterMatchIntro()
        {
            // In Arcade, player one's score is increased by the observer's running Arcade score,
            // so points carry from match to match.
            fighters[0].Score += (observer != null && this.modeType == BHModeType.Arcade) ? observer.ARCADE_score : 0;   // p1 score set

            round = 0;
            // After half a second of counted-down time, updateMatchIntro moves to the round intro.
            timer = 0.5f;
        }

        /// <summary>
        /// Starts the MediaPlayer with the stage song.
        /// </summary>
        public void PlaySong()
        {
            // BGMVol is a 0 to 100 setting, so 75 gives 0.75.
            MediaPlayer.Volume = BHSaveLoad.GameData.BGMVol / 100f;
            MediaPlayer.Stop();
            MediaPlayer.IsRepeating = true;
            // A song disposed by a content unload is loaded again from the stage's song file
            // before it plays.
            if (stage.song.IsDisposed)
            {
                stage.song = ((BHRoot)Game).contentAudio.Load<Song>(stage.parameters.SongFile);
                if (!stage.song.IsDisposed)
                    MediaPlayer.Play(stage.song);
            }
            else
                MediaPlayer.Play(stage.song);
        }

        public void exitMatchIntro()
        {
        }

        public void updateMatchIntro()
        {
            if (timer <= 0)
            {
                fsm.ChangeState(STATE_ROUND_INTRO);
            }
        }

        public void enterRoundIntro()
        {
            round++;
            // Starts the banner chain: changeMessage first runs one second from now.
            curBHTimer = new BHTimer(1, changeMessage, true);
        }

        /// <summary>
        /// Timer callback stepping the round banner: empty, then "Round n", then "FIGHT!", then
        /// empty again, one second apart, so gameplay starts about three seconds after the round
        /// intro. The last step changes state only if the match is still in the round intro.
        /// </summary>
        public virtual void changeMessage()
        {
            if (curMessage == string.Empty)
            {
                curMessage = "Round " + round;
                curBHTimer.Reinitialize(1, changeMessage, true);
            }
            else if (curMessage == "FIGHT!")
            {
                curMessage = string.Empty;
                if (fsm.State == STATE_ROUND_INTRO)
                {
                    fsm.ChangeState(STATE_GAMEPLAY);
                }
            }
            else
            {
                curMessage = "FIGHT!";
                curBHTimer.Reinitialize(1, changeMessage, true);
            }
        }

        public void updateRoundIntro()
        {

        }

        /// <summary>
        /// Switches to the given state once the shared timer has reached zero.
        /// </summary>
        private void FSMTimerCheck(int newState)
        {
            if (timer <= 0)
            {
                fsm.ChangeState(newState);
            }
        }

        public void enterOutro()
        {
            // One second drives the parabolic fade in updateOutro.
            timer = 1;
        }

        public void exitOutro()
        {
            screenBlend = Color.White;
        }

        public void updateOutro()
        {
            Color A = Color.White,              B = Color.Black;
            float percent = (timer / 1f);
            // percent = 4p - 4p^2 with p = timer: p = 1 or 0 gives 0 (white), p = 0.25 gives 0.75,
            // and p = 0.5 gives 1 (black), at which point the fighters are reset.
            percent = 4 * -1 * (float)Math.Pow(percent, 2) + 4 * percent;
            screenBlend = Color.Lerp(B, A, 1 - percent);
            if (screenBlend == B || percent >= 1)
            {
                Reset();
            }
            // Once the timer reaches zero the machine returns to gameplay.
            FSMTimerCheck(STATE_GAMEPLAY);
        }

        #endregion
        #region Gameplay State

        /// <summary>
        /// Round length by mode: Arcade, Versus and ExVolley use the saved round timer, ExCar
        /// always gets 45 seconds, and every other mode gets an infinite clock.
        /// </summary>
        public void enterGameplay()
        {
            switch (modeType)
            {
                case BHModeType.Arcade:
                case BHModeType.Versus:
				case BHModeType.ExVolley:
                    timer = BHSaveLoad.GameData.RoundTimer;
                    break;
                case BHModeType.ExCar:
                    timer = 45;
                    break;
                default:
                    timer = float.PositiveInfinity;// Infinity.
                    break;
            }
        }
        public void exitGameplay()
        {
        }
        /// <summary>
        /// Only the timed modes end a round on the clock; a timeout sets _finalTime to 0, so the
        /// tally pays no time bonus.
        /// </summary>
        public virtual void updateGameplay()
        {
            if (timer <= 0)
            {
                switch (modeType)
                {
                    case BHModeType.Arcade:
                    case BHModeType.Versus:
                    case BHModeType.ExCar:
					case BHModeType.ExVolley:
                        _finalTime = 0;
                        fsm.ChangeState(STATE_ROUND_OUTRO);
                        break;
                }
            }
        }

        //Determine Stage Boundary.
        public virtual bool TestAttackInStage(int index, BHAttackParameters atk, ref Rectangle hitBox)
        {
            // Virtual; the base match reports false for every attack.
            return false;
        }

        public virtual void CheckMySide(int index)
        {

        }

        /// <summary>
        /// Starts the KO sequence: it remembers the remaining time for the bonus, switches the
        /// frame time, sets activateSuper to BYTE_KO (which freezes the fighters and turns the
        /// camera to the fighter with less health) and calls TurnOnKO after 0.5 s.
        /// </summary>
        public void InitKO()
        {
            //Reset the Ending of the round to match the duration of the KO.
            _finalTime = timer;
            
            //Make the KO Move twice as fast as normal movements.
            base.Game.TargetElapsedTime = timeSpanHalf;

            activateSuper = BYTE_KO;
            koBHTimer.Reinitialize(.5f, TurnOnKO, true);
        }
        /// <summary>
        /// Runs twice per KO: the first call shows the symbol, plays the KO sound, spawns particles
        /// and re-arms for 1.5 s; the second hides the symbol and moves to the round outro, about
        /// two seconds after InitKO.
        /// </summary>
        private void TurnOnKO()
        {
            showKO = !showKO;
            if (showKO)
            {
                //Play KO Sound Effect
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                    BHRoot.GlobalSFXList.Attacks["KO"],
                    BHSaveLoad.GameData.SFXVol / 100f,
                    0, 0);
                ParticleSystem.AddAction(CreateKOParticles);

                koBHTimer.Reinitialize(1.5f, TurnOnKO, true);
            }
            else
            {
                fsm.ChangeState(STATE_ROUND_OUTRO);
            }
        }

        public void enterRoundOutro()
        {
            // Tag 1 marks the wait before DetermineWinner; updateRoundOutro can leave only after
            // DetermineWinner sets it back to 0.
            curBHTimer.tag = 1;
            curBHTimer.Reinitialize(1.5f, DetermineWinner, true);
        }

        public float DeterminePanning(ref Vector2 position)
        {
            // Stereo pan relative to the camera: with stageMiddle 400, x = 500 and a camera at 400
            // give 0.25; the result stays between -1 and 1 while the position is within
            // stageMiddle of the camera.
            return (position.X - camCenter.X) / stageMiddle;
        }

        //For Keeping Character within border.
        public virtual void KeepInBounds(BHFighterBase fighter)
        {
            
        }

        /// <summary>
        /// Used by the one-player mini-games: the second fighter is parked at the center, below the
        /// ground line, and cannot be hit.
        /// </summary>
        protected void ParkUnderFloor(BHFighterBase fighter)
        {
            // LANDING_Y is set as well because the ground shadow is drawn at LANDING_Y, which
            // keeps it under the parked fighter.
            fighter.LANDING_Y = 417.25f;
            fighter.Position.X = stageMiddle;
            fighter.Position.Y = 417.25f;
            fighter.canBeHit = false;
            fighter.cornered = true;
        }

        /// <summary>
        /// Ends the round after the outro delay: the higher health wins the round, equal health
        /// makes both fighters lose it, and a winner then gets a score tally.
        /// </summary>
        protected virtual void DetermineWinner()
        {
            winner = null;
            
            //Reset Timing
            base.Game.TargetElapsedTime = timeSpanDefault;

            if (fighters[0].Health > fighters[1].Health)
            {
                winner = fighters[0];
                fighters[0].WinRound();
                fighters[1].LoseRound();
            }
            else if (fighters[1].Health > fighters[0].Health)
            {
                winner = fighters[1];
                fighters[1].WinRound();
                fighters[0].LoseRound();
            }
            else
            {
                fighters[0].LoseRound();
                fighters[1].LoseRound();
            }
            // Timer 1 and tag 0 let updateRoundOutro move on once at least one more second has
            // passed and the tally has finished.
            timer = 1;
            curBHTimer.tag = 0;

            if (winner != null)
            {
                //Add Tally
                Game.Components.Add(_scoreTallier);
                _scoreTallier.finishAction = ScoreTallyDone;
                // Time bonus is 100,000,000 * remaining / 99, so 49.5 s left gives 50,000,000, and
                // more than 99 s, an infinite clock included, gives 0. The health bonus is
                // 100,000,000 * HealthPercent and the combo bonus 10,000,000 times MaxCombo; the
                // super value comes from the human opponent's input when the winner is AI.
                _scoreTallier.Start((long)Math.Ceiling(100000000 * (_finalTime <= 99 ? _finalTime / 99f : 0d)),
                        (long)Math.Ceiling(100000000f * winner.HealthPercent), 10000000 * winner.MaxCombo,
                        winner.isAI ? winner.opponent.Input.Super : winner.Input.Super, null);
            }
        }

        /// <summary>
        /// Adds the tally's total to the round winner, or to player one when the round had no
        /// winner.
        /// </summary>
        protected void ScoreTallyDone()
        {
            if (winner != null)
                winner.Score += _scoreTallier.TotalScore;
            else
                fighters[0].Score += _scoreTallier.TotalScore;

        }
        #region Ending Stuff
        public void updateRoundOutro()
        {
            if(timer < 0 && curBHTimer.tag == 0 && _scoreTallier.finished)
                fsm.ChangeState(STATE_ROUND_END);
        }

        public void exitRoundOutro()
        {
        }

        /// <summary>
        /// Two round wins end the match; otherwise the fade-and-reset chain runs: one second, then
        /// BeginFadeOut, one more second, then EndFadeOut returns to the round intro.
        /// </summary>
        public virtual void enterRoundEnd()
        {
            if (fighters[0].Wins >= 2 || fighters[1].Wins >= 2)
            {
                fsm.ChangeState(STATE_MATCH_END);
            }
            else
            {
                curBHTimer.Reinitialize(1, BeginFadeOut, true);
            }
        }

        public void exitRoundEnd()
        {

        }

        public void BeginFadeOut()
        {
            // Fighters are reset in the middle of the fade, between its two halves.
            Reset();
            curBHTimer.tag = 1;
            curBHTimer.Reinitialize(1, EndFadeOut, true);
        }
        public void EndFadeOut()
        {
            curBHTimer.tag = 0;
            fsm.ChangeState(STATE_ROUND_INTRO);
        }

        public void updateRoundEnd()
        {
            // Tag 0 covers the second before BeginFadeOut and tag 1 the second after it; the two
            // branches use opposite lerp amounts, so the second fade mirrors the first.
            if (curBHTimer.tag == 0)
            {
                screenBlend = Color.Lerp(Color.White, Color.Black, 1 - curBHTimer.GetPercentage());
            }
            else
            {
                screenBlend = Color.Lerp(Color.White, Color.Black, curBHTimer.GetPercentage());
            }
        }
        #endregion
        #region Match End & Win Screen State

        /// <summary>
        /// After two seconds the timer calls exitMatchEnd itself, which removes and disposes this
        /// component.
        /// </summary>
        public void enterMatchEnd()
        {
            curBHTimer.Reinitialize(2f, exitMatchEnd, true);
        }

        /// <summary>
        /// Picks the next screen by mode: Training and ExBall return to character select, ExBall
        /// first storing the best score for the current ball level; ExCar stores a best score per
        /// character; every other mode, ExVolley included, shows the win screen. base.Dispose()
        /// then runs the Dispose override above.
        /// </summary>
        public void exitMatchEnd()
        {
            Game.Components.Remove(this);
            switch (modeType)
            {
                case BHModeType.Training:
                    BHCharSelect t = new BHCharSelect(Game, modeType, false);
                    Game.Components.Add(t);
                    break;
                case BHModeType.ExVolley:
                default:
                    BHWinScreen win = new BHWinScreen(Game, winner, -1, modeType);
                    Game.Components.Add(win);
                    break;
                case BHModeType.ExBall:
                    BHSaveLoad.GameData.BallGameScores[BHMatchBalls.level] =
                        Math.Max(BHSaveLoad.GameData.BallGameScores[BHMatchBalls.level], fighters[0].Score);
                    BHCharSelect c = new BHCharSelect(Game, modeType, false);
                    Game.Components.Add(c);
                    break;
                case BHModeType.ExCar:
                    {
                        long score = 0;
                        int index = -1;
                        // In single-player car mode, and after a two-player tie, player one's score
                        // is kept. Otherwise the winner's is kept.
                        if (BHMatchCar.playerNumber == 1 || winner == null)
                        {
                            index = fighters[0].ExtraParameters.CharIndex;
                            score = fighters[0].Score;
                            BHCharSelect d = new BHCharSelect(Game, modeType, false);
                            Game.Components.Add(d);
                        }
                        else
                        {
                            index = winner.ExtraParameters.CharIndex;
                            score = winner.Score;
                            BHWinScreen win1 = new BHWinScreen(Game, winner, -1, modeType);
                            Game.Components.Add(win1);
                        }

                        // Keeps the higher of the stored score and the new score for that
                        // character index.
                        BHSaveLoad.GameData.CarGameScores[index] = Math.Max(BHSaveLoad.GameData.CarGameScores[index], score);
                    }
                    break;
            }
            base.Dispose();
        }

        public void updateMatchEnd()
        {
            // Lowers the music by 0.015 per update during the two-second end.
            MediaPlayer.Volume -= .015f;

            // Fades at twice the timer's progress, capped at 1, so the screen is fully black
            // halfway through; a progress value of 0.75 gives a lerp of 0.5.
            screenBlend = Color.Lerp(Color.White, Color.Black, Math.Min(1, 2 * (1 - curBHTimer.GetPercentage())));
        }
        #endregion

        public void DeactivateSuper()
        {
            activateSuper = BYTE_NORMAL;
        }

        private void CreateKOParticles()
        {
            // 750 single particles spawn 20 pixels either side of the camera center and 140 to 160
            // pixels below it, scattering at up to 10 units on each axis.
            for (int i = 0; i < 750; i++)
                ParticleSystem.AddParticles(1,
                    BHRoot.hitSparkTempTexture, BHEffectSystem.random.RandFloat(.1f, 1),
                    CamCenter + BHEffectSystem.random.RandVec2(new Vector2(-20, 140), new Vector2(20, 160)),
                    BHEffectSystem.random.RandVec2(new Vector2(-10), new Vector2(10)),
                    Vector2.Zero, Color.Orange, BHEffectSystem.random.RandVec2(Vector2.One, Vector2.One * 3), 0);
        }
        #endregion


        #region Update/Draw Methods

        /// <summary>
        /// While the system guide is shown nothing but the base update runs; the pause flag freezes
        /// particles, fighters, the FSM and the timers, but the observer still updates.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (!Guide.IsVisible)
            {
                   // To Not Have Timer Tick When Paused.
                if (!pause)
                {
                    float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

                    ParticleSystem.Update(ref elapsedSeconds);

                    // Fighters, the round clock and the combo counter advance only in normal play;
                    // during a super or KO freeze the camera, FSM and timers keep running, so the
                    // freeze can end.
                    if (activateSuper == BYTE_NORMAL)
                    {
                        NormalUpdate(gameTime, elapsedSeconds);
                    }

                    UpdateCamera();

                    // The FSM updates before the timers, so a state change made by a timer
                    // callback gets its first update on the next frame.
                    fsm.Update();
                    if (curBHTimer != null)
                        curBHTimer.Update(elapsedSeconds);
                    if (koBHTimer != null)
                        koBHTimer.Update(elapsedSeconds);
                    if (superBHTimer != null)
                        superBHTimer.Update(elapsedSeconds);
                }
                if (observer != null)
                {
                    observer.Update(gameTime);
                    if (modeType == BHModeType.Challenge)
                    {
                        // In Challenge, gives the controlled fighter energy while that fighter's
                        // own state is STATE_IDLE.
                        if (fighters[((observer.controllingCharPlayerOne) ? 0 : 1)].fsm.State == BHFighterBase.STATE_IDLE)
                            fighters[((observer.controllingCharPlayerOne) ? 0 : 1)].Energy += 10;
                        //Keep Khi's Final Challenge at Max Level always
                        if (observer.controllingCharExtras.CharIndex == BHCharSelect.KHAI_INDEX)
                            observer.UpdateKhaiFinal(ref fighters[((observer.controllingCharPlayerOne) ? 0 : 1)]);
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Aims at the midpoint of the two fighters, or at one fighter during a super or KO, clamps
        /// so the 640-wide view stays on the stage, then eases 12.5% of the way each frame: an old
        /// center of 400 and a target of 480 give 410.
        /// </summary>
        protected virtual void UpdateCamera()
        {
            float old_cc = camCenter.X;
            float CENTER_PERCENTAGE = 0.5f;
            if (activateSuper < BYTE_NORMAL)
                switch (activateSuper)
                {
                    case BYTE_KO:
                        // During a KO the camera frames the fighter with less health; on equal
                        // health it frames player two.
                        CENTER_PERCENTAGE = fighters[0].Health < fighters[1].Health ? 0 : 1;
                        break;
                    case BYTE_SUPER_P1:
                        CENTER_PERCENTAGE = 0;
                        break;
                    case BYTE_SUPER_P2:
                        CENTER_PERCENTAGE = 1;
                        break;
                }
            camCenter.X = MathHelper.Lerp(fighters[0].Position.X, fighters[1].Position.X, CENTER_PERCENTAGE);
            // 320 is half the view width; on an 800 stage the center stays between 320 and 480.
            camCenter.X = MathHelper.Clamp(camCenter.X, 320f, stageMiddle * 2 - 320f);
            camCenter.X = MathHelper.Lerp(camCenter.X, old_cc, .875f);
            CamCenter = camCenter;
        }

        protected virtual void NormalUpdate(GameTime gameTime, float elapsedSeconds)
        {
            if (modeType != BHModeType.Training && modeType != BHModeType.Challenge)
                timer -= elapsedSeconds;
            fighters[0].Update(gameTime);
            fighters[1].Update(gameTime);
            comboCounter.Update(gameTime);

            // NormalUpdate runs only with activateSuper at BYTE_NORMAL, so this branch sees a
            // value set during the fighter or combo updates above. Any special value, KO included,
            // arms the 0.75 s timer that restores normal play; only supers set up the portrait
            // slide and particles.
            if (activateSuper < BYTE_NORMAL)
            {
                if (activateSuper == BYTE_SUPER_P1)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                        BHRoot.GlobalSFXList.Attacks["SuperMove"],
                        BHSaveLoad.GameData.SFXVol / 100f,
                        0, 0);
                    // Player one's large portrait slides in from one screen width left of its goal
                    // at X 0, anchored by its bottom-left corner to the bottom of the 1280x720
                    // screen.
                    superPos.X = -1280;
                    superPos.Y = 720;
                    superGoal.X = 0;
                    superGoal.Y = 720;
                    superOrigin.X = 0;
                    superOrigin.Y = BHRoot.CharLargePortraits[fighters[0].ExtraParameters.CharIndex].Height;
                    ParticleSystem.AddAction(CreateSuperStartParticlesLeft);
                }
                else if (activateSuper == BYTE_SUPER_P2)
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                        BHRoot.GlobalSFXList.Attacks["SuperMove"],
                        BHSaveLoad.GameData.SFXVol / 100f,
                        0, 0);
                    // Mirror for player two: from 2560 to 1280, anchored by the bottom-right
                    // corner and drawn flipped.
                    superPos.X = 2560;
                    superPos.Y = 720;
                    superGoal.X = 1280;
                    superGoal.Y = 720;
                    superOrigin.X = BHRoot.CharLargePortraits[fighters[1].ExtraParameters.CharIndex].Width;
                    superOrigin.Y = BHRoot.CharLargePortraits[fighters[1].ExtraParameters.CharIndex].Height;
                    ParticleSystem.AddAction(CreateSuperStartParticlesRight);
                }
                superBHTimer.Reinitialize(.75f, DeactivateSuper, true);
            }
        }


        private void CreateSuperStartParticlesLeft()
        {
            // Color 90% of the way from white to the fighter's element color.
            Color elementColor = Color.Lerp(Color.White, BHFighterBase.ElementColorDict[fighters[0].Parameters.Element], .9f);
            // 500 particles in a 50-wide strip 200 pixels left of the camera center, spanning the
            // screen height and drifting right at 1 to 20; the right-side version mirrors this 200
            // pixels right of center, drifting left.
            for (int i = 0; i < 500; i++)
                ParticleSystem.AddParticles(1,
                    BHRoot.hitSparkTempTexture, BHEffectSystem.random.RandFloat(2.5f, 5),
                    new Vector2((CamCenter.X - 200), 0) + BHEffectSystem.random.RandVec2(new Vector2(-50, 0), new Vector2(0, 720)),
                    BHEffectSystem.random.RandVec2(new Vector2(1, 0), new Vector2(20, 0)),
                    BHEffectSystem.random.RandVec2(Vector2.Zero, new Vector2(1, 0)),
                    elementColor, BHEffectSystem.random.RandVec2(Vector2.One, Vector2.One * 3.3f), BHEffectSystem.random.RandFloat(0, MathHelper.TwoPi));
        }

        private void CreateSuperStartParticlesRight()
        {
            Color elementColor = Color.Lerp(Color.White, BHFighterBase.ElementColorDict[fighters[1].Parameters.Element], .9f);
            for (int i = 0; i < 500; i++)
                ParticleSystem.AddParticles(1,
                    BHRoot.hitSparkTempTexture, BHEffectSystem.random.RandFloat(2.5f, 5),
                    new Vector2((CamCenter.X + 200), 0) + BHEffectSystem.random.RandVec2(Vector2.Zero, new Vector2(50, 720)),
                    BHEffectSystem.random.RandVec2(new Vector2(-20, 0), new Vector2(-1, 0)),
                    BHEffectSystem.random.RandVec2(new Vector2(-1, 0), Vector2.Zero),
                    elementColor, BHEffectSystem.random.RandVec2(Vector2.One, Vector2.One * 3.3f), 0);
        }

        /// <summary>
        /// Draws the HUD in screen space without camMatrix: portraits, bar frames, win marks,
        /// names, scores, health fills and the clock. Player-two items are flipped or right-aligned
        /// so the layout mirrors.
        /// </summary>
        private void DrawHealth(ref SpriteBatch sb)
        {
            sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            //fighter protraits
            sb.Draw(CharPortraits[0], rectHealthPortraits[0], Color.White);
            sb.Draw(CharPortraits[1], rectHealthPortraits[1], null, Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);

            //Background Textures
            sb.Draw(textureHealth, (vecHealthContainer[0]), rectHealthContainer, Color.White);
            sb.Draw(textureHealth, (vecHealthContainer[1]), rectHealthContainer, Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);

            foreach (int i in Enumerable.Range(0, fighters[0].Wins))
                sb.Draw(textureHealth, WinIconPositions[i], rectWinIcon, Color.White);
            foreach (int i in Enumerable.Range(0, fighters[1].Wins))
                sb.Draw(textureHealth, WinIconPositions[i + 2], rectWinIcon, Color.White);

            sb.DrawString(GameObserver.ChallengeFont, fighters[0].Parameters.Name, vecCharacterNames[0], Color.White, 0, Vector2.Zero, .5f, SpriteEffects.None, 1);
            // Using the measured width times (1, 0) as the origin right-aligns player two's name
            // at its position.
            sb.DrawString(GameObserver.ChallengeFont, fighters[1].Parameters.Name, vecCharacterNames[1], Color.White, 0,
                (GameObserver.ChallengeFont.MeasureString(fighters[1].Parameters.Name)) * new Vector2(1, 0), .5f, SpriteEffects.None, 1);

            // The match's own mode, which the observer shares, so a null observer does not matter.
            if (modeType != BHModeType.Challenge && modeType != BHModeType.Training)
            {
                //draw scores
                sb.DrawString(GameObserver.ChallengeFont, fighters[0].ScoreString, vecDrawScore[0], Color.White, 0, Vector2.Zero, .5f, SpriteEffects.None, 1);
                sb.DrawString(GameObserver.ChallengeFont, fighters[1].ScoreString, vecDrawScore[1], Color.White, 0,
                    (GameObserver.ChallengeFont.MeasureString(fighters[1].ScoreString)) * new Vector2(1, 0), .5f, SpriteEffects.None, 1);
            }

            //Health Bars
            rectHealthBar[0].Width = (int)(198 * fighters[0].HealthPercent);
            rectHealthBar[1].Width = (int)(198 * fighters[1].HealthPercent);
            // Player two's fill is drawn flipped and shifted as it shrinks: at half health the
            // width is 99 and X is 408 + 34 = 442.
            vecHealthBarPositions[1].X = 408 + (133 - rectHealthBar[1].Width);
            sb.Draw(textureHealth, vecHealthBarPositions[0], rectHealthBar[0], Color.White);
            sb.Draw(textureHealth, vecHealthBarPositions[1], rectHealthBar[1], Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);



            // The clock shows only during gameplay and below 100 seconds, so an infinite clock
            // never appears; 7.9 s prints as "07".
            if (fsm.State == BHMatch.STATE_GAMEPLAY && timer < 100)
            {
                string time = ((int)timer).ToString().PadLeft(2, '0');
                sb.DrawString(BHRoot.fontLarge, time, vecTimePosition, Color.White, 0,
                    BHRoot.fontLarge.MeasureString(time) * .5f, .5f, SpriteEffects.None, 0);
            }

            sb.End();
        }

        public override void Draw(GameTime gameTime)
        {
            // Draw order: particles into projTarget, then stage, HUD, fighters, energy and debug
            // boxes into renderTarget, then the menu background and the scaled, tinted
            // renderTarget on the back buffer, then full-resolution overlays.
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            sb.GraphicsDevice.SamplerStates[0] = BHRoot.DefaultSamplerState;

            // DrawEffects leaves renderTarget bound, so every draw until SetRenderTarget(null)
            // lands in it.
            DrawEffects(ref sb);

            //Match Backround
            DrawBackground(ref gameTime, ref sb);
            // The HUD is drawn before the fighters, so fighters appear over it.
            DrawHealth(ref sb);

            #region Fighters Drawn

            DrawAllFighters(gameTime, ref sb);

            #endregion

            //Energy Containers
            DrawEnergy(ref sb);

            #region Attack Boxes Drawn
            if (ShowCollisions)
            {
                sb.Begin(
                    SpriteSortMode.BackToFront,
                    BlendState.NonPremultiplied,
                    null,
                    null,
                    null,
                    null,
                    camMatrix);
                    #region Debugging        
                    foreach (Rectangle box in fighters[0].AttackBoxes)
                    {
                        // Attack boxes appear only while the fighter's attackState is positive.
                        if (fighters[0].attackState > 0)
                            sb.Draw(BHRoot.pixel, box, HIT_BOX_RED);
                    }
                    foreach (BHProjectile prj in fighters[0].Projectiles)
                    {
                        sb.Draw(BHRoot.pixel, prj.Bounds, HIT_BOX_RED);
                    }

                    // Each bounding box is outlined by four 1-pixel lines made by stretching the
                    // single-pixel texture: top, left, bottom, right.
                    sb.Draw(BHRoot.pixel, new Vector2(fighters[0].BoundingBox.X, fighters[0].BoundingBox.Y), null,
                            Color.Blue, 0, Vector2.Zero,
                            new Vector2(fighters[0].BoundingBox.Width, 1), SpriteEffects.None, 0);
                    sb.Draw(BHRoot.pixel, new Vector2(fighters[0].BoundingBox.X, fighters[0].BoundingBox.Y), null,
                        Color.Blue, 0, Vector2.Zero,
                        new Vector2(1, fighters[0].BoundingBox.Height), SpriteEffects.None, 0);
                    sb.Draw(BHRoot.pixel, new Vector2(fighters[0].BoundingBox.X, fighters[0].BoundingBox.Bottom), null,
                        Color.Blue, 0, Vector2.Zero,
                        new Vector2(fighters[0].BoundingBox.Width, 1), SpriteEffects.None, 0);
                    sb.Draw(BHRoot.pixel, new Vector2(fighters[0].BoundingBox.Right, fighters[0].BoundingBox.Y), null,
                        Color.Blue, 0, Vector2.Zero,
                        new Vector2(1, fighters[0].BoundingBox.Height), SpriteEffects.None, 0);

                    sb.Draw(BHRoot.pixel, new Vector2(fighters[1].BoundingBox.X, fighters[1].BoundingBox.Y), null,
                        Color.Gold, 0, Vector2.Zero,
                        new Vector2(fighters[1].BoundingBox.Width, 1), SpriteEffects.None, 0);
                    sb.Draw(BHRoot.pixel, new Vector2(fighters[1].BoundingBox.X, fighters[1].BoundingBox.Y), null,
                        Color.Gold, 0, Vector2.Zero,
                        new Vector2(1, fighters[1].BoundingBox.Height), SpriteEffects.None, 0);
                    sb.Draw(BHRoot.pixel, new Vector2(fighters[1].BoundingBox.X, fighters[1].BoundingBox.Bottom), null,
                        Color.Gold, 0, Vector2.Zero,
                        new Vector2(fighters[1].BoundingBox.Width, 1), SpriteEffects.None, 0);
                    sb.Draw(BHRoot.pixel, new Vector2(fighters[1].BoundingBox.Right, fighters[1].BoundingBox.Y), null,
                        Color.Gold, 0, Vector2.Zero,
                        new Vector2(1, fighters[1].BoundingBox.Height), SpriteEffects.None, 0);

                    #endregion
                sb.End();
            }

            #endregion

            base.Game.GraphicsDevice.SetRenderTarget(null);
            base.Game.GraphicsDevice.Clear(new Color(32,32,32));

            sb.Begin(
                SpriteSortMode.Deferred,
                BlendState.Opaque);

            // The menu background fills the back buffer behind the scaled match image.
            sb.Draw(BattleHighSB.Menu.BHMainMenu.backgroundTexture, Vector2.Zero, null, Color.White);

            sb.End();

            #region Final Draw
            sb.Begin(
                SpriteSortMode.BackToFront,
                BlendState.NonPremultiplied,
                null,
                null,
                null,
                BHRoot.maskEffect);

            sb.GraphicsDevice.SamplerStates[0] = BHRoot.CustomeSamplerState;

            // The 640x360 renderTarget fills the 1280x720 rectangle, scaled twice and tinted by
            // screenBlend.
            sb.Draw(renderTarget, FINAL_DRAW_RECT, screenBlend);
            sb.End();

            // Reinforce blend state settings.
            sb.Begin(
                SpriteSortMode.BackToFront,
                BlendState.AlphaBlend);

            //Draw Combo
            comboCounter.Draw(ref sb);

            #region Characcter Dance When Availabe

            // During a super or KO the screen is darkened by half and the particle layer is drawn
            // over that shade, since DrawAllFighters skipped it; a super also shows the sliding
            // portrait.
            if (activateSuper < BYTE_NORMAL)
            {
                sb.Draw(BHRoot.pixel, FINAL_DRAW_RECT, HALF_TRANS_BLACK);
                sb.Draw(projTarget, FINAL_DRAW_RECT, screenBlend);
                if (activateSuper == BYTE_SUPER_P1)
                {
                    sb.Draw(BHRoot.CharLargePortraits[fighters[0].ExtraParameters.CharIndex], superPos, null, Color.White, 0, superOrigin, 1, SpriteEffects.None, 0);
                    // Each frame moves the portrait by a fraction of 15 * frame seconds of the
                    // remaining distance, a quarter at 60 updates per second.
                    Vector2.Lerp(ref superPos, ref superGoal, 15f * (float)gameTime.ElapsedGameTime.TotalSeconds, out superPos);
                }
                else if (activateSuper == BYTE_SUPER_P2)
                {
                    sb.Draw(BHRoot.CharLargePortraits[fighters[1].ExtraParameters.CharIndex], superPos, null, Color.White, 0, superOrigin, 1, SpriteEffects.FlipHorizontally, 0);
                    Vector2.Lerp(ref superPos, ref superGoal, 15f * (float)gameTime.ElapsedGameTime.TotalSeconds, out superPos);


                }
                
            }

            #endregion

            //Round Count
            sb.DrawString(BHRoot.fontLarge, curMessage,
                new Vector2(BHRoot.RECT_GAME_WINDOW.Center.X, BHRoot.RECT_GAME_WINDOW.Center.Y - 25) - Vector2.One * 4,
                Color.Black, 0, BHRoot.fontLarge.MeasureString(curMessage) * .5f, 1, SpriteEffects.None, 0);
            // The black copy just above is drawn 4 pixels up and left as a shadow under this white
            // banner; an empty message draws nothing.
            sb.DrawString(BHRoot.fontLarge, curMessage,
                new Vector2(BHRoot.RECT_GAME_WINDOW.Center.X, BHRoot.RECT_GAME_WINDOW.Center.Y - 25),
                Color.White, 0, BHRoot.fontLarge.MeasureString(curMessage) * .5f, 1, SpriteEffects.None, 0);
            //KO
            if (showKO)
                colorKO = Color.Lerp(colorKO, Color.White, (float)gameTime.ElapsedGameTime.TotalSeconds * 6);
            else
                colorKO = Color.Lerp(colorKO, Color.Transparent, (float)gameTime.ElapsedGameTime.TotalSeconds * 2);
            // The KO symbol is centered on the window by its origin; it fades in at 6 times the
            // frame seconds and out at 2 times, so it appears three times faster than it
            // disappears.
            sb.Draw(textureKO, new Vector2(BHRoot.RECT_GAME_WINDOW.Center.X, BHRoot.RECT_GAME_WINDOW.Center.Y), null, colorKO, 0, new Vector2(403, 295), 1, SpriteEffects.None, 0);

            //Tally Effect
            _scoreTallier.DrawTally(ref sb);
            sb.End();
            #endregion

            #region Debugging & Dialogue

            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            DrawDebugInformation(ref sb, gameTime);
            if (observer != null)
                observer.Draw(gameTime);
            sb.End();
            #endregion

            // Finish Drawing
            base.Draw(gameTime);
        }

        /// <summary>
        /// Renders all particles with additive blending through the camera into a cleared
        /// projTarget, then binds renderTarget for the rest of the frame.
        /// </summary>
        private void DrawEffects(ref SpriteBatch sb)
        {
            //Draw Projectile
            base.Game.GraphicsDevice.SetRenderTarget(projTarget);
            base.Game.GraphicsDevice.Clear(BHRoot.TRANS_BLACK);

            sb.Begin(
                SpriteSortMode.BackToFront,
                BlendState.Additive,
                    null,
                    null,
                    null,
                    null,
                    camMatrix);

            ParticleSystem.Draw(ref sb);

            sb.End();
            base.Game.GraphicsDevice.SetRenderTarget(renderTarget);
        }

        private void DrawEnergy(ref SpriteBatch sb)
        {
            #region Energy Bars

            sb.Begin(
                SpriteSortMode.BackToFront,
                BlendState.NonPremultiplied);

            rectEnergyBar[0].Width = (int)(131 * fighters[0].EnergyPercent);
            // Player one's bar grows leftward from X 238: at 50% energy the width is 65 and X is
            // 173.
            rectEnergyBar[0].X = 238 - rectEnergyBar[0].Width;
            // Player two's bar keeps X 402 and is drawn flipped.
            rectEnergyBar[1].Width = (int)(131 * fighters[1].EnergyPercent);

            //Energy Bars w/ Element Colors
            sb.Draw(BHRoot.pixel,
                    rectEnergyBar[0],
                    fighters[0].SuperToken ? Color.White : BHFighterBase.ElementColorDict[fighters[0].Parameters.Element]);
            sb.Draw(BHRoot.pixel,
                    rectEnergyBar[1],
                    null,
                    fighters[1].SuperToken ? Color.White : BHFighterBase.ElementColorDict[fighters[1].Parameters.Element],
                    0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);

            //Energy Containers
            sb.Draw(textureEnergyContainer, new Vector2(61, 312), rectEnergyContainer[0], Color.White);
            sb.Draw(textureEnergyContainer, new Vector2(399 - 2, 312), rectEnergyContainer[1], Color.White, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);

            //Symbol Below Glows Yellow
            if (fighters[0].SuperToken)
            {
                sb.Draw(textureEnergyContainer, new Vector2(61, 312), rectEnergySymbol[0], SuperTokenColors[0]);
                // Byte channels wrap around, so adding 64 cycles the alpha every four frames, and
                // the RGB channels add the new alpha, which makes the symbol flash while the token
                // is held.
                SuperTokenColors[0].A += 64;
                SuperTokenColors[0].R += SuperTokenColors[0].A;
                SuperTokenColors[0].G += SuperTokenColors[0].A;
                SuperTokenColors[0].B += SuperTokenColors[0].A;
            }
            if (fighters[1].SuperToken)
            {
                sb.Draw(textureEnergyContainer, new Vector2(397, 312), rectEnergySymbol[1], SuperTokenColors[1], 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
                SuperTokenColors[1].A += 64;
                SuperTokenColors[1].R += SuperTokenColors[1].A;
                SuperTokenColors[1].G += SuperTokenColors[1].A;
                SuperTokenColors[1].B += SuperTokenColors[1].A;
            }

            sb.End();
            #endregion
        }

        protected virtual void DrawBackground(ref GameTime gameTime, ref SpriteBatch sb)
        {
            stage.DrawSelf(ref gameTime, ref sb, ref camMatrix, ref stageDrawRect);
        }

        protected virtual void DrawAllFighters(GameTime gameTime, ref SpriteBatch sb)
        {
            //Draw Shadows.
            DrawFighterShadows(ref sb);

            // The fighter with the lower Depth is drawn first, so the higher Depth ends on top; on
            // equal Depth player one is drawn last.
            if (fighters[0].Depth < fighters[1].Depth)
            {
                DrawFighter(ref sb, gameTime, fighters[0]);
                DrawFighter(ref sb, gameTime, fighters[1]);
            }
            else
            {
                DrawFighter(ref sb, gameTime, fighters[1]);
                DrawFighter(ref sb, gameTime, fighters[0]);
            }
            // During a super or KO the particle layer is drawn later in Draw, over the darkening
            // overlay, instead of here.
            if (activateSuper == BYTE_NORMAL)
                DrawFinalEffects(ref sb);
        }

        /// <summary>
        /// Shadows sit at each fighter's X and landing height, so they stay on the ground while a
        /// fighter is airborne.
        /// </summary>
        protected virtual void DrawFighterShadows(ref SpriteBatch sb)
        {
            sb.Begin(
                SpriteSortMode.BackToFront,
                BlendState.NonPremultiplied,
                null,
                null,
                null,
                null,
                camMatrix);

            groundShadowPosition[0].X = fighters[0].Position.X;
            groundShadowPosition[1].X = fighters[1].Position.X;
            groundShadowPosition[0].Y = fighters[0].LANDING_Y;
            groundShadowPosition[1].Y = fighters[1].LANDING_Y;

            sb.Draw(textureGroundShadow, groundShadowPosition[0], null, Color.Black, 0, groundShadowOrigin, 1, SpriteEffects.None, 0);
            sb.Draw(textureGroundShadow, groundShadowPosition[1], null, Color.Black, 0, groundShadowOrigin, 1, SpriteEffects.None, 0);
            sb.End();
        }

        protected void DrawFinalEffects(ref SpriteBatch sb)
        {
            sb.Begin(
            SpriteSortMode.BackToFront,
                BlendState.NonPremultiplied); //assuming there is no palette needed

            // projTarget and renderTarget are both 640x360, so the particle layer is copied one to
            // one at the origin.
            sb.Draw(projTarget, Vector2.Zero, null, Color.White);
            sb.End();
        }

        protected void DrawFighter(ref SpriteBatch sb, GameTime gameTime, BHFighterBase fighter)
        {
            sb.GraphicsDevice.SamplerStates[0] = BHRoot.CustomeSamplerState;
            // Palette Stuff
            BHRoot.paletteEffect.Parameters["PaletteTexture"].SetValue(fighter.PaletteTexture);
            // Palette row as a normalized texture coordinate: row 3 of an 8-row palette gives
            // 0.375.
            BHRoot.paletteEffect.Parameters["index"].SetValue(fighter.paletteRow * (1f / fighter.PaletteTexture.Height));
            BHRoot.paletteEffect.Parameters["offset"].SetValue(BHRoot.paletteOffset);

            sb.Begin(
                SpriteSortMode.BackToFront,
                BlendState.NonPremultiplied,
                null,
                null,
                null,
                BHRoot.paletteEffect,
                camMatrix);

            fighter.Draw(ref sb, gameTime);
            sb.End();

            // Restores the default sampler for the batches that follow.
            sb.GraphicsDevice.SamplerStates[0] = BHRoot.DefaultSamplerState;
        }

        private void DrawDebugInformation(ref SpriteBatch sb, GameTime gameTime)
        {
            // Input display appears only in Training with the pause-menu option on, and only for
            // player one's input.
            if (BHPauseMenu.ViewInputData && modeType == BHModeType.Training)
            {
                fighters[0].Input.DrawInfo(ref sb);
            }
        }
        #endregion
    }
}
