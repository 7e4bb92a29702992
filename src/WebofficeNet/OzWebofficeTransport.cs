/*
 * Supplies the HTTP layer through which the editor reads and changes a web site: abstract site
 * operations for subclasses to implement, plus shared helpers that post requests and check
 * replies. A download runs from DownloadEditorContent, which URL-encodes the body, through
 * PostMessage, which wraps PostMessage2 in wait notifications, to PostMessage2, which moves the
 * query into a POST body, adds proxy and cookies, reads lock headers and decodes the reply. Every
 * request shares two static values: cookieCollection, replaced after each 200 reply, and
 * OzFormMain.Encoding, used for bodies and updated from a reply's charset. Multipart uploads reuse
 * the cookies and the end-marker check.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using Ozeki;
using WebofficeNet;
using System.Web;
using System.Collections.Generic;
using System.Collections.Specialized;


namespace WebofficeNet {
	public abstract class OzWebofficeTransport {

        #region Properties
		public abstract String GetLoginHash { get; protected set; }
		public abstract OzKnownTransportVersion serverVersion { get; }
		public abstract String GetUSRCKVersionString { get; }
        #endregion

        #region Members
		/// <summary>
		/// Set to false whenever PostMessage2 sees a LockUser header; no code here sets it back to
		/// true.
		/// </summary>
		public static bool firstWarning=true;

		/// <summary>
		/// Session cookies shared by all instances: each request copies them into its own
		/// CookieContainer, and each 200 reply replaces the whole collection, so cookies the latest
		/// reply didn't send are dropped.
		/// </summary>
		protected static CookieCollection cookieCollection = new CookieCollection();
        #endregion

        #region Misc
		public abstract bool Authenticate(String siteUrl, String loginhash, out bool authenticated, out String encoding);
		public abstract String Getloginhash(String username, String password);
		public abstract bool GetSitemap(String siteUrl, out OzSitemap resp);
		public abstract bool GetRegionList(String siteUrl, int rootnumber, out List<ozRegionItem> regions);
		
		public abstract bool GetRegionInfo(String siteUrl, int nodeId, ozRegionItem RegionName, out ozRegionInfo respons);
		public abstract bool MoveUpNode(String siteUrl, int regionId);
		public abstract bool MoveDownNode(String siteUrl, int selectedNode);
		public abstract bool DelPagePartLock(String siteUrl,int nodeId, String name);
		public abstract bool IsPagePartLocked(String siteUrl,int nodeId,String name);
		public abstract bool MoveNode(String siteUrl, int parentId, int childId);
		public abstract bool CreateNewNode(String siteUrl,int viewPage, int parentId,String title, String longTitle, String description, String keywords, out OzSitemapItem item);
		public abstract bool RenameNode(String siteUrl, int viewPageId, int id, String title, String longTitle, String description, String keywords);
		public abstract bool SaveRegion(String siteUrl, int nodeId, String name, String body);
		public abstract bool UploadFile(String siteUrl, int pageNumber, String filePath, out AttachmentsInfo attachmentsInfo);
		public abstract void UploadFileThread(String filePath);
		public abstract event EventHandler<AttachmentsInfo> ComplitedUploadFileThread;
		
		public abstract bool NodeInformation(String siteUrl, int nodeId, out ozNodeInformation nodeInformation);
		public abstract bool GetAttachmentFiles(String siteUrl, int nodeId, out AttachmentsInfo attachmentsInfo);
		public abstract bool RenameAttachmentFile(String siteUrl, int nodeId, String original, String modified);
		public abstract bool DeleteAttachmentFile(String siteUrl, int nodeId, String selectedItem);
		public abstract bool GetCodeDirectoryPage(String siteUrl, out String response);
		public abstract bool UploadCodeDirectoryElement(String siteURL, String directoryUrl, String body, out String response);
		public abstract bool GetCodeDirectoryElement(String siteurl, String element, out String response);
		public abstract bool GetPageProperties(String siteURL, int pageNumber, out OzPagePropertiesData newpagePropertiesData);
		public abstract bool SetPagePropertiesBools(String siteURL, int pageNumber, OzPagePropertiesData newpagePropertiesData);
		public abstract bool GetSubPageList(String siteURL, int currentNodeId, out List<int> SubPages);
		public abstract bool ModifyGroup(String siteUrl, int currentNodeId, GroupsType groupsType, ModifyType modifyType,String group, out OzPagePropertiesData newpagePropertiesData);
		public abstract bool IsMultilangSupported(String siteURL, out List<string> languages);

        /// <summary>
        /// Cut the variables from the URL.
        /// </summary>
        /// <param name="url">URL without variables.</param>
        /// <param name="body">Variables that will be send. If it is empty then it will cut the body form the URL.</param>
        /// <param name="url2">URL after the manipulation. Only cut the variables</param>
        /// <param name="body2">Variables in a string format.</param>
		private static void parseUrl(String url, String body, out String url2, out String body2)
		{
			url2 = url;
			body2 = body;
			// Only an empty body triggers the split; a supplied body leaves any query on the URL.
			// Example: 'index.php?a=1&b=2' gives url2 'index.php' and body2 'a=1&b=2'; a '?' at
			// position 0, or none, changes nothing.
			if (body == "")
			{
				int spPos = url.IndexOf("?");
				if (spPos > 0)
				{
					url2 = url.Remove(spPos);
					body2 = url.Substring(url.IndexOf("?") + 1);
				}
			}
		}

        /// <summary>
        /// Builds a form-encoded POST to url2 with the shared cookies and fixed client headers; the
        /// body is written later by loadPostData.
        /// </summary>
        private static HttpWebRequest createRequest(String url2)
		{
			var request = (HttpWebRequest)WebRequest.Create(url2);
			request.Method = "POST";
			// Both are milliseconds: 600000 is ten minutes for getting the response or request
			// stream, 100000 is 100 seconds per stream read or write.
			request.Timeout = 600000;
			request.ReadWriteTimeout = 100000;
			request.ContentType = "application/x-www-form-urlencoded";
			// Skips the Expect: 100-continue handshake, so the body is sent without waiting for an
			// interim reply.
			request.ServicePoint.Expect100Continue = false;
            CookieContainer cookieContainer = new CookieContainer();
            cookieContainer.Add(cookieCollection);
			request.CookieContainer = cookieContainer;
			String pluginnames = "ozLineNumber";
			request.Headers.Add("Ozeki-Version", "7.5");
			request.Headers.Add("Ozeki-Plugins", pluginnames);
			request.UserAgent = "Ozeki HTTP Client";
			return request;
		}

		/// <summary>
		/// Fails only when the registry lookup fails, passing its error on; with the proxy disabled
		/// the request keeps its default proxy.
		/// </summary>
		private static bool setProxy(HttpWebRequest request, out String error)
		{
			String proxy_string;
			bool proxy_enabled;
			if (!OzRegistryKnown.ProxyEnabled(out proxy_string, out proxy_enabled, out error))
				return false;

			if (!proxy_enabled)
				return true;

			String host;
			Int32 port;
			OzCommonStrings.GetHostPort(proxy_string, out host, out port);
			request.Proxy = new WebProxy(host, port);
			return true;
		}

        /// <summary>
        /// Encodes body2 with the shared OzFormMain.Encoding, which a charset-bearing reply may
        /// have changed. Headers and proxy can't change once the request stream is open, so
        /// createRequest and setProxy must come first; any exception becomes false plus its
        /// message.
        /// </summary>
        private static bool loadPostData(HttpWebRequest request, String body2, out String errorMessage)
		{
			try
			{
				using (var stream = request.GetRequestStream())
				{
					var data = OzFormMain.Encoding.GetBytes(body2);
					stream.Write(data, 0, data.Length);
				}
			}
			catch (Exception e)
			{
				errorMessage = e.Message;
				return false;
			}
			errorMessage = null;
			return true;
		}

		/// <summary>
		/// Sends one POST and returns the decoded reply; errorMessage is null on success and
		/// otherwise holds the reason, and the result stays empty after a non-200 status.
		/// </summary>
		public static String PostMessage2(String url, out String errorMessage, out String charset, String body = "")
		{
			Program.ceo.FormMain.SetStatusBar(url);
			String responseStr = "";
			charset = "";
			HttpWebResponse response = null;
			try
			{
				String url2;
				String body2;
				// With the default empty body, the query string becomes the POST body.
				parseUrl(url, body, out url2, out body2);
				HttpWebRequest request = createRequest(url2);
				if (!setProxy(request, out errorMessage))
					return errorMessage;
				if (!loadPostData(request, body2, out errorMessage))
					return errorMessage;

				response = (HttpWebResponse)request.GetResponse();
				charset = response.CharacterSet;

				String headers = "The following headers were received in the response:\r\n";
				for (int i = 0; i < response.Headers.Count; i++)
				{
					headers += String.Format("\nHeader Name:{0}, Value :{1}\r\n", response.Headers.Keys[i],
				                             response.Headers[i]);
					// A text/xml Content-Type sets the site manager's isXml flag; nothing here
					// clears it.
					if (response.Headers.Keys[i] == "Content-Type")
					{
						if (response.Headers.GetValues(i)[0].StartsWith("text/xml"))
							OzSiteManager.Instance.isXml = true;
					}
					if (response.Headers.Keys[i] == "LockStatus")
					{
						if (response.Headers.Get(i) == "false")
						{
							Program.ceo.FormMain.IsLocked = true;
							Program.ceo.FormMain.Locker = "";
						}
					}

					// A LockUser header records the lock holder on the main form and asks for the
					// page-part lock of the selected node and current region to be deleted.
					if (response.Headers.Keys[i] == "LockUser")
					{
						Program.ceo.FormMain.IsLocked = true;
						Program.ceo.FormMain.Locker = response.Headers[i];

				 		// Without braces this condition guards only the message box; firstWarning
				 		// and the lock-deletion event run for GetPGPartLock URLs too.
				 		if (!url.Contains("GetPGPartLock")) 
						MessageBox.Show("This page is locked and being edited by: " + response.Headers[i] +
							".\n\r You are suggested not to modify this page, because it may cause the loss of " + response.Headers[i] + "'s work",
					                "Site lock warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        firstWarning = false;
                        Program.ceo.EventDispatcher.onDelPagePartLock(Program.ceo.FormMain.SelectedNodeId, Program.ceo.FormMain.CurrentRegionItem.Name);
					}
				}
				Program.ceo.FormDebug.AddHeader(headers);

				// GetResponse throws a WebException for error statuses, so this branch only sees
				// other non-200 results; it keeps the old cookies and the empty result.
				if (response.StatusCode != HttpStatusCode.OK)
				{
					errorMessage = "HTTP Request not accepted. HTTP status code: " + response.StatusCode.ToString() +
					               " (" + response.StatusDescription + ")";
				}
				else
				{
					cookieCollection = new CookieCollection();
					cookieCollection.Add(response.Cookies);

					using (Stream dataStream = response.GetResponseStream())
					{
						// A reply charset decides the decoding and becomes the new shared
						// encoding; an unknown charset name makes GetEncoding throw, which the
						// catch turns into errorMessage.
						if (!string.IsNullOrEmpty((response.CharacterSet)))
						{
							using (
								StreamReader reader = new StreamReader(dataStream, Encoding.GetEncoding(response.CharacterSet))
							)
							{
								responseStr = reader.ReadToEnd();
								Logger.LogDebug(1007, "Exact response: " + responseStr);
								OzFormMain.Encoding = Encoding.GetEncoding(response.CharacterSet);
							}
						}
						else
						{
							// Without a charset the current shared encoding decodes the reply,
							// then a fixed character sequence is removed wherever it appears and
							// the text is trimmed; the charset branch does neither.
							using (StreamReader reader = new StreamReader(dataStream, OzFormMain.Encoding))
							{
								responseStr = reader.ReadToEnd();
								responseStr = responseStr.Replace("ï»¿", "");
								responseStr = responseStr.Trim();
								Logger.LogDebug(1007, "Exact response: " + responseStr);

							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				errorMessage = exception.Message;
				// An error status arrives with its response, which holds the connection too.
				if (exception is WebException webException && webException.Response != null)
					webException.Response.Close();
			}
			finally
			{
				if (response != null)
					response.Close();
			}
			return responseStr;
		}

		/// <summary>
		/// Requests the editor_login view, sending this client's version and the shared encoding's
		/// code page with an empty body; the result and resp come straight from
		/// DownloadEditorContent.
		/// </summary>
		public bool GetEditorVersion(String siteurl, out String resp)
		{
			if (!DownloadEditorContent(siteurl + "index.php?ow_e=1&ow_page_number=-2&ow_view_mode=editor_login&ozclient_ver=" + Program.ceo.Version + "&ozclient_enc=" + OzFormMain.Encoding.CodePage.ToString() + "&body=", out resp))
			{
				
				return false;
			}
			
			return true;
		}

		public static String PostMessage(String url, out String errorMessage, String body = "") {
			String charset;
			return PostMessage(url, out errorMessage, out charset, body);
		}

        /// <summary>
        /// Brackets the post with wait start and stop events; PostMessage2 catches its request
        /// errors, so the stop event still fires for them.
        /// </summary>
        public static String PostMessage(String url, out String errorMessage, out String charset, String body = "")
        {
            Program.ceo.EventDispatcher.onWaitStart();
            String response = PostMessage2(url, out errorMessage, out charset, body);
            Program.ceo.EventDispatcher.onWaitStop();
            return response;
        }

		/// <summary>
		/// Query the server's answer.
		/// </summary>
		/// <param name="url">URL to query.</param>
		/// <returns>True if the content was downloaded.</returns>
		/// <requirement name="SCRSTD-AZ8QQJ">Easy content modification (machine readable content downloading)</requirement>
		protected virtual bool DownloadEditorContent(String url, out String resp) {
			String charset;
			return DownloadEditorContent(url, out resp, out charset);
		}


		/// <summary>
		/// Succeeds only when the post raises no error, the trimmed reply isn't the
		/// permission-denied text, and the reply ends with the download-done marker, which is
		/// stripped before resp is returned.
		/// </summary>
		protected virtual bool DownloadEditorContent(String url, out String resp, out String charset) {
			Program.ceo.FormMain.SetStatusBar(url);

			// Everything after the first 'body=' is taken as raw text and URL-encoded with the
			// shared encoding, so callers put the body last and unencoded. Example: '...&body=a
			// b&c' becomes '...&body=a+b%26c'. The debug log gets the URL before this step.
			int encodedBodyPos = url.IndexOf("body=");
			Program.ceo.FormDebug.AddRequest(url);

			if (encodedBodyPos != -1)
			{
				String preUrl = url.Remove(encodedBodyPos);
                String decodedBody = url.Substring(url.IndexOf("body=") + 5);
                String encodedBody = HttpUtility.UrlEncode(decodedBody, OzFormMain.Encoding);
                url = preUrl + "body=" + encodedBody;
			}
			//Download text from the communication url.
			String errorResp;
			// PostMessage then moves the whole query, encoded body included, into the POST body.
			resp = PostMessage(url, out errorResp, out charset);
			if (!String.IsNullOrEmpty(errorResp))
			{
				Program.ceo.FormDebug.AddErrorResponse(errorResp);
				return false;
			}
			if (resp.Trim().Equals("- Ozeki Permission Denied -"))
			{
				Program.ceo.FormDebug.AddErrorResponseAndMessage ("This page is not open for editing." , "");
				return false;
			}
			
			String closeStringDownload = "- Ozeki Download Done -";
			if (resp.Trim().EndsWith(closeStringDownload))
			{
				// Replace removes every occurrence of the marker, not only the trailing one.
				resp = resp.Replace(closeStringDownload, "");
				resp = resp.Trim();
				
				Program.ceo.FormDebug.AddResponse(resp);
				
				return true;
			}
			else
			{
				Program.ceo.FormDebug.AddErrorResponseAndMessage("Could not find download close signal. The communication with the server had errors!", "");
				Program.ceo.FormDebug.AddErrorResponse(resp);
				return false;
			}
		}

		/// <summary>
		/// Posts form fields and files as multipart/form-data with the shared cookies but without
		/// createRequest's proxy, timeouts and user agent. The body is built in memory first so
		/// ContentLength is known before the request stream opens.
		/// </summary>
		protected bool UploadFilesToRemoteUrl(String url, String[] files, NameValueCollection nvc, out String response) {
			try {
				Uri uri = new Uri(url);
				// Tick count in hex, so the boundary varies between calls.
				String boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
				var request = (HttpWebRequest) WebRequest.Create(uri.AbsoluteUri);
				request.ContentType = "multipart/form-data; boundary=" + boundary;
				request.Method = "POST";
				request.KeepAlive = true;
				request.Credentials = CredentialCache.DefaultCredentials;
				request.ServicePoint.Expect100Continue = false;
				request.Headers.Add("Ozeki-Plugins", "ozLineNumber");
				request.CookieContainer = new CookieContainer();
				request.CookieContainer.Add(cookieCollection);
				using (Stream requestStream = new MemoryStream()) {
					byte[] newlineArray = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
					String formdataTemplate = "\r\n--" + boundary +
					                          "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";
					// Each field is written as CRLF, a boundary line, a Content-Disposition
					// header, a blank line and its UTF-8 value; a null nvc writes none.
					if (nvc != null) {
						foreach (String key in nvc.Keys) {
							String formitem = string.Format(formdataTemplate, key, nvc[key]);
							byte[] formitembytes = Encoding.UTF8.GetBytes(formitem);
							requestStream.Write(formitembytes, 0, formitembytes.Length);
						}
					}
					requestStream.Write(newlineArray, 0, newlineArray.Length);
					try {
						// Each file becomes a part named Image1 whose filename is the path as
						// passed, copied in 1024-byte chunks and followed by another boundary
						// line.
						foreach (String file in files) {
							String headerTemplate =
								"Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n";
							String header = string.Format(headerTemplate, "Image1", file);
							byte[] headerbytes = Encoding.ASCII.GetBytes(header);
							requestStream.Write(headerbytes, 0, headerbytes.Length);
							using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read)) {
								var buffer = new byte[1024];
								int readSize = 0;
								while ((readSize = fileStream.Read(buffer, 0, buffer.Length)) != 0) {
									requestStream.Write(buffer, 0, readSize);
								}
								requestStream.Write(newlineArray, 0, newlineArray.Length);
							}
						}
					} catch (Exception exception) {
						MessageBox.Show(exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error,
						                MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
						response = "";
						return false;
					}
					// ContentLength must be set before GetRequestStream, here from the buffered
					// size.
					request.ContentLength = requestStream.Length;
					using (Stream s = request.GetRequestStream()) {
						requestStream.Position = 0;
						var temp = new byte[requestStream.Length];
						requestStream.Read(temp, 0, temp.Length);
						requestStream.Close();
						s.Write(temp, 0, temp.Length);
					}
				}
				// Errors from sending or from the response aren't caught in this method and reach
				// the caller.
				using (WebResponse webResponse = request.GetResponse()) {
					using (Stream stream2 = webResponse.GetResponseStream()) {
						// Read with StreamReader's default UTF-8, not the shared encoding.
						using (var reader2 = new StreamReader(stream2)) {
							response = reader2.ReadToEnd();
							webResponse.Close();
							String closeString = "- Ozeki Download Done -";
							if (response.Trim().EndsWith(closeString)) {
								// Remove cuts from the last marker to the end; unlike
								// DownloadEditorContent, the rest isn't trimmed.
								response = response.Remove(response.LastIndexOf(closeString));
								Program.ceo.FormDebug.AddResponse(response);
								return true;
							}
							Program.ceo.FormDebug.AddErrorResponse(response);
							return false;
						}
					}
				}
			} finally {
			}
		}

		#endregion
	}
}
