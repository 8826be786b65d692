// Stand-in for XNA 4.0's SignedInGamerCollection (Microsoft.Xna.Framework.GamerServices), which
// MonoGame lacks: the signed-in profiles, enumerable and looked up by controller (null when no
// profile is signed in on that controller).
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        private readonly List<SignedInGamer> gamers;

        internal SignedInGamerCollection(params SignedInGamer[] gamers)
        {
            this.gamers = new List<SignedInGamer>(gamers);
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in gamers)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }

        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            return gamers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
