using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using GNET;
using GNET.Common;
using GNET.Common.Security;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    [Fact]
    public void Rc4GivesTheKnownStreamAndRoundTrips()
    {
        Security enc = Security.Create(2);
        enc.SetParameter(new Octets("Key"));
        Octets o = enc.Update(new Octets("Plaintext"));
        Assert.Equal("BBF316E8D940AF0AD3", Convert.ToHexString(o.buffer(), 0, o.size()));
        Security dec = (Security)enc.Clone();
        dec.SetParameter(new Octets("Key"));
        Assert.Equal("Plaintext", dec.Update(o).ToString());
    }
}
