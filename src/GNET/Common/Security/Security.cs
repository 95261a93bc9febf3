using System;
using System.Collections.Generic;

namespace GNET.Common.Security
{
    /// <summary>
    /// A transform applied to the stream. Create gives a fresh copy of the registered prototype of a
    /// type, so the concrete classes keep their constructors internal.
    /// </summary>
    public abstract class Security : ICloneable
    {
        protected int type;

        private static readonly Dictionary<int, Security> prototypes = new Dictionary<int, Security>();

        static Security()
        {
            Register(new ARCFourSecurity());
        }

        private static void Register(Security s)
        {
            prototypes[s.type] = s;
        }

        public static Security Create(int type)
        {
            return (Security)prototypes[type].Clone();
        }

        public abstract object Clone();

        public abstract void SetParameter(Octets o);

        public abstract Octets Update(Octets o);
    }
}
