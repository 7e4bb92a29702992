/*
 * Reports the v5_0 server version and the usrck3 version string, and builds the login hash that
 * OzTransportVersionHunter passes to Authenticate.
 */
using Ozeki;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WebofficeNet
{
    class ozTransportV5_0 : OzTransportV2
    {
        public override OzKnownTransportVersion serverVersion { get { return OzKnownTransportVersion.v5_0; } }
        public override string GetUSRCKVersionString { get { return "usrck3"; } }


        public ozTransportV5_0()
        {
            USRCKVersionString = "usrck3";
        }

        /// <summary>
        /// Returns the lowercase hex of the MD5 digest of the UTF-8 bytes, always 32 characters,
        /// using the per-instance provider.
        /// </summary>
        protected string Md5Hash(string input)
        {
            byte[] byteInput = Encoding.UTF8.GetBytes(input);
            byteInput = this.md5CryptoServiceProvider.ComputeHash(byteInput);
            StringBuilder sb = new StringBuilder();
            foreach (byte hashByte in byteInput)
            {
                sb.Append(hashByte.ToString("x2"));
            }
            return sb.ToString();
        }

        public override string Getloginhash(string username, string password)
        {
            string pwHash = Md5Hash(username + password + "ozeki");
            // The result reads like a query string: the combined hash, followed by useridhash and
            // userpwhash parameters. It is also kept in GetLoginHash.
            string hash = pwHash + "&useridhash=" + Md5Hash(username) + "&userpwhash=" + OzCommonStrings.sha512(password);
            GetLoginHash = hash;
            return hash;
        }

        private readonly MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
    }
}
