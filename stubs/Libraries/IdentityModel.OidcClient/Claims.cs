// Replacement for IdentityModel.OidcClient 1.x's claims collection (stand-in, see README). Plain
// type/value pairs, so a LoginToken holding them round-trips through Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;

namespace IdentityModel.OidcClient
{
    public class Claim
    {
        public Claim() { }

        public Claim(string type, string value)
        {
            Type = type;
            Value = value;
        }

        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class Claims : List<Claim>
    {
        public Claims() { }
        public Claims(IEnumerable<Claim> claims) : base(claims) { }

        /// <summary>The first claim of the type, or null.</summary>
        public Claim FindFirst(string type) => this.FirstOrDefault(c => c.Type == type);
    }
}
