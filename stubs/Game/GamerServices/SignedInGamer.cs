// Stand-in for XNA 4.0's SignedInGamer (Microsoft.Xna.Framework.GamerServices), which MonoGame
// lacks: a local profile and the controller it is signed in on.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamer : Gamer
    {
        private readonly PlayerIndex playerIndex;

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
