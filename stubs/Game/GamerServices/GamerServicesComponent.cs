// Stand-in for XNA 4.0's GamerServicesComponent (Microsoft.Xna.Framework.GamerServices), which
// MonoGame lacks. XNA's pumped the Guide and the online services each frame; here the message
// boxes finish as they are shown and the one profile is always signed in, so it only takes
// its place among the game's components.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
