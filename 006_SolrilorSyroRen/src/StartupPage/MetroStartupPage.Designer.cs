namespace Solrilor.SyroRen.StartupPage
{
    partial class MetroStartupPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MetroStartupPage));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.metroTabControl1 = new MetroFramework.Controls.MetroTabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.metroPanel3 = new MetroFramework.Controls.MetroPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.metroPanel2 = new MetroFramework.Controls.MetroPanel();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
            this.metroLabel4 = new MetroFramework.Controls.MetroLabel();
            this.mlExp1 = new MetroFramework.Controls.MetroLink();
            this.mlExp2 = new MetroFramework.Controls.MetroLink();
            this.mlExp3 = new MetroFramework.Controls.MetroLink();
            this.mlExp4 = new MetroFramework.Controls.MetroLink();
            this.mlExp5 = new MetroFramework.Controls.MetroLink();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.mtNewExperiment = new MetroFramework.Controls.MetroTile();
            this.mtOpenExperiment = new MetroFramework.Controls.MetroTile();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.mcbLanguage = new MetroFramework.Controls.MetroComboBox();
            this.metroLabel3 = new MetroFramework.Controls.MetroLabel();
            this.mbtClose = new MetroFramework.Controls.MetroButton();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.mlUpdateAvailable = new MetroFramework.Controls.MetroLink();
            this.mlbTranAXVersion = new MetroFramework.Controls.MetroLabel();
            this.mucCompanyLogo = new MetroFramework.Controls.MetroUserControl();
            this.mlbVersion = new MetroFramework.Controls.MetroLabel();
            this.tableLayoutPanel10 = new System.Windows.Forms.TableLayoutPanel();
            this.mcbLoadLastExperiment = new MetroFramework.Controls.MetroCheckBox();
            this.mlWebsite = new MetroFramework.Controls.MetroLink();
            this.mlClose = new MetroFramework.Controls.MetroLink();
            this.metroToolTip1 = new MetroFramework.Components.MetroToolTip();
            this.tableLayoutPanel1.SuspendLayout();
            this.metroTabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.metroPanel3.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.metroPanel2.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this.tableLayoutPanel8.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel10.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.metroTabControl1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel10, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.mlClose, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // metroTabControl1
            // 
            this.metroTabControl1.Controls.Add(this.tabPage1);
            resources.ApplyResources(this.metroTabControl1, "metroTabControl1");
            this.metroTabControl1.Name = "metroTabControl1";
            this.metroTabControl1.SelectedIndex = 0;
            this.metroTabControl1.UseSelectable = true;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.metroPanel3);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            // 
            // metroPanel3
            // 
            this.metroPanel3.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this.metroPanel3, "metroPanel3");
            this.metroPanel3.HorizontalScrollbarBarColor = true;
            this.metroPanel3.HorizontalScrollbarHighlightOnWheel = false;
            this.metroPanel3.HorizontalScrollbarSize = 10;
            this.metroPanel3.Name = "metroPanel3";
            this.metroPanel3.VerticalScrollbarBarColor = true;
            this.metroPanel3.VerticalScrollbarHighlightOnWheel = false;
            this.metroPanel3.VerticalScrollbarSize = 10;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.metroPanel2, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 1, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // metroPanel2
            // 
            this.metroPanel2.Controls.Add(this.tableLayoutPanel7);
            resources.ApplyResources(this.metroPanel2, "metroPanel2");
            this.metroPanel2.HorizontalScrollbarBarColor = true;
            this.metroPanel2.HorizontalScrollbarHighlightOnWheel = false;
            this.metroPanel2.HorizontalScrollbarSize = 10;
            this.metroPanel2.Name = "metroPanel2";
            this.metroPanel2.VerticalScrollbarBarColor = true;
            this.metroPanel2.VerticalScrollbarHighlightOnWheel = false;
            this.metroPanel2.VerticalScrollbarSize = 10;
            // 
            // tableLayoutPanel7
            // 
            resources.ApplyResources(this.tableLayoutPanel7, "tableLayoutPanel7");
            this.tableLayoutPanel7.Controls.Add(this.tableLayoutPanel8, 0, 0);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            // 
            // tableLayoutPanel8
            // 
            resources.ApplyResources(this.tableLayoutPanel8, "tableLayoutPanel8");
            this.tableLayoutPanel8.Controls.Add(this.metroLabel4, 0, 0);
            this.tableLayoutPanel8.Controls.Add(this.mlExp1, 0, 1);
            this.tableLayoutPanel8.Controls.Add(this.mlExp2, 0, 2);
            this.tableLayoutPanel8.Controls.Add(this.mlExp3, 0, 3);
            this.tableLayoutPanel8.Controls.Add(this.mlExp4, 0, 4);
            this.tableLayoutPanel8.Controls.Add(this.mlExp5, 0, 5);
            this.tableLayoutPanel8.Name = "tableLayoutPanel8";
            // 
            // metroLabel4
            // 
            resources.ApplyResources(this.metroLabel4, "metroLabel4");
            this.metroLabel4.FontWeight = MetroFramework.MetroLabelWeight.Bold;
            this.metroLabel4.Name = "metroLabel4";
            // 
            // mlExp1
            // 
            resources.ApplyResources(this.mlExp1, "mlExp1");
            this.mlExp1.Name = "mlExp1";
            this.mlExp1.UseSelectable = true;
            this.mlExp1.UseStyleColors = true;
            this.mlExp1.Click += new System.EventHandler(this.mlExp_Click);
            this.mlExp1.MouseHover += new System.EventHandler(this.mlExp1_MouseHover);
            // 
            // mlExp2
            // 
            resources.ApplyResources(this.mlExp2, "mlExp2");
            this.mlExp2.Name = "mlExp2";
            this.mlExp2.UseSelectable = true;
            this.mlExp2.UseStyleColors = true;
            this.mlExp2.Click += new System.EventHandler(this.mlExp_Click);
            this.mlExp2.MouseHover += new System.EventHandler(this.mlExp1_MouseHover);
            // 
            // mlExp3
            // 
            resources.ApplyResources(this.mlExp3, "mlExp3");
            this.mlExp3.Name = "mlExp3";
            this.mlExp3.UseSelectable = true;
            this.mlExp3.UseStyleColors = true;
            this.mlExp3.Click += new System.EventHandler(this.mlExp_Click);
            this.mlExp3.MouseHover += new System.EventHandler(this.mlExp1_MouseHover);
            // 
            // mlExp4
            // 
            resources.ApplyResources(this.mlExp4, "mlExp4");
            this.mlExp4.Name = "mlExp4";
            this.mlExp4.UseSelectable = true;
            this.mlExp4.UseStyleColors = true;
            this.mlExp4.Click += new System.EventHandler(this.mlExp_Click);
            this.mlExp4.MouseHover += new System.EventHandler(this.mlExp1_MouseHover);
            // 
            // mlExp5
            // 
            resources.ApplyResources(this.mlExp5, "mlExp5");
            this.mlExp5.Name = "mlExp5";
            this.mlExp5.UseSelectable = true;
            this.mlExp5.UseStyleColors = true;
            this.mlExp5.Click += new System.EventHandler(this.mlExp_Click);
            this.mlExp5.MouseHover += new System.EventHandler(this.mlExp1_MouseHover);
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel5, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel6, 0, 1);
            this.tableLayoutPanel4.Controls.Add(this.mbtClose, 0, 2);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this.mtNewExperiment, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.mtOpenExperiment, 1, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // mtNewExperiment
            // 
            this.mtNewExperiment.ActiveControl = null;
            resources.ApplyResources(this.mtNewExperiment, "mtNewExperiment");
            this.mtNewExperiment.Name = "mtNewExperiment";
            this.mtNewExperiment.TileTextFontSize = MetroFramework.MetroTileTextSize.Tall;
            this.mtNewExperiment.UseSelectable = true;
            this.mtNewExperiment.Click += new System.EventHandler(this.mtNewExperiment_Click);
            // 
            // mtOpenExperiment
            // 
            this.mtOpenExperiment.ActiveControl = null;
            resources.ApplyResources(this.mtOpenExperiment, "mtOpenExperiment");
            this.mtOpenExperiment.Name = "mtOpenExperiment";
            this.mtOpenExperiment.TileTextFontSize = MetroFramework.MetroTileTextSize.Tall;
            this.mtOpenExperiment.UseSelectable = true;
            this.mtOpenExperiment.Click += new System.EventHandler(this.mtOpenExperiment_Click);
            // 
            // tableLayoutPanel6
            // 
            resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
            this.tableLayoutPanel6.Controls.Add(this.mcbLanguage, 1, 0);
            this.tableLayoutPanel6.Controls.Add(this.metroLabel3, 0, 0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            // 
            // mcbLanguage
            // 
            resources.ApplyResources(this.mcbLanguage, "mcbLanguage");
            this.mcbLanguage.FormattingEnabled = true;
            this.mcbLanguage.Name = "mcbLanguage";
            this.mcbLanguage.UseSelectable = true;
            this.mcbLanguage.SelectedIndexChanged += new System.EventHandler(this.MetroComboBox1_SelectedIndexChanged);
            // 
            // metroLabel3
            // 
            resources.ApplyResources(this.metroLabel3, "metroLabel3");
            this.metroLabel3.Name = "metroLabel3";
            // 
            // mbtClose
            // 
            resources.ApplyResources(this.mbtClose, "mbtClose");
            this.mbtClose.Name = "mbtClose";
            this.mbtClose.UseSelectable = true;
            this.mbtClose.Click += new System.EventHandler(this.mbtClose_Click);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel2.Controls.Add(this.mlUpdateAvailable, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.mlbTranAXVersion, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.mucCompanyLogo, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.mlbVersion, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // mlUpdateAvailable
            // 
            resources.ApplyResources(this.mlUpdateAvailable, "mlUpdateAvailable");
            this.mlUpdateAvailable.Name = "mlUpdateAvailable";
            this.mlUpdateAvailable.UseSelectable = true;
            // 
            // mlbTranAXVersion
            // 
            resources.ApplyResources(this.mlbTranAXVersion, "mlbTranAXVersion");
            this.mlbTranAXVersion.FontSize = MetroFramework.MetroLabelSize.Tall;
            this.mlbTranAXVersion.Name = "mlbTranAXVersion";
            // 
            // mucCompanyLogo
            // 
            resources.ApplyResources(this.mucCompanyLogo, "mucCompanyLogo");
            this.mucCompanyLogo.Name = "mucCompanyLogo";
            this.mucCompanyLogo.UseSelectable = true;
            // 
            // mlbVersion
            // 
            resources.ApplyResources(this.mlbVersion, "mlbVersion");
            this.mlbVersion.FontSize = MetroFramework.MetroLabelSize.Small;
            this.mlbVersion.Name = "mlbVersion";
            // 
            // tableLayoutPanel10
            // 
            resources.ApplyResources(this.tableLayoutPanel10, "tableLayoutPanel10");
            this.tableLayoutPanel10.Controls.Add(this.mcbLoadLastExperiment, 0, 0);
            this.tableLayoutPanel10.Controls.Add(this.mlWebsite, 2, 0);
            this.tableLayoutPanel10.Name = "tableLayoutPanel10";
            // 
            // mcbLoadLastExperiment
            // 
            resources.ApplyResources(this.mcbLoadLastExperiment, "mcbLoadLastExperiment");
            this.mcbLoadLastExperiment.Name = "mcbLoadLastExperiment";
            this.mcbLoadLastExperiment.UseSelectable = true;
            this.mcbLoadLastExperiment.CheckedChanged += new System.EventHandler(this.mcbLoadLastExperiment_CheckedChanged);
            // 
            // mlWebsite
            // 
            resources.ApplyResources(this.mlWebsite, "mlWebsite");
            this.mlWebsite.Name = "mlWebsite";
            this.mlWebsite.UseSelectable = true;
            this.mlWebsite.Click += new System.EventHandler(this.metroLink1_Click);
            // 
            // mlClose
            // 
            resources.ApplyResources(this.mlClose, "mlClose");
            this.mlClose.Name = "mlClose";
            this.mlClose.UseSelectable = true;
            this.mlClose.Click += new System.EventHandler(this.metroLink2_Click);
            // 
            // metroToolTip1
            // 
            this.metroToolTip1.Style = MetroFramework.MetroColorStyle.Silver;
            this.metroToolTip1.StyleManager = null;
            this.metroToolTip1.Theme = MetroFramework.MetroThemeStyle.Light;
            // 
            // MetroStartupPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "MetroStartupPage";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.metroTabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.metroPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.metroPanel2.ResumeLayout(false);
            this.tableLayoutPanel7.ResumeLayout(false);
            this.tableLayoutPanel8.ResumeLayout(false);
            this.tableLayoutPanel8.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel10.ResumeLayout(false);
            this.tableLayoutPanel10.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private MetroFramework.Controls.MetroTabControl metroTabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private MetroFramework.Controls.MetroLink mlUpdateAvailable;
        private MetroFramework.Controls.MetroLabel mlbTranAXVersion;
        private MetroFramework.Controls.MetroUserControl mucCompanyLogo;
        private MetroFramework.Controls.MetroCheckBox mcbLoadLastExperiment;
        private MetroFramework.Controls.MetroLink mlWebsite;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private MetroFramework.Controls.MetroPanel metroPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private MetroFramework.Controls.MetroPanel metroPanel3;
        private MetroFramework.Controls.MetroTile mtNewExperiment;
        private MetroFramework.Controls.MetroTile mtOpenExperiment;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private MetroFramework.Controls.MetroLabel metroLabel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel8;
        private MetroFramework.Controls.MetroLabel metroLabel4;
        private MetroFramework.Controls.MetroLink mlExp1;
        private MetroFramework.Controls.MetroLink mlExp2;
        private MetroFramework.Controls.MetroLink mlExp3;
        private MetroFramework.Controls.MetroLink mlExp4;
        private MetroFramework.Controls.MetroLink mlExp5;
        private MetroFramework.Controls.MetroLink mlClose;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel10;
        private MetroFramework.Controls.MetroLabel mlbVersion;
        private MetroFramework.Controls.MetroButton mbtClose;
        private MetroFramework.Components.MetroToolTip metroToolTip1;
        private MetroFramework.Controls.MetroComboBox mcbLanguage;
    }
}
