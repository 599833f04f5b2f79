using System.Windows.Forms;

namespace com.mivenia.gfx.dialogs
{
    /// <summary>
    /// Lists the tags of the current picture; when it closes, the main window shows its button
    /// again.
    /// </summary>
    public class DlgMetaData : Form
    {
        private readonly DlgGfxMain _owner;

        public DlgMetaData(DlgGfxMain owner, string[] tags)
        {
            _owner = owner;
            Text = "Metadaten";
            Width = 700;
            Height = 500;
            var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            list.Columns.Add("Gruppe", 100);
            list.Columns.Add("Name", 200);
            list.Columns.Add("Wert", 360);
            foreach (string tag in tags)
                list.Items.Add(new ListViewItem(tag.Split(new[] { '#' }, 3)));
            Controls.Add(list);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            _owner.EnableMeta();
        }
    }
}
