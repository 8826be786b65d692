// Stand-in for XNA 4.0's Gamer (Microsoft.Xna.Framework.GamerServices), which MonoGame lacks.
// There is no online service: one local profile, named after the user logged on to this
// machine, is signed in on PlayerIndex.One.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers =
            new SignedInGamerCollection(new SignedInGamer(LocalGamertag(), PlayerIndex.One));

        private readonly string gamertag;

        internal Gamer(string gamertag)
        {
            this.gamertag = gamertag;
        }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string Gamertag
        {
            get { return gamertag; }
        }

        public override string ToString()
        {
            return gamertag;
        }

        private static string LocalGamertag()
        {
            string name = Environment.UserName;
            return string.IsNullOrEmpty(name) ? "Player" : name;
        }
    }
}
