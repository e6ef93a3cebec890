// Stand-in of the host IDE: the fields of the main window's status bar (PELTELOR.ElreVia.Views).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Commands;

namespace PELTELOR.ElreVia.Views
{
    /// <summary>A field of the status bar, registered by its TypeGuid; asked for its state on each refresh.</summary>
    public interface IStatusField
    {
        int Width { get; }

        /// <summary>Read on each refresh; SetUp/TearDown are the field's own business.</summary>
        bool Visible { get; }

        /// <summary>Run when the user double-clicks the field (null: nothing).</summary>
        ICommand DoubleClickCommand { get; }

        void SetUp();

        void TearDown();
    }

    public interface ITextStatusField : IStatusField
    {
        string Text { get; }

        Color ForeColor { get; }

        Color BackColor { get; }
    }

    public interface IHasToolTip
    {
        string ToolTipText { get; }
    }

    /// <summary>
    /// The status bar: one label per registered text status field (a shared instance of each
    /// [TypeGuid] class), refreshed every second; a double-click runs the field's command.
    /// </summary>
    public class HostStatusBar : StatusStrip
    {
        private readonly Dictionary<ToolStripStatusLabel, ITextStatusField> m_fields = new Dictionary<ToolStripStatusLabel, ITextStatusField>();
        private readonly Timer m_timer = new Timer { Interval = 1000 };

        public HostStatusBar()
        {
            ShowItemToolTips = true;
            Items.Add(new ToolStripStatusLabel { Spring = true });
            foreach (ITextStatusField field in ComponentModel.Singleton.GetSharedInstances<ITextStatusField>())
            {
                var label = new ToolStripStatusLabel { AutoSize = false, BorderSides = ToolStripStatusLabelBorderSides.Left, TextAlign = ContentAlignment.MiddleLeft };
                label.DoubleClickEnabled = true;
                label.DoubleClick += OnFieldDoubleClick;
                m_fields[label] = field;
                Items.Add(label);
            }
            m_timer.Tick += (s, e) => RefreshFields();
            m_timer.Start();
            RefreshFields();
        }

        /// <summary>Reads every field's state into its label; a field that throws is hidden.</summary>
        public void RefreshFields()
        {
            foreach (KeyValuePair<ToolStripStatusLabel, ITextStatusField> entry in m_fields)
            {
                ToolStripStatusLabel label = entry.Key;
                ITextStatusField field = entry.Value;
                try
                {
                    bool visible = field.Visible;
                    label.Visible = visible;
                    if (visible)
                    {
                        label.Text = field.Text;
                        label.ForeColor = field.ForeColor;
                        label.BackColor = field.BackColor;
                        label.Width = field.Width;
                        label.ToolTipText = (field as IHasToolTip)?.ToolTipText;
                    }
                }
                catch (Exception ex)
                {
                    label.Visible = false;
                    Host.HostRuntime.Log.WriteLine($"Status field {field.GetType().Name}: {ex.Message}");
                }
            }
        }

        private void OnFieldDoubleClick(object sender, EventArgs e)
        {
            ICommand command = m_fields[(ToolStripStatusLabel)sender].DoubleClickCommand;
            if (command != null && command.Enabled)
            {
                command.Execute(false);
            }
            RefreshFields();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_timer.Dispose();
                foreach (ITextStatusField field in m_fields.Values)
                {
                    field.TearDown();
                }
            }
            base.Dispose(disposing);
        }
    }
}
