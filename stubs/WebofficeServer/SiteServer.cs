// Stand-in for the website's server (its index.php editor interface): a small HTTP server on
// 127.0.0.1 that answers the editor protocol from its own state (users and sessions, the page tree,
// regions with inheritance, locks, attachments, page properties and groups, a code directory and
// the site's languages). It starts from the small site it ships.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

namespace WebofficeServer
{
	public class Page
	{
		public int Id;
		public int Parent;
		public string Title = "";
		public string LongTitle = "";
		public string Description = "";
		public string Keywords = "";
		public Dictionary<string, string> Regions = new Dictionary<string, string>();
		public Dictionary<string, byte[]> Attachments = new Dictionary<string, byte[]>();
		public List<string> CanView = new List<string>();
		public List<string> CanModify = new List<string>();
		public bool ShowSiteMap = true;
		public bool OfflineDoc;
		public bool ChapterHeading;
	}

	public class SiteServer
	{
		public const string Done = "- Ozeki Download Done -";
		public const string Denied = "- Ozeki Permission Denied -";
		const string Cookie = "OWSESSION";

		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, string> users;
		readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
		readonly Dictionary<string, string> locks = new Dictionary<string, string>();
		readonly Dictionary<string, string> lockSessions = new Dictionary<string, string>();
		public readonly List<Page> Pages = new List<Page>();
		public readonly List<string> RegionNames = new List<string> { "Template", "content_en", "content_hu" };
		public readonly Dictionary<string, string> CodeDirectory = new Dictionary<string, string>();
		public readonly List<string> Languages = new List<string> { "en", "hu" };
		public readonly List<string> AllGroups = new List<string> { "admins", "editors", "guests" };
		public readonly List<string> DefaultCanView = new List<string> { "guests" };
		public readonly List<string> DefaultCanModify = new List<string> { "admins" };
		public string Version = "7.0";
		public string Charset = "utf-8";
		readonly object state = new object();

		public readonly int Port;

		public SiteServer(int port, IDictionary<string, string> users)
		{
			Port = port;
			this.users = new Dictionary<string, string>(users);
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			AddPage(1, 0, "Home", "<html><body>{content_en}</body></html>", "<h1>Welcome</h1>", "<h1>Üdvözöljük</h1>");
			AddPage(2, 1, "About", null, "<p>About us</p>", "<p>Rólunk</p>");
			AddPage(3, 1, "Products", null, "<p>Our products</p>", null);
			AddPage(4, 3, "Widgets", null, "<p>Widgets</p>", "<p>Eszközök</p>");
			Pages[1].Attachments["readme.txt"] = Encoding.UTF8.GetBytes("About this site.\n");
			Pages[0].CanView.Add("guests");
			Pages[0].CanModify.Add("editors");
			CodeDirectory["header.css"] = "h1 { color: navy; }";
		}

		void AddPage(int id, int parent, string title, string template, string en, string hu)
		{
			Page page = new Page { Id = id, Parent = parent, Title = title, LongTitle = title };
			if (template != null) page.Regions["Template"] = template;
			if (en != null) page.Regions["content_en"] = en;
			if (hu != null) page.Regions["content_hu"] = hu;
			Pages.Add(page);
		}

