/*
 * Fits a WinForms text box's height to its line count and hides it while empty. Each text change
 * re-sizes it: up to four lines it grows to fit with no scroll bar, and beyond that it stays four
 * lines tall with a vertical scroll bar.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Git.Views.GitHistory
{
    [ExcludeFromCodeCoverage]
    public class AutoResizingTextBox : TextBox
    {
        public AutoResizingTextBox()
        {
            TextChanged += OnContentChanged;
            // Hidden until the first text change brings lines.
            Visible = false;
        }

        private const int MARGIN = 0;
        private const int MARGIN_BETWEEN_LINES = 0;
        private const int MAX_LINES_COUNT = 4;

        private void OnContentChanged(object sender, EventArgs e)
        {
            if (Lines.Any())
            {
                Visible = true;
                if (Lines.Count() <= MAX_LINES_COUNT)
                {
                    var contentHeight = Lines.Count() * Font.Height;
                    Height = contentHeight + MARGIN + (Lines.Count() * MARGIN_BETWEEN_LINES);
                    ScrollBars = ScrollBars.None;
                }
                else
                {
                    // For example, 6 lines with a Font.Height of 15 give a height of 60.
                    Height = MAX_LINES_COUNT * Font.Height;
                    ScrollBars = ScrollBars.Vertical;
                }
            }
            else
            {
                Height = 0;
                Visible = false;
            }
        }
    }
}
