/*
 * Logs in with the given credentials to learn which transport the server accepts. It reuses the
 * transport stored on Program.ceo, or creates and stores a v5_0 transport when none exists, and
 * tries that first. If that call completes but the user is not authenticated, it retries once with
 * a fresh v5_0 transport. The authenticated out value reflects the last attempt made.
 */
namespace WebofficeNet
{
    static class OzTransportVersionHunter
    {
        //  authenticate, find the server version
        public static OzKnownTransportVersion VersionFinder(string siteUrl, string username, string password, out bool authenticated)
        {
            OzWebofficeTransport transport;

            if (Program.ceo.Transport == null)
            {
                transport = new ozTransportV5_0();
                Program.ceo.Transport = transport;
            }
            else
            {
                transport = Program.ceo.Transport;
            }


            string result;
            string hash = transport.Getloginhash(username, password);

            if (transport.Authenticate(siteUrl, hash, out authenticated, out result))
            {
                if (authenticated)
                {
                    Logger.LogInformation(1010, "Server version: 7.0");
                    return OzKnownTransportVersion.v5_0;
                }
                else
                {
                    // This fresh transport is not stored on Program.ceo.
                    transport = new ozTransportV5_0();
                    hash = transport.Getloginhash(username, password);
                    if (transport.Authenticate(siteUrl, hash, out authenticated, out result))
                    {
                        if (authenticated)
                        {
                            Logger.LogInformation(1010, "Server version: 5.0");
                            return OzKnownTransportVersion.v5_0;
                        }
                    }
                }                
            }

            // Reached when an Authenticate call returns false, or when the retry does not
            // authenticate.
            return OzKnownTransportVersion.UnknownVersion;
        }
    }
}
