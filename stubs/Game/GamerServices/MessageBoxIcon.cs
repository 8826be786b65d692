// Stand-in for XNA 4.0's MessageBoxIcon (Microsoft.Xna.Framework.GamerServices), which MonoGame
// lacks: the icon a Guide message box shows (the Guide stand-in prints it).
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }
}
