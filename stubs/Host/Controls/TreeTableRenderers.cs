// Stand-in of the host IDE: cell renderers and editors of the tree table control (PELTELOR.ElreVia.Controls.Controls).
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
    /// <summary>Draws one cell of a tree table view.</summary>
    public abstract class TreeTableViewRenderer
    {
        public abstract void Draw(Graphics g, Rectangle bounds, TreeTableViewNode node, int nColumnIndex, bool bSelected);

        /// <summary>The width the cell's content needs (the view widens columns to it).</summary>
        public virtual int GetPreferredWidth(Graphics g, TreeTableViewNode node, int nColumnIndex) => 20;

        protected static object GetValue(TreeTableViewNode node, int nColumnIndex) => node.ModelNode.GetValue(nColumnIndex);

        protected static StringFormat CreateFormat(TreeTableViewNode node, int nColumnIndex)
        {
            var format = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };
            switch (node.View.Model.GetColumn(nColumnIndex).Alignment)
            {
                case HorizontalAlignment.Center:
                    format.Alignment = StringAlignment.Center;
                    break;
                case HorizontalAlignment.Right:
                    format.Alignment = StringAlignment.Far;
                    break;
            }
            return format;
        }
    }

    /// <summary>The value an IconLabelTreeTableViewRenderer draws: an image before a text.</summary>
    public class IconLabel
    {
        public IconLabel(Image image, string stText)
        {
            Image = image;
            Text = stText;
        }

        public Image Image { get; }

        public string Text { get; }

        public override string ToString() => Text;
    }

    /// <summary>Draws the cell's value as text.</summary>
    public class LabelTreeTableViewRenderer : TreeTableViewRenderer
    {
        public static readonly LabelTreeTableViewRenderer NormalString = new LabelTreeTableViewRenderer(false);

        private readonly bool m_bBold;
        private Font m_boldFont;

        public LabelTreeTableViewRenderer(bool bBold)
        {
            m_bBold = bBold;
        }

        protected virtual Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex) => SystemBrushes.WindowText;

        protected Font GetFont(TreeTableViewNode node) => m_bBold ? m_boldFont ?? (m_boldFont = new Font(node.View.Font, FontStyle.Bold)) : node.View.Font;

        public override void Draw(Graphics g, Rectangle bounds, TreeTableViewNode node, int nColumnIndex, bool bSelected)
        {
            DrawText(g, bounds, node, nColumnIndex, bSelected, GetValue(node, nColumnIndex)?.ToString());
        }

        protected void DrawText(Graphics g, Rectangle bounds, TreeTableViewNode node, int nColumnIndex, bool bSelected, string stText)
        {
            using (StringFormat format = CreateFormat(node, nColumnIndex))
            {
                Brush brush = bSelected ? SystemBrushes.HighlightText : GetForeColorBrush(node, nColumnIndex);
                g.DrawString(stText ?? string.Empty, GetFont(node), brush, bounds, format);
            }
        }

        public override int GetPreferredWidth(Graphics g, TreeTableViewNode node, int nColumnIndex)
        {
            return (int)g.MeasureString(GetValue(node, nColumnIndex)?.ToString() ?? string.Empty, GetFont(node)).Width + 8;
        }
    }

    /// <summary>Draws an IconLabel (or an image, or a text) value.</summary>
    public class IconLabelTreeTableViewRenderer : LabelTreeTableViewRenderer
    {
        public IconLabelTreeTableViewRenderer(bool bBold) : base(bBold)
        {
        }

        public override void Draw(Graphics g, Rectangle bounds, TreeTableViewNode node, int nColumnIndex, bool bSelected)
        {
            object value = GetValue(node, nColumnIndex);
            Image image = (value as IconLabel)?.Image ?? value as Image;
            if (image != null)
            {
                int size = System.Math.Min(16, bounds.Height);
                g.DrawImage(image, bounds.X + 2, bounds.Y + (bounds.Height - size) / 2, size, size);
                bounds = new Rectangle(bounds.X + size + 4, bounds.Y, System.Math.Max(0, bounds.Width - size - 4), bounds.Height);
            }
            DrawText(g, bounds, node, nColumnIndex, bSelected, value is Image ? null : value?.ToString());
        }

        public override int GetPreferredWidth(Graphics g, TreeTableViewNode node, int nColumnIndex) => base.GetPreferredWidth(g, node, nColumnIndex) + 20;
    }

    /// <summary>Draws a bool value as a check box.</summary>
    public class CheckBoxTreeTableViewRenderer : TreeTableViewRenderer
    {
        public static readonly CheckBoxTreeTableViewRenderer CheckBox = new CheckBoxTreeTableViewRenderer();

        public override void Draw(Graphics g, Rectangle bounds, TreeTableViewNode node, int nColumnIndex, bool bSelected)
        {
            bool bChecked = GetValue(node, nColumnIndex) as bool? ?? false;
            int size = System.Math.Min(13, bounds.Height - 2);
            ControlPaint.DrawCheckBox(g, bounds.X + (bounds.Width - size) / 2, bounds.Y + (bounds.Height - size) / 2, size, size,
                bChecked ? ButtonState.Checked | ButtonState.Flat : ButtonState.Normal | ButtonState.Flat);
        }
    }

    /// <summary>How a cell is edited; the view opens the editor when the node says the cell is editable.</summary>
    public abstract class TreeTableViewEditor
    {
    }

    /// <summary>A text box over the cell; the text is handed to the node's SetValue.</summary>
    public class TextBoxTreeTableViewEditor : TreeTableViewEditor
    {
        public static readonly TextBoxTreeTableViewEditor TextBox = new TextBoxTreeTableViewEditor();
    }

    /// <summary>A click toggles the bool value: SetValue gets the negated value.</summary>
    public class CheckBoxTreeTableViewEditor : TreeTableViewEditor
    {
        public static readonly CheckBoxTreeTableViewEditor CheckBox = new CheckBoxTreeTableViewEditor();
    }
}
