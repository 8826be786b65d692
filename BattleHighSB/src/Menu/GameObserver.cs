using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighSB.Characters;
using BattleHighLibrary;
using BattleHighLibraryTwo;

namespace BattleHighSB.Menu
{
	/// <summary>
	/// Object that observes the results of the match and contains any data
	/// that is shared between the Pause and WinScreen and such
	/// 
	/// Handles modes and their win conditions/progression
	/// </summary>
	public class GameObserver : DrawableGameComponent
	{
		//Timed used in Challenge mode
		const float SuccessTimeSet = 1f;
		BHModeType _modeType;
		string _modeTitle;
		public BHFighterExtras controllingCharExtras;
		Action _updateAction;
		SpriteBatch spriteBatch;
		//Challenge Level
		List<int> OpponentList;
		int CHALLENGE_counter;
		float successTime;
		//Wins against computer
		//Challenge: who has beaten which mode
		int[] _wins = new int[3];
		
		public static int PlayerColor = -1;
		public static float difficulty = 0f;
		public bool controllingCharPlayerOne = true;

		public static SpriteFont ChallengeFont;
		Vector2 drawVecModePosition = new Vector2(405, 53);

        #region Get Set
        /// <summary>
        /// The mode being played
        /// </summary>
        public BHModeType ModeType
        {
            get{ return _modeType; }
        }

		/// <summary>
		/// The amount of wins in the arcade game
		/// </summary>
		public int arcadeWins
		{
			get{ return _wins[2];}
		}

        /// <summary>
        /// The arcade score
        /// </summary>
        public long ARCADE_score;

		public int continuesUsed;
        #endregion

		#region Initialize
		/// <summary>
		/// Observes the results of the match and what the mode the game is in
		/// </summary>
		/// <param name="modeType"></param>
		/// <param name="game"></param>
		/// <param name="controllingChar"></param>
		public GameObserver(BHModeType modeType, Game game,BHFighterExtras controllingChar)
			:base(game)
		{
			controllingCharExtras = controllingChar;
			_modeType = modeType;
			_modeTitle = _modeType.ToString().ToUpper();

			switch (_modeType)
			{
				case BHModeType.Arcade:
					initArcadeOrder();
					difficulty = BHSaveLoad.GameData.Difficulty;
					_updateAction = UpdateDefault;
					break;
				case BHModeType.Challenge:
					// Starts on the first challenge this character has not finished; if all 15 are
					// finished the loop ends with the index on 14, the last challenge.
					for (int x = 0; x < 15; x++)
					{
						_wins[2] = x;
						if (!BHSaveLoad.GameData.Challenges[controllingCharExtras.CharIndex][x])
							break;
					}

					// Clearing the recorded inputs stops combos from an earlier attempt counting
					// toward the new challenge.
					BHComboCounter.ChallengeComboList.RemoveRange(0, BHComboCounter.ChallengeComboList.Count);
					_updateAction = UpdateChallenge;
					break;
				case BHModeType.ExCar:
					_modeTitle = "SHOP SMASH";
					_updateAction = UpdateDefault;
					break;
				case BHModeType.ExVolley:
					_modeTitle = "TETHER-BARREL";
					_updateAction = UpdateDefault;
					break;
				case BHModeType.ExBall:
					_modeTitle = "BASH BALL";
					_updateAction = UpdateDefault;
					break;
				case BHModeType.Versus:
				default:
					_updateAction = UpdateDefault;
					break;
			}
			spriteBatch = game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
		}

		/// <summary>
		/// For games that progress characters: if Arcade or Challenge mode continues, it gets the new challengeCounter
		/// as the index
		/// </summary>
		/// <returns></returns>
		public int getProgressOpponent()
		{
			// Seven wins means the boss at index 6 is beaten; int.MinValue tells the caller there
			// is no further opponent.
			if (arcadeWins >= 7)
				return int.MinValue;
			// Difficulty is static and grows by one for every opponent handed out, so it carries
			// over to every observer until the Arcade constructor reloads it from the save data.
			difficulty += 1;
			return OpponentList[arcadeWins];
		}
		
