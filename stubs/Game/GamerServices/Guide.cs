// Stand-in for XNA 4.0's Guide (Microsoft.Xna.Framework.GamerServices), which MonoGame lacks.
// Message boxes are printed to the console and answered at once with the focused button, so
// the Guide is never left open. The game is unpaid: IsTrialMode answers SimulateTrialMode,
// which starts true and is only changed by a test's own call. The marketplace sells nothing.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// XNA's switch for testing trial mode; true until a test sets it.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        /// <summary>
        /// True while the game is unpaid, which here it always is unless a test says otherwise.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>
        /// Always false: message boxes are answered before the call that shows them returns.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return ShowMessageBox("Player " + ((int)player + 1), title, text, buttons, focusButton, icon, callback, state);
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return ShowMessageBox("All players", title, text, buttons, focusButton, icon, callback, state);
        }

        /// <summary>
        /// Always throws: the marketplace has nothing to sell, so the caller's sign-in message runs.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new GamerPrivilegeException("Player " + ((int)player + 1) + " cannot make purchases: there is no marketplace on this machine.");
        }

        private static IAsyncResult ShowMessageBox(string audience, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            if (title == null)
                throw new ArgumentNullException("title");
            if (text == null)
                throw new ArgumentNullException("text");
            if (buttons == null)
                throw new ArgumentNullException("buttons");
            List<string> buttonList = new List<string>(buttons);
            if (buttonList.Count < 1 || buttonList.Count > 3)
                throw new ArgumentException("A message box needs one to three buttons.", "buttons");
            if (focusButton < 0 || focusButton >= buttonList.Count)
                throw new ArgumentOutOfRangeException("focusButton");

            Console.WriteLine("[Guide] Message box ({0}, {1}): {2}", audience, icon, title);
            Console.WriteLine("[Guide] {0}", text);
            Console.WriteLine("[Guide] Buttons: {0}; chosen: {1}", string.Join(" | ", buttonList), buttonList[focusButton]);

            // The box is closed before the callback runs, as on the console.
            GuideResult result = new GuideResult(state, focusButton);
            if (callback != null)
                callback(result);
            return result;
        }
    }
}
