// Stand-in for Crownwood.DotNetMagic.Docking.DockingManager: shows each visible Content in its own
// panel docked at the left, right, top or bottom of the container (with a caption bar that hides
// it and a splitter that resizes it), or in a floating tool window. The contents' places, sizes
// and visibility are saved to and loaded from an XML byte array.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Docking
{
    public class DockingManager
    {
        public delegate void ContentHandler(Content c, EventArgs cea);

        private readonly ContainerControl _container;
        private readonly Dictionary<Content, Control> _hosts = new Dictionary<Content, Control>();

        /// <summary>Docks contents in container; the panels here are drawn plainly in any style.</summary>
        public DockingManager(ContainerControl container, VisualStyle style)
        {
            _container = container;
            Contents = new ContentCollection(this);
        }

        public ContentCollection Contents { get; private set; }

        /// <summary>Adds content at state and shows it.</summary>
        public void AddContentWithState(Content content, State state)
        {
            ScrollableControl window = null;
            AddContentWithState(content, state, ref window);
        }

        /// <summary>Adds content at state and shows it; window receives the panel or form showing it.</summary>
        public void AddContentWithState(Content content, State state, ref ScrollableControl window)
        {
            if (Contents.FindUniqueName(content.UniqueName) != content)
                Contents.Add(content);
            HideContent(content);
            content.State = state;
            ShowContent(content);
            window = _hosts[content] as ScrollableControl;
        }

        public void ShowContent(Content content)
        {
            if (content.Visible)
                return;
            content.Visible = true;
            Control host = content.State == State.Floating ? CreateFloatingWindow(content) : CreateDockedPanel(content);
            _hosts[content] = host;
        }

        public void HideContent(Content content)
        {
            Control host;
            if (!_hosts.TryGetValue(content, out host))
            {
                content.Visible = false;
                return;
            }
            _hosts.Remove(content);
            content.Visible = false;
            if (content.Control != null && content.Control.Parent != null)
                content.Control.Parent.Controls.Remove(content.Control);
            var panel = host as DockedPanel;
            if (panel != null)
            {
                _container.Controls.Remove(panel.Splitter);
                panel.Splitter.Dispose();
            }
            host.Dispose();
        }

        public void HideAllContents()
        {
            foreach (Content content in Contents)
                HideContent(content);
        }

        /// <summary>Sets where content is shown (moving it there when it is shown).</summary>
        public void SetHiddenState(Content content, State state)
        {
            bool visible = content.Visible;
            HideContent(content);
            content.State = state;
            if (visible)
                ShowContent(content);
        }

        #region Save and load

        /// <summary>The contents' names, titles, states, sizes and visibility as UTF-8 XML.</summary>
        public byte[] GetPanelLayout()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                {
                    writer.WriteStartElement("DockingConfig");
                    foreach (Content content in Contents)
                    {
                        writer.WriteStartElement("Content");
                        writer.WriteAttributeString("UniqueName", content.UniqueName ?? string.Empty);
                        writer.WriteAttributeString("Title", content.Title ?? string.Empty);
                        writer.WriteAttributeString("State", content.State.ToString());
                        writer.WriteAttributeString("Visible", content.Visible.ToString());
                        writer.WriteAttributeString("DisplaySize", SizeToString(content.DisplaySize));
                        writer.WriteAttributeString("FloatingSize", SizeToString(content.FloatingSize));
                        writer.WriteAttributeString("AutoHideSize", SizeToString(content.AutoHideSize));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Applies a layout saved by GetPanelLayout. A content it names that is not here yet is
        /// added without a control, for the caller to fill.
        /// </summary>
        public void LoadConfigFromArray(byte[] data)
        {
            var doc = new XmlDocument();
            using (var stream = new MemoryStream(data))
                doc.Load(stream);
            foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName("Content"))
            {
                string uniqueName = element.GetAttribute("UniqueName");
                Content content = Contents.FindUniqueName(uniqueName);
                if (content == null)
                {
                    content = Contents.Add(null, element.GetAttribute("Title"));
                    content.UniqueName = uniqueName;
                }
                HideContent(content);
                content.State = (State)Enum.Parse(typeof(State), element.GetAttribute("State"));
                content.DisplaySize = ParseSize(element.GetAttribute("DisplaySize"));
                content.FloatingSize = ParseSize(element.GetAttribute("FloatingSize"));
                content.AutoHideSize = ParseSize(element.GetAttribute("AutoHideSize"));
                if (element.GetAttribute("Visible") == bool.TrueString)
                    ShowContent(content);
            }
        }

        private static string SizeToString(Size size)
        {
            return size.Width.ToString(CultureInfo.InvariantCulture) + "," + size.Height.ToString(CultureInfo.InvariantCulture);
        }

        private static Size ParseSize(string text)
        {
            string[] parts = text.Split(',');
            return new Size(int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        #endregion

        #region Showing

        /// <summary>A panel docked at the content's side, just outside the container's filling control.</summary>
        private Control CreateDockedPanel(Content content)
        {
            var panel = new DockedPanel(this, content);
            switch (content.State)
            {
                case State.DockRight:
                    panel.Dock = DockStyle.Right;
                    break;
                case State.DockTop:
                    panel.Dock = DockStyle.Top;
                    break;
                case State.DockBottom:
                    panel.Dock = DockStyle.Bottom;
                    break;
                default:
                    panel.Dock = DockStyle.Left;
                    break;
            }
            ApplyDisplaySize(panel, content);
            panel.Splitter.Dock = panel.Dock;

            // Docking runs from the last child to the first: the panel goes right behind the
            // filling control(s), the splitter between them.
            int fillIndex = -1;
            for (int i = 0; i < _container.Controls.Count; i++)
            {
                if (_container.Controls[i].Dock == DockStyle.Fill)
                    fillIndex = i;
            }
            _container.SuspendLayout();
            _container.Controls.Add(panel);
            _container.Controls.Add(panel.Splitter);
            _container.Controls.SetChildIndex(panel, fillIndex + 1);
            _container.Controls.SetChildIndex(panel.Splitter, fillIndex + 1);
            _container.ResumeLayout(true);
            panel.SizeChanged += (s, e) =>
            {
                if (panel.Dock == DockStyle.Left || panel.Dock == DockStyle.Right)
                    content.DisplaySize = new Size(panel.Width, content.DisplaySize.Height);
                else
                    content.DisplaySize = new Size(content.DisplaySize.Width, panel.Height);
            };
            return panel;
        }

        private static void ApplyDisplaySize(Control panel, Content content)
        {
            if (panel.Dock == DockStyle.Left || panel.Dock == DockStyle.Right)
                panel.Width = content.DisplaySize.Width;
            else
                panel.Height = content.DisplaySize.Height;
        }

        private Control CreateFloatingWindow(Content content)
        {
            var form = new Form
            {
                Text = content.Title,
                FormBorderStyle = FormBorderStyle.SizableToolWindow,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterParent,
                Size = content.FloatingSize,
                WindowState = content.IsFloatingMaximized ? FormWindowState.Maximized : FormWindowState.Normal,
            };
            if (content.Control != null)
                AddContentControl(form, content.Control);
            form.FormClosing += (s, e) =>
            {
                // Closing the window hides the content; the manager disposes the window then.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    HideContent(content);
                }
            };
            form.ResizeEnd += (s, e) => content.FloatingSize = form.Size;
            form.Show(_container.FindForm() ?? _container as Form);
            return form;
        }

        /// <summary>
        /// Fills host with a content's control; a form (an add-in's window) becomes a child window
        /// without its border.
        /// </summary>
        private static void AddContentControl(Control host, Control control)
        {
            control.Dock = DockStyle.Fill;
            var form = control as Form;
            if (form != null)
            {
                form.TopLevel = false;
                form.FormBorderStyle = FormBorderStyle.None;
                form.Visible = true;
            }
            host.Controls.Add(control);
        }

        internal void BringToFront(Content content)
        {
            Control host;
            if (!_hosts.TryGetValue(content, out host))
                return;
            var form = host as Form;
            if (form != null)
                form.Activate();
            content.Control?.Focus();
        }

        internal void OnControlChanged(Content content)
        {
            if (!content.Visible)
                return;
            HideContent(content);
            ShowContent(content);
        }

        internal void OnTitleChanged(Content content)
        {
            Control host;
            if (_hosts.TryGetValue(content, out host))
            {
                var panel = host as DockedPanel;
                if (panel != null)
                    panel.Caption.Text = content.Title;
                else
                    host.Text = content.Title;
            }
        }

        internal void OnSizeChanged(Content content)
        {
            Control host;
            if (!_hosts.TryGetValue(content, out host))
                return;
            if (host is DockedPanel)
                ApplyDisplaySize(host, content);
            else if (host.Size != content.FloatingSize)
                host.Size = content.FloatingSize;
        }

        /// <summary>The docked panel of one content: a caption with a hide button over the control.</summary>
        private sealed class DockedPanel : Panel
        {
            public DockedPanel(DockingManager manager, Content content)
            {
                Splitter = new Splitter { BackColor = SystemColors.Control };
                var bar = new Panel { Dock = DockStyle.Top, Height = 20, BackColor = SystemColors.ActiveCaption };
                Caption = new Label
                {
                    Text = content.Title,
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleLeft,
                    ForeColor = SystemColors.ActiveCaptionText,
                };
                var hide = new Label { Text = "x", Dock = DockStyle.Right, Width = 18, TextAlign = ContentAlignment.MiddleCenter, ForeColor = SystemColors.ActiveCaptionText, Cursor = Cursors.Hand };
                hide.Click += (s, e) => manager.HideContent(content);
                bar.Controls.Add(Caption);
                bar.Controls.Add(hide);
                if (content.Control != null)
                    AddContentControl(this, content.Control);
                Controls.Add(bar);
            }

            public Splitter Splitter { get; private set; }

            public Label Caption { get; private set; }
        }

        #endregion
    }
}
