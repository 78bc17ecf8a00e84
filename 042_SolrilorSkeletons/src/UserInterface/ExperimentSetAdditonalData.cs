using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Experiment;

namespace Solrilor.Skeletons.UserInterface
{
    /// <summary>
    /// Edits the descriptions of an experiment set, one per language.
    /// </summary>
    public class ExperimentSetAdditonalData : UserControl
    {
        private List<LocalizableDescription> _descriptions = new List<LocalizableDescription>();
        private ComboBox cbCulture;
        private TextBox tbDescription;
        private string _currentCulture;

        public ExperimentSetAdditonalData()
        {
            cbCulture = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            tbDescription = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical };
            Controls.Add(tbDescription);
            Controls.Add(cbCulture);
            Height = 120;
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures).Where(c => c.Name != "").OrderBy(c => c.Name))
                cbCulture.Items.Add(culture.Name);
            cbCulture.SelectedIndexChanged += (s, e) =>
            {
                UpdateCurrentDescription();
                _currentCulture = (string)cbCulture.SelectedItem;
                LocalizableDescription desc = _descriptions.Find(d => d.Culture == _currentCulture);
                tbDescription.Text = desc != null ? desc.Description : "";
            };
            cbCulture.SelectedItem = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }

        public List<LocalizableDescription> Descriptions
        {
            get { return _descriptions; }
            set
            {
                _descriptions = value ?? new List<LocalizableDescription>();
                LocalizableDescription desc = _descriptions.Find(d => d.Culture == _currentCulture);
                tbDescription.Text = desc != null ? desc.Description : "";
            }
        }

        /// <summary>
        /// Takes the text being edited into the description of the chosen language.
        /// </summary>
        public void UpdateCurrentDescription()
        {
            if (_currentCulture == null)
                return;
            LocalizableDescription desc = _descriptions.Find(d => d.Culture == _currentCulture);
            if (desc == null && tbDescription.Text.Length == 0)
                return;
            if (desc == null)
            {
                desc = new LocalizableDescription { Culture = _currentCulture };
                _descriptions.Add(desc);
            }
            desc.Description = tbDescription.Text;
        }
    }
}