		public void Start()
		{
			listener.Start();
			new Thread(() => {
				while (listener.IsListening) {
					HttpListenerContext context;
					try { context = listener.GetContext(); } catch { return; }
					ThreadPool.QueueUserWorkItem(_ => Serve(context));
				}
			}) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		public static string Md5(string text)
		{
			using (MD5 md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
		}

		public static string Sha512(string text)
		{
			using (SHA512 sha = SHA512.Create())
				return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
		}

		void Serve(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			byte[] reply;
			try {
				lock (state)
					reply = Answer(context.Request, response);
			} catch (Exception e) {
				reply = Encoding.UTF8.GetBytes("ERROR " + e.Message);
			}
			if (response.ContentType == null)
				response.ContentType = "text/plain; charset=" + Charset;
			response.ContentLength64 = reply.Length;
			response.OutputStream.Write(reply, 0, reply.Length);
			response.Close();
		}

		Page FindPage(string id)
		{
			int number;
			Page page = int.TryParse(id, out number) ? Pages.FirstOrDefault(p => p.Id == number) : null;
			if (page == null)
				throw new ArgumentException("unknown page " + id);
			return page;
		}

		byte[] Answer(HttpListenerRequest request, HttpListenerResponse response)
		{
			Encoding encoding = Encoding.GetEncoding(Charset);
			string path = request.Url.AbsolutePath;
			string sessionId = request.Cookies[Cookie]?.Value;
			string user = sessionId != null && sessions.ContainsKey(sessionId) ? sessions[sessionId] : null;
			// The session cookie goes with every reply (errors too): the editor keeps only the
			// cookies of the last reply.
			if (user != null)
				response.Headers.Add("Set-Cookie", Cookie + "=" + sessionId + "; Path=/");
			int attachments = path.IndexOf("/attachments/");
			if (attachments >= 0) {
				string[] parts = path.Substring(attachments + 13).Split('/');
				byte[] data;
				if (parts.Length != 2 || !FindPage(parts[0]).Attachments.TryGetValue(HttpUtility.UrlDecode(parts[1]), out data))
					throw new ArgumentException("unknown file " + path);
				string extension = Path.GetExtension(parts[1]).ToLowerInvariant();
				bool text = new[] { ".txt", ".css", ".js", ".htm", ".html", ".xml", ".php" }.Contains(extension);
				response.ContentType = text ? "text/plain; charset=" + Charset : "application/octet-stream";
				return data;
			}
			if (path != "/index.php")
				throw new ArgumentException("unknown path " + path);
			string site = request.Url.GetLeftPart(UriPartial.Authority) + "/";

			NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query, encoding);
			List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
			byte[] body;
			using (MemoryStream ms = new MemoryStream()) {
				request.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			if ((request.ContentType ?? "").StartsWith("multipart/form-data"))
				ReadMultipart(body, request.ContentType, query, files);
			else
				query.Add(HttpUtility.ParseQueryString(encoding.GetString(body), encoding));

			string mode = query["ow_view_mode"];
			StringBuilder sb = new StringBuilder();
			if (mode == "editor_login") {
				sb.Append(Version).Append('\n');
			} else if (mode == "editor_auth") {
				string name = users.Keys.FirstOrDefault(u => Md5(u) == query["useridhash"]);
				bool ok = name != null && query["loginhash"] == Md5(name + users[name] + "ozeki") && query["userpwhash"] == Sha512(users[name]);
				if (ok) {
					sessionId = Guid.NewGuid().ToString("N");
					sessions[sessionId] = user = name;
					response.Headers.Set("Set-Cookie", Cookie + "=" + sessionId + "; Path=/");
				}
				sb.Append(ok ? "OK" : "DENIED").Append('\n').Append(Charset).Append('\n');
			} else if (user == null) {
				return encoding.GetBytes(Denied);
			}
			if (mode != "editor_login" && mode != "editor_auth")
				EditorRequest(mode, query, files, user, sessionId, site, response, sb);
			sb.Append(Done);
			return encoding.GetBytes(sb.ToString());
		}

		static void ReadMultipart(byte[] body, string contentType, NameValueCollection query, List<KeyValuePair<string, byte[]>> files)
		{
			string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9);
			string text = Encoding.GetEncoding(28591).GetString(body);
			foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.RemoveEmptyEntries)) {
				int headerEnd = part.IndexOf("\r\n\r\n");
				if (headerEnd < 0)
					continue;
				string header = part.Substring(0, headerEnd);
				string content = part.Substring(headerEnd + 4);
				if (content.EndsWith("\r\n"))
					content = content.Substring(0, content.Length - 2);
				int nameAt = header.IndexOf("name=\"");
				if (nameAt < 0)
					continue;
				string name = header.Substring(nameAt + 6, header.IndexOf('"', nameAt + 6) - nameAt - 6);
				int fileAt = header.IndexOf("filename=\"");
				if (fileAt >= 0) {
					string file = header.Substring(fileAt + 10, header.IndexOf('"', fileAt + 10) - fileAt - 10);
					file = file.Substring(Math.Max(file.LastIndexOf('/'), file.LastIndexOf('\\')) + 1);
					files.Add(new KeyValuePair<string, byte[]>(file, Encoding.GetEncoding(28591).GetBytes(content)));
				} else {
					query[name] = Encoding.UTF8.GetString(Encoding.GetEncoding(28591).GetBytes(content));
				}
			}
		}