		/// <summary>
		/// For Training Mode skipping the challenge/arcade progression
		/// </summary>
		/// <param name="next"></param>
		public void skipChallenge(bool next)
		{
			_wins[2] = next ? _wins[2] + 1 : _wins[2] - 1;
			// Wraps the challenge index through 0 to 14: stepping back from 0 gives 14 and
			// stepping past 14 gives 0.
			_wins[2] = _wins[2] < 0 ? _wins[2] = 14 : _wins[2];
			_wins[2] = _wins[2] > 14 ? _wins[2] = 0 : _wins[2];
		}

		public string[] getBossDialogue()
		{
			if (_wins[2] == 3)
				return controllingCharExtras.SubBossConversation[0];
			if (_wins[2] == 6)
				return controllingCharExtras.BossConversation[0];
			return null;
		}

		
		/// <summary>
		/// Starts the run again after a continue: the loader takes the character picked next and
		/// resets the progress for it.
		/// </summary>
		public void NewMatch()
		{
			controllingCharExtras = null;
		}

		/// <summary>
		/// Resets arcade progress (through continue or menu)
		/// </summary>
		public void resetProgress(bool fromContinue)
		{
            //Continue set so keep playing
			_wins[2] = fromContinue ? _wins[2] : 0;
			initArcadeOrder(); 
		}

		public void resetChallengeProgress()
		{
			for (int x = 0; x < 15; x++)
			{
				_wins[2] = x;
				if (!BHSaveLoad.GameData.Challenges[controllingCharExtras.CharIndex][x])
					break;
			}

			BHComboCounter.ChallengeComboList.RemoveRange(0, BHComboCounter.ChallengeComboList.Count);
			_updateAction = UpdateChallenge;
		}

		public void initArcadeOrder(BHFighterExtras newChar)
		{
			controllingCharExtras = newChar;
			initArcadeOrder();
		}

		public void initArcadeOrder()
		{
			// Each Remove below drops only the first match and does nothing for an index not in
			// the list, so a player, sub-boss or boss index outside this roster leaves extra
			// opponents in the order.
			List<int> characterList = new List<int>() {0,1,5,7,8,9,4,6};
			OpponentList = new List<int>();
			int character;

			characterList.Remove(controllingCharExtras.CharIndex);
			characterList.Remove(controllingCharExtras.SubBossIndex);
			characterList.Remove(controllingCharExtras.BossIndex);
			
			//Fill roster while removing characters
			while (characterList.Count > 0)
			{
				// RandInt is given Count - 1 as its upper value, so an index is always inside the
				// list even when one character is left; the Max keeps the range from going
				// negative.
				character = characterList[BHRoot.random.RandInt(0, Math.Max(0, characterList.Count - 1))];
				OpponentList.Add(character);
				characterList.Remove(character);
			}

			//Add SUBBOSS and BOSS
			OpponentList.Insert(3, controllingCharExtras.SubBossIndex);
			// The boss is added last, at index 6 when three characters were removed from the
			// eight, matching the boss conversation check and the seven-win limit in
			// getProgressOpponent.
			OpponentList.Add(controllingCharExtras.BossIndex);
			ARCADE_score = 0;
		}

		/// <summary>
		/// Init any subcatagories in the mode
		/// </summary>
		private void initMode()
		{
			switch (_modeType)
			{
				case BHModeType.Versus:
					break;
				case BHModeType.Challenge:
					break;
			}
		}
		#endregion
		
