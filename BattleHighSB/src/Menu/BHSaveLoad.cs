/*
 * Loads and saves a single BHGameData record as SaveData.xml in the "BattleHigh" storage
 * container, and keeps it in the static GameData. RequestDevice checks that the controlling player
 * is signed in and turns away overlapping requests through _deviceRequest. It then opens the
 * device selector if no device is held yet and starts a worker thread running AttempSave or
 * AttemptLoad. That thread waits for a device, opens the container, serializes or deserializes,
 * and falls back to NewData when a load fails. Finish copies the loaded button mappings into
 * BHInput's two dictionaries, runs and clears LoadFinishAction, and releases the request flag so
 * the next request can start.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using BattleHighSB.Characters;
using System.Xml.Serialization;
using System.IO;
using System.Threading;

namespace BattleHighSB.Menu
{
    public class BHSaveLoad
    {
        /// <summary>
        /// Written into new data and compared with the loaded record's Version; on a mismatch the
        /// loaded data is replaced with defaults.
        /// </summary>
        public const float Version = 1f;

        /// <summary>
        /// Indexes into each character's StoryData row; the last two unlock palettes.
        /// </summary>
        public enum CharMemories { Victory, HardVictory, NoContinueVictory }

        //Public BHGameData
        public static BHGameData GameData;
        
        //Misc
        private bool _hasGameData;
        /// <summary>
        /// The device selector's async handle, set only when a request starts with no device; the
        /// worker thread polls it.
        /// </summary>
        private IAsyncResult _result;
        /// <summary>
        /// Set from the moment a request is accepted until Finish runs, so only one worker thread
        /// runs at a time.
        /// </summary>
        private bool _deviceRequest;
        private Thread _thread;
        private ThreadStart _threadStart;
        public Action LoadFinishAction;
        public Action SaveFinishAction;
        
        //Storage
        private StorageDevice _device;
        
        public BHSaveLoad()
        {
            // The title reads GameData as soon as it asks for the load that runs on a worker
            // thread, so defaults stand in until the load finishes. They are the game data in
            // play from here on, so a save without a successful load keeps what was played.
            GameData = NewData();
            _hasGameData = true;
        }

        //Calls on Multithread
        public bool RequestDevice(bool save)
        {
            // Passing false for explicitSave means a failed sign-in check shows no message.
            return RequestDevice(save, false);
        }
        public bool RequestDevice(bool save, bool explicitSave)
        {
            //Checks whether the controlling player is signed in
            bool canLoad = false;
            // canLoad becomes true if any signed-in gamer is the controlling player; each gamer is
            // also logged.
            foreach (var v in Gamer.SignedInGamers)
            {
                Console.WriteLine(v);
                if (BHRoot.ControllingPlayer == v.PlayerIndex)
                {
                    canLoad = true;
                }
            }
            // Without sign-in no thread starts and Finish is not called. A load request resets
            // GameData to defaults, and only an explicit save shows a message.
            if (!canLoad)
            {
                Console.WriteLine("CANNOT LOAD");
                if (!save)
                {
                    GameData = NewData();
                }
                else if (explicitSave)
                {
                    Guide.BeginShowMessageBox(BHRoot.ControllingPlayer, "Sign-In Required!", "You must sign in to save data.", new string[] { "OK" }, 0, MessageBoxIcon.Warning, null, null);
                }
                return false;
            }

            // Refused while a request is in progress or while the Guide covers the screen.
            if (_deviceRequest || Guide.IsVisible)
                return false;
            _deviceRequest = true;

            //Shows Selection Screen If No Device
            if (_device == null)
                _result = StorageDevice.BeginShowSelector(BHRoot.ControllingPlayer, null, null);

            //Starts Thread
            if (save)
                _threadStart = AttempSave;
            else
                _threadStart = AttemptLoad;
            // A return of true only means the work has started; Finish reports when it completes.
            _thread = new Thread(_threadStart);
            _thread.Start();
            return true;
        }
        /// <summary>
        /// Blocks the calling thread until the container opens; in this code only the worker-thread
        /// methods call it.
        /// </summary>
        private StorageContainer OpenContainer(string directory)
        {
            IAsyncResult result;
            result = _device.BeginOpenContainer(directory, null, null);
            result.AsyncWaitHandle.WaitOne();
            StorageContainer container;
            container = _device.EndOpenContainer(result);
            result.AsyncWaitHandle.Close();
            return container;
        }

        private void AttempSave()
        {
            // Loops without waiting. Once a device exists it saves; otherwise it checks each pass
            // whether the selector has completed.
            while (true)
            {
                if (_device != null)
                {
                    try
                    {
                        using (StorageContainer container = OpenContainer("BattleHigh"))
                        {
                            string filename = "SaveData.xml";
                            using Stream st = container.OpenFile(filename, FileMode.Create);
                            XmlSerializer se = new XmlSerializer(typeof(BHGameData));

                            // A save before there is any game data writes fresh defaults, not
                            // whatever GameData currently holds.
                            if (!_hasGameData)
                                GameData = NewData();

                            se.Serialize(st, GameData);
                            st.Close();
                            container.Dispose();
                            _hasGameData = true;
                            // A save leaves the input dictionaries unchanged, because Finish only
                            // applies mappings when loading.
                            Finish(true, false);
                            return;
                        }
                    }
                    catch
                    {
                        // Any error drops the device, so the next request shows the selector
                        // again.
                        _device = null;
                        Finish(false, false);
                        return;
                    }
                }
                if (_result.IsCompleted)
                {
                    _device = StorageDevice.EndShowSelector(_result);
                    // A null device from the selector ends the loop and reports failure.
                    if (_device == null)
                        break;
                    continue;
                }
            }
            Finish(false, false);
        }
        private void AttemptLoad()
        {
            while (true)
            {
                if (_device != null)
                {
                    try
                    {
                        using (StorageContainer container = OpenContainer("BattleHigh"))
                        {
                            string filename = "SaveData.xml";

                            //No SaveData
                            if (!container.FileExists(filename))
                            {
                                GameData = NewData();
                                container.Dispose();
                                _hasGameData = true;
                                Finish(true, true);
                                return;
                            }

                            using Stream st = container.OpenFile(filename, FileMode.Open, FileAccess.Read);
                            XmlSerializer se = new XmlSerializer(typeof(BHGameData));
                            GameData = (BHGameData)se.Deserialize(st);

                            // In trial mode the loaded record is thrown away and defaults are
                            // used.
                            if (Guide.IsTrialMode)
                                GameData = NewData();
                            else if (GameData.Version != Version)
                            {
                                // The version message is shown only if the controlling player is
                                // still signed in, but the data is replaced either way.
                                bool canLoad = false;
                                foreach (var gamer in Gamer.SignedInGamers)
                                {
                                    if (gamer.PlayerIndex == BHRoot.ControllingPlayer)
                                    {
                                        canLoad = true;
                                        break;
                                    }
                                }
                                if (canLoad)
                                {
                                    Guide.BeginShowMessageBox(BHRoot.ControllingPlayer, "New Data", "This is Version " + Version.ToString() + ".  You are using Version " + GameData.Version.ToString() + ".  New Data Will Be Created.", new string[] { "Back" }, 0, MessageBoxIcon.Alert, null, null);
                                }
                                Console.WriteLine("DEF");
                                GameData = NewData();
                            }

                            st.Close();
                            container.Dispose();
                            _hasGameData = true;
                            Finish(true, true);
                            return;
                        }
                    }
                    catch
                    {
                        // A failed load falls back to defaults, and Finish(false, true) restores
                        // the default mappings.
                        _device = null;
                        GameData = NewData();
                        Finish(false, true);
                        return;
                    }
                }
                if (_result.IsCompleted)
                {
                    _device = StorageDevice.EndShowSelector(_result);
                    if (_device == null)
                        break;
                    continue;
                }
            }
            GameData = NewData();
            Finish(false, true);
        }
        /// <summary>
        /// Runs on the worker thread. After a load it sets both players' mappings: on success from
        /// element 0 or 1 of each saved array, on failure from DefaultInputDict.
        /// </summary>
        private void Finish(bool success, bool load)
        {
            if (load && success)
            {
                Console.WriteLine("DEF");
                BHInput.InputDictionaries[0][Buttons.A] = GameData.AInput[0];
                BHInput.InputDictionaries[0][Buttons.B] = GameData.BInput[0];
                BHInput.InputDictionaries[0][Buttons.X] = GameData.XInput[0];
                BHInput.InputDictionaries[0][Buttons.Y] = GameData.YInput[0];
                BHInput.InputDictionaries[0][Buttons.LeftShoulder] = GameData.LeftBumTrigInput[0];
                BHInput.InputDictionaries[0][Buttons.LeftTrigger] = GameData.LeftTrigInput[0];
                BHInput.InputDictionaries[0][Buttons.RightShoulder] = GameData.RightBumTrigInput[0];
                BHInput.InputDictionaries[0][Buttons.RightTrigger] = GameData.RightTrigInput[0];

                BHInput.InputDictionaries[1][Buttons.A] = GameData.AInput[1];
                BHInput.InputDictionaries[1][Buttons.B] = GameData.BInput[1];
                BHInput.InputDictionaries[1][Buttons.X] = GameData.XInput[1];
                BHInput.InputDictionaries[1][Buttons.Y] = GameData.YInput[1];
                BHInput.InputDictionaries[1][Buttons.LeftShoulder] = GameData.LeftBumTrigInput[1];
                BHInput.InputDictionaries[1][Buttons.LeftTrigger] = GameData.LeftTrigInput[1];
                BHInput.InputDictionaries[1][Buttons.RightShoulder] = GameData.RightBumTrigInput[1];
                BHInput.InputDictionaries[1][Buttons.RightTrigger] = GameData.RightTrigInput[1];
            }
            else if (load && !success)
            {
                BHInput.InputDictionaries[0][Buttons.A] = BHInput.DefaultInputDict[Buttons.A];
                BHInput.InputDictionaries[0][Buttons.B] = BHInput.DefaultInputDict[Buttons.B];
                BHInput.InputDictionaries[0][Buttons.X] = BHInput.DefaultInputDict[Buttons.X];
                BHInput.InputDictionaries[0][Buttons.Y] = BHInput.DefaultInputDict[Buttons.Y];
                BHInput.InputDictionaries[0][Buttons.LeftTrigger] = BHInput.DefaultInputDict[Buttons.LeftTrigger];
                BHInput.InputDictionaries[0][Buttons.LeftShoulder] = BHInput.DefaultInputDict[Buttons.LeftShoulder];
                BHInput.InputDictionaries[0][Buttons.RightTrigger] = BHInput.DefaultInputDict[Buttons.RightTrigger];
                BHInput.InputDictionaries[0][Buttons.RightShoulder] = BHInput.DefaultInputDict[Buttons.RightShoulder];

                BHInput.InputDictionaries[1][Buttons.A] = BHInput.DefaultInputDict[Buttons.A];
                BHInput.InputDictionaries[1][Buttons.B] = BHInput.DefaultInputDict[Buttons.B];
                BHInput.InputDictionaries[1][Buttons.X] = BHInput.DefaultInputDict[Buttons.X];
                BHInput.InputDictionaries[1][Buttons.Y] = BHInput.DefaultInputDict[Buttons.Y];
                BHInput.InputDictionaries[1][Buttons.LeftTrigger] = BHInput.DefaultInputDict[Buttons.LeftTrigger];
                BHInput.InputDictionaries[1][Buttons.LeftShoulder] = BHInput.DefaultInputDict[Buttons.LeftShoulder];
                BHInput.InputDictionaries[1][Buttons.RightTrigger] = BHInput.DefaultInputDict[Buttons.RightTrigger];
                BHInput.InputDictionaries[1][Buttons.RightShoulder] = BHInput.DefaultInputDict[Buttons.RightShoulder];
            }
            if (LoadFinishAction != null)
                LoadFinishAction();
            // Cleared after one call, so each action is tied to a single request.
            LoadFinishAction = null;
            // Cleared last, after the mappings and callback, so a new request cannot start before
            // this one has finished.
            _deviceRequest = false;
        }
        /// <summary>
        /// Resets only the arcade high-score table of the current GameData, which must already
        /// exist; the constructor makes sure of that.
        /// </summary>
        public static void InitArcadeData()
        {
            GameData.ArcadeScores = new long[] { 30000000000, 15000000000, 7250000000, 5000000000, 1000000000 };
            GameData.ArcadeNames = new string[] { "Ashfall", "Kite R", "Orbit74", "Marlow", "StudioNine" };
            GameData.ArcadeTopCharacter = 0;
            GameData.ArcadeCharacters = new string[] { "Jiro", "Shinji", "Khai", "Mai", "Arvid" };
        }
        /// <summary>
        /// Resets all 12 car-game and 12 ball-game scores to 100000000 each.
        /// </summary>
        public static void InitExtraScore()
        {
            GameData.CarGameScores = new long[] { 100000000, 100000000, 100000000, 100000000, 100000000, 100000000,
                100000000, 100000000, 100000000, 100000000, 100000000, 100000000};
            GameData.BallGameScores = new long[] { 100000000, 100000000, 100000000, 100000000, 100000000, 100000000 , 
                    100000000, 100000000, 100000000, 100000000, 100000000, 100000000};
        }
        /// <summary>
        /// Builds a default record: version, scores, arcade table, button mappings, journal, story
        /// and challenge flags, and settings.
        /// </summary>
        BHGameData NewData()
        {
            BHGameData dat = new BHGameData();
            dat.Version = Version;
            dat.CarGameScores = new long[] { 100000000, 100000000, 100000000, 100000000, 100000000,
                100000000, 100000000, 100000000, 100000000, 100000000, 100000000, 100000000};
            dat.BallGameScores = new long[] { 100000000, 100000000, 100000000, 100000000, 100000000, 100000000 , 
                100000000, 100000000, 100000000, 100000000, 100000000, 100000000};

            dat.ArcadeScores = new long[] { 30000000000, 15000000000, 7250000000, 5000000000, 1000000000 };
            dat.ArcadeNames = new string[] { "Ashfall", "Kite R", "Orbit47", "Marlow", "StudioNine" };
            dat.ArcadeTopCharacter = 0;
            dat.ArcadeCharacters = new string[] { "Jiro", "Shinji", "Khai", "Mai", "Arvid" };

            // Each mapping array has two entries, one per player, matching the two dictionaries
            // Finish fills.
            dat.YInput = new BHInputButtons[2] { BHInput.DefaultInputDict[Buttons.Y], BHInput.DefaultInputDict[Buttons.Y] };
            dat.XInput = new BHInputButtons[2] { BHInput.DefaultInputDict[Buttons.X], BHInput.DefaultInputDict[Buttons.X] };
            dat.AInput = new BHInputButtons[2] { BHInput.DefaultInputDict[Buttons.A], BHInput.DefaultInputDict[Buttons.A] };
            dat.BInput = new BHInputButtons[2] { BHInput.DefaultInputDict[Buttons.B], BHInput.DefaultInputDict[Buttons.B] };
            dat.LeftBumTrigInput = new BHInputButtons[2] { BHInput.DefaultInputDict[Buttons.LeftShoulder], BHInput.DefaultInputDict[Buttons.LeftShoulder] };
            dat.LeftTrigInput = new BHInputButtons[2] { BHInput.DefaultInputDict[Buttons.LeftTrigger], BHInput.DefaultInputDict[Buttons.LeftTrigger] };
            dat.RightBumTrigInput = new BHInputButtons[2] { BHInput.DefaultInputDict[Buttons.RightShoulder], BHInput.DefaultInputDict[Buttons.RightShoulder] };
            dat.RightTrigInput = new BHInputButtons[2] { BHInput.DefaultInputDict[Buttons.RightTrigger], BHInput.DefaultInputDict[Buttons.RightTrigger] };

            // 49 journal entries, each a pair of strings; every pair starts as "--__--" and an
            // empty string.
            dat.Journal = new String[7 * 7][];
            for (int i = 0; i < dat.Journal.Length; i++)
                dat.Journal[i] = new string[] { "--__--", string.Empty };
            dat.Journal[0][0] = "1:  Welcomed to Battle High";
            string date = " on " + DateTime.Now.ToLongDateString() + ".";
            bool dateUnsupported = false;
            // If any character of the date string is missing from fontMedium's character set, only
            // a period is added, so the entry can still be drawn in that font.
            foreach (var v in date.ToCharArray())
            {
                if (BHRoot.fontMedium.Characters.IndexOf(v) == -1)
                {
                    dat.Journal[0][0] += ".";
                    dateUnsupported = true;
                    break;
                }
            }
            if (!dateUnsupported)
                dat.Journal[0][0] += date;
            dat.Journal[0][1] = "Backstory*";
            // 10 rows of flags, with 4 story flags and 15 challenge flags per row.
            dat.StoryData = new bool[10][];
            dat.Challenges = new bool[10][];
            for (int i = 0; i < 10; i++)
            {
                dat.StoryData[i] = new bool[4];
                dat.Challenges[i] = new bool[15];
                for (int j = 0; j < dat.Challenges[i].Length; j++)
                {
                    dat.Challenges[i][j] = false;
                }
            }
            // Default settings: both volumes at 50, round timer 99, difficulty 4.
            dat.SFXVol = 50;
            dat.BGMVol = 50;
            dat.RoundTimer = 99;
            dat.Difficulty = 4f;
            return dat;
        }
    }
}