		IEnumerable<Page> Children(int id)
		{
			return Pages.Where(p => p.Parent == id);
		}

		void Sitemap(int parent, StringBuilder sb)
		{
			foreach (Page page in Children(parent)) {
				sb.Append(page.Parent).Append(';').Append(page.Id).Append(';').Append(page.Title).Append('\n');
				Sitemap(page.Id, sb);
			}
		}

		string Region(NameValueCollection query)
		{
			string region = query["ow_region"];
			if (!RegionNames.Contains(region))
				throw new ArgumentException("unknown region " + region);
			return region;
		}

		/// <summary>
		/// Takes the region's lock for the user (a session holds one lock at a time), or reports
		/// the other user who holds it.
		/// </summary>
		void TakeLock(Page page, string region, string user, string sessionId, HttpListenerResponse response)
		{
			string key = page.Id + "/" + region;
			string holder;
			if (locks.TryGetValue(key, out holder) && holder != user) {
				response.Headers.Add("LockUser", holder);
				return;
			}
			foreach (string held in lockSessions.Where(l => l.Value == sessionId).Select(l => l.Key).ToList()) {
				locks.Remove(held);
				lockSessions.Remove(held);
			}
			locks[key] = user;
			lockSessions[key] = sessionId;
		}

		void PageProperties(Page page, StringBuilder sb)
		{
			sb.Append("canview=").Append(string.Join(",", page.CanView)).Append('\n');
			sb.Append("canmodify=").Append(string.Join(",", page.CanModify)).Append('\n');
			sb.Append("defaultcanview=").Append(string.Join(",", DefaultCanView)).Append('\n');
			sb.Append("defaultcanmodify=").Append(string.Join(",", DefaultCanModify)).Append('\n');
			sb.Append("allgroups=").Append(string.Join(",", AllGroups)).Append('\n');
			sb.Append("showsitemap=").Append(page.ShowSiteMap ? 1 : 0).Append('\n');
			sb.Append("offlinedoc=").Append(page.OfflineDoc ? 1 : 0).Append('\n');
			sb.Append("chapterheading=").Append(page.ChapterHeading ? 1 : 0).Append('\n');
		}

		void AttachmentList(Page page, string site, StringBuilder sb)
		{
			sb.Append(site).Append("attachments/").Append(page.Id).Append("/\n");
			foreach (string file in page.Attachments.Keys.OrderBy(f => f))
				sb.Append(file).Append('\n');
		}

		void SetInfo(Page page, NameValueCollection query)
		{
			page.Title = query["title"] ?? page.Title;
			page.LongTitle = query["longtitle"] ?? page.LongTitle;
			page.Description = query["description"] ?? page.Description;
			page.Keywords = query["keywords"] ?? page.Keywords;
		}

