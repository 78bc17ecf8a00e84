/*
 * A borderless, centred splash form that paints the entry assembly's file version and a website
 * string onto itself. The constructor runs InitializeComponent and then sets a 500×350 client
 * area, and the Paint handler draws at fixed coordinates inside it. Pixels in Color.Red are shown
 * transparent through TransparencyKey. DecryptFile separately decrypts a file with Rijndael into a
 * MemoryStream.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Utils;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Resources;

namespace Solrilor.Documentation
{
    public class StartupForm : Form
    {
        private string website;
        private AssemblyReader _reader;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.Label label1;

        public StartupForm()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            
            // Replaces the designer's 558×234 size; the Paint handler draws as low as y = 315,
            // which is below that height.
            this.ClientSize = new System.Drawing.Size(500, 350);
            _reader = AssemblyReader.FromEntryAssembly();
        }



        private void StartupForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            MemoryStream memStream = null;
            // Any exception during drawing is caught and ignored, so the form keeps whatever was
            // drawn up to that point.
            try
            {
                Graphics g = e.Graphics;
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(51, 51, 51)))
                {
                    String version;
                    // Major.Minor.Build form the main text; Revision is drawn separately in a
                    // smaller font.
                    version = "Version: " + _reader.AssemblyFileVersion.Major + '.' + _reader.AssemblyFileVersion.Minor + '.' +
                            _reader.AssemblyFileVersion.Build;
                    using (var font = new Font("Verdana", 10, FontStyle.Bold))
                    {
                        using (var revFont = new Font("Verdana", 7, FontStyle.Bold))
                        {
                            g.DrawString(version, font, brush, 10, 287);
                            // The revision starts 10 pixels after the measured width of the
                            // version text, so a width of 120 pixels puts it at x = 140.
                            SizeF fontSize =  GraphicsHelper.MeasureDisplayString(g, version, font);
                            g.DrawString("rev. " + _reader.AssemblyFileVersion.Revision, revFont,
                                brush, 10 + fontSize.Width + 10, 290);

                            g.DrawString(website, new Font("Verdana", 11), brush, 10, 315);
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                if (memStream != null)
                    memStream.Close();
            }

        }

        /// <summary>
        /// Errors are swallowed. The result is null if the failure happens before the MemoryStream
        /// is created; otherwise it holds whatever bytes were read. Its Position is left at the
        /// end, so a reader must rewind it first.
        /// </summary>
        private MemoryStream DecryptFile(string inputFile, string Key, string InitialVector)
        {
            FileStream fsInput = null;
            CryptoStream cryptStream = null;
            MemoryStream memStream = null;
            try
            {
                UTF8Encoding utfenc = new UTF8Encoding();
                byte[] key = utfenc.GetBytes(Key);
                byte[] IV = utfenc.GetBytes(InitialVector);


                fsInput = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.None);

                RijndaelManaged RMCrypto = new RijndaelManaged();
                // The block size comes from the IV's character count, so 16 characters give 128
                // bits. This matches the IV byte array only when each character encodes to one
                // UTF-8 byte.
                RMCrypto.BlockSize = InitialVector.Length * 8;
                cryptStream = 
                    new CryptoStream(fsInput, RMCrypto.CreateDecryptor(key, IV), CryptoStreamMode.Read);
                memStream = new MemoryStream();
                int data;
                // Copies one byte at a time until ReadByte returns -1 at the end of the decrypted
                // data.
                while ((data = cryptStream.ReadByte()) != -1)
                {
                    memStream.WriteByte((byte)data);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The crypto stream is closed before the file, and the MemoryStream is left open
                // for the caller.
                if (cryptStream != null)
                    cryptStream.Close();
                if (fsInput != null)
                    fsInput.Close();

            }
            return memStream;
        }



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on the explicit Dispose path, not when called from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartupForm));
            this.label1 = new global::System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new global::System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new global::System.Drawing.Size(498, 67);
            this.label1.TabIndex = 0;
            this.label1.Text = "TransAS is loading...";
            this.label1.TextAlign = global::System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // StartupForm
            // 
            this.ClientSize = new global::System.Drawing.Size(558, 234);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((global::System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "StartupForm";
            this.Padding = new global::System.Windows.Forms.Padding(4);
            this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "StartupForm";
            this.TransparencyKey = global::System.Drawing.Color.Red;
            this.Paint += new global::System.Windows.Forms.PaintEventHandler(this.StartupForm_Paint);
            this.ResumeLayout(false);
        }
        #endregion

    }
}
