// Stand-in for XNA 4.0's GamerPrivilegeException (Microsoft.Xna.Framework.GamerServices), which
// MonoGame lacks: thrown when the profile may not use a service (here, Guide.ShowMarketplace).
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException()
        {
        }

        public GamerPrivilegeException(string message)
            : base(message)
        {
        }

        public GamerPrivilegeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
