/*
 * Base form of the parameter dialogs; it builds its layout on the first AddRow, so a subclass that
 * never calls AddRow gets no OK or Cancel button from here. Rows go into a two-column table above
 * a right-to-left button row. The OK button becomes the AcceptButton, and EnableOkButton reaches
 * it only through that property. SetItems and Preselect fill and select combo boxes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.UI
{
    /// <summary>
    /// Base of the parameter dialogs. Those laid out in code add their controls as rows (a label
    /// and a control) above the OK and Cancel buttons.
    /// </summary>
    public class ParametersDialog : Form
    {
        /// <summary>
        /// Null until the first AddRow; CreateLayout sets it together with the buttons.
        /// </summary>
        private TableLayoutPanel m_rows;

        /// <summary>Adds a row; without label text the control spans both columns.</summary>
        protected T AddRow<T>(string sLabel, T control) where T : Control
        {
            if (m_rows == null)
            {
                CreateLayout();
            }
            // Each call adds one row and places its controls at the new last index, e.g. the third
            // call fills row 2.
            m_rows.RowCount++;
            if (sLabel == null)
            {
                // Used for buttons, labels and check boxes that carry their own text.
                m_rows.Controls.Add(control, 0, m_rows.RowCount - 1);
                m_rows.SetColumnSpan(control, 2);
            }
            else
            {
                m_rows.Controls.Add(new Label { Text = sLabel, AutoSize = true, Anchor = AnchorStyles.Left }, 0, m_rows.RowCount - 1);
                m_rows.Controls.Add(control, 1, m_rows.RowCount - 1);
            }
            if (!(control is Label) && !(control is CheckBox))
            {
                // Input controls get a fixed width; labels and check boxes keep their automatic
                // size.
                control.Width = 320;
            }
            return control;
        }

        protected static void SetItems<T>(ComboBox comboBox, IEnumerable<T> items)
        {
            comboBox.Items.Clear();
            // Cast to object because AddRange takes an object array; the old items are removed
            // first, so the list holds only the new ones.
            comboBox.Items.AddRange(items.Cast<object>().ToArray());
        }

        /// <summary>Selects the first item that matches, none when no item does.</summary>
        protected static void Preselect<T>(ComboBox comboBox, Func<T, bool> predicate)
        {
            // Items that are not of type T are skipped; when none matches, FirstOrDefault gives
            // default(T), null for reference types, and nothing is selected.
            comboBox.SelectedItem = comboBox.Items.OfType<T>().FirstOrDefault(predicate);
        }

        /// <summary>Enables the OK button (the accept button) or not.</summary>
        protected void EnableOkButton(bool bEnabled)
        {
            // When AcceptButton is not a control, e.g. before any row was added, the call does
            // nothing.
            if (AcceptButton is Control okButton)
            {
                okButton.Enabled = bEnabled;
            }
        }

        private void CreateLayout()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_rows = new TableLayoutPanel { ColumnCount = 2, RowCount = 0, AutoSize = true };
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // With right-to-left flow the first added button, Cancel, sits at the right edge and
            // OK to its left.
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            var layout = new TableLayoutPanel { ColumnCount = 1, RowCount = 2, AutoSize = true, Padding = new Padding(8), Location = new Point(0, 0) };
            layout.Controls.Add(m_rows, 0, 0);
            layout.Controls.Add(buttons, 0, 1);
            Controls.Add(layout);
            // The buttons' DialogResult values close the form with OK or Cancel; AcceptButton
            // binds Enter and CancelButton binds Escape.
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }
    }
}
