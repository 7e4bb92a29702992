/*
 * Lists the current node's attachments from the server in a grid and lets the user refresh,
 * upload, create, delete, rename, download, open or edit them, and insert a link to one into the
 * main editor. GetAttachments asks Program.ceo.Transport for an AttachmentsInfo, and FillData
 * rebuilds the grid from it and stores it in Program.ceo.CurrentAttachmentsInfo. The selection
 * handler keeps CurrentRowIndex, CurrentRowText and CurrentCanEditor, which the delete, rename,
 * click and double-click handlers all read. Uploads run one file at a time: each completion event
 * starts the next file from the shared uploadFiles enumerator, and a modal wait dialog stays open
 * until the last one finishes. Closing the form only hides it, so the same instance and its fields
 * are reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WebofficeNet.MessageWindows;
using WebofficeNet.UserControls;

namespace WebofficeNet.MesageWindows
{
    public partial class OzFormAttachments : Form
    {
        /// <summary>
        /// Raised only after the server has confirmed a rename, with the old and the new file name.
        /// </summary>
        public event EventHandler<FileRenamedArgs> OnRenamed;
        /// <summary>
        /// Checks for subscribers first, so raising the event with no handlers attached does
        /// nothing instead of throwing.
        /// </summary>
        private void CallonRenamed(string original, string newName)
        {
            if (OnRenamed != null)
                OnRenamed(this, new FileRenamedArgs(original, newName));
        }
        /// <summary>
        /// Compared with the exact output of Path.GetExtension, so each entry keeps its leading dot
        /// and must match in case.
        /// </summary>
        string[] EditableFileFormats = new[] { ".txt", ".css", ".php", ".jscript", ".js", ".java", ".cs" };
        public OzFormAttachments()
        {
            InitializeComponent();
            // KeyPreview lets the form see Escape before the focused grid or toolbar does.
            this.KeyPreview = true;
            this.KeyDown += new KeyEventHandler(FormAttachments_KeyDown);
            this.Load += new System.EventHandler(this.FormAttachments_Load);
            this.Closed += new System.EventHandler(this.FormAttachments_Closed);
            // Built once here and shown from CellMouseClick on a right click; its one Rename item
            // runs ContextItem_Click.
            contextMenu = new ContextMenu();
            MenuItem itemRename = new MenuItem("Rename");
            itemRename.Click += new EventHandler(ContextItem_Click);
            contextMenu.MenuItems.Add(itemRename);
        }
        private void FormAttachments_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Close goes through OnFormClosing, which cancels it, so Escape only hides the
                // window.
                this.Close();
            }
        }
        private void FormAttachments_Load(object sender, EventArgs e)
        {
        }
        private void FormAttachments_Closed(object sender, EventArgs e)
        {
        }

        private void TSB_Attachments_Click(object sender, EventArgs e)
        {
            GetAttachments();
        }
        public void GetAttachments()
        {
            // Posted to the UI thread's message queue, so the fetch runs after the current handler
            // returns; when the transport returns false the grid is left unchanged.
            this.BeginInvoke(new Action(() =>
                {
                    AttachmentsInfo files;
                    if (Program.ceo.Transport.GetAttachmentFiles(Program.ceo.Editor.SiteURL, Program.ceo.Editor.currentNodeId, out files))
                    {
                        FillData(files);
                    }
                }));
        }
        private void TSB_Upload_Click(object sender, EventArgs e)
        {
            // A new wait dialog is made for each upload; it is shown modally after the upload
            // starts and is closed by the completion handler after the last file.
            pleaseWait = new FormPleaseWait();
            OpenFileDialog ofd = null;
            DialogResult result = DialogResult.No;
            try
            {
                ofd = new OpenFileDialog();
                ofd.AutoUpgradeEnabled = false;
                ofd.Multiselect = true;
                // Any exception from the dialog is swallowed, and result stays No, so nothing is
                // uploaded.
                result = ofd.ShowDialog();
            }
            catch { }
            if (result == DialogResult.OK)
            {
                // The enumerator is shared with the completion handler; the first MoveNext
                // positions it on the first chosen path.
                uploadFiles = ofd.FileNames.GetEnumerator();
                uploadFiles.MoveNext();
                // Subscribed before the upload starts, so a quick completion cannot be missed.
                Program.ceo.Transport.ComplitedUploadFileThread += new EventHandler<AttachmentsInfo>(Transport_CompletedUploadFileThread);
                Program.ceo.Transport.UploadFileThread(uploadFiles.Current.ToString());
                pleaseWait.ShowDialog();
            }
        }


        /// <summary>
        /// Queue of paths still to upload, positioned on the file currently being sent.
        /// </summary>
        private System.Collections.IEnumerator uploadFiles;

        private FormPleaseWait pleaseWait;

        /// <summary>
        /// Unsubscribes first and re-subscribes only when another file remains, so each upload
        /// causes exactly one call. With files A, B and C: the click starts A; A's completion moves
        /// to B, starts it and refreshes the grid; B's completion does the same for C; C's
        /// completion finds no next file, refreshes the grid and closes the wait dialog. UI work is
        /// posted with BeginInvoke.
        /// </summary>
        private void Transport_CompletedUploadFileThread(object sender, AttachmentsInfo e)
        {
            Program.ceo.Transport.ComplitedUploadFileThread -= new EventHandler<AttachmentsInfo>(Transport_CompletedUploadFileThread);
            if (uploadFiles == null) return;
            if (uploadFiles.MoveNext())
            {
                Program.ceo.Transport.ComplitedUploadFileThread += new EventHandler<AttachmentsInfo>(Transport_CompletedUploadFileThread);
                Program.ceo.Transport.UploadFileThread(uploadFiles.Current.ToString());
                this.BeginInvoke(new Action(() =>
                {
                    FillData(e);
                    TSB_Delet.Enabled = true;
                }));
            }
            else
            {
                this.BeginInvoke(new Action(() =>
                {
                    FillData(e);
                    TSB_Delet.Enabled = true;
                    pleaseWait.Close();
                }));
            }
            // Removes the empty temporary file made by Tsb_Newfile once its upload is done; the
            // flag is reset so later uploads of the user's own files delete nothing.
            if (newfile)
            {
                newfile = false;
                File.Delete(newFilePath);
            }
        }
        /// <summary>
        /// A null argument leaves the form unchanged. Otherwise the grid is rebuilt row by row in
        /// the order of Files, which TSB_Delet_Click relies on to map a row index back into that
        /// list. Column 1 gets image 2 for an editable file when the server is newer than v3_1 and
        /// image 3 otherwise, matching what CellMouseClick does for that column; column 2 always
        /// gets image 1.
        /// </summary>
        private void FillData(AttachmentsInfo attachmentsInfo)
        {
            if (attachmentsInfo != null)
            {
                Program.ceo.CurrentAttachmentsInfo = attachmentsInfo;
                Lb_BaseUrl.Text = attachmentsInfo.BaseDir;
                Dgv_AttachmentFiles.Rows.Clear();
                if (attachmentsInfo.Files.Count > 0)
                {
                    lb_NotAttachments.Visible = false;
                    TSB_Delet.Enabled = true;
                }
                else
                {
                    lb_NotAttachments.Visible = true;
                    TSB_Delet.Enabled = false;
                }
                foreach (string filename in attachmentsInfo.Files)
                {
                    string extension;
                    // An exception from GetExtension leaves an empty extension, so the file is
                    // treated as not editable.
                    try { extension = Path.GetExtension(filename); }
                    catch { extension = ""; }
                    if (EditableFileFormats.Contains(extension))
                    {
                        if (Program.ceo.ServerVersion > ServerVersion.v3_1)
                        {
                            Dgv_AttachmentFiles.Rows.Add(filename, imageList1.Images[2], imageList1.Images[1]);
                        }
                        else
                        {
                            Dgv_AttachmentFiles.Rows.Add(filename, imageList1.Images[3], imageList1.Images[1]);
                        }
                    }
                    else
                        Dgv_AttachmentFiles.Rows.Add(filename, imageList1.Images[3], imageList1.Images[1]);
                }
                // Mono raises no SelectionChanged for the row that the refill selects.
                if (Dgv_AttachmentFiles.Rows.Count > 0)
                    Dgv_AttachmentFiles_SelectionChanged(this, EventArgs.Empty);
            }
        }
        private void TSB_Delet_Click(object sender, EventArgs e)
        {
            // The server delete comes first; the shared list and the grid change only when it
            // succeeds, using the index and name from the last selection change.
            if (Program.ceo.Transport.DeleteAttachmentFile(Program.ceo.Editor.SiteURL, Program.ceo.Editor.currentNodeId, CurrentRowText))
            {
                Program.ceo.CurrentAttachmentsInfo.Files.RemoveAt(CurrentRowIndex);
                // For the only remaining row the selection handler is detached during removal, and
                // the empty-grid state is then set by the block below.
                if (Dgv_AttachmentFiles.Rows.Count == 1)
                {
                    Dgv_AttachmentFiles.SelectionChanged -= new System.EventHandler(Dgv_AttachmentFiles_SelectionChanged);
                    Dgv_AttachmentFiles.Rows.RemoveAt(CurrentRowIndex);
                    Dgv_AttachmentFiles.SelectionChanged += new System.EventHandler(Dgv_AttachmentFiles_SelectionChanged);
                }
                else
                {
                    Dgv_AttachmentFiles.Rows.RemoveAt(CurrentRowIndex);
                    // Mono raises SelectionChanged while the removed row is still counted.
                    Dgv_AttachmentFiles_SelectionChanged(this, EventArgs.Empty);
                }
            }
            // Runs whether or not the delete succeeded, keeping the delete button and the
            // empty-list label in step with the row count.
            if (Dgv_AttachmentFiles.Rows.Count == 0)
            {
                TSB_Delet.Enabled = false;
                lb_NotAttachments.Visible = true;
            }
            else
                lb_NotAttachments.Visible = false;
        }
        /// <summary>
        /// Builds a relative link whose text is the file name. For node 12 and "a.txt" it inserts
        /// &lt;a href="attachments/12/a.txt" target="_blank"&gt;a.txt&lt;/a&gt;.
        /// </summary>
        public void InsertLink(string Name)
        {
            string format = "<a href=\"attachments/{0}/{1}\" target=\"_blank\">{1}</a>";
            string link = String.Format(format, Program.ceo.Editor.currentNodeId, Name);
            Program.ceo.FormMain.Editor.InsertText(link, "");
        }

        /// <summary>
        /// Every close, from Escape or the close box, is cancelled and the form hidden, so its
        /// state survives for the next show.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }
        /// <summary>
        /// A left click acts on the column of the current cell: column 1 edits or opens the file,
        /// column 2 saves a copy, column 0 does nothing here. The URL gets a slash added when
        /// SiteURL lacks one, so "site" with node 5 and "x.css" gives "site/attachments/5/x.css".
        /// </summary>
        private void Dgv_AttachmentFiles_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int column = Dgv_AttachmentFiles.CurrentCell.ColumnIndex;
                int row = Dgv_AttachmentFiles.CurrentCell.RowIndex;
                string urlFullPath = Program.ceo.Editor.SiteURL;
                if (!urlFullPath.EndsWith("/"))
                    urlFullPath += "/";
                urlFullPath = urlFullPath + "attachments/" + Program.ceo.Editor.currentNodeId.ToString() + "/" + CurrentRowText;
                switch (column)
                {
                    case 1:
                        // Only an editable extension on a server newer than v3_1 opens the
                        // built-in editor; everything else is downloaded and opened by the shell.
                        if (CurrentCanEditor && Program.ceo.ServerVersion > ServerVersion.v3_1)
                        {
                            EditorFile(urlFullPath);
                        }
                        else
                        {
                            OpenExtenal(urlFullPath);
                        }
                        break;
                    case 2:
                        SaveFileDialog sfd = null;
                        DialogResult result = DialogResult.No;
                        try
                        {
                            sfd = new SaveFileDialog();
                            sfd.AutoUpgradeEnabled = false;
                            sfd.FileName = CurrentRowText;
                            result = sfd.ShowDialog();
                        }
                        catch { }
                        // The null check covers a failure in the SaveFileDialog constructor, whose
                        // exception was swallowed.
                        if (sfd != null)
                        {
                            if (result == DialogResult.OK)
                            {
                                // SaveFile closes the stream that OpenFile opened here.
                                SaveFile(urlFullPath, sfd.OpenFile());
                            }
                        }
                        break;
                }
            }
            else
            {
                if (e.Button == MouseButtons.Right)
                {
                    int currentRowIndex = Dgv_AttachmentFiles.HitTest(e.X, e.Y).RowIndex;
                    if (currentRowIndex >= 0)
                    {
                        contextMenu.Show(Dgv_AttachmentFiles, new Point(e.X, e.Y));
                    }
                }
            }
        }

        private ContextMenu contextMenu = null;

        RenameDialog renameDialog = null;
        /// <summary>
        /// Renames the selected file on the server; on cancel or failure nothing changes. On
        /// success OnRenamed gets the old name, still held in CurrentRowText, and the list is then
        /// re-read.
        /// </summary>
        void ContextItem_Click(object sender, EventArgs e)
        {
            string url = Program.ceo.Editor.SiteURL;
            renameDialog = new RenameDialog(CurrentRowText);
            if (System.Windows.Forms.DialogResult.OK == renameDialog.ShowDialog())
            {
                string newName = renameDialog.NewName;
                bool renamed = Program.ceo.Transport.RenameAttachmentFile(url, Program.ceo.Editor.currentNodeId, CurrentRowText, newName);
                if (!renamed)
                {
                    return;
                }
                CallonRenamed(CurrentRowText, newName);
                GetAttachments();
            }
        }
        /// <summary>
        /// Downloads with an empty post body; on error nothing happens, otherwise the data goes to
        /// a temporary file that Process.Start opens with its associated application.
        /// </summary>
        private void OpenExtenal(string urlPath)
        {
            string errorMessage;
            string data = WebofficeNet.OzWebofficeTransport.PostMessage(urlPath, out errorMessage, "");
            if (string.IsNullOrEmpty(errorMessage))
            {
                string filename = CreateTempFile(CurrentRowText, data);
                System.Diagnostics.Process.Start(filename);
            }
        }
        /// <summary>
        /// Only the name part of fileName is kept, so "../x.txt" becomes "x.txt" in the temp
        /// folder. The full path must still start with the temp root plus one separator, or
        /// ArgumentException is thrown. An existing file of that name is replaced, and the text is
        /// written in OzFormMain.Encoding.
        /// </summary>
        private string CreateTempFile(string fileName, string fileData)
        {
            string folder = Path.GetTempPath();
            string fname = Path.Combine(folder, Path.GetFileName(fileName));
            string root = Path.GetFullPath(folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!Path.GetFullPath(fname).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid file name.", "fileName");
            if (File.Exists(fname))
                File.Delete(fname);
            using (FileStream fs = File.Create(fname))
            {
                byte[] dataTorecord = OzFormMain.Encoding.GetBytes(fileData);
                fs.Write(dataTorecord, 0, dataTorecord.Length);
            }
            return fname;
        }

        /// <summary>
        /// Set from the selected row's extension by the selection handler.
        /// </summary>
        private bool CurrentCanEditor;
        /// <summary>
        /// On a download error no editor opens. Site, node and name are copied onto the editor, so
        /// its closed handler uploads to where the file came from even if the selection or node
        /// changes meanwhile. The editor is modeless.
        /// </summary>
        private void EditorFile(string url)
        {
            string errorMessage;
            string data = WebofficeNet.OzWebofficeTransport.PostMessage(url, out errorMessage, "");
            if (!string.IsNullOrEmpty(errorMessage))
                return;

            string FullPath = Program.ceo.Editor.SiteURL + "/attachments/" + Program.ceo.Editor.currentNodeId.ToString() + "/" + CurrentRowText;
            fromChildEditor = new FromChildEditor(CurrentRowText, FullPath, data);
            fromChildEditor.SITEURL = Program.ceo.Editor.SiteURL;
            fromChildEditor.CURRENTNODEID = Program.ceo.Editor.currentNodeId;
            fromChildEditor.CURRENTROWTEXT = CurrentRowText;
            fromChildEditor.Closed += new EventHandler(fromChildEditor_Closed);
            fromChildEditor.Show();
        }

        /// <summary>
        /// Holds the most recent editor only; the closed handler uses its sender, so several
        /// editors may be open at once.
        /// </summary>
        private FromChildEditor fromChildEditor;


        /// <summary>
        /// Only DialogResult.Yes saves: the edited text goes to a temp file of the same name, which
        /// is uploaded synchronously. Success leaves the grid as it is; failure logs the temp path
        /// so the edit can be recovered.
        /// </summary>
        private void fromChildEditor_Closed(object sender, EventArgs e)
        {
            FromChildEditor childEditor = (FromChildEditor)sender;
            if (childEditor.DialogResult == System.Windows.Forms.DialogResult.Yes)
            {
                string file = CreateTempFile(childEditor.CURRENTROWTEXT, childEditor.EditorText);
                AttachmentsInfo files;

                if (Program.ceo.Transport.UploadFile(childEditor.SITEURL, childEditor.CURRENTNODEID, file, out files))
                {
                }
                else
                    Program.ceo.FormDebug.AddErrorResponseAndMessage("Could not upload " + childEditor.CURRENTROWTEXT + ". The edited text is kept in:", file);
            }
        }

        /// <summary>
        /// Writes the downloaded text in OzFormMain.Encoding only when there is no error, but
        /// closes the stream in both cases.
        /// </summary>
        private void SaveFile(string url, Stream fileStream)
        {
            string errorMessage;
            string data = WebofficeNet.OzWebofficeTransport.PostMessage(url, out errorMessage, "");
            if (string.IsNullOrEmpty(errorMessage))
            {
                byte[] dataTorecord = OzFormMain.Encoding.GetBytes(data);
                fileStream.Write(dataTorecord, 0, dataTorecord.Length);
            }
            fileStream.Close();
        }
        private int CurrentRowIndex;
        private string CurrentRowText;
        /// <summary>
        /// CurrentRowIndex is -1 when there is no current cell; the row name and editability are
        /// then left at their previous values.
        /// </summary>
        private void Dgv_AttachmentFiles_SelectionChanged(object sender, EventArgs e)
        {
            if (Dgv_AttachmentFiles.CurrentCell != null)
            {
                CurrentRowIndex = Dgv_AttachmentFiles.CurrentCell.RowIndex;
            }
            else
            {
                CurrentRowIndex = -1;
            }
            TSB_Delet.Enabled = (CurrentRowIndex != -1);
            if (CurrentRowIndex != -1)
            {
                CurrentRowText = (string)Dgv_AttachmentFiles.Rows[CurrentRowIndex].Cells[0].Value;
                CurrentCanEditor = EditableFileFormats.Contains(Path.GetExtension(CurrentRowText));
            }
        }

        /// <summary>
        /// A double click on the name column inserts a link to the selected file into the main
        /// editor.
        /// </summary>
        private void Dgv_AttachmentFiles_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (Dgv_AttachmentFiles.CurrentCell.ColumnIndex == 0)
            {
                InsertLink(CurrentRowText);
            }
        }

        /// <summary>
        /// The list is re-read from the server each time the form is activated.
        /// </summary>
        private void FormAttachments_Activated(object sender, EventArgs e)
        {
            GetAttachments();
        }

        private void FormAttachments_Load_1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Creates an empty temp file with the typed name and sends it through the same chained
        /// upload path as a one-item queue; newfile makes the completion handler delete it
        /// afterwards.
        /// </summary>
        private void Tsb_Newfile_Click(object sender, EventArgs e)
        {
            var newFileDialog = new FormNewFile();
            if (newFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                this.newFilePath = Path.Combine(Path.GetTempPath(), newFileDialog.textBox1.Text);
                // The using block only creates the file and releases its handle before the upload
                // reads it.
                using (var file = File.Create(this.newFilePath))
                {

                }
                newfile = true;
                uploadFiles = new[] { this.newFilePath }.GetEnumerator();
                uploadFiles.MoveNext();
                Program.ceo.Transport.ComplitedUploadFileThread += new EventHandler<AttachmentsInfo>(Transport_CompletedUploadFileThread);
                Program.ceo.Transport.UploadFileThread(this.newFilePath);
                pleaseWait = new FormPleaseWait();
                pleaseWait.ShowDialog();
            }
        }
        /// <summary>
        /// Temp path of the file made by Tsb_Newfile, deleted when newfile is set.
        /// </summary>
        private string newFilePath;
        private bool newfile;
    }
}
