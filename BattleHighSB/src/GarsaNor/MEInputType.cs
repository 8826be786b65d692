/*
 * Device kinds an input can come from, numbered from zero.
 */
namespace GarsaNor
    {
    public enum MEInputType
        {
        Keyboard=0,
        Mouse=1,
        GamePad=2
        }
    }
