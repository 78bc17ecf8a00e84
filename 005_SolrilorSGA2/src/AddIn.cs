/*
 * Acts as a MEF-exported add-in that, once its host is imported, builds one configuration form and
 * one ribbon button in the host's plugin panel; clicking the button asks the host to show that
 * form in a single dockable window. CreateControl hands the same form back when the host asks for
 * it by the form type's GUID, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using Solrilor.AddIn.Host;
using Solrilor.AddIn; // (IAddIn Interface)
using System.Windows.Forms;
using Solrilor.Utils;

#region pragma

#pragma warning disable 1591

#endregion

namespace Solrilor.SGA2
{
    [Guid("7E136E8C-C943-42C9-B32F-0639627DD846")]
    [Export(typeof(IAddIn))]
    [ExportMetadata("Name", "SGA2")]
    [ExportMetadata("ProductName", "TranAX, BallAX")]
    [ExportMetadata("MinVersion", "4.1.0.0")]
    public class AddIn : IAddIn, IDisposable
    {
        #region private variables
        private Form1 _form;
        private string _sgaTitle = "SGA2 Configuration";

        private RibbonButton _button;
        #endregion

        #region imports
        /// <summary>
        /// Filled by MEF composition; until then Host is null and LoadAddIn would throw on
        /// Host.PluginPanel.
        /// </summary>
        [Import (typeof(Solrilor.AddIn.Host.IHost))]
        IHost _host;
        #endregion

        #region properties
        public IHost Host
        {
            get { return _host; }
        }
        #endregion

        #region public methods
        public void LoadAddIn()
        { 
            // Makes repeated calls no-ops, so only one form and one button are ever created and
            // added.
            if (_form == null)
            {
                _form = new Form1();

                // inform that this is an addin running inside the host
                _form.IsAddIn = true;

                _button = new RibbonButton(_sgaTitle);
                _button.Click += (source, e) =>
                    {
                        Host.CreateSingleDockableWindow(_sgaTitle, _form,
                            _host.GetCustomDescription(typeof(AddIn), typeof(Form1)));
                    };
                _button.Image = Resource1.StrainGaugeLogo_32x32;
                _button.SmallImage = Resource1.StrainGaugeLogo_16x16;
                
                Host.PluginPanel.Items.Add(_button);
            }
        }
        public void RemoveAddIn()
        {
            // Skips removal when LoadAddIn never created the form.
            if (_form != null && Host.PluginPanel != null)
            {
                Host.PluginPanel.Items.Remove(_button);
            }
        }

        public Control CreateControl(string uid, out string title)
        {
            Type type = typeof(Form1);
            // Case-sensitive match against the GUID's default lowercase hyphenated text; returns
            // the existing form, which is null before LoadAddIn.
            if (uid.Equals(type.GUID.ToString()))
            {
                title = _sgaTitle;
                return _form;
            }
            title = null;
            return null;
        }

        public Control CreateControl(string uid, out string title, string xmlLayout)
        {
            // xmlLayout is not used; the result is the same as the two-argument overload.
            Control ctr = CreateControl(uid, out title);
            if (ctr == null)
            {
                return null;
            }
            return ctr;
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            if (_form != null)
            {
                _form.Dispose();
            }
        }
        #endregion
    }
}
