using System.Windows.Forms;

namespace Solrilor.FileExport.Ascii
{
    /// <summary>
    /// Dialog in which the ASCII export lists one check box per channel: checked channels get
    /// their marker columns. The caller adds the boxes and handles OkButtonClick.
    /// </summary>
    public class MarkerSelection : Form
    {
        public MarkerSelection()
        {
            OkButtonClick = new Button();
            OkButtonClick.Name = "OkButtonClick";
            OkButtonClick.Text = "OK";
            OkButtonClick.Size = new System.Drawing.Size(75, 23);
            OkButtonClick.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            OkButtonClick.Location = new System.Drawing.Point(90, 65);
            Controls.Add(OkButtonClick);
            AcceptButton = OkButtonClick;
            ClientSize = new System.Drawing.Size(174, 95);
            Text = "Marker";
            ShowInTaskbar = false;
            MinimizeBox = false;
        }

        public Button OkButtonClick { get; private set; }
    }
}
