// Stand-in for the vendor UI library's BBCode text block (TS.UI.Controls.BBCodeBlock): a TextBlock
// that shows the text given as BBCode.
using System.Windows.Controls;

namespace TS.UI.Controls
{
    public class BBCodeBlock : TextBlock
    {
        public string BBCode
        {
            get { return this.Text; }
            set { this.Text = value; }
        }
    }
}
