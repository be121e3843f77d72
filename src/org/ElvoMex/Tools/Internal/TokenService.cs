/*
 * Holds the auth token as bytes and falls back to a guest token built from the device key when no
 * login is saved. Login and Logout replace the token and persist it, as given, under the
 * non-global "Token" key, together with a "LoginDone" flag.
 */
using System;
using Google.Protobuf;
using SolreTec.Common.Auth;

namespace org.ElvoMex.Tools.Internal
{
    public class TokenService
    {
        public ByteString Token { get; private set; }

        private static ByteString GuestToken => ByteString.CopyFrom(KeyUtils.GetDeviceKey());

        public TokenService()
        {
            var saved = DataSaver.Load<string>("Token", false);
            // Logout saves "", so after a restart this branch yields the guest token; a saved
            // string that is not hex throws FormatException.
            Token = string.IsNullOrEmpty(saved) ? GuestToken : ByteString.CopyFrom(Convert.FromHexString(saved));
        }

        public bool IsGuest()
        {
            // Compares byte contents with a fresh copy of the device key.
            return Token.Equals(GuestToken);
        }

        public void Login(string token)
        {
            // For example, "0aff" becomes the two bytes 0x0A and 0xFF; an odd length or a non-hex
            // character throws before anything is saved.
            Token = ByteString.CopyFrom(Convert.FromHexString(token));
            DataSaver.Save(token, "Token", false);
            DataSaver.Save(true, "LoginDone", false);
        }

        public void Logout()
        {
            Token = GuestToken;
            DataSaver.Save("", "Token", false);
            DataSaver.Save(false, "LoginDone", false);
        }
    }
}
