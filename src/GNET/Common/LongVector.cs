using System.Collections.Generic;

namespace GNET.Common
{
    /// <summary>
    /// A list of 64-bit ids (role or camp ids) sent along with a game protocol.
    /// </summary>
    public class LongVector : List<long>
    {
    }
}
