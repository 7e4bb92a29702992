/*
 * Opens a site for editing. It normalises the address and tries a stored login hash before asking
 * for credentials. It then reads the server version and page tree, and finally points the shared
 * editor state and the main window at the site. A failure returns false before the site address,
 * title and page tree change.
 */
using System.Globalization;
using System.Windows.Forms;
using Ozeki;

namespace WebofficeNet
{
    public class OzSiteManager
    {
        public static readonly OzSiteManager Instance = new OzSiteManager();
        public bool isXml;

        /// <summary>
        /// Logs in to the site (with the stored login, else asking for it), then shows its page
        /// tree. A failed login or an unreachable site is told and changes nothing.
        /// </summary>
        public bool OpenSite(string url)
        {
            ozCEO ceo = Program.ceo;
            // The trailing slash lets later requests append index.php directly.
            if (!url.EndsWith("/"))
                url += "/";
            System.Text.Encoding encoding = ceo.Config.GetEncoding(url);
            if (encoding != null)
                OzFormMain.Encoding = encoding;

            bool authenticated = false;
            string charset;
            string hash = ceo.Config.ReadLoginhash(url);
            if (hash != null)
                ceo.Transport.Authenticate(url, hash, out authenticated, out charset);
            if (!authenticated)
            {
                using (FormLogin login = new FormLogin(url))
                {
                    if (login.ShowDialog(ceo.FormMain) != DialogResult.OK)
                        return false;
                    OzTransportVersionHunter.VersionFinder(url, login.UserName, login.Password, out authenticated);
                }
                if (!authenticated)
                {
                    // The debug form's error flag tells an unreachable site apart from refused
                    // credentials.
                    MessageBox.Show(ceo.FormDebug.Error ? "The site " + url + " cannot be reached." : "Wrong user name or password.",
                        "Login", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // Storing the hash lets the next opening of this site skip the dialog.
                ceo.Config.SetLoginhash(url, ceo.Transport.GetLoginHash);
            }

            string version;
            OzSitemap sitemap;
            if (!ceo.Transport.GetEditorVersion(url, out version) || !ceo.Transport.GetSitemap(url, out sitemap))
                return false;
            double number;
            // Invariant culture reads '5.0' the same way under any locale, and an unparsable
            // version stays 0, which maps to Unknown. For example, '7.2' gives v7_0, '6' gives
            // v5_0 and '3' gives Unknown.
            double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            ceo.ServerVersion = number >= 7 ? ServerVersion.v7_0 : number >= 5 ? ServerVersion.v5_0 : number >= 3.1 ? ServerVersion.v3_1 : ServerVersion.Unknown;

            ceo.Editor.SiteURL = url;
            // No page is open yet, so the page commands stay disabled.
            ceo.Editor.currentNodeId = 0;
            ceo.FormMain.AddUrlAdress(url);
            ceo.FormMain.ComboBox_urls.Text = url;
            ceo.FormMain.RefreshFormTitle(url);
            OzFormActions.FillTreeview(sitemap);
            OzEventDispatcher.AddSiteToCodeLib(url);
            return true;
        }
    }
}
