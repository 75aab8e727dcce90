// Stand-in for the website's token issuer: HS256 JWTs whose payload is the game's SvJwtPayload.
using System;
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Servers
{
    public class StandInJwt
    {
        private const string HeaderJson = "{\"alg\":\"HS256\",\"typ\":\"JWT\"}";

        // Fixed so that a token kept by the client stays valid when the stand-in restarts.
        private static readonly byte[] Secret = Encoding.UTF8.GetBytes("stand-in-website-secret-for-local-runs-only");

        public string Issue(StandInAccount account)
        {
            SvJwtPayload payload = new SvJwtPayload
            {
                email = account.email,
                playername = account.username,
                uuid = account.uuid,
                timestamp = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
            string head = Base64Url.EncodeToString(Encoding.UTF8.GetBytes(HeaderJson));
            string body = Base64Url.EncodeToString(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(payload)));
            return head + "." + body + "." + Sign(head + "." + body);
        }

        /// <summary>The payload of a token this stand-in issued, or null if it is not one (bad form or signature).</summary>
        public SvJwtPayload Verify(string jwt)
        {
            string[] parts = (jwt ?? "").Split('.');
            if (parts.Length != 3)
            {
                return null;
            }
            byte[] expected = Encoding.ASCII.GetBytes(Sign(parts[0] + "." + parts[1]));
            if (!CryptographicOperations.FixedTimeEquals(expected, Encoding.ASCII.GetBytes(parts[2])))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<SvJwtPayload>(Encoding.UTF8.GetString(Base64Url.DecodeFromChars(parts[1])));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Sign(string headerDotPayload)
        {
            return Base64Url.EncodeToString(HMACSHA256.HashData(Secret, Encoding.UTF8.GetBytes(headerDotPayload)));
        }
    }
}
