namespace WebofficeNet.MesageWindows
{
    partial class OzFormAttachments
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OzFormAttachments));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.TSB_Attachments = new System.Windows.Forms.ToolStripButton();
            this.TSB_Upload = new System.Windows.Forms.ToolStripButton();
            this.Tsb_Newfile = new System.Windows.Forms.ToolStripButton();
            this.TSB_Delet = new System.Windows.Forms.ToolStripButton();
            this.Lb_BaseUrl = new System.Windows.Forms.Label();
            this.Dgv_AttachmentFiles = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewImageColumn();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.lb_NotAttachments = new System.Windows.Forms.Label();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Dgv_AttachmentFiles)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSB_Attachments,
            this.TSB_Upload,
            this.Tsb_Newfile,
            this.TSB_Delet});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(622, 38);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // TSB_Attachments
            // 
            this.TSB_Attachments.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.TSB_Attachments.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSB_Attachments.Name = "TSB_Attachments";
            this.TSB_Attachments.Size = new System.Drawing.Size(101, 33);
            this.TSB_Attachments.Text = "Refresh list";
            this.TSB_Attachments.Click += new System.EventHandler(this.TSB_Attachments_Click);
            // 
            // TSB_Upload
            // 
            this.TSB_Upload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.TSB_Upload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSB_Upload.Name = "TSB_Upload";
            this.TSB_Upload.Size = new System.Drawing.Size(74, 33);
            this.TSB_Upload.Text = "Upload";
            this.TSB_Upload.Click += new System.EventHandler(this.TSB_Upload_Click);
            // 
            // Tsb_Newfile
            // 
            this.Tsb_Newfile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.Tsb_Newfile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.Tsb_Newfile.Name = "Tsb_Newfile";
            this.Tsb_Newfile.Size = new System.Drawing.Size(113, 33);
            this.Tsb_Newfile.Text = "New text file";
            this.Tsb_Newfile.Click += new System.EventHandler(this.Tsb_Newfile_Click);
            // 
            // TSB_Delet
            // 
            this.TSB_Delet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.TSB_Delet.Enabled = false;
            this.TSB_Delet.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.TSB_Delet.Name = "TSB_Delet";
            this.TSB_Delet.Size = new System.Drawing.Size(66, 33);
            this.TSB_Delet.Text = "Delete";
            this.TSB_Delet.Click += new System.EventHandler(this.TSB_Delet_Click);
            // 
            // Lb_BaseUrl
            // 
            this.Lb_BaseUrl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Lb_BaseUrl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.Lb_BaseUrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Lb_BaseUrl.Location = new System.Drawing.Point(0, 740);
            this.Lb_BaseUrl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Lb_BaseUrl.MinimumSize = new System.Drawing.Size(0, 28);
            this.Lb_BaseUrl.Name = "Lb_BaseUrl";
            this.Lb_BaseUrl.Size = new System.Drawing.Size(622, 31);
            this.Lb_BaseUrl.TabIndex = 2;
            this.Lb_BaseUrl.Text = "label1";
            // 
            // Dgv_AttachmentFiles
            // 
            this.Dgv_AttachmentFiles.AllowUserToAddRows = false;
            this.Dgv_AttachmentFiles.AllowUserToDeleteRows = false;
            this.Dgv_AttachmentFiles.AllowUserToResizeColumns = false;
            this.Dgv_AttachmentFiles.AllowUserToResizeRows = false;
            this.Dgv_AttachmentFiles.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.Dgv_AttachmentFiles.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Dgv_AttachmentFiles.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.RaisedHorizontal;
            this.Dgv_AttachmentFiles.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.Dgv_AttachmentFiles.ColumnHeadersHeight = 50;
            this.Dgv_AttachmentFiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.Dgv_AttachmentFiles.ColumnHeadersVisible = false;
            this.Dgv_AttachmentFiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(2);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.Dgv_AttachmentFiles.DefaultCellStyle = dataGridViewCellStyle1;
            this.Dgv_AttachmentFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Dgv_AttachmentFiles.Location = new System.Drawing.Point(0, 38);
            this.Dgv_AttachmentFiles.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Dgv_AttachmentFiles.MultiSelect = false;
            this.Dgv_AttachmentFiles.Name = "Dgv_AttachmentFiles";
            this.Dgv_AttachmentFiles.ReadOnly = true;
            this.Dgv_AttachmentFiles.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.Dgv_AttachmentFiles.RowHeadersVisible = false;
            this.Dgv_AttachmentFiles.RowHeadersWidth = 5;
            this.Dgv_AttachmentFiles.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.Dgv_AttachmentFiles.RowTemplate.Height = 36;
            this.Dgv_AttachmentFiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.Dgv_AttachmentFiles.Size = new System.Drawing.Size(622, 702);
            this.Dgv_AttachmentFiles.TabIndex = 3;
            this.Dgv_AttachmentFiles.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Dgv_AttachmentFiles_CellDoubleClick);
            this.Dgv_AttachmentFiles.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.Dgv_AttachmentFiles_CellMouseClick);
            this.Dgv_AttachmentFiles.SelectionChanged += new System.EventHandler(this.Dgv_AttachmentFiles_SelectionChanged);
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Column1.FillWeight = 200F;
            this.Column1.HeaderText = "Column1";
            this.Column1.MinimumWidth = 150;
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Column2.HeaderText = "Column2";
            this.Column2.MinimumWidth = 8;
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Width = 8;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Column3.HeaderText = "Column3";
            this.Column3.MinimumWidth = 8;
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Width = 8;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Empty.png");
            this.imageList1.Images.SetKeyName(1, "download.png");
            this.imageList1.Images.SetKeyName(2, "desktop.png");
            this.imageList1.Images.SetKeyName(3, "gnome_bookmark_new.png");
            // 
            // lb_NotAttachments
            // 
            this.lb_NotAttachments.Dock = System.Windows.Forms.DockStyle.Top;
            this.lb_NotAttachments.Location = new System.Drawing.Point(0, 38);
            this.lb_NotAttachments.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb_NotAttachments.Name = "lb_NotAttachments";
            this.lb_NotAttachments.Size = new System.Drawing.Size(622, 37);
            this.lb_NotAttachments.TabIndex = 4;
            this.lb_NotAttachments.Text = "There are no attachments.";
            this.lb_NotAttachments.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // OzFormAttachments
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(622, 771);
            this.Controls.Add(this.lb_NotAttachments);
            this.Controls.Add(this.Dgv_AttachmentFiles);
            this.Controls.Add(this.Lb_BaseUrl);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OzFormAttachments";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Attachments";
            this.Activated += new System.EventHandler(this.FormAttachments_Activated);
            this.Load += new System.EventHandler(this.FormAttachments_Load_1);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Dgv_AttachmentFiles)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton TSB_Attachments;
        private System.Windows.Forms.ToolStripButton TSB_Upload;
        private System.Windows.Forms.ToolStripButton TSB_Delet;
        private System.Windows.Forms.Label Lb_BaseUrl;
        private System.Windows.Forms.DataGridView Dgv_AttachmentFiles;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewImageColumn Column2;
        private System.Windows.Forms.DataGridViewImageColumn Column3;
        private System.Windows.Forms.Label lb_NotAttachments;
        private System.Windows.Forms.ToolStripButton Tsb_Newfile;
    }
}