		private void CheckChallengeCompletion()
		{
			int numChallengesCompleted = 0;
			foreach (bool checkChar in BHSaveLoad.GameData.Challenges[controllingCharExtras.CharIndex])
				if (checkChar) numChallengesCompleted++;

			string newChallengeCompletion = string.Empty;
			// A journal entry is only written when the count lands exactly on 7 or 15, so each
			// milestone is recorded once, at the win that reaches it.
			if (numChallengesCompleted == 7)
				newChallengeCompletion = ":  Completed 7 of " + BHCharSelect.CharNames[controllingCharExtras.CharIndex] + "'s Challenges";
			else if (numChallengesCompleted == 15)
				newChallengeCompletion = ":  Completed All of " + BHCharSelect.CharNames[controllingCharExtras.CharIndex] + "'s Challenges";
			else
				return;

			UpdateJournal(newChallengeCompletion, "C" + numChallengesCompleted + "_" + BHCharSelect.CharNames[controllingCharExtras.CharIndex]);
		}

		public static void UpdateJournal(string newUpdate, string subCheck)
		{
			string dateSuffix;
			//only consider american date format
			string currentCult = System.Globalization.CultureInfo.CurrentCulture.Name;
			if (currentCult == "en-US")
			{
				dateSuffix = " on " + DateTime.Now.ToLongDateString() + ".";
			}
			else
				dateSuffix = ".";

			//Make sure everything is supported
			foreach (char unsupported in dateSuffix.ToCharArray())
			{
				// If any character of the date text is missing from the medium font, the whole
				// date is dropped so the entry can still be drawn.
				if (BHRoot.fontMedium.Characters.IndexOf(unsupported) == -1)
				{
					dateSuffix = ".";
					break;
				}
			}
			newUpdate += dateSuffix;

			for (int x = 0; x < BHSaveLoad.GameData.Journal.Length; x++)
			{
				// Entries fill the first free slot in order; an earlier entry with the same
				// subCheck key stops the search, so a milestone never appears twice. A full
				// journal drops the entry.
				if (BHSaveLoad.GameData.Journal[x][1] == string.Empty)
				{
					// The entry is numbered from 1 by slot, so the third slot reads "3:  Completed
					// ...".
					BHSaveLoad.GameData.Journal[x][0] = (1 + x).ToString() + newUpdate;
					BHSaveLoad.GameData.Journal[x][1] = subCheck;
					BHJournal.newEntry = true;
					break;
				}
				//dont repeat
				else if (BHSaveLoad.GameData.Journal[x][1] == subCheck)
					break;
			}
		}

		public void UpdateKhaiFinal(ref BHFighterBase khaiRef)
		{
            if (arcadeWins == 14)
            {
                khaiRef.Energy = 10f;
				if (!khaiRef.SuperToken)
					khaiRef.SuperToken = true;
            }
		}

		/// <summary>
		/// Called when game ends
		/// </summary>
		/// <param name="winner">The winning fighter</param>
		/// <param name="winScreen">The win screen that receives a continue</param>
		public void CheckWin(BHFighterBase winner, BHWinScreen winScreen)
		{
			//if the game is challenge mode, check if the challenge was completed.
			//If so, continue
			if (_modeType == BHModeType.Challenge)
			{
				// Only the first completion marks the save and may write a journal entry;
				// repeating a challenge still advances the index.
				if (!BHSaveLoad.GameData.Challenges[controllingCharExtras.CharIndex][_wins[2]])
				{
					BHSaveLoad.GameData.Challenges[controllingCharExtras.CharIndex][_wins[2]] = true;
					CheckChallengeCompletion();
				}
				_wins[2]++;
				BHComboCounter.ChallengeComboList.RemoveRange(0, BHComboCounter.ChallengeComboList.Count);
            }
			else if (_modeType == BHModeType.Arcade)
			{
                // An AI win ends the arcade run here and offers a continue to the losing human,
                // without counting a win.
                if (winner.isAI)
				{
					BHContinue con = new BHContinue(base.Game, this, winner.opponent.Input.Super);
					winScreen.Continue = con;
                    return;
                }

				// Only the controlling player's wins carry the score and advance the arcade stage;
				// otherwise the per-fighter win count is raised. The winner's score already
				// starts from the carried arcade score, so it becomes the new total.
				if (BHRoot.ControllingPlayer == BHRoot.SubPlayer)
				{
					ARCADE_score = winner.Score;
					_wins[2]++;
				}
				else
					_wins[winner.FighterIndex]++;
			}
        }

