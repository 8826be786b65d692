// struct BHGameData lists all persistent information in the game
// Created to replace a variety of disjointed arrays
// Easier to store this information for save

using System;
using Microsoft.Xna.Framework.Storage;
using BattleHighSB.Menu;
using BattleHighSB.Characters;

namespace BattleHighSB.Menu
    {
    /// <summary>
    /// Persistent record handed to storage for saving. Being a struct, copies share the same array
    /// instances, so editing an element through a copy changes the saved data.
    /// </summary>
    public struct BHGameData
        {
        // Version control
        public float Version;

        // Arcade High Score
        public long[] ArcadeScores;

        // A high score for rhythm minigame
        public long[] CarGameScores;

        // A high score for ball game
        public long[] BallGameScores;

        // Who has the high score
        public string[] ArcadeNames;

        // Who has the high score, by character
        public string[] ArcadeCharacters;

        // Which character has the high score overall
        public int ArcadeTopCharacter;

        // What journal entries have been unlocked
        public string[][] Journal;

        // The custom bindings for the XInput
        public BHInputButtons[] XInput;

        // The custom bindings for the YInput
        public BHInputButtons[] YInput;

        // The custom bindings for the AInput
        public BHInputButtons[] AInput;

        // The custom bindings for the BInput
        public BHInputButtons[] BInput;

        // The custom bindings for the Left Trigger
        public BHInputButtons[] LeftTrigInput;

        // The custom bindings for the Right Trigger
        public BHInputButtons[] RightTrigInput;

        // The custom bindings for the Left Bumper
        public BHInputButtons[] LeftBumTrigInput;

        // The custom bindings for the Right Bumper
        public BHInputButtons[] RightBumTrigInput;

        // What story scenes have been unlocked
        public bool[][] StoryData;

        // How have challenge stages been cleared
        public bool[][] Challenges;

        // What the round timer length is currently
        // Added by request, allows users to play longer/shorter rounds
        // Does not affect any unlocks
        public float RoundTimer;

        // What the current difficutly is.
        // Low ratios play up the player's abilities
        // High ratios play up the CPU's abilities
        public float Difficulty;

        // Volume of the BGM
        public int BGMVol;

        // Volume of the SFX
        public int SFXVol;
        }
    }
