/*
 * Builds a fixed-size dialog centred on its parent with two spinners for a table's rows and
 * columns, each limited to 1 to 100 and starting at 2, and turns each chosen count into actX and
 * actY by subtracting one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebofficeNet.UserControls
{
    /// <summary>
    /// Asks the size of a table; actX and actY are the zero-based last column and row.
    /// </summary>
    public class InsertTableDialog : Form
    {
        /// <summary>
        /// Public so a caller can preset or read the count; the minimum of 1 keeps actY at 0 or
        /// more, and the maximum of 100 caps it at 99.
        /// </summary>
        public NumericUpDown Rows = new NumericUpDown { Minimum = 1, Maximum = 100, Value = 2 };
        public NumericUpDown Columns = new NumericUpDown { Minimum = 1, Maximum = 100, Value = 2 };

        public InsertTableDialog()
        {
            Text = "Insert table";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(250, 120);
            Controls.Add(new Label { Text = "Rows:", Location = new Point(10, 12), AutoSize = true });
            Controls.Add(new Label { Text = "Columns:", Location = new Point(10, 44), AutoSize = true });
            Rows.Location = new Point(100, 10);
            Columns.Location = new Point(100, 42);
            Controls.AddRange(new Control[] { Rows, Columns });
            WebofficeNet.MessageWindows.FormNewFile.AddButtons(this, "OK", 82);
        }

        public int actX
        {
            // The decimal spinner value is cast to int before one is subtracted, so the default of
            // 2 columns gives 1.
            get { return (int)Columns.Value - 1; }
        }

        public int actY
        {
            get { return (int)Rows.Value - 1; }
        }
    }
}
