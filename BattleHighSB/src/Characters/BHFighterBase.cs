/*
 * Implements one fighter in a 2D fighting match: health, energy, score, position, per-update
 * physics, sprite animation, hurt box and attack boxes, all driven by a finite state machine whose
 * states are registered in BuildFSM with handler names and argument arrays. Each Update counts
 * down hit-stop freeze, then reads input, runs CharUpdate (state machine, projectiles, movement,
 * push-apart and stage limits, after-image trail, box placement) and finally advances the
 * animation, whose last frame can move the machine to nextState. Each fighter works against the
 * instance in its opponent field and the static Match, so attacks, throws, pushback, combo scoring
 * and energy gains write directly into the other fighter's fields. An attack runs UpdateAttack,
 * MainAttackUpdate and testHit, which hands the victim to HitByAttack, BlockAttack, CounterAttack
 * or the throw states. The AI methods turn the current states and meters into queued fake inputs
 * for a BHArtificialIntelligence driver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using BattleHighLibrary;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Animation;
using BattleHighLibraryTwo;
using BattleHighSB.Menu;

namespace BattleHighSB.Characters
{
    /// <summary>
    /// The Class that describes all characters in the game.
    /// </summary>
    public class BHFighterBase
    {
        #region DEFINE STATES
        /// <summary>
        /// -1 and -2 are markers stored in nextState rather than states: NextFrame loops the
        /// animation for STATE_EMPTY and holds its last frame for STATE_FREEZE.
        /// </summary>
        protected const int STATE_EMPTY = -1;
        protected const int STATE_FREEZE = -2;
        public const int STATE_IDLE = 100;
        protected const int STATE_IDLE_FREEZE = 99;
        protected const int STATE_ADVANCE = 101;
        protected const int STATE_DASH_ADVANCE = 103;
        protected const int STATE_DASH_RETREAT = 104;
        /// <summary>
        /// The interrupt dash states are the negatives of the plain dash states 103 and 104, and
        /// unlike the markers above they are registered in BuildFSM.
        /// </summary>
        protected const int STATE_INT_DASH_ADVANCE = -103;
        protected const int STATE_INT_DASH_RETREAT = -104;
        protected const int STATE_RETREAT = 102;
        public const int STATE_JMP = 105;
        protected const int STATE_JMP_ADVANCE = 106;
        protected const int STATE_JMP_RETREAT = 107;
        protected const int STATE_CROUCH_ENTER = 108;
        protected const int STATE_CROUCH = 109;
        protected const int STATE_CROUCH_EXIT = 110;
        protected const int STATE_BLOCK_HIGH = 111;
        protected const int STATE_BLOCK_MID = 112;
        protected const int STATE_BLOCK_LOW = 113;
        protected const int STATE_BLOCK_AIR = 114;
        protected const int STATE_HIT_STAND = 115;
        protected const int STATE_HIT_STAND_MID = 116;
        protected const int STATE_HIT_STAND_LOW = 117;
        protected const int STATE_TRIPPED = 118;
        protected const int STATE_HIT_CROUCH = 119;
        protected const int STATE_HIT_CROUCH_LOW = 120;
        protected const int STATE_HIT_AIR_RECOVER = 121;
        protected const int STATE_HIT_LAUNCHED = 122;
        protected const int STATE_HIT_FALL = 123;
        protected const int STATE_ATK_STAND_LP = 124;
        protected const int STATE_ATK_STAND_HP = 125;
        protected const int STATE_ATK_STAND_LK = 126;
        protected const int STATE_ATK_STAND_HK = 127;
        protected const int STATE_ATK_JUMP_LP = 128;
        protected const int STATE_ATK_JUMP_HP = 129;
        protected const int STATE_ATK_JUMP_LK = 130;
        protected const int STATE_ATK_JUMP_HK = 131;
        protected const int STATE_ATK_CROUCH_LP = 132;
        protected const int STATE_ATK_CROUCH_HP = 133;
        protected const int STATE_ATK_CROUCH_LK = 134;
        protected const int STATE_ATK_CROUCH_HK = 135;
        /// <summary>
        /// BuildFSM registers the throw attempt under 136 but fetches its attack data with
        /// GetAttackIndex(STATE_THROW_ATTEMPT), that is 148.
        /// </summary>
        protected const int STATE_ATK_THROW_ATTEMPT = 136;
        protected const int STATE_ATK_OVERHEAD = 137;
        protected const int STATE_INTRO = 138;
        protected const int STATE_WIN = 139;
        protected const int STATE_GETUP = 140;
        protected const int STATE_LOSE = 141;
        protected const int STATE_LIE_DOWN = 142;
        protected const int STATE_RECOVER_STAND = 143;
        protected const int STATE_RECOVER_CROUCH = 144;
        protected const int STATE_RECOVER_AIR = 145;
        protected const int STATE_FALL_LAND = 146;
        protected const int STATE_FALLING = 147;
        protected const int STATE_THROW_ATTEMPT = 148;
        /// <summary>
        /// 149 is 148 plus one, the consecutive pairing that testHit's fsm.State + 1 step relies on
        /// for throw-strength moves.
        /// </summary>
        protected const int STATE_THROW_SUCCESS = 149;
        /// <summary>
        /// BuildFSM registers the overhead under 151 and fetches its attack data with
        /// GetAttackIndex(150).
        /// </summary>
        protected const int STATE_OVERHEAD = 151;
        protected const int STATE_THROW_FORWARD = 160;
        protected const int STATE_THROW_BACK = 161;
        protected const int STATE_BEING_THROWN = 170;
        /// <summary>
        /// testHit sends attacks that reach a fighter in STATE_COUNTER_ENTER to CounterAttack,
        /// which enters the parry state; EnterParry queues STATE_COUNTER_ATTACK as its follow-up.
        /// </summary>
        protected const int STATE_COUNTER_ENTER = 180;
        protected const int STATE_COUNTER_PARRY = 181;
        protected const int STATE_COUNTER_ATTACK = 182;
        #endregion

        #region CONSTANTS
        /// <summary>
        /// Caps for health and energy; HealthPercent and EnergyPercent divide by them, and the AI
        /// code treats an attack whose MinEnergy equals Max_Health as a super.
        /// </summary>
        public const float Max_Health = 1000.0f;
        public const float Max_Energy = 300.0f;
        /// <summary>
        /// 0.2 / 6 is about 0.033 s of hit-stop, set on the victim and usually the attacker by the
        /// hit handlers and counted down by Update.
        /// </summary>
        protected const float DEF_FREEZE = 0.2f / 6.0f;
        /// <summary>
        /// Ground line: Y grows downward, KeepInBounds never lets Position.Y go past it, and every
        /// landing test compares Position.Y with LANDING_Y, which starts at this value.
        /// </summary>
        public const float MAIN_LANGING_Y = 324.0f;
        /// <summary>
        /// Static lookup from each of the five elements to a colour, shared by every fighter.
        /// </summary>
        public static readonly Dictionary<BHFighterElement, Color> ElementColorDict = new Dictionary<BHFighterElement, Color>
        { 
            {BHFighterElement.Rock, Color.Gold},
            {BHFighterElement.Fire, Color.Red},
            {BHFighterElement.Lightning, Color.Blue},
            {BHFighterElement.Water, Color.Cyan},
            {BHFighterElement.Air, Color.Green}
        };
        #endregion

        #region VARIABLES
        /// <summary>
        /// Shared by all fighters; most methods dereference it without a check, and even the Health
        /// setter reads Match.modeType, so it has to be assigned before fighters take damage or
        /// update.
        /// </summary>
        public static BHMatch Match = null;
        //true if the player's back is at the edge of the screen between their left/right bounds
        public bool cornered;
        /// <summary>
        /// Raised by EnterIdle and EnterRetreat and dropped by ExitIdle.
        /// </summary>
        public bool canBlock = true;
        public static readonly float DEF_GRAVITY = 0.5f;

        /// <summary>
        /// Set in Draw from the current animation and frame; CharUpdate reads it for topLeft, so
        /// topLeft uses the frame drawn last.
        /// </summary>
        protected int CurSpriteIndex;
        /// <summary>
        /// Counted in updates, decremented by UpdateLieDown and set back to 25 whenever the fighter
        /// gets up.
        /// </summary>
        public int downTime = 25;

        /// <summary>
        /// Carry the spark origin and tint from HitByAttack or BlockAttack to the CreateHitSpark or
        /// CreateBlockSpark delegate handed to the particle system.
        /// </summary>
        protected Vector2 hitParticlePosition = Vector2.Zero;
        protected Color hitParticleColor = Color.White;
        /// <summary>
        /// Must be assigned before Update runs: KeepInBounds, SideCheck and the hit, throw and dash
        /// code all dereference it, and EnterIdle is the only method here that checks it for null.
        /// </summary>
        public BHFighterBase opponent;
        protected Game game;
        /// <summary>
        /// Character data read throughout: Bounds per boundingIndex, walk and dash speeds, jump
        /// strength, gravity, throw offsets and attack lookup.
        /// </summary>
        BHFighterParameters parameters;
        protected BHFighterExtras extraParameters;
        /// <summary>
        /// AddSFX loads each name into the shared attack sound table, RemoveSFX disposes and
        /// removes them, and PlaySFX plays one by its index in this array.
        /// </summary>
        protected string[] sfxList = new string[] { "Jiro_Foot_Stomp", "Jiro_Rock_Form" };

        // Current Attack to Opponent
        public BHAttackParameters currentHitAttack;
        
        //Used to make each attack start and end at the same time.  0 being not in the active time span, 1 being in span, 2 being at the end of the span
        public byte attackState;

        //used for changing the SFX pointer position.  Reset every time an attack is canceled or re-entered
        protected int SFXState;

        /// <summary>
        /// Seconds of hit-stop left; while it is positive Update does nothing but count it down,
        /// and EnterParry puts 2 s on the opponent.
        /// </summary>
        public float freeze;

        /// <summary>
        /// Starts at 1 so a new fighter counts as standing; HitByAttack's comment lists the values.
        /// </summary>
        public byte grounded = 1;

        protected BHSpriteSheet spriteSheet;
        /// <summary>
        /// Built in the constructor with this fighter as its owner; BuildFSM gives it handler
        /// method names that must exist on this class or a subclass.
        /// </summary>
        public BHFiniteStateMachine fsm;

        /// <summary>
        /// Top-left corner of the drawn sprite in stage coordinates, recomputed at the end of
        /// CharUpdate; the hurt box top and the placement of attack boxes both read it.
        /// </summary>
        protected Vector2 topLeft = Vector2.Zero;
        protected Vector2 curOrigin = Vector2.Zero;

        /// <summary>
        /// paletteRow starts at the constructor's paletteIndex, which originalPaletteRow keeps;
        /// UpdateCounter flashes another row and ExitCounter restores the original.
        /// </summary>
        Texture2D paletteTexture;
        public int paletteRow;
        int originalPaletteRow;

        /// <summary>
        /// Multiplier on animation speed; hit and block handlers set it from DelayT, so it decides
        /// how long a reaction state lasts.
        /// </summary>
        protected float animRate = 1.0f;
        /// <summary>
        /// Cleared by PlayAnimation when the sheet has no animation of that name, leaving the old
        /// name and frame on screen without advancing.
        /// </summary>
        protected bool animCanUpdate;
        /// <summary>
        /// testHit returns at once when the victim's flag is false; knockdown, lying down, get-up
        /// and throwing clear it.
        /// </summary>
        public bool canBeHit = true;
        protected float animTime = 0f;
        public int animCurrentFrame = 0;
        /// <summary>
        /// Draw and CharUpdate index the sprite sheet with this name, so it must name a real
        /// animation by the first draw.
        /// </summary>
        protected String animCurrentAnimation = "undefined";

        /// <summary>
        /// Hurt box in stage coordinates rebuilt every CharUpdate; attack boxes and push-apart test
        /// against the opponent's copy.
        /// </summary>
        protected Rectangle boundingBox;
        /// <summary>
        /// Index into parameters.Bounds for the hurt box size: set to 0 on the ground, 1 in
        /// EnterJump, 2 in initKO.
        /// </summary>
        protected int boundingIndex;
        /// <summary>
        /// BuildFSM replaces this with ten far-off 1x1 boxes; MainAttackUpdate writes one entry per
        /// attack bound, so an attack may carry at most ten boxes.
        /// </summary>
        protected Rectangle[] attackBoxes = new Rectangle[10];
        protected BHAttackTargets block;

        /// <summary>
        /// Raised only by WinRound.
        /// </summary>
        public int Wins;
        public bool isAI;

        /// <summary>
        /// PosDiff is this update's total movement after bounds clamping; MainAttackUpdate offsets
        /// live attack boxes by it so they travel with the fighter.
        /// </summary>
        protected Vector2 PrePosition;
        protected Vector2 PosDiff;
        /// <summary>
        /// The anchor point of the sprite: drawing places the frame's origin here and the hurt box
        /// is centred on its X.
        /// </summary>
        public Vector2 Position = new Vector2(100.0f);
        /// <summary>
        /// Added to Position once per update without scaling by elapsed time, so speeds are pixels
        /// per update.
        /// </summary>
        public Vector2 speed;
        /// <summary>
        /// Added to speed.Y each update, while friction scales speed.X by 1 - friction, so 0.075
        /// keeps 92.5 percent of the horizontal speed each update.
        /// </summary>
        public float gravity;
        public float friction;

        /// <summary>
        /// Per-fighter ground line compared by every landing check; it starts at MAIN_LANGING_Y.
        /// </summary>
        public float LANDING_Y = MAIN_LANGING_Y;
        
        #region Properties
        public BHFighterParameters Parameters { get { return parameters; } }
        public BHFighterExtras ExtraParameters { get { return extraParameters; } }
        public int CurrentState { get { return fsm.State; } }
        public Texture2D PaletteTexture { get { return paletteTexture; } set { paletteTexture = value; } }
        public Rectangle BoundingBox { get { return boundingBox; } }
        public Rectangle[] AttackBoxes { get { return attackBoxes; } }

        private float health = 0;
        /// <summary>
        /// Only writes through this property apply the mode rules and start a KO; the constructor
        /// writes the field directly to begin at full health.
        /// </summary>
        public virtual float Health
        {
            get
            {
                return health;
            }
            set
            {
                // In the ExCar mode health is pinned at full and every change is ignored.
                if (Match.modeType == BHModeType.ExCar)
                {
                    health = Max_Health;
                    return;
                }

                // Once a winner is decided, health is frozen.
                if (Match.determinedWinner == true)
                {
                    return;
                }

                // Only the step from alive to dead is caught; in Training and Challenge the
                // fighter is refilled instead of knocked out, and a KO during a super
                // (activateSuper 250) or outside gameplay is dropped, leaving health unchanged.
                if (health > 0.0f && value <= 0.0f)
                {
                    if (Match.modeType != BHModeType.Training && Match.modeType != BHModeType.Challenge)
                    {
                        if (Match.IsInGamePlay && Match.activateSuper != 250)
                        {
                            health = 0.0f;
                            initKO();
                        }
                    }
                    else
                    {
                        health = Max_Health;
                    }

                    return;
                }

                // Every other value, including one above Max_Health or a further change while
                // already at 0, is stored as given.
                health = value;
            }
        }
        /// <summary>
        /// 0 to 1 while health is in range; AIDefenseUpdate adds guard tickets below 0.5.
        /// </summary>
        public float HealthPercent { get { return health / Max_Health; } }
        /// <summary>
        /// Setting true leaves energy alone; setting false halves energy every time, even when the
        /// token was already false.
        /// </summary>
        public virtual bool SuperToken
        { 
            get { return _superToken; }
            set
            {   
                _superToken = value;
                if(_superToken == false)
                {
                    // Halving runs through the Energy setter and its clamp.
                    Energy *= 0.5f;
                }
            } 
        }
        /// <summary>
        /// Public backing field: writing it directly skips the halving in SuperToken.
        /// </summary>
        public bool _superToken = false;
        /// <summary>
        /// Best combo so far, raised in ResetComboCounter and cleared by Reset.
        /// </summary>
        protected int maxCombo = 0;
        public int MaxCombo { get { return maxCombo; } }
     
        /// <summary>
        /// Starts at 100, exactly the cost of one interrupt dash.
        /// </summary>
        protected float energy = 100.0f;
        public virtual float Energy
        {
            get { return energy; }
            set
            {
                // Energy cannot rise while an after-image trail is active, so an interrupt dash
                // earns nothing back during its trail.
                if (value > energy)
                {
                    if(ShadowLength > 0)
                    {
                        return;
                    }
                }

                // Clamped to 0..300, so 290 + 20 stores 300 and 50 - 100 stores 0; decreases are
                // never blocked by the trail check above.
                energy = MathHelper.Clamp(value, 0.0f, Max_Energy);
                
                // Reaching the cap grants the super token; clearing the token later halves the
                // energy held, so 300 becomes 150.
                if (energy == Max_Energy)
                {
                    SuperToken = true;
                }
            }
        }

        /// <summary>
        /// 0 to 1; AIDefenseUpdate treats 0.99 and above as a full meter.
        /// </summary>
        public float EnergyPercent { get { return energy / Max_Energy; } }
        
        /// <summary>
        /// ScoreString is rebuilt on every set, so it matches Score as long as writes go through
        /// this property rather than _score.
        /// </summary>
        public long Score
        {
            get { return _score; }
            set { 
                _score = value; 
                // Score is shown as 12 zero-padded digits, so 250 shows as 000000000250.
                ScoreString = _score.ToString().PadLeft(12, '0'); 
            }
        }
        protected long _score = 0;
        /// <summary>
        /// Starts as twelve zeros to match the starting score of 0.
        /// </summary>
        public string ScoreString = "0".PadLeft(12, '0');

        /// <summary>
        /// Holds the side from before the latest Side assignment.
        /// </summary>
        private int preSide = 1;
        //used for determining who is the player 1 and who is player 2
        // 1 being player 1, -1 being player 2
        private int side = 1;
        /// <summary>
        /// Writes go through SideCheck's Side *= -1 and Reset's fighterIndex + 1; mirror and the
        /// input's side follow every assignment.
        /// </summary>
        public int Side
        {
            get
            {
                return side;
            }
            set
            {
                preSide = side;
                this.side = value;

                if (side == 1)
                {
                    mirror = SpriteEffects.None;
                }
                else
                {
                    // Any value other than 1 is treated as -1; Reset relies on this, since
                    // fighterIndex + 1 is 2 for the second fighter.
                    this.side = -1;
                    mirror = SpriteEffects.FlipHorizontally;
                }
                // The input must know the side so forward and back map to the right physical
                // direction.
                input.Side = side;
            }
        }

        public BHMatchInput Input { get { return input; } }

        protected bool canAttack = true;

        //used for blocking, being hit, etc.  0 is Stand, 1 is Crouch, 2 is Air.  Mostly useful for throwing attempts
        public byte blockState;

        /// <summary>
        /// Either a player input or a BHArtificialIntelligence, which the constructor detects to
        /// set isAI; the Side setter keeps its side in step with this fighter.
        /// </summary>
        protected BHMatchInput input;

        /// <summary>
        /// Sprite layer depth passed to SpriteBatch.Draw: attacks set 0.6, throws set 0.61 with the
        /// victim at 0.41, and ExitAttack and ExitBeingThrown restore 0.5.
        /// </summary>
        protected float depth = 0.5f;
        public float Depth { get { return depth; } set { depth = value; } }
        
        /// <summary>
        /// Reset maps 0 to side 1 and 1 to side -1; it also indexes the match's per-fighter data
        /// such as comboTime, the combo tally and CheckMySide.
        /// </summary>
        private int fighterIndex;
        public int FighterIndex { get { return fighterIndex; } }

        /// <summary>
        /// The state NextFrame enters when the current animation runs out, or one of the markers
        /// STATE_FREEZE and STATE_EMPTY; most enter handlers set it.
        /// </summary>
        public int nextState = STATE_EMPTY;

        /// <summary>
        /// The Side setter keeps this in step with side: None for side 1, FlipHorizontally for side
        /// -1.
        /// </summary>
        private SpriteEffects mirror = SpriteEffects.FlipHorizontally;
        public SpriteEffects Mirror { get { return mirror; } }

        /// <summary>
        /// Empty by default; CharUpdate updates each projectile, Draw draws them after the fighter
        /// and Reset destroys them.
        /// </summary>
        public BHProjectile[] Projectiles = new BHProjectile[0];

        #region SHADOW VARIABLES
        /// <summary>
        /// Ten after-image slots used as a queue: CharUpdate moves the front slot to the back with
        /// the current pose, so index 0 is the oldest, and Draw tints higher indices further toward
        /// white.
        /// </summary>
        public List<ShadowParameters> shadowList = new List<ShadowParameters>() { new ShadowParameters(), new ShadowParameters(), new ShadowParameters(), new ShadowParameters(), new ShadowParameters(), new ShadowParameters(), new ShadowParameters(), new ShadowParameters(), new ShadowParameters(), new ShadowParameters() };
        /// <summary>
        /// Seconds until the next slot is recycled.
        /// </summary>
        public float shadowTimer = 0.0f;
        public bool shadowDraw = false;
        protected double _shadowLength = 0.0;
        /// <summary>
        /// Seconds of trail left; the setter clamps at 0 and keeps shadowDraw true exactly while
        /// the value is positive, so CharUpdate's per-update subtraction switches the trail off.
        /// </summary>
        public double ShadowLength { 
            get
            { 
                return _shadowLength; 
            }
            set 
            { 
                _shadowLength = Math.Max(0.0, value);
                shadowDraw = _shadowLength > 0.0;
            }
        }
        #endregion

        public long storedScore = 0;

        protected short _comboCounter = 0;
        /// <summary>
        /// Counts hits this fighter has landed in the current combo; the victim's HitByAttack
        /// increments it and ResetComboCounter clears it.
        /// </summary>
        public short ComboCounter 
        {
            get 
            {
                return _comboCounter;
            }
            set
            {
                // In car matches each new hit restarts the combo display timer at 0.5 s.
                if (value > 0)
                {
                    if (Match is BHMatchCar)
                    {
                        ((BHMatchCar)Match).comboTime[fighterIndex] = 0.5f;
                    }
                }
                _comboCounter = value;
            }
        }
        #endregion
        #endregion

        

        /// <summary>
        /// Creates a fighter to be Drawn within an instance of BHMatch
        /// </summary>
        /// <param name="game">The Game that this BHFighter belongs to</param>
        /// <param name="parameters">The parameter data that will used to detmine the strengths and weaknesses of BHFighter</param>
        public BHFighterBase(Game game, BHFighterParameters parameters, BHFighterExtras extras, BHSpriteSheet spriteSheet, Texture2D palette, int paletteIndex, int fighterIndex, BHMatchInput input)
        {
            // The palette and identity fields are stored first; health is written to the field,
            // bypassing the Health setter and its reads of Match.
            this.paletteTexture = palette;
            this.originalPaletteRow = paletteIndex;
            this.paletteRow = this.originalPaletteRow;
            this.fighterIndex = fighterIndex;
            this.input = input;
            this.game = game;
            this.parameters = parameters;
            this.spriteSheet = spriteSheet;
            this.health = Max_Health;
            
            // BuildFSM is virtual and called last, so an override runs before any derived
            // constructor body; it reads parameters for attack lookups and ends by entering
            // STATE_IDLE_FREEZE.
            this.fsm = new BHFiniteStateMachine(parameters.Name, this);
            this.extraParameters = extras;
            // AI control is known only from the input's type.
            if (input is BHArtificialIntelligence)
            {
                this.isAI = true;
            }
            BuildFSM();
        }
        
        /// <summary>
        /// Starts the named animation from frame 0.
        /// </summary>
        public void PlayAnimation(String animationString)
        {
            PlayAnimation(animationString, 0);
        }
        
        public void PlayAnimation(String animationString,int frame)
        {
            // animCanUpdate is cleared before the lookup so an unknown name stops the animation
            // instead of failing; animTime is not reset, so time left over from the previous
            // animation carries into the new one.
            animCanUpdate = false;
            
            if (spriteSheet.Animations.Keys.Contains(animationString))
            {
                this.animCurrentAnimation = animationString;
                this.animCurrentFrame = frame;
                animCanUpdate = true;
            }
        }

        /// <summary>
        /// Counts the round and enters STATE_WIN, whose EnterWin picks the grounded or airborne
        /// branch.
        /// </summary>
        public void WinRound()
        {
            Wins++;
            fsm.ChangeState(STATE_WIN);
        }

        /// <summary>
        /// On the ground the pose plays and holds its last frame; in the air the fall animation
        /// plays under gravity 0.5 with the trail cut, and UpdateWin re-enters STATE_WIN after
        /// landing, which then takes the grounded branch.
        /// </summary>
        public virtual void EnterWin(string anim, float rate, string animJump)
        {
            if (grounded > 0)
            {
                animRate = rate;
                speed    = Vector2.Zero;
                gravity  = 0.0f;
                friction = 0.0f;
                PlayAnimation(anim);
                nextState = STATE_FREEZE;
            }
            else
            {
                speed    = Vector2.Zero;
                gravity  = 0.5f;
                friction = 0.0f;
                ShadowLength = 0.0;
                PlayAnimation(animJump);
                nextState = STATE_FREEZE;
            }
        }

        /// <summary>
        /// Waits only while the pose is not yet playing; KeepInBounds caps Y at LANDING_Y, so a
        /// falling fighter always meets the test once it reaches the ground.
        /// </summary>
        public virtual void UpdateWin(string anim)
        {
            if (animCurrentAnimation != anim)
            {
                if (Position.Y >= LANDING_Y)
                {
                    grounded = 1;
                    fsm.ChangeState(STATE_WIN);
                }
            }
        }

        /// <summary>
        /// Only a fighter with health left is frozen in idle; a knocked-out fighter stays in its KO
        /// fall states.
        /// </summary>
        public void LoseRound()
        {
            if (health > 0.0f)
            {
                fsm.ChangeState(STATE_IDLE_FREEZE);
            }
        }

        /// <summary>
        /// Loads each name in sfxList from the SFX content folder under aName; a name already in
        /// the shared table is reused, and RemoveSFX later disposes and removes that entry
        /// whichever fighter loaded it.
        /// </summary>
        protected void AddSFX(Game game, string aName)
        {
            ContentManager content = ((BHRoot)game).contentAudio;

            foreach(string sfxName in sfxList)
            {
                if(!BHRoot.GlobalSFXList.Attacks.Keys.Contains(sfxName))
                {
                    BHRoot.GlobalSFXList.Attacks.Add(sfxName, content.Load<SoundEffect>("SFX\\" + aName + "\\" + sfxName));
                }
            }
        }

        /// <summary>
        /// Disposes each listed sound before removing its table entry, so no sound object is left
        /// referenced by the table.
        /// </summary>
        public void RemoveSFX()
        {
            foreach (string sfxName in sfxList)
            {
                if(BHRoot.GlobalSFXList.Attacks.Keys.Contains(sfxName))
                {
                    BHRoot.GlobalSFXList.Attacks[sfxName].Dispose();
                    BHRoot.GlobalSFXList.Attacks.Remove(sfxName);
                }
            }
        }

        /// <summary>
        /// Runs once per game update: positions and speeds change per update, while freeze,
        /// animation and trail timers use elapsed seconds.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // While frozen nothing runs, not input, state machine, physics or animation; hit-stop
            // and parry freezes work this way.
            if(freeze > 0.0f)
            {
                freeze -= elapsedSeconds;
                return;
            }

            //If there's no match in progress, don't update the input
            if (Match.IsInGamePlay)
            {
                input.Update(gameTime);
            }
            // CharUpdate still runs outside gameplay, so the state machine and physics continue
            // without fresh input.
            CharUpdate(gameTime);

            // NextFrame can change state here after fsm.Update already ran, so a fighter may
            // change state twice in one update.
            if (animCanUpdate)
            {
                UpdateAnimation(elapsedSeconds);
            }

            // The round outro is excluded from opening the pause menu.
            if(input.Super.CheckGamePadPress(Buttons.Start) && Match.State != BHMatch.STATE_ROUND_OUTRO)
            {
                // Pausing sets the static pause flag, pauses every playing sound instance and adds
                // the pause menu as a game component, handing it input.Super.
                BHMatch.pause = true;
                BHPauseMenu.Activate(game, extraParameters.CharIndex, input.Super);
                BHSFXList.PauseResumeSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList, true);
                game.Components.Add(BHPauseMenu.GetInstance());
            }

            // Back resets the match statistics, and only in Challenge and Training modes.
            if (input.Super.CheckGamePadPress(Buttons.Back) && Match != null)
            {
                if (Match.modeType == BHModeType.Challenge || Match.modeType == BHModeType.Training)
                {
                    Match.ResetStats();
                }
            }
        }

        /// <summary>
        /// Interrupt dash costs 100 energy, charged in its Enter handler; a double forward tap
        /// (direction code 16 twice in the queue) advances and a double back tap (8) retreats.
        /// </summary>
        public bool CheckForIntDash()
        {
            if (energy < 100.0f)
            {
                return false;
            }

            // Direction and button queue codes are the input library's bit values; the order of
            // these checks sets priority when several inputs are queued.
            if (input.testDirQueue(16, 0) && input.testDirQueue(16, 1))
            {
                fsm.ChangeState(STATE_INT_DASH_ADVANCE);
                return true;
            }
            else if (input.testDirQueue(8, 0) && input.testDirQueue(8, 1))
            {
                fsm.ChangeState(STATE_INT_DASH_RETREAT);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Indexes the sprite sheet with the current animation name and frame, so both must be
        /// valid when drawing.
        /// </summary>
        public void Draw(ref SpriteBatch sb, GameTime gameTime)
        {
            // The custom sampler state is applied to slot 0 on every draw.
            sb.GraphicsDevice.SamplerStates[0] = BHRoot.CustomeSamplerState;
            // CurSpriteIndex set here is what CharUpdate reads for topLeft on the next update.
            CurSpriteIndex = spriteSheet.Animations[animCurrentAnimation][animCurrentFrame];
            curOrigin = spriteSheet.GetOrigin(CurSpriteIndex);
            
            if (mirror == SpriteEffects.FlipHorizontally)
            {
                // The origin is mirrored across the frame width when flipped: origin X 20 in a 100
                // px wide frame becomes 80, keeping the anchor on the same body point.
                curOrigin.X = spriteSheet.GetRectangle(CurSpriteIndex).Width - curOrigin.X;
            }

            
            if (shadowDraw)
            {
                // Slot i is tinted from half-transparent blue at i = 0 toward white by 10 percent
                // per slot, so slot 9 is 90 percent white; each slot draws its own stored frame,
                // origin, flip and depth.
                for (int i = 0; i < shadowList.Count; i++)
                {
                    Color thisColor = Color.Lerp(new Color(0, 0, 255, 128), Color.White, i * 0.1f);
                    sb.Draw(spriteSheet.Texture, shadowList[i].position, shadowList[i].drawRect, thisColor, 0.0f, shadowList[i].origin, 1.0f, shadowList[i].mirror, shadowList[i].depth);
                }
            }

            // The fighter is drawn after the trail with no tint.
            sb.Draw(spriteSheet.Texture, Position, spriteSheet.GetRectangle(CurSpriteIndex), Color.White, 0, curOrigin, 1.0f, Mirror, depth);

            // Projectiles are drawn with this fighter's sprite sheet.
            foreach (BHProjectile proj in Projectiles)
            {
                proj.Draw(gameTime, ref sb, ref spriteSheet);
            }
        }//end Draw(...)

        #region UPDATE FUNCTIONS
        protected virtual void CharUpdate(GameTime gameTime)
        {
            // Taken before fsm.Update, so an enter handler that sets ShadowLength this update is
            // seen below as the trail switching on.
            bool oldDraw = shadowDraw;
            

            //the base of stuff happening with the Character class
            PrePosition = Position;
            // PrePosition is captured before the state machine runs, so moves made by handlers,
            // such as throw offsets or the get-up slide, count in PosDiff.
            fsm.Update();
            foreach (BHProjectile proj in Projectiles)
            {
                proj.Update(gameTime);
            }

            // Order matters: move by the old speed, then apply gravity and friction, then clamp,
            // so PosDiff holds this update's true movement for the attack boxes.
            Position += speed;
            // With gravity 0.5 and a jump speed of -10, speed.Y reaches 0 after 20 updates.
            speed.Y += gravity;
            speed.X *= (1.0f - friction);

            // Runs after movement so overlap, the 540 px limit and the stage bounds act on this
            // update's new position.
            KeepInBounds();

         
            // Measured after clamping, so a fighter stopped by the stage edge gets PosDiff 0 and
            // its attack boxes stay put.
            PosDiff = Position - PrePosition;

            // The hurt box is centred on Position.X with width and height from the Bounds entry
            // chosen by boundingIndex (0 stand, 1 jump, 2 knocked down as set elsewhere); its top
            // comes from topLeft of the previous update.
            boundingBox.X = (int)Position.X - parameters.Bounds[this.boundingIndex].X / 2;
            // The hurt box top comes from topLeft, which is computed at the end of this method, so
            // it trails the sprite by one update.
            boundingBox.Y = (int)topLeft.Y;

            boundingBox.Width = parameters.Bounds[boundingIndex].X;
            boundingBox.Height = parameters.Bounds[boundingIndex].Y;


            // When trails switch on, every slot is filled with the current pose so no stale
            // after-images show; otherwise the oldest slot is recycled every 0.06 s, so ten slots
            // cover about 0.6 s of motion.
            if (shadowDraw && !oldDraw)
            {
                for (int i = 0; i < shadowList.Count; i++)
                {
                    ShadowParameters thisShadow = shadowList[i];

                    thisShadow.origin = curOrigin;
                    thisShadow.color = Color.White;
                    thisShadow.mirror = mirror;
                    thisShadow.drawRect = spriteSheet.GetRectangle(spriteSheet.Animations[animCurrentAnimation][animCurrentFrame]);
                    thisShadow.depth = depth;
                    thisShadow.position = Position;

                    shadowList[i] = thisShadow;
                }
            }
            else
            {
                // The trail keeps recording whenever it is not switching on, drawn or not, so the
                // slots always hold recent poses.
                shadowTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (shadowTimer <= 0.0f)
                {
                    // Moves the oldest slot to the end with the current pose; the next-oldest
                    // becomes index 0.
                    ShadowParameters thisShadow = shadowList[0];
                    shadowList.RemoveAt(0);
                    thisShadow.origin = curOrigin;
                    thisShadow.color = Color.White;
                    thisShadow.mirror = mirror;
                    thisShadow.drawRect = spriteSheet.GetRectangle(spriteSheet.Animations[animCurrentAnimation][animCurrentFrame]);
                    thisShadow.depth = depth;

                    thisShadow.position = Position;
                    shadowList.Add(thisShadow);
                    // Interval before the next slot is recycled.
                    shadowTimer = 0.06f;
                }
            }

            // The ShadowLength setter stops at 0 and turns drawing off.
            ShadowLength -= gameTime.ElapsedGameTime.TotalSeconds;
            // For side -1 this adds a full frame width, keeping topLeft on the sprite's left edge
            // when it is drawn flipped.
            topLeft.X = Position.X - curOrigin.X - spriteSheet.GetRectangle(CurSpriteIndex).Width * (0.5f * (side - 1));
            // The sprite top sits curOrigin.Y above Position.Y.
            topLeft.Y = Position.Y - curOrigin.Y;
        }//end CharUpdate(...)

        private void KeepInBounds()
        {
            cornered = false;
            // Math.Min caps Y at the ground line since Y grows downward; landing checks then see Y
            // equal to LANDING_Y.
            Position.Y = Math.Min(LANDING_Y, Position.Y);

            // Overlap push-out only applies while neither fighter is in a throw (grounded 3); the
            // threshold is 55 percent of this fighter's box width.
            float distance = Math.Abs(opponent.Position.X - Position.X);
            // Both hurt boxes here are from the previous update, because CharUpdate rebuilds this
            // fighter's box only after KeepInBounds returns; grounded 3 marks a throw.
            if (boundingBox.Intersects(opponent.boundingBox) && grounded < 3)
            {
                // With a box width of 80 the threshold is 44 px between the two Position.X values.
                if (distance < boundingBox.Width * 0.55f)
                {
                    // The opponent is shoved by this fighter's own speed first; if that puts them
                    // on a stage edge, this fighter is placed beside them instead.
                    opponent.Position.X += speed.X;

                    if (opponent.Position.X <= BHMatch.CHARACTER_BOUNDS.Left)
                    {
                        // With the opponent pinned at the left bound, width 80 and speed.X -4,
                        // this fighter is placed 44 + 4 = 48 px right of them.
                        Position.X = opponent.Position.X + boundingBox.Width * 0.55f - speed.X;
                    }
                    else if (opponent.Position.X >= BHMatch.CHARACTER_BOUNDS.Right)
                    {
                        // Mirror of the left-edge case: this fighter is placed on the opponent's
                        // left.
                        Position.X = opponent.Position.X - boundingBox.Width * 0.55f - speed.X;
                    }
                    else
                    {
                        // Steps back half a pixel at a time away from the opponent until the gap
                        // reaches the threshold; the direction flips when the fighters have
                        // crossed over.
                        while (distance < boundingBox.Width * 0.55f)
                        {
                            // thisSide is the direction to step back, reversed when the fighters
                            // have crossed so the step still goes away from the opponent.
                            int thisSide = side;
                            if (side == 1)
                            {
                                if (Position.X > opponent.Position.X)
                                {
                                    thisSide *= -1;
                                }
                            }
                            else
                            {
                                if (Position.X < opponent.Position.X)
                                {
                                    thisSide *= -1;
                                }
                            }
                            // Each pass moves 0.5 px: a gap of 30 against a 44 threshold takes 28
                            // passes.
                            Position.X -= 0.5f * thisSide;
                            distance = Math.Abs(opponent.Position.X - Position.X);
                        }
                    }
                }
            }
            else
            {
                // Outside overlap the fighters are pulled together in half-pixel steps until at
                // most 540 px apart, keeping both on one screen.
                while(distance > 540)
                {
                    // Only this fighter moves; a 560 px gap takes 40 half-pixel passes to reach
                    // 540.
                    if (Position.X < opponent.Position.X)
                    {
                        Position.X += 0.5f;
                    }
                    else
                    {
                        Position.X -= 0.5f;
                    }
                    distance = Math.Abs(opponent.Position.X - Position.X);
                }
            }

            // cornered is set only when this clamp moves the fighter, so a fighter resting exactly
            // on a bound is not cornered; HitMovementReaction also tests Position.X against the
            // bounds for that case.
            if (Position.X > BHMatch.CHARACTER_BOUNDS.Right)
            {
                Position.X = BHMatch.CHARACTER_BOUNDS.Right;
                cornered = true;
            }
            else if (Position.X < BHMatch.CHARACTER_BOUNDS.Left)
            {
                Position.X = BHMatch.CHARACTER_BOUNDS.Left;
                cornered = true;
            }

            // The match gets the final say on position after these fighter-level limits.
            Match.KeepInBounds(this);
        }//end KeepInBounds()

        /// <summary>
        /// Button codes are tested at queue slot 0 in the order 32, 128, 64, 256, leading to the
        /// LP, HP, LK and HK jump attacks; the first match wins.
        /// </summary>
        protected virtual bool JumpingAttackCheck()
        {
            if(input.testBtnQueue(32, 0))
            {
                fsm.ChangeState(STATE_ATK_JUMP_LP);
                return true;
            }
            else if (input.testBtnQueue(128, 0))
            {
                fsm.ChangeState(STATE_ATK_JUMP_HP);
                return true;
            }
            else if (input.testBtnQueue(64, 0))
            { 
                fsm.ChangeState(STATE_ATK_JUMP_LK);
                return true;
            }
            else if (input.testBtnQueue(256, 0))
            {
                fsm.ChangeState(STATE_ATK_JUMP_HK);
                return true;
            }

            return false;
        }//end JumpingAttackCheck()


        public virtual bool StandingAttackCheck()
        {
            // SideCheck runs first so up-left and up-right map to advance or retreat for the
            // current facing.
            SideCheck();
            // Priority: jumps, crouch, dashes, then LP, HP, LK, HK, overhead or parry, then throw.
            // The first match wins and returns true so the caller stops processing this update.
            if (input.isUpDown())
            {
                // With up held, left is a back jump on side 1 and a forward jump on side -1; right
                // is the reverse.
                if (input.isLeftDown())
                {
                    if (side == 1)
                    {
                        fsm.ChangeState(STATE_JMP_RETREAT);
                    }
                    else
                    {
                        fsm.ChangeState(STATE_JMP_ADVANCE);
                    }
                    return true;
                }
                else if (input.isRightDown())
                {
                    if (side == 1)
                    {
                        fsm.ChangeState(STATE_JMP_ADVANCE);
                    }
                    else
                    {
                        fsm.ChangeState(STATE_JMP_RETREAT);
                    }
                    return true;
                }
                else
                {
                    fsm.ChangeState(STATE_JMP);
                    return true;
                }
            }
            else if (input.isDownDown())
            {
                fsm.ChangeState(STATE_CROUCH_ENTER);
                return true;
            }
            else if (input.testDirQueue(16, 0) && input.testDirQueue(16, 1))
            {
                fsm.ChangeState(STATE_DASH_ADVANCE);
                return true;
            }
            else if (input.testDirQueue(8, 0) && input.testDirQueue(8, 1))
            {
                fsm.ChangeState(STATE_DASH_RETREAT);
                return true;
            }
            else if (input.testBtnQueue(32, 0))
            {
                fsm.ChangeState(STATE_ATK_STAND_LP);
                return true;
            }
            else if (input.testBtnQueue(128, 0))
            {
                fsm.ChangeState(STATE_ATK_STAND_HP);
                return true;
            }
            else if (input.testBtnQueue(64, 0))
            {
                fsm.ChangeState(STATE_ATK_STAND_LK);
                return true;
            }
            else if (input.testBtnQueue(256, 0))
            {
                fsm.ChangeState(STATE_ATK_STAND_HK);
                return true;
            }
            else if (input.testBtnQueue(1024, 0))
            {
                // Back plus the overhead button tries a parry first; if the fighter has none, it
                // falls through to a normal overhead.
                if (input.isBackDown() && CheckForParry())
                {
                    return true;
                }

                fsm.ChangeState(STATE_OVERHEAD);
                return true;
            }
            else if (input.testBtnQueue(512, 0))
            {
                fsm.ChangeState(STATE_ATK_THROW_ATTEMPT);
                return true;
            }

            return false;
                    
        }//end StandingAttackCheck()

        /// <summary>
        /// The base fighter has no specials, so every caller of these hooks falls through to normal
        /// attacks.
        /// </summary>
        protected virtual bool StandingSpecialCheck()
        {
            return false;
        }

        protected virtual bool JumpingSpecialCheck()
        {
            return false;
        }

        /// <summary>
        /// While this returns false, back plus the overhead button always becomes a plain overhead.
        /// </summary>
        public virtual bool CheckForParry()
        {
            return false;
        }

        public void SideCheck()
        {
            if (this.side == 1)
            {
                if (Position.X > opponent.Position.X)
                {
                    // Side *= -1 goes through the setter, so mirror and the input's side flip
                    // together.
                    Side *= -1;
                }
            }
            else
            {
                // Flip to face the opponent once the fighters have crossed.
                if (Position.X < opponent.Position.X && Position.X < opponent.Position.X)
                {
                    Side *= -1;
                }
            }
            // The match is told after any flip so it can keep both fighters' sides consistent.
            Match.CheckMySide(fighterIndex);
        }

        /// <summary>
        /// Crouching offers only the four basic buttons, no jumps, dashes or throws; UpdateCrouch
        /// calls this before computing guard.
        /// </summary>
        protected virtual bool CrouchingAttackCheck()
        {
            SideCheck();
            if (input.testBtnQueue(32, 0))
            {
                fsm.ChangeState(STATE_ATK_CROUCH_LP);
                return true;
            }
            else if (input.testBtnQueue(128, 0))
            {
                fsm.ChangeState(STATE_ATK_CROUCH_HP);
                return true;
            }
            else if (input.testBtnQueue(64, 0))
            {
                fsm.ChangeState(STATE_ATK_CROUCH_LK);
                return true;
            }
            else if (input.testBtnQueue(256, 0))
            {
                fsm.ChangeState(STATE_ATK_CROUCH_HK);
                return true;
            }

            return false;
        }//end CrouchingAttackCheck()

        /// <summary>
        /// Passes true, so it is skipped in ExBall and ExCar; every call in this class uses this
        /// overload.
        /// </summary>
        public virtual void ResetComboCounter()
        {
            ResetComboCounter(true);
        }
        /// <summary>
        /// Player-driven resets are skipped in ExBall and ExCar; internal resets (false) always
        /// run.
        /// </summary>
        public virtual void ResetComboCounter(bool fromPlayer)
        {
            if (fromPlayer)
            {
                if (Match.modeType == BHModeType.ExBall || Match.modeType == BHModeType.ExCar)
                {
                    return;
                }
            }

            // The best combo and the tally are recorded before the counter is cleared, and stored
            // combo score is banked only here.
            maxCombo = Math.Max(ComboCounter, maxCombo);
            // The match's combo tally gets the finished combo length for this fighter's index.
            Match.comboCounter.AddCombo(fighterIndex, ComboCounter);

            // Setting 0 through the property leaves the car combo timer untouched, since that only
            // runs for positive values.
            ComboCounter = 0;
            // A four-hit combo stored 0 + 100 + 400 + 900 = 1400, which is added to Score here.
            Score += storedScore;
            storedScore = 0;
            // The match's combo tally gets the finished combo length for this fighter's index.
            if (fighterIndex == 0)
            {
                // The challenge list is shared and cleared only for the first fighter.
                BHComboCounter.ChallengeComboList.RemoveRange(0, BHComboCounter.ChallengeComboList.Count);
            }
        }
        #endregion

        #region ANIMATION FUNCTIONS
        protected void UpdateAnimation(float elapsedSeconds)
        {
            // Frames advance every 0.1 s of scaled time, so a rate of 2.0 gives 20 frames per
            // second. The leftover time is dropped on each advance.
            animTime += elapsedSeconds * animRate;
            if (animTime >= 0.1f)
            {
                NextFrame();
                // The frame advances on the first update whose accumulated scaled time reaches 0.1
                // s; the excess is dropped, so long frames round up to whole updates.
                animTime = 0;
            }
        }//end UpdateAnimation(...)
        #region STATIC SIMPLEANIMUPDATE
        /// <summary>
        /// Advances an animation held in the caller's own variables using the same 0.1 s step;
        /// player supplies only the sprite sheet for the frame count.
        /// </summary>
        public static void SimpleAnimUpdate(float elapsedSeconds, bool loop,ref string rCurrentAnimation,ref BHFighterBase player, ref float rAnimTime,ref float rAnimRate,ref int rCurrentFrame)
        {
            rAnimTime += elapsedSeconds * rAnimRate;
            if (rAnimTime >= 0.1f)
            {
                // Unlike NextFrame, the timer is not reset when looping, so a looping animation
                // wraps on the next update as well.
                if (rCurrentFrame < player.spriteSheet.Animations[rCurrentAnimation].Length - 1)
                {
                    rCurrentFrame++;
                    rAnimTime = 0;
                }
                else if (loop)
                {
                    rCurrentFrame = 0;
                }
            }
        }//end SimpleAnimUpdate(...)
        #endregion

        protected void NextFrame()
        {
            // The frame is raised before the length test, so a one-frame animation reaches its end
            // on every advance.
            animCurrentFrame++;
            if (animCurrentFrame >= spriteSheet.Animations[animCurrentAnimation].Length)
            {
                // At the end of an animation: STATE_FREEZE holds the last frame, another queued
                // state is entered, and STATE_EMPTY loops back to frame 0.
                if (nextState == STATE_FREEZE)
                {
                    animCurrentFrame = spriteSheet.Animations[animCurrentAnimation].Length - 1;
                }
                else if (nextState != STATE_EMPTY)
                {
                    // The next state's enter handler starts its own animation, which resets the
                    // frame to 0.
                    fsm.ChangeState(nextState);
                }
                else
                {
                    animCurrentFrame = 0;
                }
            }
        }
        #endregion

        #region BUILD FSM 
        /// <summary>
        /// Each state names Enter, Exit and Update handlers found by name with their argument
        /// arrays, so handler names and argument types must match these method signatures. An empty
        /// name means no handler.
        /// </summary>
        protected virtual void BuildFSM()
        {
            //-----------IDLE------------
            fsm.AddState(STATE_IDLE, "EnterIdle", new object[] { "Idle", 1.0f }, 
                                     "ExitIdle", null, 
                                     "UpdateIdle", null);
            // Idle freeze reuses EnterIdle but has no exit handler, and its update only waits for
            // gameplay to begin.
            fsm.AddState(STATE_IDLE_FREEZE, "EnterIdle", new object[] { "Idle", 1.0f }, 
                                     "", null, 
                                     "UpdateIdleFreeze", null);
            // Walking states share UpdateWalk and ExitWalk; the enter handler sets the speed and
            // ExitWalk zeroes it.
            fsm.AddState(STATE_ADVANCE, "EnterAdvance", new object[] { "Advance", 1.0f }, 
                                     "ExitWalk", null, 
                                     "UpdateWalk", null);
            fsm.AddState(STATE_RETREAT, "EnterRetreat", new object[] { "Retreat", 1.0f }, 
                                     "ExitWalk", null, 
                                     "UpdateWalk", null);
            // Jump states pass the down animation to UpdateJump, which switches to it once speed.Y
            // turns positive.
            fsm.AddState(STATE_JMP, "EnterVerticalJump", new object[] { "jiro_jump_up", 1.5f },
                                     "", null,
                                     "UpdateJump", new object[] { "jiro_jump_down" });
            fsm.AddState(STATE_JMP_ADVANCE, "EnterAdvanceJump", new object[] { "jiro_jump_forward", 1.5f },
                                     "", null,
                                     "UpdateJump", new object[] { "jiro_jump_down" });
            fsm.AddState(STATE_JMP_RETREAT, "EnterRetreatJump", new object[] { "jiro_jump_backward", 1.5f },
                                     "", null,
                                     "UpdateJump", new object[] { "jiro_jump_down" });

            // Plain dashes end either when UpdateDash sees them slowed below 0.01 or when their
            // animation runs out into idle.
            fsm.AddState(STATE_DASH_ADVANCE, "EnterAdvanceDash", new object[] { "jiro_dash_forward", 2.0f },
                                     "", null,
                                     "UpdateDash", null);
            fsm.AddState(STATE_DASH_RETREAT, "EnterRetreatDash", new object[] { "jiro_dash_backward", 2.0f },
                                     "", null,
                                     "UpdateDash", null);

            // Interrupt dashes share ExitIntDash, which restores gravity in the air or friction on
            // the ground.
            fsm.AddState(STATE_INT_DASH_ADVANCE, "EnterIntAdvanceDash", new object[] { "jiro_dash_forward", 2.0f },
                                     "ExitIntDash", null,
                                     "UpdateIntDash", new object[] { "jiro_jump_down" });
            fsm.AddState(STATE_INT_DASH_RETREAT, "EnterIntRetreatDash", new object[] { "jiro_dash_backward", 2.0f },
                                     "ExitIntDash", null,
                                     "UpdateIntDash", new object[] { "jiro_jump_down" });

            //----------------CROUCH-----------------
            fsm.AddState(STATE_CROUCH, "EnterCrouch", new object[] { "Crouch", 1.0f },
                                     "", null,
                                     "UpdateCrouch", null);
            // Both crouch transitions use ExitCrouchTransition; the crouch-exit state runs
            // StandingAttackCheck as its update, so attacks and jumps can cut standing up short.
            fsm.AddState(STATE_CROUCH_ENTER, "EnterCrouchDown", new object[] { "StartCrouch", 2.0f },
                                     "ExitCrouchTransition", null,
                                     "UpdateCrouch", null);
            fsm.AddState(STATE_CROUCH_EXIT, "EnterCrouchUp", new object[] { "ExitCrouch", 2.0f },
                                     "ExitCrouchTransition", null,
                                     "StandingAttackCheck", null);

            //----------------ATTACK-----------------
            fsm.AddState(STATE_ATK_STAND_LP, "EnterAttack", new object[] { "jiro_stand_LP", 3.0f, STATE_IDLE },
                                             "ExitAttack", null,
                                             "UpdateAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_STAND_LP) });
            // Attack states pass animation, rate and the state to return to; the update argument
            // is looked up once here, so each state keeps the attack data it was built with.
            fsm.AddState(STATE_ATK_STAND_HP, "EnterAttack", new object[] { "jiro_stand_HP", 2.5f, STATE_IDLE },
                                             "ExitAttack", null,
                                             "UpdateAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_STAND_HP) });
            fsm.AddState(STATE_ATK_STAND_LK, "EnterAttack", new object[] { "jiro_stand_LK1", 3.2f, STATE_IDLE },
                                             "ExitAttack", null,
                                             "UpdateAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_STAND_LK) });
            fsm.AddState(STATE_ATK_STAND_HK, "EnterAttack", new object[] { "jiro_stand_HK", 2.0f, STATE_IDLE },
                                             "ExitAttack", null,
                                             "UpdateAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_STAND_HK) });

            // Crouching attacks return to STATE_CROUCH, whose enter handler stands up at once when
            // down is no longer held.
            fsm.AddState(STATE_ATK_CROUCH_LP, "EnterAttack", new object[] { "jiro_crouch_LP", 3.0f, STATE_CROUCH },
                                             "ExitAttack", null,
                                             "UpdateAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_CROUCH_LP) });
            fsm.AddState(STATE_ATK_CROUCH_LK, "EnterAttack", new object[] { "jiro_crouch_LK", 3.0f, STATE_CROUCH },
                                             "ExitAttack", null,
                                             "UpdateAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_CROUCH_LK) });
            // Crouching HP reuses the crouch LP animation at a slower rate of 1.6.
            fsm.AddState(STATE_ATK_CROUCH_HP, "EnterAttack", new object[] { "jiro_crouch_LP", 1.6f, STATE_CROUCH },
                                             "ExitAttack", null,
                                             "UpdateAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_CROUCH_HP) });
            fsm.AddState(STATE_ATK_CROUCH_HK, "EnterAttack", new object[] { "jiro_crouch_HK", 3.0f, STATE_CROUCH },
                                             "ExitAttack", null,
                                             "UpdateAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_CROUCH_HK) });                                             


            // Jump attacks freeze on their last frame and end only on landing, in
            // UpdateJumpAttack.
            fsm.AddState(STATE_ATK_JUMP_HK, "EnterAttack", new object[] { "jiro_jump_HK", 3.0f, STATE_FREEZE },
                                             "ExitAttack", null,
                                             "UpdateJumpAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_JUMP_HK) });
            // Each jump attack gets its own attack lookup but shares UpdateJumpAttack's landing
            // check.
            fsm.AddState(STATE_ATK_JUMP_LK, "EnterAttack", new object[] { "jiro_jump_LK", 2.0f, STATE_FREEZE },
                                             "ExitAttack", null,
                                             "UpdateJumpAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_JUMP_LK) });
            fsm.AddState(STATE_ATK_JUMP_LP, "EnterAttack", new object[] { "jiro_jump_LP", 2.0f, STATE_FREEZE },
                                             "ExitAttack", null,
                                             "UpdateJumpAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_JUMP_LP) });
            fsm.AddState(STATE_ATK_JUMP_HP, "EnterAttack", new object[] { "jiro_jump_HP", 2.0f, STATE_FREEZE },
                                             "ExitAttack", null,
                                             "UpdateJumpAttack", new object[] { parameters.GetAttackIndex(STATE_ATK_JUMP_HP) });

            



            //-------------------BLOCK----------------
            fsm.AddState(STATE_BLOCK_MID, "EnterBlock", new object[] { "jiro_stand_guard_hit", STATE_IDLE },
                                          "ExitBlock", null,
                                          "UpdateBlock", new object[] { "jiro_stand_guard_hit", "jiro_crouch_guard_hit" });
            // Both block states pass both guard animations so UpdateBlock can swap between them
            // mid-block.
            fsm.AddState(STATE_BLOCK_LOW, "EnterBlock", new object[] { "jiro_crouch_guard_hit", STATE_CROUCH },
                                          "ExitBlock", null,
                                          "UpdateBlock", new object[] { "jiro_stand_guard_hit", "jiro_crouch_guard_hit" });

            //--------------------HIT-----------------
            fsm.AddState(STATE_HIT_AIR_RECOVER, "EnterHitAir", new object[] { "jiro_hit_jump_down" },
                                                "", null,
                                                "", null);
            // Crouching hits pass the same animation twice, so high and low hits look alike while
            // crouched, and return to crouch.
            fsm.AddState(STATE_HIT_CROUCH, "EnterHitGround", new object[] { "jiro_hit_crouch", "jiro_hit_crouch", STATE_CROUCH },
                                           "ExitHit", null,
                                           "", null);
            // Standing hits choose the animation by target in EnterHitGround and return to idle.
            fsm.AddState(STATE_HIT_STAND, "EnterHitGround", new object[] { "jiro_hit_high", "jiro_hit_low", STATE_IDLE },
                                          "ExitHit", null,
                                          "", null);

            // Recover states have only an enter handler, which changes straight to the given
            // state.
            fsm.AddState(STATE_RECOVER_STAND, "EnterRecover", new object[] { STATE_IDLE },
                                              "", null,
                                              "", null);
            fsm.AddState(STATE_RECOVER_CROUCH, "EnterRecover", new object[] { STATE_CROUCH },
                                              "", null,
                                              "", null);
            fsm.AddState(STATE_RECOVER_AIR, "EnterAirRecover", new object[] { "jiro_jump_down" },
                                            "", null,
                                            "UpdateJump", new object[] { "jiro_jump_down" });

            // A trip plays the sweep fall and then lands through STATE_FALL_LAND.
            fsm.AddState(STATE_TRIPPED, "EnterTrip", new object[] { "jiro_fall_sweep", 3.0f },
                                        "", null,
                                        "", null);
            // Landing leads to lying down and then getting up by way of the nextState chain each
            // handler sets.
            fsm.AddState(STATE_FALL_LAND, "EnterFallLand", new object[] { "jiro_slam", 2.5f },
                                          "", null,
                                          "", null);
            // Falling and launched states share UpdateFall, which lands them once Y reaches the
            // ground while moving down.
            fsm.AddState(STATE_FALLING, "EnterFall", new object[] { "jiro_fall_jump", 2.0f },
                                          "", null,
                                          "UpdateFall", null);
            // Getting up is the only state here with UpdateGetUp's slide and ExitGetUp's guard
            // setup.
            fsm.AddState(STATE_GETUP, "EnterGetUp", new object[] { "jiro_getup", 2.0f },
                                      "ExitGetUp", null,
                                      "UpdateGetUp", null);
            // Launch applies its damage and motion in HitLaunchReaction from EnterLaunch.
            fsm.AddState(STATE_HIT_LAUNCHED, "EnterLaunch", new object[] { "jiro_hit_launch", 2.5f },
                                      "", null,
                                      "UpdateFall", null);

            // The throw attempt whiffs into idle unless testHit catches a grounded opponent.
            fsm.AddState(STATE_ATK_THROW_ATTEMPT, "EnterAttack", new object[] { "jiro_throw_whiff", 2.25f, STATE_IDLE },
                                                "ExitAttack", null,
                                                "UpdateAttack", new object[] { parameters.GetAttackIndex(STATE_THROW_ATTEMPT) });
            // The exit arguments give the throw damage (50) and the state the victim is forced
            // into.
            fsm.AddState(STATE_THROW_FORWARD, "EnterThrow", new object[] { "jiro_throw_front", "jiro_throw_front_fall", STATE_FALL_LAND, 2.0f },
                                            "ExitThrow", new object[] { 50.0f, STATE_FALL_LAND },
                                            "UpdateThrow", new object[] { STATE_THROW_FORWARD });
            // Both throw directions share EnterThrow, ExitThrow and UpdateThrow; the index
            // argument picks the throw offset table.
            fsm.AddState(STATE_THROW_BACK, "EnterThrow", new object[] { "jiro_throw_back", "jiro_throw_back_fall", STATE_FALL_LAND, 2.0f },
                                            "ExitThrow", new object[] { 50.0f, STATE_FALL_LAND },
                                            "UpdateThrow", new object[] { STATE_THROW_BACK });

            // Being thrown has no update handler; the thrower's UpdateThrow moves the victim each
            // update.
            fsm.AddState(STATE_BEING_THROWN, "EnterBeingThrown", null,
                                            "ExitBeingThrown", null,
                                            "", null);

            // Lying down holds the knockout frame until UpdateLieDown's counter runs out.
            fsm.AddState(STATE_LIE_DOWN, "EnterLieDown", new object[] { "jiro_knock_out" },
                                            "ExitLieDown", null,
                                            "UpdateLieDown", null);
            // The KO fall from initKO uses EnterFallBack and lands through UpdateFallBack.
            fsm.AddState(STATE_HIT_FALL, "EnterFallBack", new object[] { "jiro_fall_stand", 1.0f },
                                            "", null,
                                            "UpdateFallBack", null);

            // The win pose and the fall animation for an airborne winner are both passed to
            // EnterWin.
            fsm.AddState(STATE_WIN, "EnterWin", new object[] { "jiro_win_pose", 1.0f, "jiro_jump_down" },
                                    "", null,
                                    "UpdateWin", new object[] { "jiro_win_pose" });

            // The overhead holds its last frame and ends only when UpdateOverhead sees the
            // landing.
            fsm.AddState(STATE_OVERHEAD, "EnterOverhead", new object[] { "jiro_overhead", 2.0f, STATE_FREEZE },
                                         "ExitAttack", null,
                                         "UpdateOverhead", new object[] { Parameters.GetAttackIndex(150) });

            // Every fighter starts frozen in idle until the match enters gameplay.
            fsm.ChangeState(STATE_IDLE_FREEZE);

            // Unused hit boxes sit at int.MinValue with size 1 so they never overlap anything on
            // stage.
            attackBoxes = new Rectangle[] 
            {
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1),
                new Rectangle(int.MinValue,int.MinValue,1,1)
            };
        }//end BuildFSM()
        #endregion

        #region COUNTER FUNCTIONS
        /// <summary>
        /// Restores the palette row given to the constructor.
        /// </summary>
        public virtual void ExitCounter()
        {
            paletteRow = originalPaletteRow;
        }

        /// <summary>
        /// With startFrame 2 and endFrame 7, frames 2, 4 and 6 show the counter row and the rest
        /// the original.
        /// </summary>
        public virtual void UpdateCounter(int startFrame, int endFrame, int counterPaletteRow)
        {
            // Alternating frames in the window flash the counter palette row.
            if (animCurrentFrame >= startFrame && animCurrentFrame <= endFrame && animCurrentFrame % 2 == 0)
            {
                paletteRow = counterPaletteRow;
                return;
            }

            paletteRow = originalPaletteRow;
        }

        /// <summary>
        /// Stops horizontal motion, sets blockState 1, which testHit treats as a crouching guard,
        /// and returns to idle when the animation ends.
        /// </summary>
        public virtual void EnterCounter(string anim, float rate)
        {
            speed.X = 0.0f;
            friction = 0.0f;
            animRate = rate;
            PlayAnimation(anim);
            blockState = 1;
            nextState = STATE_IDLE;
        }

        /// <summary>
        /// blockState 1 guards low attacks during the parry; the queued state after the animation
        /// is the counter attack.
        /// </summary>
        public virtual void EnterParry(string anim, float rate)
        {
            this.animRate = rate;
            blockState = 1;
            PlayAnimation(anim);
            // A parry freezes the attacker for 2 s and ends their attack window; ExitParry
            // shortens that freeze to 0.02 s when the parry ends.
            opponent.freeze = 2.0f;
            // Setting attackState 2 ends the attacker's active window, so their boxes stop being
            // tested.
            opponent.attackState = 2;
            nextState = STATE_COUNTER_ATTACK;
            // The shared hit sound plays at full SFX volume with pitch -1, panned by position.
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK3"],
                    BHSaveLoad.GameData.SFXVol / 100.0f, -1.0f, Match.DeterminePanning(ref Position));
        }

        /// <summary>
        /// Sets the attacker's remaining freeze to 0.02 s, so they resume almost at once.
        /// </summary>
        public virtual void ExitParry()
        {
            opponent.freeze = 0.02f;
        }
        #endregion

        #region RESET FUNCTIONS
        /// <summary>
        /// Prepares the fighter for a new round: projectiles destroyed, side and health restored,
        /// physics zeroed and input queues emptied.
        /// </summary>
        public virtual void Reset()
        {
            // Projectiles are destroyed but the array itself is left as it is.
            for (int i = 0; i < Projectiles.Length; i++)
            {
                Projectiles[i].Destroy();
            }
            // Only the best-combo record is cleared; Wins and Score carry over.
            maxCombo = 0;

            
            // fighterIndex 0 faces right (side 1); index 1 is mapped to side -1 by the Side
            // setter.
            Side = fighterIndex + 1;

            // Goes through the Health setter, so it has no effect once the match winner is
            // decided.
            Health = Max_Health;
            // Zeroing friction with speed lets EnterIdle also zero speed.X when the freeze state
            // starts.
            speed = Vector2.Zero;
            friction = 0.0f;
            gravity = 0.0f;
            // Fighters wait frozen in idle until UpdateIdleFreeze sees gameplay begin.
            fsm.ChangeState(STATE_IDLE_FREEZE);

            // Every queue and held button is cleared so presses from before the reset cannot start
            // moves.
            input.cleanBtnQueue();
            input.cleanDirQueue();
            input.cleanFinQueue();
            input.cleanAllBtnHold();
        }

        /// <summary>
        /// A thrown fighter is left to the throw sequence, which lands them in STATE_FALL_LAND.
        /// </summary>
        protected virtual void initKO()
        {
            // The match is told first, before this fighter's state changes.
            Match.InitKO();
            if (fsm.State != STATE_BEING_THROWN)
            {
                canBeHit = false;
                // Hurt box index 2 is used from the KO fall onward.
                boundingIndex = 2;
                fsm.ChangeState(STATE_HIT_FALL);
            }
        }
        #endregion

        #region STATE UPDATE FUNCTIONS
        /// <summary>
        /// Hop forward: speed.Y goes -5.5, -5.0 and so on, so the apex comes after 11 updates and
        /// the fighter is back on the ground after about 23, roughly 46 px further on, leaving
        /// bounds aside.
        /// </summary>
        public virtual void EnterOverhead(string animation, float rate, int nextState)
        {
            blockState = 0;
            friction = 0.0f;

            // Moves toward the way the fighter faces.
            speed.X = 2.0f * this.Side;
            speed.Y = -5.5f;
            gravity = 0.5f;
            grounded = 0;

            // grounded is 0 by now, so EnterAttack skips SideCheck and the fighter keeps its
            // facing through the hop.
            EnterAttack(animation, rate, nextState);
        }

        /// <summary>
        /// UpdateAttack runs first so boxes and sounds update before a landing switches state.
        /// </summary>
        public virtual void UpdateOverhead(BHAttackParameters atk)
        {
            UpdateAttack(atk);

            // Landing ends the overhead in a crouch, with dust and the landing sound.
            if (Position.Y >= LANDING_Y)
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[1],
                    BHSaveLoad.GameData.SFXVol / 100.0f, 0, Match.DeterminePanning(ref Position));
                Match.ParticleSystem.AddAction(CreateLandDustParticles);
                speed.X = 0.0f;
                friction = 0.0f;
                grounded = 1;
                fsm.ChangeState(STATE_CROUCH);
            }
        }


        /// <summary>
        /// Entering idle ends the opponent's combo and clears the hit record; holding back (or
        /// down-back) sets guard before the first update.
        /// </summary>
        public virtual void EnterIdle(string idleAnimation, float rate)
        {
            // Idle is the only enter handler here that checks opponent for null before using it.
            canBlock = true;
            if (opponent != null)
            {
                opponent.ResetComboCounter();
                currentHitAttack = null;
            }
            
            blockState = 0;
            if (Input.isBackDown())
            {
                blockState = 2;
                if (Input.isDownDown())
                {
                    blockState = 1;
                }
            }
            // Entering idle always counts as standing on the ground with the standing hurt box.
            grounded = 1;

            boundingIndex = 0;

            nextState = STATE_EMPTY;
            animRate = rate;
            PlayAnimation(idleAnimation);
            // A fighter still sliding from pushback keeps its speed until friction stops it.
            if (friction == 0)
            {
                speed.X = 0;
            }

            gravity = 0.0f;
            speed.Y = 0.0f;

            // Snaps Y to the ground so a fighter entering idle from anywhere stands on the ground
            // line.
            Position.Y = LANDING_Y;

            // Idle restores hittability and the right to attack.
            canBeHit = true;
            canAttack = true;
        }


        /// <summary>
        /// canBlock is true only while in idle or retreat.
        /// </summary>
        public virtual void ExitIdle()
        {
            canBlock = false;
        }

        /// <summary>
        /// Pushback example: PshBck 6 from an attacker on side 1 gives speed.X 0.5 * 1 * 6 = 3,
        /// drifting away from them.
        /// </summary>
        public virtual void EnterFallBack(string fallBackAnimation, float rate)
        {
            // The fall animation holds on its last frame; the landing test in UpdateFallBack ends
            // the state.
            PlayAnimation(fallBackAnimation);
            animRate = rate;
            friction = 0.0f;
            nextState = STATE_FREEZE;
            // Launch hits already set vertical motion, so only other strengths get the small hop
            // and gravity here.
            if (currentHitAttack.Strength != BHAttackStrength.Launch)
            {
                // A hop of -3 with DEF_GRAVITY 0.5 peaks after 6 updates.
                speed.Y -= 3.0f;
                gravity = DEF_GRAVITY;
            }

            // Reads currentHitAttack, which must be set; initKO is reached from the Health setter
            // during a hit, so it normally is.
            speed.X = 0.5f * opponent.side * currentHitAttack.DamItems.PshBck;
        }

        /// <summary>
        /// speed.Y &gt;= 0 means the fighter has stopped rising, so the first updates of the hop
        /// are not counted as landing.
        /// </summary>
        public virtual void UpdateFallBack()
        {
            if (Position.Y >= LANDING_Y && speed.Y >= 0.0f)
            {
                friction = 0.0f;
                
                speed.X = 0.0f;
                speed.Y = 0.0f;
                gravity = 0.0f;
                fsm.ChangeState(STATE_FALL_LAND);
            }
        }

        /// <summary>
        /// Lying down ends the attacker's combo and makes this fighter unhittable.
        /// </summary>
        public virtual void EnterLieDown(string anim)
        {
            PlayAnimation(anim);
            opponent.ResetComboCounter();
            canBeHit = false;
            nextState = STATE_FREEZE;
        }

        public virtual void ExitLieDown()
        {

        }

        public virtual void UpdateLieDown()
        {
            // Counts updates, not seconds: 25 updates down before getting up, and never while at 0
            // health.
            downTime--;
            // Health above 0 is required, so a knocked-out fighter stays down.
            if (downTime <= 0 && health > 0.0f)
            {
                fsm.ChangeState(STATE_GETUP);
                // Restored for the next knockdown.
                downTime = 25;
            }
        }

        /// <summary>
        /// A sweep trip: unhittable, lands through STATE_FALL_LAND.
        /// </summary>
        public virtual void EnterTrip(string anim, float rate)
        {
            canBeHit = false;
            animRate = rate;
            PlayAnimation(anim);
            nextState = STATE_FALL_LAND;
            // Applies pushback and damage; a KO here moves the fighter to the fall state inside
            // this call.
            HitMovementReaction(currentHitAttack, false);

            // A minimum friction ensures a sweep slide comes to a stop.
            if (friction <= 0.0f)
            {
                friction = 0.1f;
            }
            // A small hop of -1 under DEF_GRAVITY.
            speed.Y = -1.0f;
            gravity = DEF_GRAVITY;
        }

        /// <summary>
        /// Ends in lying down, with landing dust and the slam sound.
        /// </summary>
        public virtual void EnterFallLand(string anim, float rate)
        {
            canBeHit = false;
            animRate = rate;
            PlayAnimation(anim);
            Match.ParticleSystem.AddAction(CreateLandDustParticles);
            nextState = STATE_LIE_DOWN;

            speed.X = 0.0f;
            Position.Y = LANDING_Y;
            // Uses the shared SLAM sound at full SFX volume.
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["SLAM"],
                BHSaveLoad.GameData.SFXVol / 100.0f, 0.0f, Match.DeterminePanning(ref Position));
        }

        /// <summary>
        /// grounded 0 marks the fighter as airborne before the launch motion is applied.
        /// </summary>
        public virtual void EnterLaunch(string anim, float rate)
        {
            grounded = 0;
            friction = 0.0f;
            animRate = rate;
            PlayAnimation(anim);
            // Launch motion and damage come from the attack that reached this fighter.
            HitLaunchReaction(currentHitAttack);
            nextState = STATE_FALLING;
        }


        /// <summary>
        /// The fall animation holds its last frame until UpdateFall sees the landing.
        /// </summary>
        public virtual void EnterFall(string anim, float rate)
        {
            grounded = 0;
            animRate = rate;
            PlayAnimation(anim);
            nextState = STATE_FREEZE;
        }

        /// <summary>
        /// Lands only when on the ground and not moving up, so the first update of a launch, still
        /// on the ground but rising, does not count.
        /// </summary>
        public virtual void UpdateFall()
        {
            if (Position.Y >= LANDING_Y && speed.Y >= 0.0f)
            {
                boundingIndex = 0;
                Position.Y = LANDING_Y;
                gravity = 0.0f;
                speed.Y = 0.0f;
                speed.X = 0.0f;
                grounded = 1;

                fsm.ChangeState(STATE_FALL_LAND);
            }
        }

        protected virtual void HitLaunchReaction(BHAttackParameters atk)
        {
            // Launch pushback is capped at 3 in the attacker's facing direction; speed.Y comes
            // straight from the attack's Launch value.
            speed.X = Math.Min(3.0f, atk.DamItems.PshBck) * opponent.Side;
            // speed.Y comes straight from the attack's Launch value.
            speed.Y = atk.DamItems.Launch;
            Health -= atk.DamItems.Damage;
            // A fixed gravity of 0.5, not the character's own.
            gravity = 0.5f;
        }

        /// <summary>
        /// Unhittable until ExitGetUp; the animation returns to idle.
        /// </summary>
        public virtual void EnterGetUp(string anim, float rate)
        {
            canBeHit = false;
            nextState = STATE_IDLE;
            animRate = rate;
            PlayAnimation(anim);
        }

        /// <summary>
        /// With side 1 the fighter moves 1 px left per update of the get-up animation.
        /// </summary>
        public virtual void UpdateGetUp()
        {
            // Slides back one pixel per update while getting up, away from the way the fighter
            // faces.
            Position.X -= 1.0f * side;
        }

        public virtual void ExitGetUp()
        {
            // SideCheck turns the fighter to face the opponent before guard is read from held
            // directions, using the same rule as EnterIdle.
            SideCheck();
            blockState = 0;
            if (input.isBackDown())
            {
                blockState = 2;
                if (input.isDownDown())
                {
                    blockState = 1;
                }
            }
            friction = 0.0f;
            canBeHit = true;
        }

        /// <summary>
        /// Recover states have no animation and pass straight to endingState.
        /// </summary>
        public virtual void EnterRecover(int endingState)
        {
            friction = 0.0f;
            speed.X = 0.0f;
            // Ends the attacker's combo before the target state's enter handler runs, which may
            // reset it again.
            opponent.ResetComboCounter();
            currentHitAttack = null;

            fsm.ChangeState(endingState);
        }

        /// <summary>
        /// An air recovery ends the attacker's combo and stays unhittable until a landing check
        /// restores canBeHit.
        /// </summary>
        public virtual void EnterAirRecover(string anim)
        {
            opponent.ResetComboCounter();

            currentHitAttack = null;
            canBeHit = false;
            PlayAnimation(anim);
            nextState = STATE_FREEZE;
        }

        public virtual void EnterHitAir(string anim)
        {
            // The victim's own freeze is set before the attacker's, which depends on strength.
            freeze = DEF_FREEZE;
            // Hit-stop: the victim always freezes; the attacker freezes too unless the attack is
            // Light strength.
            if (currentHitAttack.Strength != BHAttackStrength.Light)
            {
                opponent.freeze = DEF_FREEZE;
            }

            gravity = 0.5f;
            // Pushed away from the way this fighter faces: PshBck 6 on side 1 gives speed.X -3.
            speed.X = side * -0.5f * currentHitAttack.DamItems.PshBck;
            speed.Y = currentHitAttack.DamItems.Launch;
            animRate = currentHitAttack.DamItems.DelayT;
            // Damage goes through the Health setter, so a KO changes state inside this call.
            Health -= currentHitAttack.DamItems.Damage;

            // At 0 health the Health setter has already moved to the KO fall, so the recover
            // animation is not started.
            if (Health > 0.0f)
            {
                PlayAnimation(anim);
                nextState = STATE_RECOVER_AIR;
            }
        }
        /// <summary>
        /// The block animation plays and nextState is the return state given by BuildFSM.
        /// </summary>
        public virtual void EnterBlock(string anim, int nextState)
        {
            PlayAnimation(anim);
            this.nextState = nextState;
        }

        public virtual void UpdateBlock(string standAnim, string crouchAnim)
        {
            // blockState codes as used in testHit: 1 crouch guard, 2 stand guard, 0 no guard.
            // Holding or releasing down mid-block switches between them, keeping the current
            // frame.
            blockState = 2;
            // blockState is set to standing guard first, then corrected for the low block state.
            if (fsm.State == STATE_BLOCK_LOW)
            {
                blockState = 1;
                if (!input.isDownDown())
                {
                    PlayAnimation(standAnim, animCurrentFrame);
                    grounded = 1;
                    blockState = 2;
                    nextState = STATE_IDLE;
                }
            }
            else
            {
                if (input.isDownDown())
                {
                    PlayAnimation(crouchAnim, animCurrentFrame);
                    blockState = 1;
                    grounded = 2;
                    nextState = STATE_CROUCH;
                }
            }
        }

        /// <summary>
        /// Hit-stop, a target-based animation, the return state, then push and damage.
        /// </summary>
        public virtual void EnterHitGround(string highAnim, string lowAnim, int next)
        {
            freeze = DEF_FREEZE;
            if (currentHitAttack.Strength != BHAttackStrength.Light)
            {
                opponent.freeze = DEF_FREEZE;
            }
            // This unconditional line makes the Light-strength check above have no effect; on
            // ground hits the attacker always freezes.
            opponent.freeze = DEF_FREEZE;
            
            blockState = 0;
            // High targets use the high animation; every other target uses the low one.
            if (currentHitAttack.Target == BHAttackTargets.High)
            {
                PlayAnimation(highAnim);
            }
            else
            {
                PlayAnimation(lowAnim);
            }

            nextState = next;
            // Push and damage come after the animation is chosen, so a KO here replaces that
            // animation with the fall.
            HitMovementReaction(currentHitAttack, false);
        }


        /// <summary>
        /// Stops any slide left from the hit when the state ends.
        /// </summary>
        public virtual void ExitHit()
        {
            friction = 0.0f;
            speed.X = 0.0f;
        }


        /// <summary>
        /// A dash ends when UpdateDash sees it slow below 0.01 or when the animation runs into
        /// idle, whichever comes first.
        /// </summary>
        public virtual void EnterAdvanceDash(string forwardDashAnimation, float rate)
        {
            input.cleanDirQueue();
            animRate = rate;
            nextState = STATE_IDLE;
            PlayAnimation(forwardDashAnimation);
            // With AdvanceDash 8 and friction 0.075, speed.X falls below 0.01 after about 86
            // updates.
            speed.X = side * parameters.AdvanceDash;
            friction = 0.075f;
            canAttack = true;

            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[2],
                BHSaveLoad.GameData.SFXVol / 100.0f, 0.0f, Match.DeterminePanning(ref Position));
            Match.ParticleSystem.AddAction(CreateDustParticles);
        }

        /// <summary>
        /// The sign of RetreatDash sets the direction, as with RetreatSpeed.
        /// </summary>
        public virtual void EnterRetreatDash(string backDashAnim, float rate)
        {
            input.cleanDirQueue();
            animRate = rate;
            nextState = STATE_IDLE;
            PlayAnimation(backDashAnim);
            speed.X = side * parameters.RetreatDash;
            friction = 0.075f;
            canAttack = true;
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[2],
                BHSaveLoad.GameData.SFXVol / 100.0f, 0.0f, Match.DeterminePanning(ref Position));
            Match.ParticleSystem.AddAction(CreateDustParticles);
        }

        /// <summary>
        /// Costs 100 energy on entry; CheckForIntDash only leads here when at least 100 is held.
        /// </summary>
        public virtual void EnterIntAdvanceDash(string forwardDashAnimation, float rate)
        {
            input.cleanDirQueue();
            animRate = rate;

            // Dashing into a falling or launched opponent makes them hittable again, so an
            // interrupt dash can extend a juggle.
            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
            {
                opponent.canBeHit = true;
            }

            // Attacks stay allowed throughout the dash, so it can be cancelled.
            canAttack = true;
            // An air interrupt dash cancels gravity and vertical speed; UpdateIntDash restores
            // gravity once the dash slows or its animation ends.
            if (grounded > 0)
            {
                nextState = STATE_IDLE;
            }
            else
            {
                nextState = STATE_FREEZE;

                speed.Y = 0.0f;

                gravity = 0.0f;
            }
            // Friction is set in the air too; speed.X falls until UpdateIntDash's 0.015 threshold
            // ends the air dash.
            friction = 0.075f;

            PlayAnimation(forwardDashAnimation);
            speed.X = side * parameters.AdvanceDash;
            canAttack = true;

            // The trail is turned on before energy is spent, so no energy can be gained while the
            // trail shows.
            ShadowLength = 1.0;
            // Goes through the Energy setter, so it clamps at 0 and cannot be undone by gains
            // while the trail shows.
            Energy -= 100.0f;
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[3],
                BHSaveLoad.GameData.SFXVol / 100.0f, 0.0f, Match.DeterminePanning(ref Position));
            Match.ParticleSystem.AddAction(CreateDustParticles);
        }

        /// <summary>
        /// Mirror of EnterIntAdvanceDash using RetreatDash.
        /// </summary>
        public virtual void EnterIntRetreatDash(string backDashAnim, float rate)
        {
            input.cleanDirQueue();
            animRate = rate;

            if (opponent.fsm.State == STATE_FALLING || opponent.fsm.State == STATE_HIT_LAUNCHED)
            {
                opponent.canBeHit = true;
            }

            canAttack = true;
            if (grounded > 0)
            {
                nextState = STATE_IDLE;
            }
            else
            {
                nextState = STATE_FREEZE;

                gravity = 0.0f;
                speed.Y = 0.0f;
            }
            friction = 0.075f;

            PlayAnimation(backDashAnim);
            speed.X = side * parameters.RetreatDash;
            canAttack = true;

            ShadowLength = 1.0;
            Energy -= 100.0f;
            Match.ParticleSystem.AddAction(CreateDustParticles);
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[3],
                BHSaveLoad.GameData.SFXVol / 100.0f, 0.0f, Match.DeterminePanning(ref Position));
        }

        /// <summary>
        /// Adds 50 dust particles from this fighter's position.
        /// </summary>
        protected void CreateDustParticles()
        {
            // 50 puffs trail behind the direction of travel; Math.Sign(speed.X) is 0 when standing
            // still, and then they all start at one x.
            for (int i = 0; i < 50; i++)
            {
                Match.ParticleSystem.AddParticles(2, BHRoot.dustTempTexture, BHEffectSystem.random.RandFloat(0.15f, 0.35f),
                    new Vector2(Position.X - i * Math.Sign(speed.X), Position.Y - BHEffectSystem.random.RandFloat(5.0f, 15.0f)),
                        new Vector2(-0.0075f * i * speed.X, 0.0f), new Vector2(0.0f, i * -0.0025f), new Color(48, 40, 24),
                        BHEffectSystem.random.RandVec2(new Vector2(i * 0.02f), Vector2.One), BHEffectSystem.random.RandFloat(0, (float)Math.PI * 2));
            }
            
        }

        /// <summary>
        /// index selects a name in sfxList, which must already be loaded into the shared table by
        /// AddSFX.
        /// </summary>
        public void PlaySFX(int index, float pitch)
        {
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[sfxList[index]],
                BHSaveLoad.GameData.SFXVol / 100.0f, pitch, Match.DeterminePanning(ref Position));
        }

        public void PlaySFX(int index)
        {
            PlaySFX(index, 0.0f);
        }

        /// <summary>
        /// Adds 40 landing dust particles around the feet.
        /// </summary>
        protected void CreateLandDustParticles()
        {
            // 40 puffs spread from -30 to +28.5 px around the feet, drifting outward.
            for (int i = -20; i < 20; i++)
            {
                Match.ParticleSystem.AddParticles(3, BHRoot.dustTempTexture, BHEffectSystem.random.RandFloat(0.15f, 0.35f),
                    new Vector2(Position.X + i * 1.5f, Position.Y - BHEffectSystem.random.RandFloat(5.0f, 15.0f)),
                        new Vector2(i * 0.05f, 0.0f), new Vector2(0.0f, BHEffectSystem.random.RandFloat(-0.1f, -0.005f)), new Color(48, 40, 24),
                        BHEffectSystem.random.RandVec2(new Vector2(i * 0.02f), Vector2.One), BHEffectSystem.random.RandFloat(0, (float)Math.PI * 2));
            }
        }
        /// <summary>
        /// Ends the dash once it has nearly stopped.
        /// </summary>
        public virtual void UpdateDash()
        {
            if (Math.Abs(speed.X) <= 0.01)
            {
                friction = 0.0f;
                fsm.ChangeState(STATE_IDLE);
            }
        }

        /// <summary>
        /// In the air the character's gravity returns; on the ground friction is kept at 0.075 so
        /// the slide still stops.
        /// </summary>
        public virtual void ExitIntDash()
        {
            if (grounded == 0)
            {
                gravity = Parameters.Gravity;
            }
            else
            {
                friction = 0.075f;
            }
        }

        /// <summary>
        /// On the ground the dash can be cancelled into specials or any standing action; in the air
        /// into air specials or air attacks.
        /// </summary>
        public virtual void UpdateIntDash(string downAnim)
        {
            if (grounded > 0)
            {
                if (StandingSpecialCheck())
                {
                    return;
                }
                if (StandingAttackCheck())
                {
                    return;
                }                

                // A grounded dash ends in idle once nearly stopped.
                if (Math.Abs(speed.X) <= 0.01)
                {
                    friction = 0.0f;
                    fsm.ChangeState(STATE_IDLE);
                }
            }
            else
            {
                if (JumpingSpecialCheck())
                {
                    return;
                }
                if (JumpingAttackCheck())
                {
                    return;
                }

                if (animCurrentAnimation != downAnim)
                {
                    // The air dash ends when the drift slows to almost nothing or its animation
                    // runs out; then the fighter falls in the down animation.
                    if (Math.Abs(speed.X) <= 0.015 || animCurrentFrame >= spriteSheet.Animations[animCurrentAnimation].Length - 1)
                    {
                        gravity = Parameters.Gravity;
                        friction = 0.0f;
                        animCurrentFrame = 0;
                        // The animation fields are set directly, not through PlayAnimation, so
                        // animTime and animCanUpdate keep their values, and nextState stays
                        // STATE_FREEZE to hold the last frame.
                        animCurrentAnimation = downAnim;
                    }
                }
                else
                {
                    // Landing from an air dash restores the standing hurt box and hittability.
                    if (Position.Y >= LANDING_Y)
                    {
                        boundingIndex = 0;
                        Position.Y = LANDING_Y;
                        speed.X = 0.0f;
                        grounded = 1;
                        Match.ParticleSystem.AddAction(CreateLandDustParticles);
                        canBeHit = true;
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[1],
                            BHSaveLoad.GameData.SFXVol / 100.0f, 0.0f, Match.DeterminePanning(ref Position));
                        fsm.ChangeState(STATE_IDLE);
                    }
                }
            }
        }

        /// <summary>
        /// The jump animation starts before EnterJump sets the motion.
        /// </summary>
        public virtual void EnterVerticalJump(string vertJumpAnimation, float rate)
        {
            PlayAnimation(vertJumpAnimation);
            animRate = rate;
            EnterJump();    
         }

        /// <summary>
        /// Shared start for all three jumps: airborne hurt box, no friction, last frame held,
        /// character jump strength and gravity.
        /// </summary>
        public virtual void EnterJump()
        {
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[0],
                BHSaveLoad.GameData.SFXVol / 100.0f, 0.0f, Match.DeterminePanning(ref Position));
            
            blockState = 0;
            grounded = 0;
            boundingIndex = 1;
            friction = 0.0f;
            nextState = STATE_FREEZE;
            // Clears the direction queue so the taps that might follow the jump are not read as a
            // dash.
            input.cleanDirQueue();
            // JumpStr 10 with Gravity 0.5 gives 20 updates of rise.
            speed.Y = -parameters.JumpStr;
            gravity = parameters.Gravity;
            canAttack = true;
        }

        public virtual void EnterAdvanceJump(string forwardJumpAnimation, float rate)
        {
            PlayAnimation(forwardJumpAnimation);
            animRate = rate;
            // speed.X is set before EnterJump, which does not change it.
            speed.X = parameters.AdvanceSpeed * side;
            EnterJump();
        }

        public virtual void EnterRetreatJump(string retreatJumpAnimation, float rate)
        {
            PlayAnimation(retreatJumpAnimation);
            animRate = rate;
            // The sign of RetreatSpeed sets the direction.
            speed.X = parameters.RetreatSpeed * side;
            EnterJump();
        }


        public virtual void EnterAttack(string animation, float rate, int nextState)
        {
            // An attacking fighter holds no guard.
            blockState = 0;
            SFXState = 0;
            if (grounded > 0)
            {
                // Only grounded attacks turn to face the opponent; air attacks keep the jump's
                // facing.
                SideCheck();
            }
            // Depth 0.6 while attacking; ExitAttack restores 0.5.
            depth = 0.6f;
            
            // Attack boxes and sounds start fresh for each attack.
            attackState = 0;
            // Clears the button queue so the press that started this attack cannot start another.
            input.cleanBtnQueue();
            animRate = rate;
            PlayAnimation(animation);
            this.nextState = nextState;
        }




        public virtual void UpdateJump(string downAnim)
        {

            // Switches to the falling animation at the top of the arc, once speed turns downward.
            if (speed.Y > 0.0f && animCurrentAnimation != downAnim)
            {
                // Holds the last frame of the down animation until landing.
                PlayAnimation(downAnim);
                nextState = STATE_FREEZE;
            }
            
            // Landing ends the jump in idle with the standing hurt box.
            if (Position.Y >= LANDING_Y)
            {
                boundingIndex = 0;
                Position.Y = LANDING_Y;
                speed.X = 0.0f;
                grounded = 1;
                Match.ParticleSystem.AddAction(CreateLandDustParticles);
                canBeHit = true;
                fsm.ChangeState(STATE_IDLE);
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[1],
                    BHSaveLoad.GameData.SFXVol / 100.0f, 0.0f, Match.DeterminePanning(ref Position));
                return;
            }

            // Air attacks and air interrupt dashes are checked only while still in the air.
            JumpingAttackCheck();

            // Only reached in the air, after air attacks get first claim on the input.
            CheckForIntDash();
        }

        public virtual void EnterCrouch(string crouchAnimation, float rate)
        {
            // Reaching crouch ends the attacker's combo.
            opponent.ResetComboCounter();
            currentHitAttack = null;
            grounded = 2;
            // blockState is set to crouching guard when back is held and otherwise left as it was.
            if (Input.isBackDown())
            {
                blockState = 1;
            }

            animRate = rate;
            PlayAnimation(crouchAnimation);
            if (friction == 0)
            {
                speed.X = 0;
            }

            gravity = 0.0f;
            speed.Y = 0.0f;

            Position.Y = LANDING_Y;
            canAttack = true;

            // A crouch entered without holding down, or outside gameplay, rises again at once.
            if (!input.isDownDown() || Match.IsInGamePlay == false)
            {
                fsm.ChangeState(STATE_CROUCH_EXIT);
            }
        }

        /// <summary>
        /// Returns to idle when the animation finishes; back gives standing guard.
        /// </summary>
        public virtual void EnterCrouchUp(string anim, float rate)
        {
            animRate = rate;
            PlayAnimation(anim);
            nextState = STATE_IDLE;
            if (friction == 0)
            {
                speed.X = 0;
            }

            gravity = 0.0f;
            speed.Y = 0.0f;

            Position.Y = LANDING_Y;
            canAttack = true;

            blockState = 0;
            
            if (Input.isBackDown())
            {
                blockState = 2;
            }
        }

        /// <summary>
        /// Queues STATE_CROUCH; back gives crouching guard during the transition.
        /// </summary>
        public virtual void EnterCrouchDown(string crouchDownAnimation, float rate)
        {
            animRate = rate;
            PlayAnimation(crouchDownAnimation);
            nextState = STATE_CROUCH;
            blockState = 0;

            if (Input.isBackDown())
            {
                blockState = 1;
            }


            if (friction == 0)
            {
                speed.X = 0;
            }

            gravity = 0.0f;
            speed.Y = 0.0f;

            Position.Y = LANDING_Y;

            canAttack = true;
        }

        public virtual void UpdateJumpAttack(BHAttackParameters atk)
        {
            // UpdateAttack handles boxes and cancels before the landing check.
            UpdateAttack(atk);
            // Landing ends the air attack in idle, even mid-animation.
            if (Position.Y >= LANDING_Y)
            {
                grounded = 1;
                Position.Y = LANDING_Y;
                speed.X = 0.0f;

                fsm.ChangeState(STATE_IDLE);
                boundingIndex = 0;
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Jumps[1],
                    BHSaveLoad.GameData.SFXVol / 100.0f, 0.0f, Match.DeterminePanning(ref Position));
                Match.ParticleSystem.AddAction(CreateLandDustParticles);
            }

        }

        public virtual void UpdateThrow(int index)
        {
            // Frame index passing the animation length forces the victim to land if the state
            // machine has not moved on yet.
            if (animCurrentFrame >= spriteSheet.Animations[animCurrentAnimation].Length)
            {
                opponent.fsm.ChangeState(STATE_FALL_LAND);
            }

            // The thrower moves the victim each update; the victim's own state has no update
            // handler.
            if (opponent.fsm.State == STATE_BEING_THROWN)
            {
                opponent.UpdateBeingThrown(index);
            } 
        }
        /// <summary>
        /// Copies the thrower's animation timing so both animations stay on the same frame.
        /// </summary>
        public virtual void UpdateBeingThrown(int index)
        {
            animTime = opponent.animTime;
            animCurrentFrame = opponent.animCurrentFrame;
            animRate = opponent.animRate;

            // The victim follows per-frame offsets from the thrower, mirrored by the thrower's
            // side; past the table's end the victim is dropped to landing.
            if (animCurrentFrame < opponent.parameters.ThrowOffsets[index].Length)
            {
                // Offsets are mirrored by the thrower's side: offset (30, -20) with the thrower at
                // x 400 on side -1 puts the victim at x 370, 20 px higher.
                Position.X = opponent.Position.X + opponent.Parameters.ThrowOffsets[index][animCurrentFrame].X * opponent.Side;
                Position.Y = opponent.Position.Y + opponent.Parameters.ThrowOffsets[index][animCurrentFrame].Y;
            }
            else
            {
                Console.WriteLine("ERROR CAUGHT");
                fsm.ChangeState(STATE_FALL_LAND);
            }
        }


        public virtual void EnterThrow(string anim,string opponentAnim, int oppNextState, float rate)
        {
            // Ends the throwing attack's window.
            attackState = 0;
            speed.X = 0.0f;
            friction = 0.0f;
            animRate = rate;
            nextState = STATE_IDLE;
            canBeHit = false;
            // grounded 3 on both fighters switches off push-apart in KeepInBounds.
            grounded = 3;

            PlayAnimation(anim);
            // The victim's animation is started by the thrower and leads to oppNextState when it
            // ends.
            opponent.nextState = oppNextState;
            opponent.animRate = rate;
            opponent.animCurrentFrame = 0;
            opponent.PlayAnimation(opponentAnim);

            // Thrower at 0.61 and victim at 0.41 keep their layers apart during the throw.
            depth = 0.61f;
            opponent.depth = 0.41f;

            // A throw started within 50 px of a stage edge moves the thrower 50 px inward; the
            // right test uses the bounds' width.
            if (Position.X >= BHMatch.CHARACTER_BOUNDS.Left + 50)
            {
                if (Position.X < BHMatch.CHARACTER_BOUNDS.Width - 50)
                {
                    //do nothing
                }
                else
                {
                    Position.X -= 50;
                }
            }
            else
            {
                Position.X += 50;
            }
        }

        public virtual void ExitThrow(float damage,int goalState)
        {
            // Throw damage goes through the Health setter; the thrower gains 15 energy and the
            // thrown fighter 7.5.
            opponent.Health -= damage;
            // Through the Energy setter, so either gain is refused while that fighter's trail
            // shows.
            opponent.Energy += 7.5f;
            Energy += 15;
            // The thrower returns to standing; ExitBeingThrown does the same for the victim.
            grounded = 1;

            // The victim is sent to the goal state only if they are not there yet, so it is not
            // entered twice.
            if (opponent.fsm.State != goalState)
            {
                opponent.fsm.ChangeState(goalState);
            }
        }

        /// <summary>
        /// Stops all motion and marks the victim as held; UpdateThrow positions it.
        /// </summary>
        public virtual void EnterBeingThrown()
        {
            animCurrentFrame = 0;
            speed.X = 0.0f;
            friction = 0.0f;
            speed.Y = 0.0f;
            gravity = 0.0f;
            grounded = 3;
        }

        /// <summary>
        /// Restores normal depth and standing.
        /// </summary>
        public virtual void ExitBeingThrown()
        {
            depth = 0.5f;
            grounded = 1;
        }

        /// <summary>
        /// Parameterless overload; the thrower calls the indexed overload.
        /// </summary>
        public virtual void UpdateBeingThrown()
        {

        }

        /// <summary>
        /// Skips UpdateAttack's cancels.
        /// </summary>
        public virtual void UpdateSuper(BHAttackParameters atk)
        {
            MainAttackUpdate(atk);
        }


        public virtual void UpdateAttack(BHAttackParameters atk)
        {
            // Super and Overhead attacks cannot be cancelled into an interrupt dash or a special.
            if (atk.Strength != BHAttackStrength.Super && atk.Strength != BHAttackStrength.Overhead)
            {
                if (CheckForIntDash())
                {
                    return;
                }
                // attackState 3 opens the special-move cancel window.
                if (attackState == 3)
                {
                    canAttack = true;
                    if (grounded > 0)
                    {
                        if (StandingSpecialCheck())
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (JumpingSpecialCheck())
                        {
                            return;
                        }
                    }
                }
            }
            MainAttackUpdate(atk);
        }

        private void MainAttackUpdate(BHAttackParameters atk)
        {
            // SFXState walks atk.Sounds in order, one cue per frame it passes; after the last it
            // is set to int.MinValue so the first test stops all further cues until EnterAttack
            // sets it back to 0. A zero-length Sounds array would fail on the first index.
            if (SFXState >= 0 && animCurrentFrame >= atk.Sounds[SFXState].Frame)
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks[atk.Sounds[SFXState].ID],
                    BHSaveLoad.GameData.SFXVol / 300.0f, atk.Sounds[SFXState].Pitch, Match.DeterminePanning(ref Position));
                // Example: Sounds with frames 2 and 5 play the first cue on frame 2, the second on
                // frame 5, and then SFXState becomes int.MinValue.
                SFXState += 1;

                if (SFXState >= atk.Sounds.Length)
                {
                    SFXState = int.MinValue;
                }
            }

            //Create attack boxes
            if (animCurrentFrame >= atk.StartFrame && attackState == 0)
            {
                // Boxes are placed once, on the first update at or after StartFrame; the return
                // leaves the hit test to the next update.
                for (int i = 0; i < atk.Bounds.Length; i++)
                {
                    attackBoxes[i].Location = atk.Bounds[i].Location;
                    attackBoxes[i].Width = atk.Bounds[i].Width;
                    attackBoxes[i].Height = atk.Bounds[i].Height;
                    if (side == 1)
                    {
                        attackBoxes[i].Offset((int)topLeft.X, (int)topLeft.Y);
                    }
                    else
                    {
                        // Mirroring about topLeft: a box at X 10 with width 20 lands at topLeft.X
                        // - 40 before the Offset adds its own X back, so it ends 30 px left of
                        // topLeft, the reflection of its 10..30 span.
                        attackBoxes[i].Offset((int)topLeft.X - 2 * attackBoxes[i].X - attackBoxes[i].Width, (int)topLeft.Y);
                    }
                }
                // Marks the window active so the boxes are tested from the next update.
                attackState = 1;
                return;
            }

            //disable attack stuff and/or enable next attack
            if (animCurrentFrame >= atk.EndFrame)
            {
                // Values 3 and up are kept so a cancel window earned by a hit survives past
                // EndFrame.
                if (attackState < 3)
                {
                    // After EndFrame the boxes stay where they are but are no longer tested.
                    attackState = 2;
                }
            }
            //check attack boxes
            else if (attackState == 1)
            {
                // Each box is moved by PosDiff, then offered to the match, then tested against the
                // opponent.
                for (int i = 0; i < atk.Bounds.Length; i++)
                {
                    // Boxes were placed at a fixed point, so each update they are moved by this
                    // update's position change to follow the fighter.
                    attackBoxes[i].Offset((int)(PosDiff.X), (int)(PosDiff.Y));
                    // The match receives the box by reference.
                    Match.TestAttackInStage(fighterIndex, atk, ref attackBoxes[i]);
                    
                    if (attackBoxes[i].Intersects(opponent.boundingBox))
                    {
                        testHit(atk);
                        // Only one hit is tested per update; testHit usually moves attackState to
                        // 3 or changes the opponent so the same swing does not strike twice.
                        break;
                    }
                }
            }
            
        }

        /// <summary>
        /// The attacker earns 250 points for the throw and this fighter becomes the thrown one.
        /// </summary>
        public void HitByThrow(BHFighterBase fighter)
        {
            
            opponent.Score += 250;
            fsm.ChangeState(STATE_BEING_THROWN);
        }

        public void testHit(BHAttackParameters atk)
        {
            // An unhittable opponent ignores the attack, and attackState is not raised.
            if (!opponent.canBeHit)
            {
                return;
            }

            // Set before any branch so the opponent's Enter handlers (hit, block, trip, launch)
            // can read the attack that reached them.
            opponent.currentHitAttack = atk;

            if (atk.Strength == BHAttackStrength.Throw)
            {
                // A BHMai opponent with superArmorOn set escapes throws.
                if (opponent is BattleHighSB.Characters.Individual.BHMai)
                {
                    if (((BattleHighSB.Characters.Individual.BHMai)opponent).superArmorOn)
                    {
                        return;
                    }
                }
                // A throw only grabs a grounded standing opponent (grounded 1) and only when this
                // fighter has no combo running, so throws cannot be chained into a combo.
                if (opponent.grounded == 1 && ComboCounter == 0)
                {
                    // From the throw attempt, back held picks the back throw and otherwise the
                    // forward throw.
                    if (fsm.State == STATE_ATK_THROW_ATTEMPT)
                    {
                        if (input.isBackDown())
                        {
                            fsm.ChangeState(STATE_THROW_BACK);
                        }
                        else
                        {
                            fsm.ChangeState(STATE_THROW_FORWARD);
                        }
                    }
                    else
                    {
                        // For throw-strength attacks started from any state but the plain throw
                        // attempt, the success state is taken to be the next state number, so
                        // those state constants must stay consecutive.
                        fsm.ChangeState(fsm.State + 1);
                    }
                    // The victim is set as thrown after the thrower's state changes.
                    opponent.fsm.ChangeState(STATE_BEING_THROWN);    
                }

                // The throw id is recorded for challenge tracking even when the grab conditions
                // fail.
                BHComboCounter.ChallengeComboList.Add(atk.ID);
            }
            else if (opponent.fsm.State == STATE_COUNTER_ENTER)
            {
                // The counter stance takes over and attackState is not raised.
                opponent.CounterAttack(atk);
            }
            else
            {
                // Block test per target: a Low attack counts as blocked-against when blockState
                // is even (0 or 2, so only crouch-guard 1 stops it); Overhead connects when
                // blockState is 0 or 1, so only standing guard 2 stops it; None never connects;
                // Unblockable always connects; anything else connects only when blockState is 0. A true
                // result means the attack lands, which is why true calls HitByAttack.
                bool attackConnects = atk.Target == BHAttackTargets.Low ? opponent.blockState % 2 == 0 :
                           (atk.Target == BHAttackTargets.Overhead ? opponent.blockState <= 1 :
                           (atk.Target == BHAttackTargets.None ? false :
                           (atk.Target == BHAttackTargets.Unblockable ? true : opponent.blockState == 0)));

                // The victim's own handler applies the hit or block.
                if (attackConnects)
                {
                    opponent.HitByAttack(atk);
                }
                else
                {
                    opponent.BlockAttack(atk);
                }

                // Any non-Light strength that connects or is blocked sets attackState 3, which
                // UpdateAttack treats as a cancel window into special moves.
                if (atk.Strength != BHAttackStrength.Light)
                {
                    attackState = 3;
                }
            }
        }


        /// <summary>
        /// The attacker freezes for 2 s, and the parry's ExitParry later shortens it.
        /// </summary>
        protected virtual void CounterAttack(BHAttackParameters atk)
        {
            opponent.freeze = 2.0f;
            fsm.ChangeState(STATE_COUNTER_PARRY);
        }

        protected virtual void HitByAttack(BHAttackParameters atk)
        {
            // These locals shadow the fields on purpose; the fields are assigned only when a spark
            // will be made, since CreateHitSpark reads the fields later from the particle system.
            Vector2 hitParticlePosition = new Vector2(float.MinValue);
            // Default tint, replaced by the strength switch below.
            Color hitParticleColor = new Color(5, 5, 90, 255);
            // Low sparks appear at the feet, middle and unblockable at the hurt box centre,
            // overhead and high at its top.
            switch (atk.Target)
            {
                case BHAttackTargets.Low:
                    {
                        hitParticlePosition = this.Position;
                        break;
                    }
                case BHAttackTargets.Middle:
                case BHAttackTargets.Unblockable:
                    {
                        hitParticlePosition = new Vector2(boundingBox.Center.X, boundingBox.Center.Y);
                        break;
                    }
                case BHAttackTargets.Overhead:
                case BHAttackTargets.High:
                    {
                        hitParticlePosition = new Vector2(boundingBox.Center.X, boundingBox.Top);
                        break;
                    }
            }
            // Strength picks the spark colour and the pitch of the shared hit sound: Super 0,
            // Medium, Launch and Trip -0.5, Heavy 0.5, Overhead and Light -1; other strengths get
            // a transparent spark and no sound.
            switch (atk.Strength)
            {
                case BHAttackStrength.Super:
                    {
                        hitParticleColor = new Color(5, 25, 65);
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK3"],
                            BHSaveLoad.GameData.SFXVol / 100.0f, 0.0f, Match.DeterminePanning(ref Position));
                        break;
                    }
                case BHAttackStrength.Medium:
                case BHAttackStrength.Launch:
                case BHAttackStrength.Trip:
                    {
                        hitParticleColor = new Color(60, 30, 5);
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK3"],
                            BHSaveLoad.GameData.SFXVol / 100.0f, -0.5f, Match.DeterminePanning(ref Position));
                        break;
                    }
                case BHAttackStrength.Heavy:
                    {
                        hitParticleColor = new Color(50, 40, 5);
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK3"],
                            BHSaveLoad.GameData.SFXVol / 100.0f, 0.5f, Match.DeterminePanning(ref Position));
                        break;
                    }
                case BHAttackStrength.Overhead:
                case BHAttackStrength.Light:
                    {
                        hitParticleColor = new Color(5, 25, 65);
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK3"],
                            BHSaveLoad.GameData.SFXVol / 100.0f, -1.0f, Match.DeterminePanning(ref Position));
                        break;
                    }
                default:
                    {
                        hitParticleColor = BHRoot.TRANS_BLACK;
                        break;
                    }
            }

            // A None target leaves the position at float.MinValue, so no spark is queued for it.
            if (atk.Target != BHAttackTargets.None)
            {
                
                this.hitParticlePosition = hitParticlePosition;
                this.hitParticleColor = hitParticleColor;
                Match.ParticleSystem.AddAction(CreateHitSpark);
            }

            // 100 points per hit for the attacker.
            opponent.Score += 100;
            // Stored combo score grows with the square of the running combo: the fourth hit
            // (counter 3 before incrementing) stores 100 * 9 = 900. It is paid out to Score only
            // in ResetComboCounter.
            opponent.storedScore += (100 * (opponent.ComboCounter * opponent.ComboCounter));
            opponent.ComboCounter += 1;
            // The attacker gains 20 energy and the victim 10, each through the Energy setter.
            opponent.Energy += 20;
            Energy += 10;

            // The attack ID is recorded for challenge tracking.
            BHComboCounter.ChallengeComboList.Add(atk.ID);
            // DelayT sets the reaction animation's rate, which sets the length of hitstun.
            animRate = atk.DamItems.DelayT;
            if (atk.Strength == BHAttackStrength.Trip)
            {
                fsm.ChangeState(STATE_TRIPPED);
            }
            else if (atk.Strength == BHAttackStrength.Launch)
            {
                // A launch that lands on a fighter already falling or launched leaves them
                // unhittable, so a juggle allows one re-launch before the fighter drops out of
                // reach.
                canBeHit = (fsm.State != STATE_FALLING && fsm.State != STATE_HIT_LAUNCHED);
                fsm.ChangeState(STATE_HIT_LAUNCHED);
            }
            else
            {
                // grounded codes as used here: 0 airborne, 1 standing, 2 crouching, 3 held in a
                // throw. The 3 case gets only push and damage, no state change.
                if (grounded == 0)
                {
                    if (fsm.State != STATE_FALLING && fsm.State != STATE_HIT_LAUNCHED)
                    {
                        fsm.ChangeState(STATE_HIT_AIR_RECOVER);
                    }
                    else
                    {
                        canBeHit = (fsm.State != STATE_FALLING && fsm.State != STATE_HIT_LAUNCHED);
                        fsm.ChangeState(STATE_HIT_LAUNCHED);
                    }
                }
                else if (grounded == 1)
                {
                    // Standing and crouching victims take the matching hit state.
                    fsm.ChangeState(STATE_HIT_STAND);
                }
                else if (grounded == 2)
                {
                    fsm.ChangeState(STATE_HIT_CROUCH);
                }
                else
                    HitMovementReaction(atk, false);
            }
        }

        /// <summary>
        /// 500 particles burst from the stored position in random directions at speeds 1 to 2.
        /// </summary>
        public void CreateHitSpark()
        {
            for (int i = 0; i < 500; i++)
            {
                float force = BHEffectSystem.random.RandFloat(1, 2);
                float direction = BHEffectSystem.random.RandFloat(0, (float)Math.PI*2);
                Vector2 velocity = new Vector2(force * (float)Math.Cos(direction), force * (float)Math.Sin(direction));
                Match.ParticleSystem.AddParticles(1, BHRoot.hitSparkTempTexture, BHEffectSystem.random.RandFloat(0.1f, 0.3f),
                    hitParticlePosition, velocity, Vector2.Zero, hitParticleColor, new Vector2(0.5f),
                    BHEffectSystem.random.RandFloat(0, (float)Math.PI * 2));
            }
        }


        /// <summary>
        /// 500 particles start on a 15 px ring around the stored position with negative force, so
        /// they move inward.
        /// </summary>
        public void CreateBlockSpark()
        {
            for (int i = 0; i < 500; i++)
            {
                float force = BHEffectSystem.random.RandFloat(-2.0f, -1.0f);
                float direction = BHEffectSystem.random.RandFloat(0, (float)Math.PI * 2);
                Vector2 direct = new Vector2((float)Math.Cos(direction), (float)Math.Sin(direction));
                Vector2 velocity = force * direct;
                Match.ParticleSystem.AddParticles(1, BHRoot.hitSparkTempTexture, BHEffectSystem.random.RandFloat(0.05f, 0.15f),
                    hitParticlePosition + 15.0f * direct, velocity, Vector2.Zero,
                    hitParticleColor, new Vector2(0.5f), BHEffectSystem.random.RandFloat(0, (float)Math.PI * 2));
            }
        }

        /// <summary>
        /// Pushback and damage for a hit or block, using the block data when block is true.
        /// </summary>
        protected void HitMovementReaction(BHAttackParameters atk, bool block)
        {
            // The local named parameters hides the field of the same name within this method.
            BHDamageParameters parameters = (block ? atk.BlkItems : atk.DamItems);

            //if the character is in the corner
            if (Position.X == BHMatch.CHARACTER_BOUNDS.Left || Position.X == BHMatch.CHARACTER_BOUNDS.Right || cornered)
            {
                // When the victim is at a wall, a non-Light attack from a grounded attacker pushes
                // the attacker back instead.
                if (atk.Strength != BHAttackStrength.Light && opponent.grounded > 0)
                {
                    // PshBck 6 against an attacker on side 1 gives them speed.X -6.
                    opponent.speed.X = parameters.PshBck * -opponent.side;
                    if (grounded > 0)
                    {
                        // Friction goes to the attacker only when the victim is grounded.
                        opponent.friction = parameters.PFrict;
                    }
                }
            }
            else
            {
                if (grounded > 0)
                {
                    // PshBck 6 from an attacker on side 1 gives the victim speed.X 6, away from
                    // them.
                    speed.X = parameters.PshBck * (opponent.side);
                    friction = parameters.PFrict;
                }
                else
                {
                    // Airborne pushback is capped at 3 so an air hit cannot fling the fighter
                    // across the stage.
                    speed.X = Math.Min(parameters.PshBck, 3.0f) * (opponent.side);
                }
            }

            // Damage is applied through the Health setter, so KO, training refill and
            // match-decided rules all apply here.
            Health -= parameters.Damage;
        }

        protected virtual void BlockAttack(BHAttackParameters atk)
        {
            // Default tint for block sparks.
            Vector2 hitParticlePosition = new Vector2(float.MinValue);
            Color hitParticleColor = new Color(10, 7, 0, 192);
            switch (atk.Target)
            {
                case BHAttackTargets.Low:
                    {
                        hitParticlePosition = this.Position;
                        break;
                    }
                case BHAttackTargets.Middle:
                case BHAttackTargets.Unblockable:
                    {
                        hitParticlePosition = new Vector2(boundingBox.Center.X, boundingBox.Center.Y);
                        break;
                    }
                case BHAttackTargets.Overhead:
                case BHAttackTargets.High:
                    {
                        hitParticlePosition = new Vector2(boundingBox.Center.X, boundingBox.Top);
                        break;
                    }
            }
            // The shared block sound plays at pitch -0.5.
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["ATK2"],
                BHSaveLoad.GameData.SFXVol / 100.0f, -0.5f, Match.DeterminePanning(ref Position));

            if (atk.Target != BHAttackTargets.None)
            {
                this.hitParticlePosition = hitParticlePosition;
                this.hitParticleColor = hitParticleColor;
                Match.ParticleSystem.AddAction(CreateBlockSpark);
            }

            // A blocked hit ends the attacker's combo; the attacker gains 5 energy and the blocker
            // 15.
            opponent.ResetComboCounter();
            opponent.Energy += 5;
            Energy += 15;

            // Hitstun and blockstun are expressed as animation rate: DelayT slows or speeds the
            // reaction animation, which sets how long the state lasts.
            animRate = atk.BlkItems.DelayT;
            // A blocker in the air or held in a throw gets no block state, only push and block
            // damage.
            if (grounded == 1)
            {
                fsm.ChangeState(STATE_BLOCK_MID);
            }
            else if (grounded == 2)
            {
                fsm.ChangeState(STATE_BLOCK_LOW);
            }
            // Push and block damage are applied after the block state is entered so the Enter
            // handler cannot overwrite the speed set here.
            HitMovementReaction(atk, true);
        }


        /// <summary>
        /// Restores depth and closes the attack window.
        /// </summary>
        public virtual void ExitAttack()
        {
            depth = 0.5f;
            attackState = 0;
        }

        /// <summary>
        /// Marks the fighter as standing and lets the next animation loop until a handler sets
        /// nextState.
        /// </summary>
        public virtual void ExitCrouchTransition()
        {
            grounded = 1;
            nextState = STATE_EMPTY;
        }

        public virtual void UpdateCrouch()
        {
            // Outside gameplay the crouch exits, though the input checks below still run this
            // update.
            if (!Match.IsInGamePlay)
            {
                fsm.ChangeState(STATE_CROUCH_EXIT);
            }
            if (CrouchingAttackCheck())
            {
                return;
            }

            blockState = 0;
            // Guard is read from the held back button, not the queue: left on side 1, right on
            // side -1.
            if(side == 1)
            {
                if (input.testButtonHold(BHInputButtons.Left, 0.0f))
                {
                    blockState = 1;
                }
            }
            else
            {
                if (input.testButtonHold(BHInputButtons.Right, 0.0f))
                {
                    blockState = 1;
                }
            }

            // Releasing down stands the fighter up.
            if (!input.isDownDown())
            {
                fsm.ChangeState(STATE_CROUCH_EXIT);
            }
        }
        /// <summary>
        /// Stays frozen until the match enters gameplay.
        /// </summary>
        public virtual void UpdateIdleFreeze()
        {
            if (Match.IsInGamePlay)
            {
                fsm.ChangeState(STATE_IDLE);
            }
        }


        public virtual void UpdateIdle()
        {
            // Attacks and jumps only during gameplay; walking is read even outside it.
            if(Match.IsInGamePlay)
            {
                if (StandingAttackCheck())
                {
                    return;
                }
            }

            // Forward is right on side 1 and left on side -1.
            if (side == 1)
            {
                if (input.isRightDown())
                {
                    fsm.ChangeState(STATE_ADVANCE);
                }
                else if (input.isLeftDown())
                {
                    fsm.ChangeState(STATE_RETREAT);
                }
            }
            else
            {
                if (input.isLeftDown())
                {
                    fsm.ChangeState(STATE_ADVANCE);
                }
                else if (input.isRightDown())
                {
                    fsm.ChangeState(STATE_RETREAT);
                }
            }//end checks for advance/retreat
        }//end UpdateIdle()

        public virtual void UpdateWalk()
        {
            
            // Reversing direction changes state only on a change of direction; with no direction
            // held the fighter stops and idles.
            if (side == 1)
            {
                if (input.isLeftDown())
                {
                    if (fsm.State != STATE_RETREAT)
                    {
                        fsm.ChangeState(STATE_RETREAT);
                        return;
                    }
                }
                else if (input.isRightDown())
                {
                    if (fsm.State != STATE_ADVANCE)
                    {
                        fsm.ChangeState(STATE_ADVANCE);
                        return;
                    }
                }
                else
                {
                    speed.X = 0.0f;
                    fsm.ChangeState(STATE_IDLE);
                    return;
                }
            }
            else
            {
                if (input.isRightDown())
                {
                    if (fsm.State != STATE_RETREAT)
                    {
                        fsm.ChangeState(STATE_RETREAT);
                        return;
                    }
                }
                else if (input.isLeftDown())
                {
                    if (fsm.State != STATE_ADVANCE)
                    {
                        fsm.ChangeState(STATE_ADVANCE);
                        return;
                    }
                }
                else
                {
                    speed.X = 0.0f;
                    fsm.ChangeState(STATE_IDLE);
                    return;
                }
            }

            // Attack and jump input is still read while walking.
            StandingAttackCheck();

            // Walking outside gameplay drops back to the frozen idle.
            if (!Match.IsInGamePlay)
            {
                fsm.ChangeState(STATE_IDLE_FREEZE);

                speed.X = 0.0f;
            }
        }//end UpdateWalk()

        /// <summary>
        /// Stops the walk when leaving either walking state.
        /// </summary>
        public virtual void ExitWalk()
        {
            speed.X = 0.0f;
        }

        /// <summary>
        /// Walking back gives standing guard while the walk lasts.
        /// </summary>
        public virtual void EnterRetreat(string retreatAnimation, float rate)
        {
            canBlock = true;
            animRate = rate;
            friction = 0.0f;
            PlayAnimation(retreatAnimation);
            nextState = STATE_EMPTY;
            speed.X = side * parameters.RetreatSpeed;
            canAttack = true;
            // Standing guard while retreating.
            blockState = 2;
        }//end EnterRetreat()

        /// <summary>
        /// Walks toward the facing at AdvanceSpeed.
        /// </summary>
        public virtual void EnterAdvance(string advanceAnimation, float rate)
        {
            animRate = rate;
            friction = 0.0f;
            PlayAnimation(advanceAnimation);
            nextState = STATE_EMPTY;
            speed.X = side * parameters.AdvanceSpeed;
            canAttack = true;
        }
        #endregion

        public virtual void AIOffenseUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput,  GameTime gameTime)
        {
                // Plans only in states where a new choice is allowed.
                if (!AICheckCanChooseNewAttack(ai, fakeInput)) return;
                // With no attack chosen, every affordable attack is listed with weights, then one
                // is drawn.
                if (ai.attackChosen < 0)
                {
                    foreach (BHAIAttack atk in ai.offseniveAttacks)
                    {
                        AICheckToAddAttackToChoiceList(ai, atk);
                    }
                    AIChooseAttackID(ai);
                }

                // Queues the chosen attack's inputs if not already queued.
                AISelectAnAttack(ai);
        }//end AIOffenseUpdate(...)

        /// <summary>
        /// Weight 1 by default.
        /// </summary>
        protected void AICheckToAddAttackToChoiceList(BHArtificialIntelligence ai, BHAIAttack attack)
        {
            AICheckToAddAttackToChoiceList(ai, attack, 1);
        }

        protected void AICheckToAddAttackToChoiceList(BHArtificialIntelligence ai, BHAIAttack attack, int multiplier)
        {
            if (AIOffEnergyCheck(ai, attack))
            {
                ai.attackListToChooseFrom.Add(attack.ID);
                // Every affordable attack is added once; attacks whose Distance.Y to Distance.X
                // range holds the current distance get added again with weight. Super attacks
                // (MinEnergy equal to Max_Health) are weighted by difficulty.
                if (ai.DistanceFromOpponent < attack.Distance.X &&
                    ai.DistanceFromOpponent >= attack.Distance.Y)
                {
                    // Example: multiplier 1 and Difficulty 3 give a super three extra tickets when
                    // in range.
                    if (attack.MinEnergy == Max_Health)
                    {
                        multiplier *= (int)ai.Difficulty;
                    }
                    
                    // Extra tickets for attacks in range make them likelier in the draw.
                    ai.AddAttackIndexToChoiceList(attack.ID, multiplier);
                }
            }
        }

        /// <summary>
        /// Switching to set i clears the pending lists; choosing the same set again leaves them.
        /// </summary>
        protected static void AIChooseAttackIDDefense(BHArtificialIntelligence ai, int i)
        {
            int thisSet = i;
            if (ai.attackChosen != thisSet)
            {
                ai.attackChosen = thisSet;
                ai.attackListToChooseFrom.Clear();
                ai.qInputDelayOrder.Clear();
                ai.qInputOrder.Clear();
                ai.qInputStateOrder.Clear();
            }
        }

        protected static void AIChooseAttackID(BHArtificialIntelligence ai)
        {
            // Throws if the choice list is empty; AIOffenseUpdate fills it first, and
            // AICounterUpdate guards for this.
            ai.attackChosen = ai.attackListToChooseFrom[ai.Random.RandInt(0, ai.attackListToChooseFrom.Count - 1)];
            // The lists are cleared so the next plan starts empty.
            ai.attackListToChooseFrom.Clear();
            ai.qInputDelayOrder.Clear();
            ai.qInputOrder.Clear();
            ai.qInputStateOrder.Clear();
        }

        protected void AISelectAnAttack(BHArtificialIntelligence ai)
        {
            // An empty delay queue means the chosen attack has not been queued yet.
            if (ai.qInputDelayOrder.Count == 0)
            {
                //Add the delay times
                foreach (BHAIAttackInput attackInput in ai.offseniveAttacks[ai.attackChosen].AttackProgress)
                {
                    // Each scripted step becomes one queued button and state.
                    BHInputButtons input_direction = (BHInputButtons)attackInput.BHInputAttack;
                    BHFakeInputState states = (BHFakeInputState)attackInput.BHInputState;

                    // Attack scripts are written for facing right; left and right are swapped when
                    // on side -1.
                    if (Side != 1)
                    {
                        if (input_direction == BHInputButtons.Right)
                        {
                            input_direction = BHInputButtons.Left;
                        }
                        else if (input_direction == BHInputButtons.Left)
                        {
                            input_direction = BHInputButtons.Right;
                        }
                    }

                    // A charge step with 0.5 s already charged holds for 0.65 s; with 1.2 s
                    // charged it holds for the minimum 0.02 s.
                    float delayAdjust = attackInput.Delay;
                    // A delay of -1 marks a charge input: hold until about 1.15 s of charge has
                    // built, at least 0.02 s.
                    if (delayAdjust == -1.0f)
                    {
                        delayAdjust = Math.Max(0.02f, 1.15f - input.getChargeTime(input_direction));
                    }
                    // The delay, button and state go into the queue together.
                    ai.AddToQueue(delayAdjust, input_direction, states);
                    // Each step adds 1/6 s to the attack timer.
                    ai.AttackAddedToTimer(0.16666667f);
                }
            }
        }

        protected bool AICheckCanChooseNewAttack(BHArtificialIntelligence ai, BHFakeInput fakeInput)
        {
            bool result = false;
            // New attacks may be chosen only in neutral, guard or knockdown states; walking keeps
            // a chosen attack, and hit states drop the plan and release every input.
            switch(fsm.State)
            {
                case STATE_IDLE:
                case STATE_CROUCH_ENTER:
                case STATE_CROUCH:
                case STATE_CROUCH_EXIT:
                case STATE_BLOCK_HIGH:
                case STATE_BLOCK_MID:
                case STATE_BLOCK_LOW:
                case STATE_BLOCK_AIR:
                case STATE_GETUP:
                case STATE_LIE_DOWN:
                {
                    result = true;
                    break;
                }
                // While walking with no attack chosen, result stays false, the choice is set to -1
                // and every fake input is released.
                case STATE_ADVANCE:
                case STATE_RETREAT:
                {
                    if(ai.attackChosen < 0)
                    {
                        result = false;
                        ai.attackChosen = -1;
                        fakeInput.SetAllUp();

                    }
                    break;
                }
                case STATE_HIT_STAND:
                case STATE_HIT_STAND_MID:
                case STATE_HIT_STAND_LOW:
                case STATE_HIT_CROUCH:
                case STATE_HIT_CROUCH_LOW:
                case STATE_HIT_AIR_RECOVER:
                case STATE_HIT_LAUNCHED:
                case STATE_HIT_FALL:
                case STATE_RECOVER_STAND:
                case STATE_RECOVER_CROUCH:
                case STATE_RECOVER_AIR:
                case STATE_FALL_LAND:
                case STATE_FALLING:
                case STATE_BEING_THROWN:
                {
                    result = false;
                    ai.attackChosen = -1;
                    fakeInput.SetAllUp();
                    
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// An attack is affordable when MinEnergy is at most current energy; a super also needs the
        /// token.
        /// </summary>
        protected virtual bool AIOffEnergyCheck(BHArtificialIntelligence ai, BHAIAttack attack)
        {
            if (attack.MinEnergy <= Energy)
            {
                return true;
            }
            else if (attack.MinEnergy == Max_Health)
            {
                if (!SuperToken)
                {
                    return false;
                }

                // For a super this adds one ticket itself, so with the caller's add it holds two
                // before any range weighting.
                ai.attackListToChooseFrom.Add(attack.ID);
                return true;
            }

            return false;
        }

        public virtual void AIDefenseUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput,  GameTime gameTime)
        {
            // Up is released on every defense update, so the AI stops any jump input.
            fakeInput.SetButtonState(BHInputButtons.Up, BHFakeInputState.Released);
            // The ticket list is rebuilt each time.
            ai.defenseChoiceList.Clear();

            // Guard and knockdown states add guard tickets by difficulty; hit states drop the
            // current plan.
            switch (fsm.State)
            {
                case STATE_BLOCK_HIGH:
                case STATE_BLOCK_MID:
                case STATE_BLOCK_LOW:
                case STATE_GETUP:
                case STATE_LIE_DOWN:
                    {
                        // Weights by repetition: each listed entry is one ticket in the draw
                        // below. 0 guard, 1 counter, 2 attack.
                        for (int i = 0; i < ai.Difficulty; i++ )
                        {
                            ai.defenseChoiceList.Add(0);
                        }
                        break;
                    }
                case STATE_HIT_STAND:
                case STATE_HIT_STAND_MID:
                case STATE_HIT_STAND_LOW:
                case STATE_HIT_CROUCH:
                case STATE_HIT_CROUCH_LOW:
                case STATE_HIT_AIR_RECOVER:
                case STATE_HIT_LAUNCHED:
                case STATE_HIT_FALL:
                case STATE_RECOVER_STAND:
                case STATE_RECOVER_CROUCH:
                case STATE_RECOVER_AIR:
                case STATE_FALL_LAND:
                case STATE_FALLING:
                case STATE_BEING_THROWN:
                    {
                        // Releases all inputs only if a plan was active.
                        if (ai.attackChosen != -1)
                        {
                            ai.attackChosen = -1;
                            fakeInput.SetAllUp();
                        }
                        break;
                    }
            }

            // The opponent's reported state adds tickets: counter, attack or guard depending on
            // what the opponent is doing.
            switch(ai.opponentState)
            {
                case BHAIOpponentState.Advancing:
                    {
                        ai.defenseChoiceList.Add(1);
                        ai.defenseChoiceList.Add(2);
                        break;
                    }
                case BHAIOpponentState.AttackO:
                case BHAIOpponentState.AttackAA:
                case BHAIOpponentState.AttackHigh:
                case BHAIOpponentState.AttackLow:
                    {
                        // Far away, one guard and ceil(Difficulty / 2) counters: Difficulty 3
                        // gives 1 guard and 2 counter tickets.
                        if (ai.DistanceFromOpponent > 200.0f)
                        {
                            ai.defenseChoiceList.Add(0);
                            // With a fractional bound this adds ceil(Difficulty / 2) counter
                            // tickets.
                            for(int i = 0; i < ai.Difficulty / 2.0f; i++)
                            {
                                ai.defenseChoiceList.Add(1);
                            }
                        }
                        else
                        {
                            // Close in, Difficulty guard tickets plus one counter: Difficulty 3
                            // gives 3 guard and 1 counter.
                            for (int i = 0; i < ai.Difficulty; i++)
                            {
                                ai.defenseChoiceList.Add(0);
                            }
                            ai.defenseChoiceList.Add(1);
                        }
                        break;
                    }
                case BHAIOpponentState.BlockHigh:
                case BHAIOpponentState.BlockLow:
                    {
                        ai.defenseChoiceList.Add(2);
                        break;
                    }
                case BHAIOpponentState.Counter:
                    {
                        ai.defenseChoiceList.Add(1);
                        break;
                    }
                case BHAIOpponentState.CreatingProjectile:
                    {
                        ai.defenseChoiceList.Add(0);
                        ai.defenseChoiceList.Add(1);
                        break;
                    }
                case BHAIOpponentState.Crouch:
                    {
                        ai.defenseChoiceList.Add(1);
                        break;
                    }
                case BHAIOpponentState.Falling:
                    {
                        ai.defenseChoiceList.Add(2);
                        break;
                    }
                case BHAIOpponentState.Hit:
                    {
                        ai.defenseChoiceList.Add(2);
                        break;
                    }
                case BHAIOpponentState.Idle:
                    {
                        ai.defenseChoiceList.Add(1);
                        ai.defenseChoiceList.Add(2);
                        break;
                    }
                case BHAIOpponentState.Jumping:
                    {
                        ai.defenseChoiceList.Add(1);
                        break;
                    }
                case BHAIOpponentState.Null:
                    {
                        ai.defenseChoiceList.Add(2);
                        break;
                    }
                case BHAIOpponentState.Retreating:
                    {
                        ai.defenseChoiceList.Add(1);
                        ai.defenseChoiceList.Add(2);
                        break;
                    }
                case BHAIOpponentState.Throw:
                    {
                        ai.defenseChoiceList.Add(1);
                        ai.defenseChoiceList.Add(2);
                        break;
                    }

            }

            // A full meter adds attack tickets; below half health adds guard tickets and, if
            // countering was already possible, counter tickets too.
            if (EnergyPercent >= 0.99f)
            {
                // Full meter adds Difficulty attack tickets.
                for (int i = 0; i < ai.Difficulty; i++)
                {
                    ai.defenseChoiceList.Add(2);
                }
            }
            else if (HealthPercent < 0.5f)
            {
                // Difficulty 2 with a counter ticket already listed adds guard, counter, guard,
                // counter.
                for (int i = 0; i < ai.Difficulty; i++)
                {
                    ai.defenseChoiceList.Add(0);
                    if (ai.defenseChoiceList.Contains(1))
                    {
                        ai.defenseChoiceList.Add(1);
                    }
                }
            }
            else if (EnergyPercent > 0.5f)
            {
                for (int i = 0; i < ai.Difficulty; i++)
                {
                    ai.defenseChoiceList.Add(2);
                }
            }

            // The list is never empty here when at least one branch above added an entry; an
            // opponent state not listed and no extra tickets would make the draw fail.
            ai.defenseState = ai.Random.RandInt(0, ai.defenseChoiceList.Count - 1);
            // The drawn ticket picks the action: 0 guard, 1 counter, 2 attack.
            switch (ai.defenseChoiceList[ai.defenseState])
            {
                case 0:
                    {
                        ai.attackChosen = -1;
                        // High attacks are guarded standing by releasing down; low attacks by
                        // holding down.
                        switch (ai.opponentState)
                        {
                            case BHAIOpponentState.AttackO:
                            case BHAIOpponentState.AttackAA:
                            case BHAIOpponentState.AttackHigh:
                                {
                                    fakeInput.SetButtonState(BHInputButtons.Down, BHFakeInputState.Released);
                                    break;
                                }
                            case BHAIOpponentState.AttackLow:
                                {
                                    fakeInput.SetButtonState(BHInputButtons.Down, BHFakeInputState.Down);
                                    break;
                                }
                        }
                        // Guarding means holding the direction away from the opponent: both
                        // directions are released, then back is pressed.
                        if (Side == 1)
                        {
                            // Left is back on side 1.
                            fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.Up);
                            fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.Up);
                            fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.Down);
                        }
                        else
                        {
                            fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.Up);
                            fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.Up);
                            fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.Down);
                        }

                        // If the fighters just switched sides, both directions are released so the
                        // AI does not walk forward.
                        if (ai.currentSide != ai.previousSide)
                        {
                            fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.Up);
                            fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.Up);
                        }
                        break;
                    }
                case 1:
                    {
                        // Counter picks from the existing list or falls back to offense.
                        AICounterUpdate(ai, fakeInput, gameTime);
                        break;
                    }
                case 2:
                    {
                        // Attack plans a new offensive move.
                        AIOffenseUpdate(ai, fakeInput, gameTime);
                        break;
                    }
            }
        }

        protected virtual void AICounterUpdate(BHArtificialIntelligence ai, BHFakeInput fakeInput,  GameTime gameTime)
        {
                // Same gate as offense.
                if (!AICheckCanChooseNewAttack(ai, fakeInput)) return;
                if (ai.attackChosen < 0)
                {
                    // With nothing already listed from offense, counter mode falls back to a full
                    // offense pick.
                    if (ai.attackListToChooseFrom.Count == 0)
                    {
                        AIOffenseUpdate(ai, fakeInput, gameTime);
                        return;
                    }
                    // Draws from the list left by an earlier offense pass.
                    AIChooseAttackID(ai);
                }

                AISelectAnAttack(ai);
        }//end AICounterUpdate()

        /// <summary>
        /// Called on the observed fighter so the other fighter's AI sees this fighter's state;
        /// standing and crouching normal attacks are not listed and so stay Null, which
        /// AIDefenseUpdate answers with an attack ticket.
        /// </summary>
        public virtual void AIOpponentCheck(BHArtificialIntelligence ai, BHFakeInput fakeInput, GameTime gameTime)
        {
            // Reports this fighter's state in AI terms to the opponent's AI; unlisted states stay
            // Null.
            ai.opponentState = BHAIOpponentState.Null;
            // The state machine's current state decides the report.
            switch(fsm.State)
            {
                case STATE_COUNTER_ENTER:
                case STATE_COUNTER_PARRY:
                    {
                        ai.opponentState = BHAIOpponentState.Counter;
                        break;
                    }
                case STATE_CROUCH_ENTER:
                case STATE_CROUCH:
                case STATE_CROUCH_EXIT:
                    {
                        ai.opponentState = BHAIOpponentState.Crouch;
                        break;
                    }
                case STATE_ADVANCE:
                case STATE_DASH_ADVANCE:
                case STATE_INT_DASH_ADVANCE:
                    {
                        ai.opponentState = BHAIOpponentState.Advancing;
                        break;
                    }
                case STATE_JMP:
                case STATE_JMP_ADVANCE:
                case STATE_JMP_RETREAT:
                    {
                        ai.opponentState = BHAIOpponentState.Jumping;
                        break;
                    }
                case STATE_RETREAT:
                case STATE_DASH_RETREAT:
                case STATE_INT_DASH_RETREAT:
                    {
                        ai.opponentState = BHAIOpponentState.Retreating;
                        break;
                    }
                // A counter attack is reported as a high attack.
                case STATE_COUNTER_ATTACK:
                    {
                        ai.opponentState = BHAIOpponentState.AttackHigh;
                        break;
                    }
                case STATE_IDLE_FREEZE:
                case STATE_IDLE:
                    {
                        ai.opponentState = BHAIOpponentState.Idle;
                        break;
                    }
                case STATE_ATK_THROW_ATTEMPT:
                case STATE_THROW_SUCCESS:
                case STATE_THROW_BACK:
                case STATE_THROW_FORWARD:
                    {
                        ai.opponentState = BHAIOpponentState.Throw;
                        break;
                    }
                case STATE_HIT_STAND_LOW:
                case STATE_HIT_STAND_MID:
                case STATE_HIT_STAND:
                case STATE_TRIPPED:
                case STATE_HIT_CROUCH:
                case STATE_HIT_CROUCH_LOW:
                case STATE_HIT_AIR_RECOVER:
                case STATE_HIT_LAUNCHED:
                case STATE_HIT_FALL:
                case STATE_LIE_DOWN:
                case STATE_GETUP:
                case STATE_RECOVER_STAND:
                case STATE_RECOVER_CROUCH:
                case STATE_RECOVER_AIR:
                case STATE_BEING_THROWN:
                    {
                        ai.opponentState = BHAIOpponentState.Hit;
                        break;
                    }
                // Jump attacks and the overhead are all reported as AttackO.
                case STATE_ATK_JUMP_HP:
                case STATE_ATK_JUMP_HK:
                case STATE_ATK_JUMP_LK:
                case STATE_ATK_JUMP_LP:
                case STATE_OVERHEAD:
                    {
                        ai.opponentState = BHAIOpponentState.AttackO;
                        break;
                    }
                // Middle and high blocks share BlockHigh.
                case STATE_BLOCK_HIGH:
                case STATE_BLOCK_MID:
                    {
                        ai.opponentState = BHAIOpponentState.BlockHigh;
                        break;
                    }
                case STATE_BLOCK_LOW:
                    {
                        ai.opponentState = BHAIOpponentState.BlockLow;
                        break;
                    }
            }
        }
    }
}
