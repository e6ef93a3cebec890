// Stand-in of the host IDE: a group box whose content folds away under its header (PELTELOR.ElreVia.Controls.Controls).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
    /// <summary>
    /// A panel with a header line (its Text); a click on the header folds the content away or
    /// shows it again when Collapsible. Collapsed, the box is as high as its header (a box that
    /// fills its parent docks at the top meanwhile); expanded, it takes ExpandedHeight or fills
    /// its parent again.
    /// </summary>
    public class ExpandableGroupBox : Panel
    {
        private bool m_collapsed;
        private bool m_filledBeforeCollapse;
        private Font m_headerFont;
        private string m_headerTooltip;
        private readonly ToolTip m_toolTip = new ToolTip();

        public ExpandableGroupBox()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            UpdatePadding();
        }

        public event EventHandler AfterExpand;

        public event EventHandler AfterCollapse;

        public bool Collapsible { get; set; } = true;

        public int ExpandedHeight { get; set; } = 100;

        public Font HeaderFont
        {
            get { return m_headerFont ?? Font; }
            set
            {
                m_headerFont = value;
                UpdatePadding();
                Invalidate();
            }
        }

        public string HeaderTooltip
        {
            get { return m_headerTooltip; }
            set
            {
                m_headerTooltip = value;
                m_toolTip.SetToolTip(this, value);
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                Invalidate();
            }
        }

        public int HeaderHeight => HeaderFont.Height + 6;

        public bool Collapsed
        {
            get { return m_collapsed; }
            set
            {
                if (m_collapsed == value)
                {
                    return;
                }
                m_collapsed = value;
                SuspendLayout();
                foreach (Control child in Controls)
                {
                    child.Visible = !value;
                }
                if (value)
                {
                    m_filledBeforeCollapse = Dock == DockStyle.Fill;
                    if (m_filledBeforeCollapse)
                    {
                        Dock = DockStyle.Top;
                    }
                    Height = HeaderHeight;
                }
                else if (m_filledBeforeCollapse)
                {
                    Dock = DockStyle.Fill;
                }
                else
                {
                    Height = ExpandedHeight;
                }
                ResumeLayout();
                Invalidate();
                (value ? AfterCollapse : AfterExpand)?.Invoke(this, EventArgs.Empty);
            }
        }

        private void UpdatePadding()
        {
            Padding = new Padding(3, HeaderHeight + 2, 3, 3);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int middle = HeaderHeight / 2;
            int x = 2;
            if (Collapsible)
            {
                var glyph = new Rectangle(2, middle - 5, 10, 10);
                g.DrawRectangle(SystemPens.ControlDark, glyph);
                g.DrawLine(SystemPens.ControlText, glyph.Left + 2, middle, glyph.Right - 2, middle);
                if (m_collapsed)
                {
                    g.DrawLine(SystemPens.ControlText, glyph.Left + 5, glyph.Top + 2, glyph.Left + 5, glyph.Bottom - 2);
                }
                x = 16;
            }
            g.DrawString(Text ?? string.Empty, HeaderFont, SystemBrushes.ControlText, x, (HeaderHeight - HeaderFont.Height) / 2);
            if (!m_collapsed)
            {
                g.DrawRectangle(SystemPens.ControlDark, 0, HeaderHeight - 1, Width - 1, Height - HeaderHeight);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (Collapsible && e.Button == MouseButtons.Left && e.Y < HeaderHeight)
            {
                Collapsed = !Collapsed;
            }
        }
    }
}
