/*
 * Shows a read-only table comparing two sides of a conflicted object, with one row per
 * serializable value name found on either side. The constructor lays out the list and a close
 * button. Initialize is then called once with both sides: it rejects a missing object, adds the
 * columns and rows, and tints each row whose two text renderings differ. ValueText turns each
 * value into comparable text.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Git.GitIntegration;
using PELTELOR.ElreVia.GitIntegrationWin.Properties;

namespace PELTELOR.ElreVia.GitIntegrationWin.UI
{
    /// <summary>
    /// Shows the two sides of a conflicted object value by value, ours beside theirs; the values
    /// that differ are marked.
    /// </summary>
    public class MergeViewer : Form
    {
        private readonly ListView m_valuesListView = new ListView { View = View.Details, Dock = DockStyle.Fill, FullRowSelect = true, GridLines = true };

        public MergeViewer()
        {
            Size = new Size(700, 400);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            // Clicking Close returns Cancel; because it is also the CancelButton, Escape does the
            // same.
            var closeButton = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            // The list is added before the button, and WinForms docks in reverse order of the
            // collection, so the button takes the bottom edge and the list fills the rest.
            Controls.Add(m_valuesListView);
            Controls.Add(closeButton);
            CancelButton = closeButton;
        }

        /// <summary>Fills the view; both sides are needed.</summary>
        public void Initialize(IGitNode ours, IGitNode theirs)
        {
            if (ours?.Object == null || theirs?.Object == null)
            {
                throw new InvalidOperationException(Strings.Error_ResolveMan_NoTwoStates);
            }
            Text = ours.DottedFullName;
            m_valuesListView.Columns.Add("Value", 150);
            m_valuesListView.Columns.Add(Strings.MergeViewer_Ours, 250);
            m_valuesListView.Columns.Add(Strings.MergeViewer_Theirs, 250);
            // Union keeps each name once: first the names in ours' order, then the names only
            // theirs has.
            foreach (string sValueName in ours.Object.SerializableValueNames.Union(theirs.Object.SerializableValueNames))
            {
                string sOurs = ValueText(ours.Object, sValueName);
                string sTheirs = ValueText(theirs.Object, sValueName);
                var item = new ListViewItem(new[] { sValueName, sOurs, sTheirs });
                // This is an ordinal text comparison, so a value missing on one side (empty text)
                // and an empty string or empty collection on the other count as equal.
                if (sOurs != sTheirs)
                {
                    item.BackColor = Color.MistyRose;
                }
                m_valuesListView.Items.Add(item);
            }
        }

        private static string ValueText(IObject obj, string sValueName)
        {
            // A name the object lacks gives null, which Convert.ToString renders as an empty
            // string.
            object value = obj.SerializableValueNames.Contains(sValueName) ? obj.GetSerializableValue(sValueName) : null;
            // Collections other than strings are joined with commas, so a list of 1, 2 and 3
            // becomes "1, 2, 3".
            return value is IEnumerable items && !(value is string) ? string.Join(", ", items.Cast<object>()) : Convert.ToString(value);
        }
    }
}