		private void UpdateDefault() { }

		private void UpdateChallenge()
		{
			//NOT showing SUCCESS
			if (successTime == 0)
			{
				int challengeIndex = _wins[2];
				//Start Going through combo - Index starts at 0 where match sends their combo at 1
				CHALLENGE_counter = 0;
				for (int i = 0; i < BHComboCounter.ChallengeComboList.Count; i++)
				{
					// Inputs are matched in order but others may come in between, so extra moves
					// do not reset progress, e.g. A, B, A against the required A, A succeeds.
					if (BHComboCounter.ChallengeComboList[i] == controllingCharExtras.ChallengeCombos[challengeIndex][CHALLENGE_counter])
					{
						CHALLENGE_counter++;
						if (CHALLENGE_counter >= controllingCharExtras.ChallengeCombos[challengeIndex].Length)
						{
							// Later inputs do not count once the whole combo is matched.
							successTime = SuccessTimeSet;
							break;
						}
					}
				}
			}
			else
			{
				// The success banner shows for SuccessTimeSet seconds, counted down by the fixed
				// frame step, before the challenge is scored.
				successTime -= (float)Game.TargetElapsedTime.TotalSeconds;
				if (successTime <= 0)
				{
					successTime = 0;
					//Exit the range so nothing else happens this match
					CheckWin(null, null);
					CHALLENGE_counter = 0;
					// Past the last challenge the index goes back to the first, so Draw and the
					// combo check never index beyond the challenge list.
					if (_wins[2] >= controllingCharExtras.ChallengeCombos.Length)
						_wins[2] = 0;
				}
			}
		}

		#region Update + Draw
		public override void Initialize()
		{
			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			//Do mode update update
			_updateAction();
			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
            if (ModeType == BHModeType.Challenge)
            {
                Rectangle comboBar = new Rectangle(80, 155, 0, 0);
                Color backdropCol = new Color(0, 0, 0, 192);
				bool red = false;

                //Draw all combos to be executed
                for (int i = 0; i < controllingCharExtras.ChallengeComboText[_wins[2]].Length; i++)
                {
                    //Draw backdrop - make it fit the length of the text
                    Vector2 measuredInput = ChallengeFont.MeasureString(controllingCharExtras.ChallengeComboText[_wins[2]][i]);
                    comboBar.Width = (int)measuredInput.X + 40;
                    comboBar.Height = (int)measuredInput.Y;
                    spriteBatch.Draw(BHRoot.pixel, comboBar, backdropCol);
                    comboBar.Y += 27;

                    //Draw the words to show what attack to do
                    red = i < CHALLENGE_counter;
                    spriteBatch.DrawString(ChallengeFont,
                                            controllingCharExtras.ChallengeComboText[_wins[2]][i],
                                            new Vector2(100, 155 + (27 * i)),
                                            red ? Color.Red : Color.White);
                }
				// The title also turns red for a challenge the save already marks as completed.
				red = red || BHSaveLoad.GameData.Challenges[controllingCharExtras.CharIndex][_wins[2]];
                spriteBatch.DrawString(ChallengeFont, _modeTitle + ":  " + (1 + _wins[2]).ToString(), drawVecModePosition, red ? Color.Red : BHFighterBase.Match.screenBlend);
            }
			else if (ModeType == BHModeType.Arcade)
				spriteBatch.DrawString(ChallengeFont, _modeTitle + ":  STAGE " + (1 + _wins[2]).ToString(), drawVecModePosition, BHFighterBase.Match.screenBlend);
			else
                //Draw what the mode is
                spriteBatch.DrawString(ChallengeFont, _modeTitle, drawVecModePosition, BHFighterBase.Match.screenBlend);

            base.Draw(gameTime);
		}
		#endregion
    }
}
