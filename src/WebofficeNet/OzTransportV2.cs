/*
 * Implements the editor's site operations on top of DownloadEditorContent. Each method builds a
 * request address with Url, sends it and parses the plain-text reply, mostly with Lines for one
 * item per line or Values for name=value pairs. Return values mostly report whether the request
 * went through, and results come back in out parameters. Some calls share state with the main
 * window: request values are encoded with OzFormMain.Encoding, and the lock check writes
 * FormMain.IsLocked and Locker. A successful Authenticate keeps the hash in GetLoginHash for
 * OzSiteManager to store, and UploadFileThread raises its event from a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;

namespace WebofficeNet
{
    public enum OzKnownTransportVersion { UnknownVersion, v5_0 }

    /// <summary>
    /// Versions of the site's server, in order, so that they compare with '>'.
    /// </summary>
    public enum ServerVersion { Unknown, v3_1, v5_0, v7_0 }

    public enum GroupsType { CanView, CanModify }

    public enum ModifyType { Add, Remove }

    public class ozRegionItem
    {
        public string Name;

        public ozRegionItem(string name)
        {
            Name = name;
        }

        /// <summary>
        /// List and tab controls that display the item show the region name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Inherited marks a region whose text comes from another page, and InheritedFrom holds that
    /// page's id; GetRegionInfo sets both from the reply header.
    /// </summary>
    public class ozRegionInfo
    {
        public string Body = "";
        public bool Inherited;
        public int InheritedFrom;
    }

    public class ozNodeInformation
    {
        /// <summary>
        /// NodeInformation replaces these defaults and leaves null where the reply lacks a key.
        /// </summary>
        public string Title = "";
        public string LongTitle = "";
        public string Description = "";
        public string Keywords = "";
    }

    /// <summary>
    /// The editor protocol: every request goes through DownloadEditorContent as
    /// index.php?ow_e=1&amp;ow_page_number=..&amp;ow_view_mode=..[&amp;name=value]&amp;body=..
    /// </summary>
    public abstract class OzTransportV2 : OzWebofficeTransport
    {
        /// <summary>
        /// Set by Authenticate when the hash is accepted.
        /// </summary>
        public override string GetLoginHash { get; protected set; }
        protected string USRCKVersionString;
        public override event EventHandler<AttachmentsInfo> ComplitedUploadFileThread;

        protected static string Url(string siteUrl, int node, string mode, params string[] nameValues)
        {
            string url = siteUrl + "index.php?ow_e=1&ow_page_number=" + node + "&ow_view_mode=" + mode;
            // Values come in name/value pairs, and only the values are URL-encoded with the shared
            // encoding; an unpaired last name is dropped. For node 5, mode 'region_get' and the
            // pair ('ow_region', 'main'), the result is
            // index.php?ow_e=1&ow_page_number=5&ow_view_mode=region_get&ow_region=main&body= after
            // the site address.
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                url += "&" + nameValues[i] + "=" + Ozeki.OzCommonStrings.UrlEncode(nameValues[i + 1], OzFormMain.Encoding);
            // The address always ends with body= so callers can append a body.
            return url + "&body=";
        }

        protected static string[] Lines(string resp)
        {
            // Accepts both LF and CRLF endings and drops empty lines, so 'OK\r\nutf-8\r\n' gives
            // ['OK', 'utf-8'].
            return resp.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray();
        }

        private static Dictionary<string, string> Values(string resp)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in Lines(resp))
            {
                // Splits at the first '=', so values may themselves contain '='. A line with no
                // name before '=' is skipped, and a repeated name keeps its last value.
                int eq = line.IndexOf('=');
                if (eq > 0)
                    values[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
            return values;
        }

        public override bool Authenticate(string siteUrl, string loginhash, out bool authenticated, out string encoding)
        {
            authenticated = false;
            encoding = "";
            string resp;
            // Page -2 with mode editor_auth is the login check; the hash is passed as is rather
            // than through Url.
            if (!DownloadEditorContent(siteUrl + "index.php?ow_e=1&ow_page_number=-2&ow_view_mode=editor_auth&usrck=" + GetUSRCKVersionString + "&loginhash=" + loginhash + "&body=", out resp))
                return false;
            string[] lines = Lines(resp);
            // The return value only says the request went through. A first reply line of 'OK' is
            // what authenticates, and an optional second line names the encoding.
            authenticated = lines.Length > 0 && lines[0] == "OK";
            if (lines.Length > 1)
                encoding = lines[1];
            if (authenticated)
                GetLoginHash = loginhash;
            return true;
        }

        public override bool GetSitemap(string siteUrl, out OzSitemap resp)
        {
            resp = null;
            string text;
            if (!DownloadEditorContent(Url(siteUrl, 0, "sitemap"), out text))
                return false;
            resp = new OzSitemap();
            foreach (string line in Lines(text))
            {
                // Splitting into at most three fields lets a title contain ';', so '0;12;News;
                // Archive' gives parent 0, id 12 and title 'News; Archive'. Lines with missing
                // fields or non-numeric ids are skipped.
                string[] fields = line.Split(new[] { ';' }, 3);
                int parent, id;
                if (fields.Length == 3 && int.TryParse(fields[0], out parent) && int.TryParse(fields[1], out id))
                    resp.AddItem(parent, id, fields[2]);
            }
            return true;
        }

        public override bool GetRegionList(string siteUrl, int rootnumber, out List<ozRegionItem> regions)
        {
            regions = new List<ozRegionItem>();
            string text;
            if (!DownloadEditorContent(Url(siteUrl, rootnumber, "region_list"), out text))
                return false;
            regions.AddRange(Lines(text).Select(l => new ozRegionItem(l)));
            return true;
        }

        public override bool GetRegionInfo(string siteUrl, int nodeId, ozRegionItem RegionName, out ozRegionInfo respons)
        {
            respons = null;
            string text;
            if (!DownloadEditorContent(Url(siteUrl, nodeId, "region_get", "ow_region", RegionName.Name), out text))
                return false;
            // The first line is a header and the rest, kept as sent, is the region body. A reply
            // without a newline is header only, with an empty body.
            int firstLine = text.IndexOf('\n');
            string head = (firstLine < 0 ? text : text.Substring(0, firstLine)).Trim();
            respons = new ozRegionInfo { Body = firstLine < 0 ? "" : text.Substring(firstLine + 1) };
            if (head.StartsWith("inherited;"))
            {
                respons.Inherited = true;
                // 10 is the length of 'inherited;', so a header 'inherited;34' gives InheritedFrom
                // 34; a non-numeric tail leaves 0.
                int.TryParse(head.Substring(10), out respons.InheritedFrom);
            }
            return true;
        }

        private bool Ok(string url)
        {
            string text;
            // Success means only that the request went through; the reply text is ignored.
            return DownloadEditorContent(url, out text);
        }

        public override bool MoveUpNode(string siteUrl, int regionId)
        {
            return Ok(Url(siteUrl, regionId, "node_moveup"));
        }

        public override bool MoveDownNode(string siteUrl, int selectedNode)
        {
            return Ok(Url(siteUrl, selectedNode, "node_movedown"));
        }

        public override bool DelPagePartLock(string siteUrl, int nodeId, string name)
        {
            return Ok(Url(siteUrl, nodeId, "DelPGPartLock", "ow_region", name));
        }

        /// <summary>
        /// Takes the region's lock; where another user holds it, the reply's LockUser header sets
        /// FormMain.IsLocked and Locker.
        /// </summary>
        public override bool IsPagePartLocked(string siteUrl, int nodeId, string name)
        {
            // Cleared first so that an earlier result is not reported for this region.
            Program.ceo.FormMain.IsLocked = false;
            Program.ceo.FormMain.Locker = "";
            Ok(Url(siteUrl, nodeId, "GetPGPartLock", "ow_region", name));
            return Program.ceo.FormMain.IsLocked;
        }

        public override bool MoveNode(string siteUrl, int parentId, int childId)
        {
            // Sent for the moved page, with its new parent as ow_parent.
            return Ok(Url(siteUrl, childId, "node_move", "ow_parent", parentId.ToString()));
        }

        public override bool CreateNewNode(string siteUrl, int viewPage, int parentId, string title, string longTitle, string description, string keywords, out OzSitemapItem item)
        {
            item = null;
            string text;
            if (!DownloadEditorContent(Url(siteUrl, viewPage, "node_create", "ow_parent", parentId.ToString(), "title", title, "longtitle", longTitle, "description", description, "keywords", keywords), out text))
                return false;
            int id;
            // The reply is the new page's id; anything else counts as failure and leaves item
            // null.
            if (!int.TryParse(text.Trim(), out id))
                return false;
            item = new OzSitemapItem(parentId, id, title);
            return true;
        }

        public override bool RenameNode(string siteUrl, int viewPageId, int id, string title, string longTitle, string description, string keywords)
        {
            // The page in the address is the viewed page, while the renamed page goes in ow_node.
            return Ok(Url(siteUrl, viewPageId, "node_rename", "ow_node", id.ToString(), "title", title, "longtitle", longTitle, "description", description, "keywords", keywords));
        }

        public override bool SaveRegion(string siteUrl, int nodeId, string name, string body)
        {
            // The body is appended after body= as given, without Url's encoding.
            return Ok(Url(siteUrl, nodeId, "region_save", "ow_region", name) + body);
        }

        private static AttachmentsInfo ReadAttachments(string text)
        {
            string[] lines = Lines(text);
            AttachmentsInfo info = new AttachmentsInfo();
            if (lines.Length > 0)
                info.BaseDir = lines[0];
            info.Files.AddRange(lines.Skip(1));
            return info;
        }

        public override bool UploadFile(string siteUrl, int pageNumber, string filePath, out AttachmentsInfo attachmentsInfo)
        {
            attachmentsInfo = null;
            string text;
            // Built without Url, so no body= is appended; UploadFilesToRemoteUrl sends the file
            // instead.
            string url = siteUrl + "index.php?ow_e=1&ow_page_number=" + pageNumber + "&ow_view_mode=attachment_upload";
            Program.ceo.FormDebug.AddRequest(url);
            try
            {
                if (!UploadFilesToRemoteUrl(url, new[] { filePath }, null, out text))
                    return false;
            }
            catch (Exception e)
            {
                // Exceptions from the upload are logged to the debug form and turned into false.
                Program.ceo.FormDebug.AddErrorResponse(e.Message);
                return false;
            }
            attachmentsInfo = ReadAttachments(text);
            return true;
        }

        /// <summary>
        /// Uploads to the open page on a worker thread, then raises ComplitedUploadFileThread
        /// (with null attachments where the upload failed).
        /// </summary>
        public override void UploadFileThread(string filePath)
        {
            // The site and page are read before the thread starts, so changing page in the
            // meantime does not redirect the upload.
            string siteUrl = Program.ceo.Editor.SiteURL;
            int node = Program.ceo.Editor.currentNodeId;
            new Thread(() =>
            {
                AttachmentsInfo info;
                UploadFile(siteUrl, node, filePath, out info);
                // Raised on the worker thread, so handlers that touch controls must marshal to the
                // UI thread, as SetStatusBar does.
                ComplitedUploadFileThread?.Invoke(this, info);
            }) { IsBackground = true }.Start();
        }

        public override bool NodeInformation(string siteUrl, int nodeId, out ozNodeInformation nodeInformation)
        {
            nodeInformation = null;
            string text;
            if (!DownloadEditorContent(Url(siteUrl, nodeId, "node_info"), out text))
                return false;
            Dictionary<string, string> values = Values(text);
            nodeInformation = new ozNodeInformation();
            // TryGetValue sets the field to null when the key is missing, replacing the ''
            // default.
            values.TryGetValue("title", out nodeInformation.Title);
            values.TryGetValue("longtitle", out nodeInformation.LongTitle);
            values.TryGetValue("description", out nodeInformation.Description);
            values.TryGetValue("keywords", out nodeInformation.Keywords);
            return true;
        }

        public override bool GetAttachmentFiles(string siteUrl, int nodeId, out AttachmentsInfo attachmentsInfo)
        {
            attachmentsInfo = null;
            string text;
            if (!DownloadEditorContent(Url(siteUrl, nodeId, "attachment_list"), out text))
                return false;
            attachmentsInfo = ReadAttachments(text);
            return true;
        }

        public override bool RenameAttachmentFile(string siteUrl, int nodeId, string original, string modified)
        {
            return Ok(Url(siteUrl, nodeId, "attachment_rename", "original", original, "modified", modified));
        }

        public override bool DeleteAttachmentFile(string siteUrl, int nodeId, string selectedItem)
        {
            return Ok(Url(siteUrl, nodeId, "attachment_delete", "file", selectedItem));
        }

        public override bool GetCodeDirectoryPage(string siteUrl, out string response)
        {
            return DownloadEditorContent(Url(siteUrl, 0, "codedir_page"), out response);
        }

        public override bool UploadCodeDirectoryElement(string siteURL, string directoryUrl, string body, out string response)
        {
            // The body is appended raw after body=, as in SaveRegion.
            return DownloadEditorContent(Url(siteURL, 0, "codedir_upload", "element", directoryUrl) + body, out response);
        }

        public override bool GetCodeDirectoryElement(string siteurl, string element, out string response)
        {
            return DownloadEditorContent(Url(siteurl, 0, "codedir_get", "element", element), out response);
        }

        private static OzPagePropertiesData ReadProperties(string text)
        {
            Dictionary<string, string> values = Values(text);
            // Lists are comma-separated with empty entries removed, and a missing key gives an
            // empty list. Flags are true only for the exact value '1'.
            Func<string, List<string>> list = key => values.ContainsKey(key) ? values[key].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList() : new List<string>();
            return new OzPagePropertiesData
            {
                CanViewGroups = list("canview"),
                CanModifyGroups = list("canmodify"),
                DefaultCanViewGroups = list("defaultcanview"),
                DefaultCanModifyGroups = list("defaultcanmodify"),
                AllGroups = list("allgroups"),
                ShowSiteMap = values.ContainsKey("showsitemap") && values["showsitemap"] == "1",
                OfflineDocumentation = values.ContainsKey("offlinedoc") && values["offlinedoc"] == "1",
                ChapterHeading = values.ContainsKey("chapterheading") && values["chapterheading"] == "1"
            };
        }

        public override bool GetPageProperties(string siteURL, int pageNumber, out OzPagePropertiesData newpagePropertiesData)
        {
            newpagePropertiesData = null;
            string text;
            if (!DownloadEditorContent(Url(siteURL, pageNumber, "pageprop_get"), out text))
                return false;
            newpagePropertiesData = ReadProperties(text);
            return true;
        }

        public override bool SetPagePropertiesBools(string siteURL, int pageNumber, OzPagePropertiesData newpagePropertiesData)
        {
            // Sends only the three flags; group lists change through ModifyGroup.
            return Ok(Url(siteURL, pageNumber, "pageprop_set",
                "showsitemap", newpagePropertiesData.ShowSiteMap ? "1" : "0",
                "offlinedoc", newpagePropertiesData.OfflineDocumentation ? "1" : "0",
                "chapterheading", newpagePropertiesData.ChapterHeading ? "1" : "0"));
        }

        public override bool GetSubPageList(string siteURL, int currentNodeId, out List<int> SubPages)
        {
            SubPages = new List<int>();
            string text;
            if (!DownloadEditorContent(Url(siteURL, currentNodeId, "subpages"), out text))
                return false;
            foreach (string line in Lines(text))
            {
                int id;
                // Non-numeric lines are skipped.
                if (int.TryParse(line, out id))
                    SubPages.Add(id);
            }
            return true;
        }

        public override bool ModifyGroup(string siteUrl, int currentNodeId, GroupsType groupsType, ModifyType modifyType, string group, out OzPagePropertiesData newpagePropertiesData)
        {
            newpagePropertiesData = null;
            string text;
            if (!DownloadEditorContent(Url(siteUrl, currentNodeId, "pageprop_group",
                "groups", groupsType == GroupsType.CanView ? "canview" : "canmodify",
                "modify", modifyType == ModifyType.Add ? "add" : "remove",
                "group", group), out text))
                return false;
            // The reply holds the full properties after the change and is read the same way as in
            // GetPageProperties.
            newpagePropertiesData = ReadProperties(text);
            return true;
        }

        public override bool IsMultilangSupported(string siteURL, out List<string> languages)
        {
            languages = new List<string>();
            string text;
            if (!DownloadEditorContent(Url(siteURL, 0, "languages"), out text))
                return false;
            languages.AddRange(Lines(text));
            // Returns false both when the request fails and when the site lists no languages.
            return languages.Count > 0;
        }
    }
}
