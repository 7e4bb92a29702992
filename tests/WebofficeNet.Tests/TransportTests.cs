/*
 * Integration tests that drive the OzWebofficeTransport through App.Run against a local
 * WebofficeServer.SiteServer and check what each request returns and how it changes the server.
 * Each test checks a request's outcome by reading the state back through a second transport call,
 * by querying App.Server directly, or by making a request as another user through App.Other.
 * Failures are checked through the false return value, App.Messages and App.Ceo.FormDebug.Error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace WebofficeNet.Tests
{
    public class TransportTests
    {
        /// <summary>
        /// The property reads App.Ceo.Transport on every use, so all calls in a test go through the
        /// transport held by App.Ceo.
        /// </summary>
        static OzWebofficeTransport T => App.Ceo.Transport;

        [Fact]
        public void LogInFindsTheVersionKeepsTheSessionAndRefusesWithout()
        {
            // openSite is false, so this test performs the login itself through VersionFinder.
            App.Run(() =>
            {
                bool authenticated;
                // A correct login returns v5_0 and sets authenticated. The GetEditorVersion and
                // GetSitemap calls that follow succeed on that same session.
                Assert.Equal(OzKnownTransportVersion.v5_0, OzTransportVersionHunter.VersionFinder(App.Site, "editor", "secret", out authenticated));
                Assert.True(authenticated);
                string version;
                Assert.True(T.GetEditorVersion(App.Site, out version));
                Assert.Equal("7.0", version);
                OzSitemap sitemap;
                Assert.True(T.GetSitemap(App.Site, out sitemap));

                // A wrong password yields UnknownVersion and clears authenticated.
                Assert.Equal(OzKnownTransportVersion.UnknownVersion, OzTransportVersionHunter.VersionFinder(App.Site, "editor", "wrong", out authenticated));
                Assert.False(authenticated);

                // The second server on the next port is built with an empty dictionary. GetSitemap
                // against it must fail, and the test expects the "not open for editing" message in
                // App.Messages.
                WebofficeServer.SiteServer other = new WebofficeServer.SiteServer(App.Server.Port + 1, new Dictionary<string, string>());
                other.Start();
                Assert.False(T.GetSitemap("http://127.0.0.1:" + (App.Server.Port + 1) + "/", out sitemap));
                other.Stop();
                Assert.Contains("This page is not open for editing.", App.Messages);
            }, openSite: false);
        }

        [Fact]
        public void SiteTreeIsReadAndChanged()
        {
            App.Run(() =>
            {
                OzSitemap sitemap;
                Assert.True(T.GetSitemap(App.Site, out sitemap));
                // The root holds one home page. Its children are About and Products, and Widgets
                // sits under Products.
                OzSitemapItem home = sitemap.Root.Children.Single();
                Assert.Equal(new[] { "About", "Products" }, home.Children.Select(c => c.Name));
                Assert.Equal("Widgets", home.Children[1].Children.Single().Name);

                // The subpage order of page 1 starts as 2, 3. Moving node 2 down turns it into 3,
                // 2, and MoveUpNode restores it.
                Assert.True(T.MoveDownNode(App.Site, 2));
                List<int> sub;
                Assert.True(T.GetSubPageList(App.Site, 1, out sub));
                Assert.Equal(new[] { 3, 2 }, sub);
                Assert.True(T.MoveUpNode(App.Site, 2));
                // After MoveNode with 2 and 3, page 2's subpage list is just 3.
                Assert.True(T.MoveNode(App.Site, 2, 3));
                Assert.True(T.GetSubPageList(App.Site, 2, out sub));
                Assert.Equal(new[] { 3 }, sub);

                OzSitemapItem created;
                // The ampersand in the title checks that a character with meaning in query strings
                // does not break the request. The new page gets ID 5, after the four pages seen in
                // the sitemap.
                Assert.True(T.CreateNewNode(App.Site, 1, 1, "News & more", "Latest news", "d", "k", out created));
                Assert.Equal(5, created.ID);
                // RenameNode replaces all four texts, and NodeInformation reads them back field by
                // field.
                Assert.True(T.RenameNode(App.Site, 1, 5, "News", "All news", "desc", "a;b"));
                ozNodeInformation info;
                Assert.True(T.NodeInformation(App.Site, 5, out info));
                Assert.Equal(new[] { "News", "All news", "desc", "a;b" }, new[] { info.Title, info.LongTitle, info.Description, info.Keywords });
            });
        }

        [Fact]
        public void RegionsAreReadInheritedSavedAndLocked()
        {
            App.Run(() =>
            {
                List<ozRegionItem> regions;
                Assert.True(T.GetRegionList(App.Site, 2, out regions));
                Assert.Equal(new[] { "Template", "content_en", "content_hu" }, regions.Select(r => r.Name));
                ozRegionInfo info;
                // The Template region of page 4 is reported as inherited from page 1, and its body
                // is page 1's template text.
                Assert.True(T.GetRegionInfo(App.Site, 4, regions[0], out info));
                Assert.True(info.Inherited);
                Assert.Equal(1, info.InheritedFrom);
                Assert.Equal("<html><body>{content_en}</body></html>", info.Body);

                // The body mixes non-ASCII letters, an ampersand and a newline. Reading it back
                // must give the exact string and Inherited false.
                Assert.True(T.SaveRegion(App.Site, 4, "content_hu", "<p>ő & ű</p>\nline"));
                Assert.True(T.GetRegionInfo(App.Site, 4, regions[2], out info));
                Assert.False(info.Inherited);
                Assert.Equal("<p>ő & ű</p>\nline", info.Body);

                // The form's region and node are set before the lock checks. App.Other then takes
                // the content_en lock on page 2 as the user "other".
                App.Form.CurrentRegionItem = regions[1];
                App.Form.SelectedNodeId = 2;
                App.Other("GetPGPartLock", 2, "&ow_region=content_en");
                // A region held by someone else reports locked and puts the holder's name into
                // App.Form.Locker.
                Assert.True(T.IsPagePartLocked(App.Site, 2, "content_en"));
                Assert.Equal("other", App.Form.Locker);
                // A free region reports unlocked and leaves the form unlocked. The reply App.Other
                // then gets shows the lock is now held by "editor".
                Assert.False(T.IsPagePartLocked(App.Site, 2, "content_hu"));
                Assert.False(App.Form.IsLocked);
                Assert.StartsWith("LockUser: editor\n", App.Other("GetPGPartLock", 2, "&ow_region=content_hu"));
            });
        }

        [Fact]
        public void DelPagePartLockFreesTheRegion()
        {
            App.Run(() =>
            {
                App.Form.CurrentRegionItem = new ozRegionItem("content_en");
                App.Form.SelectedNodeId = 3;
                // The false result means editor now holds the lock, so the App.Other request that
                // follows cannot take it.
                Assert.False(T.IsPagePartLocked(App.Site, 3, "content_en"));
                App.Other("GetPGPartLock", 3, "&ow_region=content_en");
                // After DelPagePartLock releases editor's lock, the next App.Other request takes
                // it. The region then reads as locked by "other".
                Assert.True(T.DelPagePartLock(App.Site, 3, "content_en"));
                App.Other("GetPGPartLock", 3, "&ow_region=content_en");
                Assert.True(T.IsPagePartLocked(App.Site, 3, "content_en"));
                Assert.Equal("other", App.Form.Locker);
            });
        }

        [Fact]
        public void AttachmentsAreListedUploadedRenamedAndDeleted()
        {
            App.Run(() =>
            {
                AttachmentsInfo files;
                Assert.True(T.GetAttachmentFiles(App.Site, 2, out files));
                // BaseDir is the site URL plus attachments/ plus the page ID, here attachments/2/.
                Assert.Equal(App.Site + "attachments/2/", files.BaseDir);
                Assert.Equal(new[] { "readme.txt" }, files.Files);

                string path = Path.Combine(Path.GetTempPath(), "notes.txt");
                File.WriteAllText(path, "hello attachments");
                Assert.True(T.UploadFile(App.Site, 2, path, out files));
                Assert.Equal(new[] { "notes.txt", "readme.txt" }, files.Files);
                string error;
                // PostMessage fetches the uploaded file's URL and returns its body, which proves
                // the content arrived intact.
                Assert.Equal("hello attachments", OzWebofficeTransport.PostMessage(App.Site + "attachments/2/notes.txt", out error));

                Assert.True(T.RenameAttachmentFile(App.Site, 2, "notes.txt", "n.txt"));
                Assert.True(T.DeleteAttachmentFile(App.Site, 2, "readme.txt"));
                Assert.True(T.GetAttachmentFiles(App.Site, 2, out files));
                Assert.Equal(new[] { "n.txt" }, files.Files);
                // Deleting a file that is already gone and renaming a file that does not exist
                // both return false.
                Assert.False(T.DeleteAttachmentFile(App.Site, 2, "readme.txt"));
                Assert.False(T.RenameAttachmentFile(App.Site, 2, "none.txt", "x.txt"));
            });
        }

        [Fact]
        public void UploadFileThreadUploadsToTheOpenPageAndRaisesCompletion()
        {
            App.Run(() =>
            {
                // UploadFileThread takes its target page from Editor.currentNodeId rather than
                // from an argument, so the page must be set first.
                App.Ceo.Editor.currentNodeId = 3;
                string path = Path.Combine(Path.GetTempPath(), "thread.css");
                File.WriteAllText(path, "p{}");
                AttachmentsInfo done = null;
                EventHandler<AttachmentsInfo> handler = (s, e) => done = e;
                // The result arrives only through the ComplitedUploadFileThread event. App.WaitFor
                // polls until the handler has stored it, and the handler is detached before the
                // asserts run.
                T.ComplitedUploadFileThread += handler;
                T.UploadFileThread(path);
                App.WaitFor(() => done != null);
                T.ComplitedUploadFileThread -= handler;
                Assert.Equal(new[] { "thread.css" }, done.Files);
                Assert.True(App.Server.Pages.Single(p => p.Id == 3).Attachments.ContainsKey("thread.css"));
            });
        }

        [Fact]
        public void PagePropertiesAndGroupsAreReadAndChanged()
        {
            App.Run(() =>
            {
                OzPagePropertiesData data;
                Assert.True(T.GetPageProperties(App.Site, 1, out data));
                Assert.Equal(new[] { "guests" }, data.CanViewGroups);
                Assert.Equal(new[] { "editors" }, data.CanModifyGroups);
                Assert.Equal(new[] { "admins" }, data.DefaultCanModifyGroups);
                Assert.Equal(new[] { "admins", "editors", "guests" }, data.AllGroups);
                Assert.True(data.ShowSiteMap);
                Assert.False(data.ChapterHeading);

                data.ShowSiteMap = false;
                data.ChapterHeading = true;
                Assert.True(T.SetPagePropertiesBools(App.Site, 1, data));
                // ModifyGroup returns the page data after the change. Add places "admins" after
                // the existing "editors".
                Assert.True(T.ModifyGroup(App.Site, 1, GroupsType.CanModify, ModifyType.Add, "admins", out data));
                Assert.Equal(new[] { "editors", "admins" }, data.CanModifyGroups);
                Assert.True(T.ModifyGroup(App.Site, 1, GroupsType.CanView, ModifyType.Remove, "guests", out data));
                Assert.Empty(data.CanViewGroups);
                // The flags saved by SetPagePropertiesBools are still present in the data
                // ModifyGroup returns.
                Assert.False(data.ShowSiteMap);
                Assert.True(data.ChapterHeading);
                Assert.False(data.OfflineDocumentation);
            });
        }

        [Fact]
        public void CodeDirectoryAndLanguages()
        {
            App.Run(() =>
            {
                string response;
                Assert.True(T.GetCodeDirectoryPage(App.Site, out response));
                Assert.Equal("header.css", response);
                // The script text with spaces and a plus sign is read back unchanged by
                // GetCodeDirectoryElement.
                Assert.True(T.UploadCodeDirectoryElement(App.Site, "footer.js", "var a = 1 + 2;", out response));
                Assert.True(T.GetCodeDirectoryElement(App.Site, "footer.js", out response));
                Assert.Equal("var a = 1 + 2;", response);
                List<string> languages;
                Assert.True(T.IsMultilangSupported(App.Site, out languages));
                Assert.Equal(new[] { "en", "hu" }, languages);
                // With no server languages, IsMultilangSupported reports false.
                App.Server.Languages.Clear();
                Assert.False(T.IsMultilangSupported(App.Site, out languages));
            });
        }

        [Fact]
        public void UnknownPagesElementsAndRepliesWithoutTheMarkerFail()
        {
            App.Run(() =>
            {
                List<ozRegionItem> regions;
                // Asking for an unknown page fails, sets FormDebug.Error and reports the missing
                // close signal in App.Messages.
                Assert.False(T.GetRegionList(App.Site, 99, out regions));
                Assert.True(App.Ceo.FormDebug.Error);
                Assert.Contains("Could not find download close signal. The communication with the server had errors!", App.Messages);
                string response;
                Assert.False(T.GetCodeDirectoryElement(App.Site, "missing", out response));
                AttachmentsInfo files;
                // A base URL under a path the server does not serve makes the listing fail.
                Assert.False(T.GetAttachmentFiles(App.Site + "nothere/", 1, out files));
                // A later successful call clears FormDebug.Error again, and page 1 has no
                // attachments.
                Assert.True(T.GetAttachmentFiles(App.Site, 1, out files));
                Assert.False(App.Ceo.FormDebug.Error);
                Assert.Empty(files.Files);
            });
        }
    }
}
