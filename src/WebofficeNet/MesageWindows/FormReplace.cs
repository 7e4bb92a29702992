/*
 * A find-and-replace dialog that hands the search text, replacement text and option boxes to the
 * editor's replace-next or replace-all call. Search and replacement strings go into static lists
 * that every instance shares, so a new dialog refills its drop-downs from them. Loading registers
 * Escape and F3 as hotkeys bound to this window. WndProc turns those hotkeys into closing the
 * dialog or replacing the next match, and FormClosing unregisters them. The constructor does not
 * set syntaxHihglighting, so the caller must assign it before either replace button is used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.TextEditor;
using Hotkeys;

namespace WebofficeNet.MesageWindows
{
    public class FormReplace : Form
    {
        /// <summary>
        /// The editor that both replace handlers act on. It is dereferenced without a null check.
        /// </summary>
        public TextEditorControl syntaxHihglighting;
        private GlobalHotkey CloseHotkey;
        private GlobalHotkey NextHotkey;

        private Button bt_FindAll;
        private ComboBox Cbx_Finds;
        private CheckBox Cb_Regular;
        private GroupBox groupBox2;
        private CheckBox Cb_SelectedTextOnly;
        private CheckBox Cb_SearchFromCaret;
        private CheckBox Cb_WholeWords;
        private CheckBox CB_CaseSensitivity;
        private Label label1;
        private RadioButton Rb_Forward;
        private RadioButton Rb_BackForward;
        private Button Bt_NextReplace;
        private Button Bt_End;
        private GroupBox groupBox1;
        private ComboBox Cbx_replace;
        private Label label2;
        private System.ComponentModel.IContainer components = null;

        public FormReplace()
        {
            InitializeComponent();
            // The history is listed newest first, as Bt_NextReplace_Click adds to it.
            foreach (string item in items)
                Cbx_Finds.Items.Insert(0, item);
            foreach (string item in itemsReplace)
                Cbx_replace.Items.Insert(0, item);
        }
        /// <summary>
        /// Static, so the history outlives each dialog. Entries are appended in the order they are
        /// first used.
        /// </summary>
        private static List<string> items = new List<string>();
        private static List<string> itemsReplace = new List<string>();
        private void Bt_NextReplace_Click(object sender, EventArgs e)
        {

            // Text is recorded only when the drop-down lacks it, so repeated searches add no
            // duplicates. An empty box is recorded once as an empty entry.
            if (!Cbx_Finds.Items.Contains(Cbx_Finds.Text))
            {
                items.Add(Cbx_Finds.Text);
                Cbx_Finds.Items.Insert(0, Cbx_Finds.Text);
            }
            if (!Cbx_replace.Items.Contains(Cbx_replace.Text))
            {
                itemsReplace.Add(Cbx_replace.Text);
                Cbx_replace.Items.Insert(0, Cbx_replace.Text);
            }
            // The search runs forward only when Rb_Forward is checked, so Backward is simply its
            // opposite. ZeroFound is passed in as the callback.
            syntaxHihglighting.SerachAndReplaceTextNext(Cbx_Finds.Text, Cb_WholeWords.Checked, Rb_Forward.Checked, CB_CaseSensitivity.Checked,
              Cb_Regular.Checked, Cb_SelectedTextOnly.Checked, ZeroFound, Cbx_replace.Text);

        }

        /// <summary>
        /// Uses the same history bookkeeping as Replace Next, then hands every match to one
        /// replace-all call.
        /// </summary>
        private void bt_FindAll_Click(object sender, EventArgs e)
        {
            if (!Cbx_Finds.Items.Contains(Cbx_Finds.Text))
            {
                items.Add(Cbx_Finds.Text);
                Cbx_Finds.Items.Insert(0, Cbx_Finds.Text);
            }
            if (!Cbx_replace.Items.Contains(Cbx_replace.Text))
            {
                itemsReplace.Add(Cbx_replace.Text);
                Cbx_replace.Items.Insert(0, Cbx_replace.Text);
            }
            syntaxHihglighting.SerachAndReplaceTextAll(Cbx_Finds.Text, Cb_WholeWords.Checked, Rb_Forward.Checked, CB_CaseSensitivity.Checked,
                    Cb_Regular.Checked, Cb_SelectedTextOnly.Checked, ZeroFound, Cbx_replace.Text);

        }

        private void Bt_End_Click(object sender, EventArgs e)
        {
            // Close, like Escape, raises FormClosing, which releases Escape and F3.
            this.Close();
        }

        private void ZeroFound(object sender, EventArgs e)
        {
            MessageBox.Show("Can not find the Text");
        }

        private void FindForm_Activated(object sender, EventArgs e)
        {
            //当窗体活动时 不透明度还原
            this.Opacity = 1;
            this.TopMost = true;
            // Each activation overwrites the search box with the main form's editor selection,
            // which may not be syntaxHihglighting.
            this.Cbx_Finds.Text = Program.ceo.FormMain.Editor.SelectedText;
        }

        private void FindForm_Deactivate(object sender, EventArgs e)
        {

        }
        // interact with hotkeys
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x0312) // WM_HOTKEY
            {
                // WParam holds the hotkey id, compared here with each hotkey's GetHashCode.
                if (m.WParam.GetHashCode() == CloseHotkey.GetHashCode())
                    this.HandleHotkey();
                // F3 reuses the button handler with null arguments, which it never reads.
                if (m.WParam.GetHashCode() == NextHotkey.GetHashCode())
                    this.Bt_NextReplace_Click( null,null);
            }

            // The base handler runs for every message, hotkeys included.
            base.WndProc(ref m);
        }

        private void HandleHotkey()
        {
            this.Close();
        }

        private void FormReplace_Load(object sender, EventArgs e)
        {
            // Modifier 0 registers the bare key, bound to this form so WM_HOTKEY arrives at its
            // WndProc.
            this.CloseHotkey = new GlobalHotkey(0, Keys.Escape, this);
            this.CloseHotkey.Register();
            this.NextHotkey = new GlobalHotkey(0, Keys.F3, this);
            this.NextHotkey.Register();
            Cbx_Finds.Focus();

        }

        private void FormReplace_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Undoes the registrations from Load.
            this.CloseHotkey.Unregister();
            this.NextHotkey.Unregister();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Forward starts checked, and only the three buttons have click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.bt_FindAll = new Button();
            this.Cbx_Finds = new ComboBox();
            this.Cb_Regular = new CheckBox();
            this.groupBox2 = new GroupBox();
            this.Cb_SelectedTextOnly = new CheckBox();
            this.Cb_SearchFromCaret = new CheckBox();
            this.Cb_WholeWords = new CheckBox();
            this.CB_CaseSensitivity = new CheckBox();
            this.label1 = new Label();
            this.Rb_Forward = new RadioButton();
            this.Rb_BackForward = new RadioButton();
            this.Bt_NextReplace = new Button();
            this.Bt_End = new Button();
            this.groupBox1 = new GroupBox();
            this.Cbx_replace = new ComboBox();
            this.label2 = new Label();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bt_FindAll
            // 
            this.bt_FindAll.Location = new Point(399, 222);
            this.bt_FindAll.Margin = new Padding(4);
            this.bt_FindAll.Name = "bt_FindAll";
            this.bt_FindAll.Size = new Size(136, 34);
            this.bt_FindAll.TabIndex = 9;
            this.bt_FindAll.Text = "Replace all";
            this.bt_FindAll.UseVisualStyleBackColor = true;
            this.bt_FindAll.Click += new EventHandler(this.bt_FindAll_Click);
            // 
            // Cbx_Finds
            // 
            this.Cbx_Finds.FormattingEnabled = true;
            this.Cbx_Finds.Location = new Point(130, 14);
            this.Cbx_Finds.Margin = new Padding(4);
            this.Cbx_Finds.Name = "Cbx_Finds";
            this.Cbx_Finds.Size = new Size(412, 28);
            this.Cbx_Finds.TabIndex = 0;
            // 
            // Cb_Regular
            // 
            this.Cb_Regular.AutoSize = true;
            this.Cb_Regular.Location = new Point(9, 166);
            this.Cb_Regular.Margin = new Padding(4);
            this.Cb_Regular.Name = "Cb_Regular";
            this.Cb_Regular.Size = new Size(171, 24);
            this.Cb_Regular.TabIndex = 6;
            this.Cb_Regular.Text = "Regular expression";
            this.Cb_Regular.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.Cb_Regular);
            this.groupBox2.Controls.Add(this.Cb_SelectedTextOnly);
            this.groupBox2.Controls.Add(this.Cb_SearchFromCaret);
            this.groupBox2.Controls.Add(this.Cb_WholeWords);
            this.groupBox2.Controls.Add(this.CB_CaseSensitivity);
            this.groupBox2.Location = new Point(18, 96);
            this.groupBox2.Margin = new Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new Padding(4);
            this.groupBox2.Size = new Size(201, 216);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Options";
            // 
            // Cb_SelectedTextOnly
            // 
            this.Cb_SelectedTextOnly.AutoSize = true;
            this.Cb_SelectedTextOnly.Location = new Point(9, 132);
            this.Cb_SelectedTextOnly.Margin = new Padding(4);
            this.Cb_SelectedTextOnly.Name = "Cb_SelectedTextOnly";
            this.Cb_SelectedTextOnly.Size = new Size(160, 24);
            this.Cb_SelectedTextOnly.TabIndex = 5;
            this.Cb_SelectedTextOnly.Text = "Selected text only";
            this.Cb_SelectedTextOnly.UseVisualStyleBackColor = true;
            // 
            // Cb_SearchFromCaret
            // 
            this.Cb_SearchFromCaret.AutoSize = true;
            this.Cb_SearchFromCaret.Location = new Point(9, 98);
            this.Cb_SearchFromCaret.Margin = new Padding(4);
            this.Cb_SearchFromCaret.Name = "Cb_SearchFromCaret";
            this.Cb_SearchFromCaret.Size = new Size(162, 24);
            this.Cb_SearchFromCaret.TabIndex = 4;
            this.Cb_SearchFromCaret.Text = "Search from caret";
            this.Cb_SearchFromCaret.UseVisualStyleBackColor = true;
            // 
            // Cb_WholeWords
            // 
            this.Cb_WholeWords.AutoSize = true;
            this.Cb_WholeWords.Location = new Point(9, 63);
            this.Cb_WholeWords.Margin = new Padding(4);
            this.Cb_WholeWords.Name = "Cb_WholeWords";
            this.Cb_WholeWords.Size = new Size(158, 24);
            this.Cb_WholeWords.TabIndex = 3;
            this.Cb_WholeWords.Text = "Whole words only";
            this.Cb_WholeWords.UseVisualStyleBackColor = true;
            // 
            // CB_CaseSensitivity
            // 
            this.CB_CaseSensitivity.AutoSize = true;
            this.CB_CaseSensitivity.Location = new Point(9, 28);
            this.CB_CaseSensitivity.Margin = new Padding(4);
            this.CB_CaseSensitivity.Name = "CB_CaseSensitivity";
            this.CB_CaseSensitivity.Size = new Size(143, 24);
            this.CB_CaseSensitivity.TabIndex = 2;
            this.CB_CaseSensitivity.Text = "Case sensitivity";
            this.CB_CaseSensitivity.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(14, 18);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(87, 20);
            this.label1.TabIndex = 9;
            this.label1.Text = "Search for:";
            // 
            // Rb_Forward
            // 
            this.Rb_Forward.AutoSize = true;
            this.Rb_Forward.Checked = true;
            this.Rb_Forward.Location = new Point(22, 28);
            this.Rb_Forward.Margin = new Padding(4);
            this.Rb_Forward.Name = "Rb_Forward";
            this.Rb_Forward.Size = new Size(92, 24);
            this.Rb_Forward.TabIndex = 7;
            this.Rb_Forward.TabStop = true;
            this.Rb_Forward.Text = "Forward";
            this.Rb_Forward.UseVisualStyleBackColor = true;
            // 
            // Rb_BackForward
            // 
            this.Rb_BackForward.AutoSize = true;
            this.Rb_BackForward.Location = new Point(22, 63);
            this.Rb_BackForward.Margin = new Padding(4);
            this.Rb_BackForward.Name = "Rb_BackForward";
            this.Rb_BackForward.Size = new Size(104, 24);
            this.Rb_BackForward.TabIndex = 7;
            this.Rb_BackForward.Text = "Backward";
            this.Rb_BackForward.UseVisualStyleBackColor = true;
            // 
            // Bt_NextReplace
            // 
            this.Bt_NextReplace.Location = new Point(263, 222);
            this.Bt_NextReplace.Margin = new Padding(4);
            this.Bt_NextReplace.Name = "Bt_NextReplace";
            this.Bt_NextReplace.Size = new Size(128, 34);
            this.Bt_NextReplace.TabIndex = 8;
            this.Bt_NextReplace.Text = "Replace Next";
            this.Bt_NextReplace.UseVisualStyleBackColor = true;
            this.Bt_NextReplace.Click += new EventHandler(this.Bt_NextReplace_Click);
            // 
            // Bt_End
            // 
            this.Bt_End.Location = new Point(424, 278);
            this.Bt_End.Margin = new Padding(4);
            this.Bt_End.Name = "Bt_End";
            this.Bt_End.Size = new Size(112, 34);
            this.Bt_End.TabIndex = 10;
            this.Bt_End.Text = "End";
            this.Bt_End.UseVisualStyleBackColor = true;
            this.Bt_End.Click += new EventHandler(this.Bt_End_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.Rb_BackForward);
            this.groupBox1.Controls.Add(this.Rb_Forward);
            this.groupBox1.Location = new Point(263, 94);
            this.groupBox1.Margin = new Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(4);
            this.groupBox1.Size = new Size(282, 105);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Direction";
            // 
            // Cbx_replace
            // 
            this.Cbx_replace.FormattingEnabled = true;
            this.Cbx_replace.Location = new Point(130, 54);
            this.Cbx_replace.Margin = new Padding(4);
            this.Cbx_replace.Name = "Cbx_replace";
            this.Cbx_replace.Size = new Size(412, 28);
            this.Cbx_replace.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(14, 58);
            this.label2.Margin = new Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(104, 20);
            this.label2.TabIndex = 16;
            this.label2.Text = "Replace with:";
            // 
            // FormReplace
            // 
            this.AutoScaleDimensions = new SizeF(144F, 144F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(552, 326);
            this.Controls.Add(this.Cbx_replace);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.bt_FindAll);
            this.Controls.Add(this.Cbx_Finds);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Bt_NextReplace);
            this.Controls.Add(this.Bt_End);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormReplace";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Replace";
            this.Activated += new EventHandler(this.FindForm_Activated);
            this.Deactivate += new EventHandler(this.FindForm_Deactivate);
            this.FormClosing += new FormClosingEventHandler(this.FormReplace_FormClosing);
            this.Load += new EventHandler(this.FormReplace_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
