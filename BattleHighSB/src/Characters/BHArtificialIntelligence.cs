/*
 * Drives a computer-controlled fighter by writing button states into a fake input source and then
 * reading them back through the same queue and buffer logic a match input uses. AssignFighter must
 * run before Update, because it binds the fighter, the opponent and three behaviour delegates
 * taken from them. Each Update advances the fake input and the timer, and lets UpdateIntelligence
 * fire the opponent-check and defense delegates on random countdowns. It then encodes the fake key
 * states into direction, button and combined codes pushed into the inherited queues. Timed button
 * sequences are queued with AddToQueue and replayed one entry per timer expiry by
 * UpdateControllerFromTimer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using Microsoft.Xna.Framework;

using BattleHighLibrary.Helpers;

using BattleHighSB.Menu;

namespace BattleHighSB.Characters
{
    public class BHArtificialIntelligence : BHMatchInput
    {
        /// <summary>
        /// Upper bound of the random opponent-check countdown drawn in UpdateIntelligence.
        /// </summary>
        private const float OPPONENT_CHECK_RESET_TIME = 4;

        // Random
        private HelperRandom _random;

        // States
        public int defenseState;

        // Calculations
        private float _distanceFromOpponent;
        private float _opponentCheckTime;
        private float _offenseCheckTime;
        private float _difficulty;

        public Vector2 dangerPoints = new Vector2();

        // Side
        public int currentSide = -1;
        /// <summary>
        /// previousSide holds the side seen on the previous Update, so comparing it with
        /// currentSide detects a side swap within a frame. Both start at -1 until the first Update.
        /// </summary>
        public int previousSide = -1;

        // Opponent State
        public BHAIOpponentState opponentState;

        /// <summary>
        /// Set to -1 when a queued input sequence ends in UpdateControllerFromTimer.
        /// </summary>
        public int attackChosen = -1;
        public List<int> attackListToChooseFrom = new List<int>();
        public List<int> defenseChoiceList = new List<int>();

        /// <summary>
        /// These three queues are parallel: entry n of each belongs to the same step, so they must
        /// grow and shrink together, as AddToQueue and UpdateControllerFromTimer do.
        /// </summary>
        public Queue<float> qInputDelayOrder = new Queue<float>();
        public Queue<BHInputButtons> qInputOrder = new Queue<BHInputButtons>();
        public Queue<BHFakeInputState> qInputStateOrder = new Queue<BHFakeInputState>();

        // Fake Input Source
        private BHFakeInput _fakeInput;

        // References
        private BHFighterBase _fighter;
        private BHFighterBase _opponent;
        /// <summary>
        /// Bound in AssignFighter; the offense and defense delegates come from the own fighter, the
        /// opponent-check delegate from the opponent.
        /// </summary>
        private Action<BHArtificialIntelligence, BHFakeInput, GameTime> _offenseUpdate;
        private Action<BHArtificialIntelligence, BHFakeInput, GameTime> _defenseUpdate;
        private Action<BHArtificialIntelligence, BHFakeInput, GameTime> _opponentCheckUpdate;
        private BHTimer _timer;
        /// <summary>
        /// Filled by AssignFighter from the fighter's AI content file.
        /// </summary>
        public BattleHighLibraryTwo.BHAIAttack[] offseniveAttacks;

        #region Properties
        public HelperRandom Random

        {
            get { return _random; }
        }

        /// <summary>
        /// 对手与玩家的实际距离。
        /// </summary>
        public float DistanceFromOpponent
        {
            get { return _distanceFromOpponent; }
        }

        /// <summary>
        /// 难度影响决策频率。
        /// </summary>
        public float Difficulty
        {
            get { return _difficulty; }
        }


        #endregion

        /// <summary>
        /// The random source is shared through BHRoot.random, and the difficulty is read once here,
        /// so later changes to GameObserver.difficulty do not reach this instance. The timer starts
        /// with a zero delay and calls UpdateControllerFromTimer when it expires.
        /// </summary>
        public BHArtificialIntelligence(Game game, BHFakeInput fakeInput, int side, int fighterIndex)
            : base(game, fakeInput, side, fighterIndex)
        {
            _random = BHRoot.random;
            _fakeInput = fakeInput;
            _difficulty = GameObserver.difficulty;
            _timer = new BHTimer(0, UpdateControllerFromTimer, true);
        }

        /// <summary>
        /// Restarts the timer so the first queued step is applied after the given delay.
        /// </summary>
        public void AttackAddedToTimer(float delay)
        {
            _timer.Reinitialize(delay, true);
        }

        public void AddToQueue(float delay, BHInputButtons button, BHFakeInputState state)
        {
            qInputDelayOrder.Enqueue(delay);
            qInputOrder.Enqueue(button);
            qInputStateOrder.Enqueue(state);
        }

        /// <summary>
        /// Timer callback: applies the oldest queued button state, then uses that step's delay to
        /// schedule the next one. A delay of zero or less ends the sequence, drops every remaining
        /// entry and clears attackChosen, so such a delay should only be queued on the last step.
        /// With an empty queue nothing happens and the timer is not rescheduled.
        /// </summary>
        public void UpdateControllerFromTimer()
        {
            if (qInputOrder.Count == 0)
            {
                return;
            }
            _fakeInput.SetButtonState(qInputOrder.Dequeue(), qInputStateOrder.Dequeue());

            float delay = qInputDelayOrder.Dequeue();

            if (delay > 0)
            {
                _timer.Reinitialize(delay, true);
            }
            else
            {
                qInputDelayOrder.Clear();
                qInputStateOrder.Clear();
                qInputOrder.Clear();
                attackChosen = -1;
            }
        }

        /// <summary>
        /// Adds the id once for each integer below Difficulty times multiplier, which is that
        /// product rounded up. For example, difficulty 1.5 with multiplier 1 adds it twice, and a
        /// product of zero or less adds nothing.
        /// </summary>
        public void AddAttackIndexToChoiceList(int id, int multiplier)
        {
            for (int i = 0; i < Difficulty * multiplier; i++)
            {
                attackListToChooseFrom.Add(id);
            }
        }

        /// <summary>
        /// 在游戏开始时指定选择的角色。
        /// </summary>
        public void AssignFighter(BHRoot root, BHFighterBase fighter)
        {
            this._fighter = fighter;
            this._opponent = fighter.opponent;
            // Builds a content path of the form Characters\Name\AI\NameAI from the fighter's name
            // and loads its attack array through the content manager.
            string currentMoveSetFile = "Characters\\" + _fighter.Parameters.Name + "\\AI\\" + _fighter.Parameters.Name + "AI";
            offseniveAttacks = root.contentImage.Load<BattleHighLibraryTwo.BHAIAttack[]>(currentMoveSetFile);
            _offenseUpdate = _fighter.AIOffenseUpdate;
            _defenseUpdate = _fighter.AIDefenseUpdate;
            _opponentCheckUpdate = _opponent.AIOpponentCheck;
        }

        /// <summary>
        /// The side fields are refreshed before UpdateIntelligence, so the delegates and
        /// OffenseCheckBase can see a side change that happened this frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            previousSide = currentSide;
            currentSide = _fighter.Side;
            _fakeInput.Update(gameTime);
            _timer.Update(gameTime);
            UpdateIntelligence(gameTime);

            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            preDirInt = curDirInt;
            curDirInt = 0;
            totalSequence = 0;
            // Up and Down add 2 and 4. Left and Right are mirrored by Side: with Side 1, Left is 8
            // and Right is 16; with Side -1, Left is 16 and Right is 8.
            UpdateFakeDirection(deltaTime, 2, BHInputButtons.Up);
            UpdateFakeDirection(deltaTime, 4, BHInputButtons.Down);
            UpdateFakeDirection(deltaTime, (-4 * Side + 12), BHInputButtons.Left);
            UpdateFakeDirection(deltaTime, (4 * Side + 12), BHInputButtons.Right);
            preBtnInt = curBtnInt;
            curBtnInt = 0;
            UpdateFakeBtnCheck(deltaTime, BHInputButtons.LPunch);
            UpdateFakeBtnCheck(deltaTime, BHInputButtons.HPunch);
            UpdateFakeBtnCheck(deltaTime, BHInputButtons.LKick);
            UpdateFakeBtnCheck(deltaTime, BHInputButtons.HKick);
            UpdateFakeBtnCheck(deltaTime, BHInputButtons.JAttack);
            UpdateFakeBtnCheck(deltaTime, BHInputButtons.Throw);

            //将移动添加到队列
            if ((curBtnInt) > 0)
            {
                queBtn.RemoveAt(0);
                queBtn.Add(curBtnInt);
                bufferCheck[0] = defaultBuffer;
            }
            else if (bufferCheck[0] > 0)
            {
                bufferCheck[0] -= deltaTime;
                if (bufferCheck[0] <= 0)
                {
                    queBtn.RemoveAt(0);
                    queBtn.Add(0);
                }
            }
            // A direction is pushed only when the held combination differs from last frame. When
            // idle, the buffer is reset after each expiry, so a 0 is pushed every defaultBuffer
            // seconds.
            if ((curDirInt > 0) && (curDirInt != preDirInt))
            {
                queDir.RemoveAt(0);
                queDir.Add(curDirInt);
                bufferCheck[1] = defaultBuffer;
            }
            else if (bufferCheck[1] > 0)
            {
                bufferCheck[1] -= deltaTime;
                if (bufferCheck[1] <= 0)
                {
                    queDir.RemoveAt(0);
                    queDir.Add(0);
                    bufferCheck[1] = defaultBuffer;
                }
            }
            // The combined code of newly pressed directions and buttons is pushed; on expiry
            // totalSequence is 0 here, and the buffer is set to 0, so only one 0 is pushed.
            if (totalSequence > 0)
            {
                queFin.RemoveAt(0);
                queFin.Add(totalSequence);
                bufferCheck[2] = defaultBuffer;
            }
            else if (bufferCheck[2] > 0)
            {
                bufferCheck[2] -= deltaTime;
                if (bufferCheck[2] <= 0)
                {
                    queFin.RemoveAt(0);
                    queFin.Add(totalSequence);
                    bufferCheck[2] = 0;
                }
            }
        }

        /// <summary>
        /// 暂时作为占位符，暂时不需要更新对手。
        /// </summary>
        private void OpponentCheckBase(GameTime gameTime)
        {
        }

        private void DefenseCheckBase(GameTime gameTime)
        {
        }

        /// <summary>
        /// 前往玩家直到攻击。 
        /// </summary>
        private void OffenseCheckBase(GameTime gameTime)
        {
            //检查与玩家距离，用走路接近。 
            if (_distanceFromOpponent > 100f)
            {
                //决定向前方按键和向后方按键，基于当前方向。
                if (currentSide == 1)
                {
                    //向前方向键输入
                    _fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.Down);

                    if (_fakeInput.GetBtnState(BHInputButtons.Left) != BHFakeInputState.Up)
                    {
                        _fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.Up);
                    }
                }
                else
                {
                    //向前方向键输入
                    _fakeInput.SetButtonState(BHInputButtons.Left, BHFakeInputState.Down);
                    if (_fakeInput.GetBtnState(BHInputButtons.Right) != BHFakeInputState.Up)
                    {
                        _fakeInput.SetButtonState(BHInputButtons.Right, BHFakeInputState.Up);
                    }
                }

                // When the side flipped this frame, every key, including the forward key just set,
                // is released.
                if (currentSide != previousSide)
                    _fakeInput.SetAllUp();
            }
            else
            {
                _fakeInput.SetButtonState(BHInputButtons.LPunch, BHFakeInputState.Pressed);
            }
        }

        /// <summary>
        /// 与攻击角色相关的子算法的输入检查。
        /// </summary>
        public void ConsiderOffenseSwitch(GameTime gameTime)
        {
            _offenseUpdate(this, _fakeInput, gameTime);
        }

        /// <summary>
        /// 调用防御以及对手检测函数。
        /// </summary>
        public void UpdateIntelligence(GameTime gameTime)
        {
            // Distance is measured between the two fighters' positions each frame, before either
            // countdown is checked.
            Vector2.Distance(ref _fighter.Position, ref _opponent.Position, out _distanceFromOpponent);

            _opponentCheckTime -= (float)gameTime.ElapsedGameTime.TotalSeconds * _difficulty;
            // This countdown runs in real time, unlike the opponent-check countdown, which is
            // scaled by difficulty.
            _offenseCheckTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (_opponentCheckTime < 0)
            {
                _opponentCheckUpdate(this, _fakeInput, gameTime);
                // The next opponent check comes after 0 to 4 units. This timer runs down
                // Difficulty times faster than real time, so at difficulty 8 that is at most half a
                // second, and higher difficulty means more frequent checks.
                _opponentCheckTime = _random.RandFloat(0, OPPONENT_CHECK_RESET_TIME);
            }

            if (_offenseCheckTime < 0)
            {
                _defenseUpdate(this, _fakeInput, gameTime);
                // Expiry calls the defense delegate and redraws the countdown between 0.1 and 1
                // minus 0.08 times difficulty capped at 10. Difficulty 5 gives 0.1 to 0.6 seconds;
                // difficulty 10 or more gives 0.1 to 0.2.
                _offenseCheckTime = _random.RandFloat(0.1f, ((Math.Min(10, this.Difficulty) * -0.08f) + 1));
            }
        }


        #region 重载输入函数，使用伪输入过的输入填充预设伪输入缓存

        /// <summary>
        /// A held button adds frame time to buttonHolds[button][0] and sets a one-second grace in
        /// [1]. A fresh press feeds totalSequence, and curBtnInt only takes the first fresh press
        /// in call order. After release, the hold time is cleared only once the grace runs out.
        /// </summary>
        private void UpdateFakeBtnCheck(float gameTimeSeconds, BHInputButtons button)
        {
            if (_fakeInput.GetBtnState(button) == BHFakeInputState.Down)
            {
                buttonHolds[button][0] += gameTimeSeconds;
                buttonHolds[button][1] = 1f;
            }
            else if ((_fakeInput.GetBtnState(button) == BHFakeInputState.Pressed)
                || (_fakeInput.GetBtnState(button) == BHFakeInputState.WillDown))
            {
                if (curBtnInt == 0)
                {
                    curBtnInt += (int)button;
                }
                totalSequence += (int)button;
            }
            else if (buttonHolds[button][1] > 0)
            {
                buttonHolds[button][1] -= gameTimeSeconds;
                if (buttonHolds[button][1] <= 0)
                {
                    buttonHolds[button][0] = 0;
                    buttonHolds[button][1] = 0;
                }
            }
        }

        /// <summary>
        /// Back is Left when currentSide is 1 and Right otherwise; isForwardDown uses the opposite
        /// keys. Only the Down state counts.
        /// </summary>
        public override bool isBackDown()
        {
            if (currentSide == 1)
            {
                return (_fakeInput.GetBtnState(BHInputButtons.Left) == BHFakeInputState.Down);
            }
            else
            {
                return (_fakeInput.GetBtnState(BHInputButtons.Right) == BHFakeInputState.Down);
            }
        }

        public override bool isDownDown()
        {
            return (_fakeInput.GetBtnState(BHInputButtons.Down) == BHFakeInputState.Down);
        }

        public override bool isForwardDown()
        {
            if (currentSide == 1)
            {
                return (_fakeInput.GetBtnState(BHInputButtons.Right) == BHFakeInputState.Down);
            }
            else
            {
                return (_fakeInput.GetBtnState(BHInputButtons.Left) == BHFakeInputState.Down);
            }
        }

        public override bool isLeftDown()
        {
            return (_fakeInput.GetBtnState(BHInputButtons.Left) == BHFakeInputState.Down);
        }

        public override bool isRightDown()
        {
            return (_fakeInput.GetBtnState(BHInputButtons.Right) == BHFakeInputState.Down);
        }

        public override bool isUpDown()
        {
            return (_fakeInput.GetBtnState(BHInputButtons.Up) == BHFakeInputState.Down);
        }

        /// <summary>
        /// Unlike buttons, a fresh direction press goes only into totalSequence, while a held
        /// direction goes into curDirInt and the hold timers, with the same one-second grace before
        /// the hold time is cleared.
        /// </summary>
        private void UpdateFakeDirection(float gameTimeSeconds, int sequence, BHInputButtons button)
        {
            if ((_fakeInput.GetBtnState(button) == BHFakeInputState.Pressed)
                || (_fakeInput.GetBtnState(button) == BHFakeInputState.WillDown))
            {
                totalSequence += sequence;
            }
            else if (_fakeInput.GetBtnState(button) == BHFakeInputState.Down)
            {
                curDirInt += sequence;
                buttonHolds[button][0] += gameTimeSeconds;
                buttonHolds[button][1] = 1f;
            }
            else if (buttonHolds[button][1] > 0)
            {
                buttonHolds[button][1] -= gameTimeSeconds;
                if (buttonHolds[button][1] <= 0)
                {
                    buttonHolds[button][0] = 0;
                    buttonHolds[button][1] = 0;
                }
            }
        }

        #endregion

    }
}