		void EditorRequest(string mode, NameValueCollection query, List<KeyValuePair<string, byte[]>> files, string user, string sessionId, string site, HttpListenerResponse response, StringBuilder sb)
		{
			string number = query["ow_page_number"];
			Func<Page> page = () => FindPage(number);
			switch (mode) {
			case "sitemap":
				Sitemap(0, sb);
				break;
			case "region_list":
				page();
				foreach (string region in RegionNames)
					sb.Append(region).Append('\n');
				break;
			case "region_get": {
				Page current = page();
				string region = Region(query);
				TakeLock(current, region, user, sessionId, response);
				Page owner = current;
				while (owner != null && !owner.Regions.ContainsKey(region))
					owner = Pages.FirstOrDefault(p => p.Id == owner.Parent);
				if (owner == current || owner == null)
					sb.Append("own\n");
				else
					sb.Append("inherited;").Append(owner.Id).Append('\n');
				sb.Append(owner == null ? "" : owner.Regions[region]).Append('\n');
				break;
			}
			case "region_save":
				page().Regions[Region(query)] = query["body"] ?? "";
				sb.Append("OK\n");
				break;
			case "GetPGPartLock":
				TakeLock(page(), Region(query), user, sessionId, response);
				sb.Append("OK\n");
				break;
			case "DelPGPartLock": {
				string key = page().Id + "/" + Region(query);
				string holder;
				if (locks.TryGetValue(key, out holder) && holder == user) {
					locks.Remove(key);
					lockSessions.Remove(key);
				}
				sb.Append("OK\n");
				break;
			}
			case "node_moveup":
			case "node_movedown": {
				Page current = page();
				List<Page> siblings = Children(current.Parent).ToList();
				int at = siblings.IndexOf(current);
				int other = mode == "node_moveup" ? at - 1 : at + 1;
				if (other >= 0 && other < siblings.Count) {
					int i = Pages.IndexOf(current), j = Pages.IndexOf(siblings[other]);
					Pages[i] = siblings[other];
					Pages[j] = current;
				}
				sb.Append("OK\n");
				break;
			}
			case "node_move": {
				Page child = page();
				Page parent = query["ow_parent"] == "0" ? null : FindPage(query["ow_parent"]);
				for (Page p = parent; p != null; p = Pages.FirstOrDefault(x => x.Id == p.Parent))
					if (p == child)
						throw new ArgumentException("a page cannot move under itself");
				child.Parent = parent == null ? 0 : parent.Id;
				Pages.Remove(child);
				Pages.Add(child);
				sb.Append("OK\n");
				break;
			}
			case "node_create": {
				int parent = query["ow_parent"] == "0" ? 0 : FindPage(query["ow_parent"]).Id;
				Page created = new Page { Id = Pages.Max(p => p.Id) + 1, Parent = parent };
				SetInfo(created, query);
				Pages.Add(created);
				sb.Append(created.Id).Append('\n');
				break;
			}
			case "node_rename":
				SetInfo(FindPage(query["ow_node"]), query);
				sb.Append("OK\n");
				break;
			case "node_info": {
				Page current = page();
				sb.Append("title=").Append(current.Title).Append("\nlongtitle=").Append(current.LongTitle)
					.Append("\ndescription=").Append(current.Description).Append("\nkeywords=").Append(current.Keywords).Append('\n');
				break;
			}
			case "subpages":
				foreach (Page child in Children(page().Id))
					sb.Append(child.Id).Append('\n');
				break;
			case "attachment_list":
				AttachmentList(page(), site, sb);
				break;
			case "attachment_upload": {
				Page current = page();
				foreach (KeyValuePair<string, byte[]> file in files)
					current.Attachments[file.Key] = file.Value;
				AttachmentList(current, site, sb);
				break;
			}
			case "attachment_rename": {
				Page current = page();
				byte[] data;
				if (!current.Attachments.TryGetValue(query["original"] ?? "", out data) || string.IsNullOrEmpty(query["modified"]))
					throw new ArgumentException("unknown file " + query["original"]);
				current.Attachments.Remove(query["original"]);
				current.Attachments[query["modified"]] = data;
				sb.Append("OK\n");
				break;
			}
			case "attachment_delete":
				if (!page().Attachments.Remove(query["file"] ?? ""))
					throw new ArgumentException("unknown file " + query["file"]);
				sb.Append("OK\n");
				break;
			case "codedir_page":
				foreach (string element in CodeDirectory.Keys)
					sb.Append(element).Append('\n');
				break;
			case "codedir_get":
				if (!CodeDirectory.ContainsKey(query["element"] ?? ""))
					throw new ArgumentException("unknown element " + query["element"]);
				sb.Append(CodeDirectory[query["element"]]).Append('\n');
				break;
			case "codedir_upload":
				CodeDirectory[query["element"]] = query["body"] ?? "";
				sb.Append("OK\n");
				break;
			case "pageprop_get":
				PageProperties(page(), sb);
				break;
			case "pageprop_set": {
				Page current = page();
				current.ShowSiteMap = query["showsitemap"] == "1";
				current.OfflineDoc = query["offlinedoc"] == "1";
				current.ChapterHeading = query["chapterheading"] == "1";
				sb.Append("OK\n");
				break;
			}
			case "pageprop_group": {
				Page current = page();
				List<string> groups = query["groups"] == "canview" ? current.CanView : query["groups"] == "canmodify" ? current.CanModify : null;
				string group = query["group"];
				if (groups == null || !AllGroups.Contains(group))
					throw new ArgumentException("unknown group " + group);
				if (query["modify"] == "add" && !groups.Contains(group))
					groups.Add(group);
				else if (query["modify"] == "remove")
					groups.Remove(group);
				PageProperties(current, sb);
				break;
			}
			case "languages":
				foreach (string language in Languages)
					sb.Append(language).Append('\n');
				break;
			default:
				throw new ArgumentException("unknown mode " + mode);
			}
		}
	}
}
