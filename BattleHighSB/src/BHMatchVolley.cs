/*
 * A match mode in which a chained barrel swings above the stage between two fighters, each held on
 * its own side. Each NormalUpdate advances a swing phase, smooths its sine into a value from -1 to
 * 1, and maps that value through the x, y and angle curves to place and tilt the barrel. It then
 * rebuilds two axis-aligned hit boxes from the rotated sprite. TestAttackInStage lets attacks that
 * reach those boxes knock the barrel and damage it, and breaking the barrel forces a KO.
 * updateGameplay applies the barrel's own attack when a fighter touches a box. DetermineWinner
 * favours whoever broke the barrel and then starts the score tally.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;
using BattleHighLibrary.Characters;
using BattleHighSB.Characters;
using System;
using BattleHighSB.Menu;

namespace BattleHighSB
{
  public class BHMatchVolley : BHMatch
  {
    /// <summary>
    /// Index into _barrelFrames: 0 when intact, 1 to 3 as health falls past each quarter, and 4
    /// once broken.
    /// </summary>
    private int _currentBarrelFrame = 0;

    /// <summary>
    /// Overwritten from the curves on every NormalUpdate, so this start value holds only until the
    /// first update.
    /// </summary>
    Vector2 _barrelPosition = new Vector2(400,150);
    Vector2 _barrelOrigin = new Vector2(33.5f, 0);

    Texture2D[] _barrelFrames;
    Texture2D _chainTexture;

    /// <summary>
    /// Set from aCurve on each update; it drives the sprite rotation and the hit-box geometry.
    /// </summary>
    float _barrelAngle = 0;
    /// <summary>
    /// Last frame's X, used to detect when the swing reverses direction.
    /// </summary>
    float _xPrevious = 0;

    /// <summary>
    /// Scales how fast the swing phase advances. It decays toward zero each frame, and hits
    /// multiply it and clamp it to _speedClamp.
    /// </summary>
    float _barrelSpeedRate = 1;

    /// <summary>
    /// Vertical bounce: the offset falls under gravity toward 0, which is its resting level, and
    /// rebounds with damped speed.
    /// </summary>
    float _yOffset = -150;
    float _ySpeed = 50;
    float _yGravity = 500;

    /// <summary>
    /// Swing amplitude, equal to |_barrelSpeedRate| / 3. Below 0.1 the barrel can no longer strike
    /// fighters.
    /// </summary>
    float _xRange = 1;

    float _barrelHealth = 1500;
    /// <summary>
    /// The barrel is drawn red while this is at 128 or above.
    /// </summary>
    byte _barrelFlicker = 0;

    /// <summary>
    /// x, y and a map a swing value in [-1, 1] to barrel X, base Y and rotation. hA and hB hold
    /// three keys each, and their middle and end values are rewritten every update.
    /// </summary>
    Curve xCurve = new Curve();
    Curve yCurve = new Curve();
    Curve aCurve = new Curve();
    Curve hACurve = new Curve();
    Curve hBCurve = new Curve();

    readonly string[] ScorePrefixes = new string[4]{
      "TIME BONUS:  ",
      "HEALTH BONUS:  ",
      "BARREL BONUS:  ",
      "TOTAL BONUS:  "
    };

    bool _movingFromLeftToRight = false;

    /// <summary>
    /// Between 20° and 60° of absolute tilt, the hit boxes use the middle bands of the barrel
    /// instead of its halves.
    /// </summary>
    readonly float[] _narrowAngles = new float[2]{ MathHelper.ToRadians(20), MathHelper.ToRadians(60) };
    /// <summary>
    /// Fastest the Barrel can spin. X is the lowest, and Y is the greatest
    /// </summary>
    Point _speedClamp = new Point(-3, 3);

    float _barrelTime = 0;
    float _barrelVal = 0;
    float _barrelPerpAngle = 0;

    /// <summary>
    /// 0 and 2 are the ends of the edge through the barrel position, and 1 and 3 lie one sprite
    /// height further along the perpendicular. 4, 6, 8 and 5, 7, 9 are the quarter points of sides
    /// 0–1 and 2–3.
    /// </summary>
    Vector2[] _rectPoints = new Vector2[10];
    /// <summary>
    /// Barrel hits per fighter index; each hit adds 1E+08 to the barrel bonus.
    /// </summary>
    int[] _numOfBarrelHits = new int[2];

    Rectangle[] rects = new Rectangle[2];

    BHAttackParameters atk;

    /// <summary>
    /// Contact cooldown. The barrel strikes fighters only while this is negative; it is set to 1
    /// after a strike and 0.3 after a fighter hits the barrel.
    /// </summary>
    float _hitCharTime;

    /// <summary>
    /// Index of the fighter that broke the barrel, or -1 while it stands.
    /// </summary>
    int _breakerInt = -1;
    
    SoundEffect _sfxBarrelHit;
    SoundEffect _sfxBarrelDestroy;
    SoundEffect _sfxChain;

    Vector2[] chainPoints = new Vector2[4];

    /// <summary>
    /// X..Y is the allowed range for fighter 0 and Z..W for fighter 1. For example, a stage 1000
    /// wide gives 300..450 and 550..700.
    /// </summary>
    Vector4 PlayerBounds;

    Vector2 hitParticlePosition = Vector2.Zero;
    Color hitParticleColor = new Color(0x20, 0x08, 0x08);

    public BHMatchVolley(Game game, BHModeType modeType, BHFighterBase p1, BHFighterBase p2, BHStage stage)
      : base(game, modeType, p1, p2, stage)
    {
      // stageMiddle must be set before CurveCreator, because the curve keys are built from it.
      stageMiddle = stage.parameters.Bounds.Width * 0.5f;
      PlayerBounds = new Vector4(stageMiddle - 200, stageMiddle - 50, stageMiddle + 50, stageMiddle + 200);

      CurveCreator();

      atk = new BHAttackParameters();
      atk.ID = 3000;
      atk.Strength = BHAttackStrength.Heavy;
      atk.Target = BHAttackTargets.Unblockable;

      atk.ID = 9999;
      atk.DamItems = new BHDamageParameters();
      atk.DamItems.Damage = 100;
      atk.DamItems.DelayT = 1;
      atk.DamItems.Launch = -10;
      atk.DamItems.PshBck = 5;

      stageMiddle = stage.parameters.Bounds.Width * .5f;
      PlayerBounds = new Vector4(stageMiddle - 200, stageMiddle - 50, stageMiddle + 50, stageMiddle + 200);
      // Fighters start 200 to either side of the camera centre.
      fighters[0].Position.X = CamCenter.X - 200;
      fighters[1].Position.X = camCenter.X + 200;

      // Random start phase and a speed rate of 0.1 to 1, so the opening swing amplitude is at most
      // about 0.33.
      _barrelTime = BHRoot.random.RandFloat(0, MathHelper.Pi);
      _barrelSpeedRate = BHRoot.random.RandFloat(0.1f, 1);

      // Only index 2 is written in this class, and it holds the barrel's shadow.
      groundShadowPosition = new Vector2[3];
      ContentManager cImage = ((BHRoot)game).contentImage;
      _barrelFrames = new Texture2D[5];
      // Loads frames numbered 0001..0005 into indices 0..4, matching _currentBarrelFrame.
      for (int i = 0; i < 5; i++)
        _barrelFrames[i] = cImage.Load<Texture2D>(string.Format(@"Stages\BarrelSprites\BarrelFrame000{0}", i + 1));

      _chainTexture = cImage.Load<Texture2D>(@"Stages\BarrelSprites\chain_single");

      ContentManager cAudio = ((BHRoot)game).contentAudio;
      _sfxBarrelHit = cAudio.Load<SoundEffect>(@"SFX\Mini\BarrelHit");
      _sfxBarrelDestroy = cAudio.Load<SoundEffect>(@"SFX\Mini\BarrelDestroy");
      _sfxChain = cAudio.Load<SoundEffect>(@"SFX\Mini\ChainFall2");
    }

    private void CurveCreator()
    {
      // Keys at -1, 0 and 1. X spans stageMiddle ± 200, Y is 16 at both ends and 144 at the
      // centre, and the angle runs from 80° to -80°. A swing value of 0 gives X = stageMiddle, Y =
      // 144 and angle 0.
      CurveKey xCurve_key_0 = new CurveKey(-1, stageMiddle - 200);
      CurveKey xCurve_key_1 = new CurveKey(0, stageMiddle);
      CurveKey xCurve_key_2 = new CurveKey(1, stageMiddle + 200);

      CurveKey yCurve_key_0 = new CurveKey(-1, 16);
      CurveKey yCurve_key_1 = new CurveKey(0, 16 + 128);
      CurveKey yCurve_key_2 = new CurveKey(1, 16);

      CurveKey aCurve_key_0 = new CurveKey(-1, MathHelper.ToRadians(80));
      CurveKey aCurve_key_1 = new CurveKey(0, 0);
      CurveKey aCurve_key_2 = new CurveKey(1, -aCurve_key_0.Value);

      xCurve.Keys.Add(xCurve_key_0);
      xCurve.Keys.Add(xCurve_key_1);
      xCurve.Keys.Add(xCurve_key_2);
      xCurve.ComputeTangents(CurveTangent.Smooth);

      yCurve.Keys.Add(yCurve_key_0);
      yCurve.Keys.Add(yCurve_key_1);
      yCurve.Keys.Add(yCurve_key_2);
      yCurve.ComputeTangents(CurveTangent.Smooth);

      aCurve.Keys.Add(aCurve_key_0);
      aCurve.Keys.Add(aCurve_key_1);
      aCurve.Keys.Add(aCurve_key_2);
      aCurve.ComputeTangents(CurveTangent.Smooth);

      CurveKey hACurve_key_0 = new CurveKey(0, stageMiddle);
      CurveKey hACurve_key_0_t = new CurveKey(0, 0);
      CurveKey hACurve_key_1 = new CurveKey(1, stageMiddle);
      CurveKey hACurve_key_1_t = new CurveKey(1, 16 + 128);

      // The chain curves are keyed at 0, 0.5 and 1 (hA) and at 0, 0.6825 and 1 (hB); NormalUpdate
      // overwrites the values of keys 1 and 2.
      hACurve.Keys.Add(hACurve_key_0);
      hACurve.Keys.Add(new CurveKey(0.5f, stageMiddle));
      hACurve.Keys.Add(hACurve_key_1);
      hBCurve.Keys.Add(hACurve_key_0_t);
      hBCurve.Keys.Add(new CurveKey(0.6825f, 72f));
      hBCurve.Keys.Add(hACurve_key_1_t);

      hACurve.ComputeTangents(CurveTangent.Smooth);
      hBCurve.ComputeTangents(CurveTangent.Smooth);
    }

    public override void updateGameplay()
    {
      // Contact with fighters is checked only when the cooldown has run out, the barrel is
      // unbroken, and the swing is wide enough.
      if (_hitCharTime < 0 && _barrelHealth > 0 && _xRange >= 0.1f)
      {
        foreach (Rectangle rect in rects)
        {
          foreach (BHFighterBase fighter in fighters)
          {
            // Any fighter already at zero health stops the whole contact check for this frame;
            // the base update still runs.
            if (fighter.Health <= 0)
            {
              base.updateGameplay();
              return;
            }

            if (!fighter.BoundingBox.Intersects(rect))
              continue;

            if (fighter.Health <= 0)
              continue;

            // After a contact, both the opponent's testHit and its score bonus are applied, and
            // the cooldown is set to one second.
            _hitCharTime = 1;
            fighter.opponent.testHit(atk);
            fighter.opponent.Score += 1000;

            if (fighter.Health <= 0)
            {
              superBHTimer.Reinitialize(0.75f, DeactivateSuper, true);
            }

            // Returning here skips base.updateGameplay for this frame.
            return;
          }
        }
      }

      base.updateGameplay();
    }

    protected override void DetermineWinner()
    {
      winner = null;

      // Restores the default frame time before results are shown.
      Game.TargetElapsedTime = timeSpanDefault;

      // A broken barrel decides the round for its breaker regardless of health. On equal health
      // with no breaker, both fighters lose the round.
      if (_breakerInt >= 0)
      {
        winner = fighters[_breakerInt];
        winner.WinRound();
        winner.opponent.LoseRound();
      }
      else if (fighters[0].Health > fighters[1].Health)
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

      timer = 1;
      curBHTimer.tag = 0;

      if(winner != null)
      {
        Game.Components.Add(_scoreTallier);
        _scoreTallier.finishAction = ScoreTallyDone;
        // The tally is only started when there is a winner. Time bonus is 1E+08 × finalTime/99
        // (for example, 49.5 gives 5E+07, and over 99 gives 0), health bonus is 1E+08 ×
        // HealthPercent, and barrel bonus is 1E+08 per hit.
        _scoreTallier.Start(
          (long)Math.Ceiling(1E+08 * (_finalTime <= 99 ? _finalTime / 99 : 0)),
          (long)Math.Ceiling(1E+08f * winner.HealthPercent),
          (long)Math.Ceiling(1E+08 * _numOfBarrelHits[winner.FighterIndex]),
          winner.isAI ? winner.opponent.Input.Super : winner.Input.Super,
          ScorePrefixes
        );
      }
    }

    protected override void NormalUpdate(GameTime gameTime, float elapsedSeconds)
    {
      base.NormalUpdate(gameTime, elapsedSeconds);

      float elapsedTime = elapsedSeconds;

      _hitCharTime -= elapsedTime;

      // Moves 40% of the way toward amplitude × sin(phase) each frame. For example, from 0 toward
      // 0.5 it gives 0.2.
      _barrelVal = MathHelper.Lerp(_barrelVal, _xRange * (float)Math.Sin(_barrelTime), 0.4f);

      _xPrevious = _barrelPosition.X;
      _barrelPosition.X = xCurve.Evaluate(_barrelVal);
      _barrelPosition.Y = yCurve.Evaluate(_barrelVal) + _yOffset;
      _barrelAngle = aCurve.Evaluate(_barrelVal);

      // The chain sound plays once each time the horizontal direction flips.
      bool move = _movingFromLeftToRight;
      _movingFromLeftToRight = _barrelPosition.X > _xPrevious;
      if (_movingFromLeftToRight != move)
      {
        BHSFXList.AddSFXInstance(
          ref BHRoot.GlobalSFXList.SFXIntList,
          _sfxChain,
          BHSaveLoad.GameData.SFXVol / 100f,
          0,
          DeterminePanning(ref _barrelPosition)
        );
      }

      _barrelTime += elapsedTime * _barrelSpeedRate;
      // The rate decays by elapsed × 0.032 of its size per frame. The amplitude is rate/3 when
      // positive and rate/-3 when negative, so a rate of -1.5 gives 0.5.
      _barrelSpeedRate = MathHelper.Lerp(_barrelSpeedRate, 0, elapsedTime * 0.032f);
      _xRange = MathHelper.Lerp(0, 1, _barrelSpeedRate / (_barrelSpeedRate < 0 ? _speedClamp.X : _speedClamp.Y));

      _yOffset += elapsedTime * _ySpeed;

      // Chain sample points at a quarter and at three quarters of the current swing value, ending
      // at the barrel.
      chainPoints[1].X = xCurve.Evaluate(_barrelVal * 0.25f);
      chainPoints[1].Y = yCurve.Evaluate(_barrelVal * 0.25f);
      chainPoints[2].X = xCurve.Evaluate(_barrelVal * .75f);
      chainPoints[2].Y = yCurve.Evaluate(_barrelVal * .75f);
      chainPoints[3] = _barrelPosition;

      // The middle chain key follows xCurve at the signed square of the swing value and the end
      // key tracks the barrel. Tangents must be recomputed after the keys change.
      hACurve.Keys[1].Value = xCurve.Evaluate(Math.Sign(_barrelVal) * (_barrelVal*_barrelVal));
      hACurve.Keys[2].Value = _barrelPosition.X;
      hBCurve.Keys[1].Value = yCurve.Evaluate(_barrelVal*0.15f) + _yOffset;
      hBCurve.Keys[2].Value = _barrelPosition.Y;
      hACurve.ComputeTangents(CurveTangent.Smooth);
      hBCurve.ComputeTangents(CurveTangent.Smooth);

      // On landing while falling, the offset is pinned to 0 and the speed reversed at 67.5%, so a
      // speed of 200 becomes -135.
      if (_yOffset > 0 && _ySpeed > 0)
      {
        _yOffset = 0;
        _ySpeed *= -0.675f;

        // After reversal the speed is negative, so this sound plays only when the landing speed
        // was under about 1.48, that is, when the bounce has nearly died out.
        if (_ySpeed > -1)
        {
          BHSFXList.AddSFXInstance(
            ref BHRoot.GlobalSFXList.SFXIntList,
            _sfxChain,
            BHSaveLoad.GameData.SFXVol / 100f,
            0,
            DeterminePanning(ref _barrelPosition)
          );
        }
      }
      // Gravity is applied after the bounce test, so a barrel resting at 0 is pulled down again on
      // the next frame.
      _ySpeed += elapsedTime * _yGravity;

      // Must run after position and angle are set this frame, since both hit boxes are built from
      // them.
      BarrelRectManipulation();
    }

    private void BarrelRectManipulation()
    {
      // Perpendicular Barrel Angle
      _barrelPerpAngle = _barrelAngle + MathHelper.PiOver2;


      // Perpendicular Angle Variables for TL and TR Vectors
      float _barrelHeight = (float)Math.Sin(_barrelAngle);
      float _barrelWidth = (float)Math.Cos(_barrelAngle);
      float _barrelPerpHeight = (float)Math.Sin(_barrelPerpAngle);
      float _barrelPerpWidth = (float)Math.Cos(_barrelPerpAngle);


      // Begin Math for rectangle edges

      _rectPoints[0].X = _barrelWidth * _barrelFrames[0].Width * 0.5f;
      _rectPoints[0].Y = _barrelHeight * _barrelFrames[0].Width * 0.5f;
      // Point 0 lies half the sprite width along the barrel angle from the barrel position.
      _rectPoints[0] += _barrelPosition;

      // Point 1 is one sprite height from point 0 along the perpendicular.
      _rectPoints[1].X = _barrelPerpWidth * _barrelFrames[0].Height;
      _rectPoints[1].Y = _barrelPerpHeight * _barrelFrames[0].Height;
      _rectPoints[1] += _rectPoints[0];

      // Point 2 mirrors point 0 on the other side of the barrel position, and point 3 is one
      // height beyond it.
      _rectPoints[2].X = (float)Math.Cos(_barrelAngle) * _barrelFrames[0].Width * -0.5f;
      _rectPoints[2].Y = (float)Math.Sin(_barrelAngle) * _barrelFrames[0].Width * -0.5f;
      _rectPoints[2] += _barrelPosition;

      _rectPoints[3].X = (float)Math.Cos(_barrelPerpAngle) * _barrelFrames[0].Height;
      _rectPoints[3].Y = (float)Math.Sin(_barrelPerpAngle) * _barrelFrames[0].Height;
      _rectPoints[3] += _rectPoints[2];

      Vector2.Lerp(ref _rectPoints[0], ref _rectPoints[1], 0.25f, out _rectPoints[4]);
      Vector2.Lerp(ref _rectPoints[0], ref _rectPoints[1], 0.50f, out _rectPoints[6]);
      Vector2.Lerp(ref _rectPoints[0], ref _rectPoints[1], 0.75f, out _rectPoints[8]);

      Vector2.Lerp(ref _rectPoints[2], ref _rectPoints[3], 0.25f, out _rectPoints[5]);
      Vector2.Lerp(ref _rectPoints[2], ref _rectPoints[3], 0.50f, out _rectPoints[7]);
      Vector2.Lerp(ref _rectPoints[2], ref _rectPoints[3], 0.75f, out _rectPoints[9]);

      float absAngle = Math.Abs(_barrelAngle);
      // Near level (under 20°) or steep (over 60°), the two boxes split the barrel into halves at
      // the 50% points. Otherwise they cover the 25%–50% and 50%–75% bands, where axis-aligned
      // boxes fit a diagonal barrel more tightly.
      if (absAngle < _narrowAngles[0] || absAngle > _narrowAngles[1])
      {
        MaxRect(0, 0, 2, 6, 7);
        MaxRect(1, 6, 7, 1, 3);
      }
      else
      {
        MaxRect(0, 4, 5, 6, 7);
        MaxRect(1, 6, 7, 8, 9);
      }
    }

    /// <summary>
    /// Axis-aligned bounding box of four points, truncated to int. For example, X values 10.7 and
    /// 30.2 give X = 10 and Width = 30 - 10 = 20.
    /// </summary>
    private void MaxRect(int rectInt, int rp1, int rp2, int rp3, int rp4)
    {
      rects[rectInt].X = (int)Math.Min(Math.Min(_rectPoints[rp1].X, _rectPoints[rp2].X), Math.Min(_rectPoints[rp3].X, _rectPoints[rp4].X));
      rects[rectInt].Y = (int)Math.Min(Math.Min(_rectPoints[rp1].Y, _rectPoints[rp2].Y), Math.Min(_rectPoints[rp3].Y, _rectPoints[rp4].Y));
      rects[rectInt].Width = (int)Math.Max(Math.Max(_rectPoints[rp1].X, _rectPoints[rp2].X), Math.Max(_rectPoints[rp3].X, _rectPoints[rp4].X)) - rects[rectInt].X;
      rects[rectInt].Height = (int)Math.Max(Math.Max(_rectPoints[rp1].Y, _rectPoints[rp2].Y), Math.Max(_rectPoints[rp3].Y, _rectPoints[rp4].Y)) - rects[rectInt].Y;
    }

    protected override void UpdateCamera()
    {
      // The camera stays centred on the stage middle horizontally.
      camCenter.X = stageMiddle;
      CamCenter = camCenter;
    }

    public override void KeepInBounds(BHFighterBase fighter)
    {
      // keeps each player within its own side of the barrel
      if (fighter.FighterIndex == 0)
      {
        if (fighter.Position.X < PlayerBounds.X)
        {
          fighter.Position.X = PlayerBounds.X;
        }
        else if (fighter.Position.X > PlayerBounds.Y)
        {
          fighter.Position.X = PlayerBounds.Y;
        }
      }
      else
      {
        if (fighter.Position.X < PlayerBounds.Z)
        {
          fighter.Position.X = PlayerBounds.Z;
        }
        else if (fighter.Position.X > PlayerBounds.W)
        {
          fighter.Position.X = PlayerBounds.W;
        }
      }

      // The side-specific clamp runs first, and the base bounds are still applied afterward.
      base.KeepInBounds(fighter);
    }

    public override bool TestAttackInStage(int index, BHAttackParameters atk, ref Rectangle hitBox)
    {
      // Unblockable attacks, including the barrel's own, pass through the barrel.
      if (atk.Target == BHAttackTargets.Unblockable)
        return false;

      int rectInt = -1;
      // rects[0] is tested first, so a hit box overlapping both boxes is credited to box 0.
      if (hitBox.Intersects(rects[0]))
      {
        rectInt = 0;
      }
      else if (hitBox.Intersects(rects[1]))
      {
        rectInt = 1;
      }

      if (rectInt != -1)
      {
        // Any hit pops the barrel upward and can reverse or boost the swing before damage is
        // applied.
        _ySpeed = -300;
        ChangeBarrelDirection(atk.DamItems.Damage, index);
        fighters[index].attackState = 3;
        _hitCharTime = 0.3f;
        BarrelHit(index, rectInt, ref atk);
        // Returning true reports the attack as having struck the stage.
        return true;
      }
      return false;
    }

    private void ChangeBarrelDirection(float strength, int index)
    {
      if (_movingFromLeftToRight)
      { // Moving Right, so apply right force
        // The rate is multiplied by ±0.08 × damage, with the sign set by the current movement
        // direction and the fighter's Side. Damage 100 gives a factor of ±8, which the clamp
        // limits to ±3. A small rate such as 0.1 grows only to 0.8.
        _barrelSpeedRate *= fighters[index].Side == 1 ? strength * 0.08f : strength * -0.08f;
      }
      else
      { // Moving Left, so apply left force
        _barrelSpeedRate *= fighters[index].Side == 1 ? strength * -0.08f : strength * 0.08f;
      }

      _barrelSpeedRate = MathHelper.Clamp(_barrelSpeedRate, _speedClamp.X, _speedClamp.Y);
    }

    public override void Reset()
    {
      base.Reset();

      _numOfBarrelHits[0] = 0;
      _numOfBarrelHits[1] = 0;

      _barrelOrigin.Y = 0;

      _breakerInt = -1;
      _barrelHealth = 1500;
      _barrelFlicker = 0;
      _currentBarrelFrame = 0;

      // Fighters return to 200 either side of the camera centre, as in the constructor.
      fighters[0].Position.X = CamCenter.X - 200;
      fighters[1].Position.X = camCenter.X + 200;
    }

    private void BarrelHit(int fighterInt, int rectIndex, ref BHAttackParameters atk)
    {
      // Once the barrel is broken, further hits add no damage, score or sound.
      if (_barrelHealth <= 0)
        return;

      hitParticlePosition.X = rects[rectIndex].Center.X;
      hitParticlePosition.Y = rects[rectIndex].Center.Y;
      // The particle action reads hitParticlePosition when it runs, so the position is stored
      // first.
      ParticleSystem.AddAction(CreateBarrelHit);

      _barrelHealth -= atk.DamItems.Damage;

      // Health is taken as a fraction of 1500. For example, 1000 gives 0.667, which is frame 1,
      // and 300 gives 0.2, which is frame 3.
      float temp = _barrelHealth / 1500;
      if (temp < 0.75f)
      {
        _currentBarrelFrame = 1;
        if (temp < 0.5f)
        {
          _currentBarrelFrame = 2;
          if (temp < 0.25f)
          {
            _currentBarrelFrame = 3;
          }
        }
      }

      fighters[fighterInt].Score += 2000;
      _numOfBarrelHits[fighterInt]++;

      Console.WriteLine(_barrelHealth);

      // Breaking the barrel records the breaker, which DetermineWinner uses, and starts the KO.
      if (_barrelHealth <= 0)
      {
        _breakerInt = fighterInt;
        _currentBarrelFrame = 4;
        InitKO();

        BHSFXList.AddSFXInstance(
          ref BHRoot.GlobalSFXList.SFXIntList,
          _sfxBarrelDestroy,
          BHSaveLoad.GameData.SFXVol / 100f,
          0,
          DeterminePanning(ref _barrelPosition)
        );
      }
      else
      {
        BHSFXList.AddSFXInstance(
          ref BHRoot.GlobalSFXList.SFXIntList,
          _sfxBarrelHit,
          BHSaveLoad.GameData.SFXVol / 100f,
          0,
          DeterminePanning(ref _barrelPosition)
        );
      }
    }

    private void CreateBarrelHit()
    {
      // Emits 500 sparks at the stored hit point, each moving in a random direction at a speed of
      // 1 to 2.
      for (int i = 0; i < 500; i++)
      {
        float length = BHEffectSystem.random.RandFloat(1f, 2f);
        float angle = BHEffectSystem.random.RandFloat(0f, MathHelper.TwoPi);
        Vector2 velocity = new Vector2(length * (float)Math.Cos(angle), length * (float)Math.Sin(angle));
        ParticleSystem.AddParticles(1, BHRoot.hitSparkTempTexture,
            BHEffectSystem.random.RandFloat(0.1f, 0.3f),
            hitParticlePosition,
            velocity,
            Vector2.Zero,
            hitParticleColor,
            new Vector2(0.5f),
            BHEffectSystem.random.RandFloat(0f, MathHelper.TwoPi));
      }
    }

    protected override void DrawBackground(ref GameTime gameTime, ref SpriteBatch sb)
    {
      base.DrawBackground(ref gameTime, ref sb);
      sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, camMatrix);

      float rotation = 0;

      Vector2 point1 = Vector2.Zero;
      Vector2 point2 = Vector2.Zero;
      // Draws about 30 links. X follows hACurve, Y eases from 0 to the barrel's Y, and each link
      // is rotated toward the previous link plus 90°; the first link's previous point is the
      // origin.
      for (float frequency = 0; frequency <= 0.95f; frequency += 0.0325f)
      {
        point2 = point1;
        point1.X = hACurve.Evaluate(frequency);
        point1.Y = MathHelper.SmoothStep(0, _barrelPosition.Y, frequency);
        rotation = (float)Math.Atan2((point2.Y - point1.Y), (point2.X - point1.X)) + MathHelper.PiOver2;
        sb.Draw(
          _chainTexture, 
          point1, 
          null, 
          Color.White, 
          rotation, 
          Vector2.Zero, 1,
          SpriteEffects.None, 
          0);
      }
      
      // The sprite rotates about _barrelOrigin, so the hit-box points measured from
      // _barrelPosition line up with it.
      sb.Draw(
          _barrelFrames[_currentBarrelFrame],
          _barrelPosition,
          null,
          _barrelFlicker < 128 ? Color.White : Color.Red,
          _barrelAngle,
          _barrelOrigin, Vector2.One, SpriteEffects.None, 0);
      groundShadowPosition[2].X = _barrelPosition.X;
      // The barrel's shadow sits at a fixed ground height and follows only the barrel's X.
      groundShadowPosition[2].Y = 324;

      sb.Draw(textureGroundShadow, groundShadowPosition[2], null, Color.Black, 0, groundShadowOrigin, 1, SpriteEffects.None, 0);

      sb.End();
    }
  }
}
