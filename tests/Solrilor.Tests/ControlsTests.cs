using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.Controls.Containers;
using Solrilor.Controls.Overlays;
using Solrilor.Controls.Table;
using Solrilor.Controls.Table.Nodes;
using Solrilor.Utils;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>An input row as the channel list has them: its cells come from a [Column] array.</summary>
    public class TestInputNode : Group
    {
        public TestInputNode(string name, float height) : base(height)
        {
            Name = name;
            AssignAssociatedColumns = true;
            RowEdit = true;
        }

        public string Name { get; set; }

        public string Range { get; set; } = "10 V";

        [Column]
        public string[] CellValues
        {
            get { return new[] { "", Name, Range }; }
        }
    }

    /// <summary>A device found on the network, shown by data binding as in the device finder.</summary>
    public class TestDevice
    {
        public string DeviceName { get; set; }
        public string Address { get; set; }
        public TestDeviceInfo Info { get; set; }
    }

    public class TestDeviceInfo
    {
        public string Model { get; set; }
    }

    public class TestDeviceNode : Group
    {
        public TestDeviceNode(float height) : base(height) { }
    }

    public class ControlsTests
    {
        /// <summary>Runs WinForms code on the one UI thread of the test run (see UiThread).</summary>
        internal static void Ui(Action action) => UiThread.Run(action);

        private static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
        }

        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private static DirectoryCopierDialog NewCopierDialog(string source, string target)
        {
            DirectoryCopierDialog dialog = new DirectoryCopierDialog();
            CopyPathItem item = new CopyPathItem();
            item.DestPath = target;
            item.SrcPaths.Add(source);
            dialog.CopyItems.Add(item);
            return dialog;
        }

        private static void Paint(Control control)
        {
            control.Invalidate();
            control.Update();
            Application.DoEvents();
        }

        /// <summary>A point of a row on the table panel (content to client coordinates).</summary>
        private static Point PointOf(TableControl table, RectangleF bounds)
        {
            return new Point((int)(bounds.X + bounds.Width / 2) + table.Table.AutoScrollPosition.X, (int)(bounds.Y + bounds.Height / 2) + table.Table.AutoScrollPosition.Y);
        }

        private static void Click(TableControl table, RectangleF bounds, int clicks = 1)
        {
            Point p = PointOf(table, bounds);
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, clicks, p.X, p.Y, 0);
            Call(table.Table, "OnMouseDown", e);
            Call(table.Table, "OnMouseUp", e);
            if (clicks == 2)
                Call(table.Table, "OnMouseDoubleClick", e);
        }

        private static TableControl NewChannelTable(Form form)
        {
            TableControl table = new TableControl();
            table.Dock = DockStyle.Fill;
            table.EnableMainColumnHeader = true;
            AssociatedColumns columns = new AssociatedColumns();
            columns.Name = "Input";
            columns.NodeBindingType = typeof(TestInputNode).FullName;
            columns.IsMainColumn = true;
            columns.Columns.AddRange(new[] { new Column("Icon") { Width = 25, DrawHeader = false }, new Column("Name") { Width = 150 }, new Column("Range", false) { Width = 80 } });
            table.AssociatedColumns.Add(columns);
            form.Controls.Add(table);
            return table;
        }

        [Fact]
        public void TableControl_FillTreeExpandSelectAndEditCell()
        {
            Ui(() =>
            {
                using (Form form = new Form { Size = new Size(500, 300) })
                {
                    TableControl table = NewChannelTable(form);
                    Group device = new Group("Device 0", table.NodeHeight);
                    for (int i = 0; i < 3; i++)
                        device.Children.Add(new TestInputNode("Input " + i, table.NodeHeight));
                    table.Nodes.Add(device);
                    int selectionChanges = 0;
                    table.SelectionChanged += (s, e) => selectionChanges++;
                    TextBox editor = null;
                    table.CellDoubleClick += (s, e) =>
                    {
                        if (e.CellIndex != 1)
                            return;
                        TestInputNode node = (TestInputNode)e.Node;
                        editor = new TextBox { Text = node.Name };
                        editor.TextChanged += (a, b) => node.Name = editor.Text;
                        e.Control = editor;
                    };
                    form.Show();
                    Paint(table.Table);
                    TestInputNode first = (TestInputNode)device.Children[0], second = (TestInputNode)device.Children[1];
                    Assert.True(first.Bounds.IsEmpty);

                    // The expander box expands the device; its inputs get rows below it, one cell
                    // per column, and take the "Input" column set by their type.
                    Point expander = PointOf(table, device.ExpanderBounds);
                    Call(table.Table, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, expander.X, expander.Y, 0));
                    Assert.True(device.IsExpanded);
                    Paint(table.Table);
                    Assert.Same(table.AssociatedColumns[0], first.AssociatedColumns);
                    Assert.Equal(3, first.CellBounds.Count);
                    Assert.True(first.Bounds.Top >= device.Bounds.Bottom && second.Bounds.Top >= first.Bounds.Bottom);
                    Assert.Equal(first.CellBounds[1].Right, first.CellBounds[2].Left);

                    Click(table, first.CellBounds[1]);
                    Assert.Same(first, table.SelectedNode);
                    Assert.Equal(1, selectionChanges);
                    Call(table.Table, "OnKeyDown", new KeyEventArgs(Keys.Down | Keys.Shift));
                    Assert.Equal(new Node[] { first, second }, table.SelectedNodes.ToArray());

                    // A control put into the double-click arguments edits the cell until Enter.
                    Click(table, first.CellBounds[1], 2);
                    Assert.NotNull(editor);
                    Assert.Contains(editor, table.Table.Controls.Cast<Control>());
                    editor.Text = "Renamed";
                    Call(table.Table, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 1, table.Table.Height - 2, 0));
                    Assert.DoesNotContain(editor, table.Table.Controls.Cast<Control>());
                    Assert.Equal("Renamed", first.Name);

                    // Cells of a column that does not allow editing keep no editor.
                    editor = null;
                    table.CellDoubleClick += (s, e) => { if (e.CellIndex == 2) e.Control = editor = new TextBox(); };
                    Click(table, first.CellBounds[2], 2);
                    Assert.DoesNotContain(editor, table.Table.Controls.Cast<Control>());

                    // Collapsing hides the inputs again; a removed input leaves the selection.
                    device.IsExpanded = false;
                    device.Children.Remove(second);
                    Assert.DoesNotContain(second, table.SelectedNodes);
                }
            });
        }

        [Fact]
        public void TableControl_BindsListItemsToNodesLikeTheDeviceFinder()
        {
            Ui(() =>
            {
                using (Form form = new Form())
                {
                    TableControl table = new TableControl { Dock = DockStyle.Fill };
                    AssociatedColumns devices = new AssociatedColumns { Name = "Device", AssociatedType = typeof(TestDevice).FullName, NodeBindingType = typeof(TestDeviceNode).FullName, NodeBindingAssembly = "Solrilor.Tests" };
                    devices.Columns.AddRange(new[] { new Column("Name") { DataPropertyName = "DeviceName" }, new Column("Address") { DataPropertyName = "Address" } });
                    AssociatedColumns infos = new AssociatedColumns { Name = "Info", AssociatedType = typeof(TestDeviceInfo).FullName };
                    infos.Columns.Add(new Column("Model") { DataPropertyName = "Model" });
                    table.AssociatedColumns.AddRange(new[] { devices, infos });
                    form.Controls.Add(table);
                    BindingList<TestDevice> list = new BindingList<TestDevice>();
                    list.Add(new TestDevice { DeviceName = "tpc-a", Address = "127.0.0.1:10010", Info = new TestDeviceInfo { Model = "M1" } });
                    table.DataSource = new BindingSource { DataSource = list };
                    form.Show();

                    Assert.Single(table.Nodes);
                    TestDeviceNode node = Assert.IsType<TestDeviceNode>(table.Nodes[0]);
                    Assert.Same(list[0], node.BindableModelValue);
                    node.IsExpanded = true;
                    Paint(table.Table);
                    Assert.Equal(new object[] { "tpc-a", "127.0.0.1:10010" }, GetCellValues(table, node));
                    Node child = Assert.Single(node.Children);
                    Assert.Equal(new object[] { "M1" }, GetCellValues(table, child));

                    list.Add(new TestDevice { DeviceName = "tpc-b" });
                    Assert.Equal(2, table.Nodes.Count);
                    table.SelectedNode = table.Nodes[1];
                    list.RemoveAt(1);
                    Assert.Single(table.Nodes);
                    Assert.Null(table.SelectedNode);
                }
            });
        }

        private static object[] GetCellValues(TableControl table, Node node)
        {
            return ((List<object>)typeof(TableControl).GetMethod("GetCellValues", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(table, new object[] { node })).ToArray();
        }

        [Fact]
        public void TableControl_ColumnWidthsLayoutAndHeaderSorting()
        {
            Ui(() =>
            {
                using (Form form = new Form { Size = new Size(500, 300) })
                {
                    TableControl table = NewChannelTable(form);
                    foreach (string name in new[] { "b", "c", "a" })
                        table.Nodes.Add(new TestInputNode(name, table.NodeHeight));
                    form.Show();
                    Paint(table.Table);

                    // Widths are saved per column set and given back by position.
                    TableColumnWidths widths = table.GetColumnWidths();
                    Assert.Equal(new float[] { 25, 150, 80 }, widths.ColumnWidths[0].Dips.Select(d => d.DIPValue).ToArray());
                    widths.ColumnWidths[0].Dips[1] = 60;
                    table.AssociatedColumns[0].Columns[1].Width = 90;
                    table.SetColumnWidths(widths);
                    Assert.Equal(60f, table.AssociatedColumns[0].Columns[1].Width.DIPValue);

                    // A click on the "Name" header sorts the rows by that cell, a second one turns
                    // the order round.
                    Column nameColumn = table.AssociatedColumns[0].Columns[1];
                    Node any = table.Nodes[0];
                    Point header = new Point((int)(any.CellBounds[1].X + 5), 5);
                    MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, header.X, header.Y, 0);
                    Call(table.Table, "OnMouseUp", click);
                    Assert.Equal(SortType.Ascending, nameColumn.SortType);
                    Paint(table.Table);
                    Assert.Equal("a b c", string.Join(" ", table.Nodes.OrderBy(n => n.Bounds.Y).Select(n => ((TestInputNode)n).Name)));
                    Call(table.Table, "OnMouseUp", click);
                    Paint(table.Table);
                    Assert.Equal("c b a", string.Join(" ", table.Nodes.OrderBy(n => n.Bounds.Y).Select(n => ((TestInputNode)n).Name)));

                    // The column dialog's layout reorders the shown columns; cell indexes stay.
                    TableControlLayout layout = table.GetLayout(false);
                    List<TableColumnDescription> described = layout.AssociatedColumns[0].Columns;
                    described.Reverse();
                    described[0].Visible = false;
                    table.SetLayout(layout);
                    Paint(table.Table);
                    Assert.False(table.AssociatedColumns[0].Columns[2].Visible);
                    Assert.True(any.CellBounds[2].IsEmpty);
                    Assert.True(any.CellBounds[1].X < any.CellBounds[0].X);
                }
            });
        }

        [Fact]
        public void TableControl_DragReordersWithinParentUnlessStartReorderingForbids()
        {
            Ui(() =>
            {
                using (Form form = new Form { Size = new Size(500, 300) })
                {
                    TableControl table = NewChannelTable(form);
                    table.EnableDragDrop = true;
                    Group device = new Group("Device", table.NodeHeight);
                    table.Nodes.Add(device);
                    foreach (string name in new[] { "a", "b", "c" })
                        device.Children.Add(new TestInputNode(name, table.NodeHeight));
                    device.IsExpanded = true;
                    form.Show();
                    Paint(table.Table);
                    Node a = device.Children[0], c = device.Children[2];
                    bool forbid = true;
                    table.StartReordering += (s, e) =>
                    {
                        if (forbid)
                        {
                            e.DargEventArgs.Effect = DragDropEffects.None;
                            e.Handled = true;
                        }
                    };
                    Action<Node, Node> drop = (source, target) =>
                    {
                        DataObject data = new DataObject();
                        data.SetData("Solrilor.Controls.Table.Nodes", new List<Node> { source });
                        Point p = table.Table.PointToScreen(PointOf(table, target.Bounds));
                        DragEventArgs e = new DragEventArgs(data, 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.None);
                        Call(table.Table, "OnDragOver", e);
                        Call(table.Table, "OnDragDrop", e);
                    };
                    drop(c, a);
                    Assert.Same(c, device.Children[2]);
                    forbid = false;
                    drop(c, a);
                    Assert.Equal("c a b", string.Join(" ", device.Children.Select(n => ((TestInputNode)n).Name)));
                    // A node of another parent is not moved.
                    drop(device, a);
                    Assert.Same(device, table.Nodes[0]);
                }
            });
        }

        [Fact]
        public void PasswordDialog_AcceptsTheMatchingPasswordAndReportsCancel()
        {
            string hash = StringHelper.GetMD5Hash("secret", true);
            Assert.False(PasswordDialog.ShowPasswordDialog(null, ""));
            Func<string, bool, bool> answer = (password, ok) =>
            {
                bool result = false;
                Ui(() =>
                {
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        PasswordDialog dialog = Application.OpenForms.OfType<PasswordDialog>().FirstOrDefault();
                        if (dialog == null || !dialog.Visible)
                            return;
                        timer.Stop();
                        Assert.Equal("Password", dialog.Text);
                        Field<TextBox>(dialog, "tbPassword").Text = password;
                        Field<Button>(dialog, ok ? "btOK" : "Cancel").PerformClick();
                    };
                    timer.Start();
                    result = PasswordDialog.ShowPasswordDialog(null, hash);
                    timer.Dispose();
                });
                return result;
            };
            Assert.False(answer("secret", true));
            Assert.True(answer("secret", false));
        }

        [Fact]
        public void InfoDialog_PagesThroughHtmlAndShowsItsText()
        {
            Ui(() =>
            {
                using (InfoDialog dialog = new InfoDialog())
                {
                    dialog.Show();
                    dialog.SetHtml("<html><body><h1>Tip 1</h1><p>Use &amp; enjoy</p></body></html>", "<p>Tip 2</p>", "<p>Tip 3</p>");
                    Button next = Field<Button>(dialog, "btNextQuickTip"), previous = Field<Button>(dialog, "btPreviousQuickTip");
                    ZoomWebBrowser browser = Field<ZoomWebBrowser>(dialog, "wbContent");
                    Assert.True(next.Enabled);
                    Assert.False(previous.Enabled);
                    Assert.Contains("Tip 1", browser.DocumentText);
                    if (browser.Document == null)
                        Assert.Equal("Tip 1\nUse & enjoy", typeof(ZoomWebBrowser).GetProperty("PlainText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(browser));
                    dialog.NextHtml();
                    dialog.NextHtml();
                    dialog.NextHtml();
                    Assert.Contains("Tip 3", browser.DocumentText);
                    Assert.False(next.Enabled);
                    Assert.True(previous.Enabled);
                    dialog.SetHtml("<p>Only</p>");
                    Assert.False(next.Visible);
                    Assert.True(dialog.ShowThisInfo);
                }
            });
        }

        [Fact]
        public void DirectoryCopierDialog_CopiesTheFoldersAndClosesItself()
        {
            string root = TestPaths.NewTempDirectory();
            string source = Path.Combine(root, "data");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "A");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "B");
            string target = Path.Combine(root, "copy");
            Directory.CreateDirectory(target);
            Ui(() =>
            {
                using (DirectoryCopierDialog dialog = NewCopierDialog(source, target))
                {
                    DateTime start = DateTime.Now;
                    dialog.ShowDialog();
                    Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(20));
                }
            });
            Assert.Equal("A", File.ReadAllText(Path.Combine(target, "data", "a.txt")));
            Assert.Equal("B", File.ReadAllText(Path.Combine(target, "data", "sub", "b.txt")));
        }

        [Fact]
        public void DirectoryCopierDialog_CancelAndANoToACopyErrorStopTheCopy()
        {
            // Cancel pressed on the first progress report: the copy stops and its end touches no closed dialog.
            string root = TestPaths.NewTempDirectory();
            string source = Path.Combine(root, "data");
            Directory.CreateDirectory(source);
            for (int i = 0; i < 3000; i++)
                File.WriteAllText(Path.Combine(source, i + ".txt"), "x");
            string target = Path.Combine(root, "copy");
            Directory.CreateDirectory(target);
            Ui(() =>
            {
                BackgroundWorker worker;
                using (DirectoryCopierDialog dialog = NewCopierDialog(source, target))
                {
                    worker = Field<BackgroundWorker>(dialog, "backgroundWorker1");
                    Button cancel = Field<Button>(dialog, "btCancel");
                    worker.ProgressChanged += (s, e) => { if (dialog.Visible) cancel.PerformClick(); };
                    dialog.ShowDialog();
                    Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
                }
                DateTime start = DateTime.Now;
                while (worker.IsBusy && DateTime.Now - start < TimeSpan.FromSeconds(30))
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Application.DoEvents();
            });
            Assert.InRange(Directory.GetFiles(Path.Combine(target, "data")).Length, 0, 2999);

            // A file that cannot be written (a folder has its name) and No to the error: the next file is not copied.
            source = Path.Combine(root, "more");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "A");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "B");
            Directory.CreateDirectory(Path.Combine(target, "more", "a.txt"));
            List<Form> boxes = new List<Form>();
            Ui(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && !boxes.Contains(f)).ToList())
                    {
                        boxes.Add(box);
                        DialogResult answer = ColorSystemTests.AllControls(box).Any(c => c.Text.Replace("&", "") == "No") ? DialogResult.No : DialogResult.OK;
                        box.BeginInvoke((Action)(() => box.DialogResult = answer));
                    }
                };
                timer.Start();
                using (DirectoryCopierDialog dialog = NewCopierDialog(source, target))
                {
                    dialog.ShowDialog();
                    Assert.Equal(DialogResult.Abort, dialog.DialogResult);
                }
                timer.Dispose();
            });
            Assert.False(File.Exists(Path.Combine(target, "more", "sub", "b.txt")));
        }

        [Fact]
        public void NumberAndColourInputs_WorkAsTheirCallersUseThem()
        {
            Ui(() =>
            {
                using (Form form = new Form())
                {
                    // Block size box of the control panel: the Up key steps, a list entry is taken.
                    UpDownEdit upDown = new UpDownEdit();
                    form.Controls.Add(upDown);
                    upDown.Items.AddRange(new object[] { "1k", "2k", "4k" });
                    List<int> steps = new List<int>();
                    int selected = 0, validated = 0;
                    upDown.StepUpDown += (s, e) => steps.Add(e.sign);
                    upDown.ItemSelected += (s, e) => selected++;
                    upDown.TextValidation += (s, e) => validated++;
                    upDown.SelectedIndex = 1;
                    Assert.Equal("2k", upDown.Text);
                    TextBox box = Field<TextBox>(upDown, "_textBox");
                    Call(box, "OnKeyDown", new KeyEventArgs(Keys.Up));
                    upDown.IsSuspended = true;
                    Call(box, "OnKeyDown", new KeyEventArgs(Keys.Down));
                    upDown.IsSuspended = false;
                    Call(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                    Assert.Equal(new[] { 1 }, steps);
                    Assert.Equal(1, validated);
                    ListBox list = Field<ListBox>(upDown, "_list");
                    list.SelectedIndex = 2;
                    Call(upDown, "PickListItem");
                    Assert.Equal("4k", upDown.Text);
                    Assert.Equal(1, selected);

                    // The number boxes of the video player and the flow control: typed text is
                    // taken on Enter, clipped to the range; text that is no number is reset.
                    NumericTextbox number = new NumericTextbox { IsFloatingPoint = false, MinimumValue = 0, MaximumValue = 50 };
                    form.Controls.Add(number);
                    int changes = 0;
                    number.NumberChanged += (s, e) => changes++;
                    Action<string> type = text => { number.SelectAll(); number.SelectedText = text; Call(number, "OnKeyDown", new KeyEventArgs(Keys.Enter)); };
                    type("70");
                    Assert.Equal(50, number.Value);
                    Assert.Equal("50", number.Text);
                    type("x1");
                    Assert.Equal("50", number.Text);
                    Assert.False(number.IsValidNumber);
                    Assert.Equal(1, changes);

                    // The manual-address box of the device finder.
                    IpAddress address = new IpAddress();
                    address.Address = "192.168.1.300:70000";
                    Assert.Equal("192.168.1.255:65535", address.Address);
                    address.Address = "127.0.0.1";
                    Assert.Equal("127.0.0.1:0", address.Address);

                    // A colour picked on the shared plate goes to the button that opened it.
                    ColorButton colorButton = new ColorButton { Size = new Size(60, 24) };
                    form.Controls.Add(colorButton);
                    form.Show();
                    int colorChanges = 0;
                    colorButton.ColorChanged += (s, e) => colorChanges++;
                    RectangleF colorBox = colorButton.ColorBox;
                    Call(colorButton, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, (int)colorBox.X + 2, (int)colorBox.Y + 2, 0));
                    ColorPlateForm plate = (ColorPlateForm)typeof(ColorButton).GetField("_colorForm", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                    Assert.Same(colorButton, plate.Tag);
                    plate.ColorPlate.SelectedColor = Color.Red;
                    Assert.Equal(Color.Red.ToArgb(), colorButton.BackColor.ToArgb());
                    Assert.Equal(1, colorChanges);
                    plate.Hide();

                    // The number format box of the plot text dialog.
                    EngineeringFormat format = new EngineeringFormat();
                    form.Controls.Add(format);
                    int formatChanges = 0;
                    format.NumberFormatChanged += (s, e) => formatChanges++;
                    format.NumberFormat = NumberFormattingMode.Scientific;
                    Assert.Equal(NumberFormattingMode.Scientific, format.NumberFormat);
                    Assert.Equal(1, formatChanges);
                }
            });
        }

        [Fact]
        public void ColorPlate_PicksTheSwatchShownAndNotMoreColours()
        {
            Ui(() =>
            {
                // The drop-down of the colour buttons fills its plate with named colours.
                using (ColorPlateForm form = new ColorPlateForm())
                {
                    ColorPlate plate = form.ColorPlate;
                    int moreColours = 0;
                    plate.MoreColorsClicked += (s, e) => moreColours++;
                    object box = Field<System.Collections.IList>(plate, "_colorBoxBounds")[0];
                    RectangleF swatch = (RectangleF)box.GetType().GetProperty("Bounds").GetValue(box);
                    RectangleF button = Field<RectangleF>(plate, "_buttonBounds");
                    Func<RectangleF, MouseEventArgs> at = r => new MouseEventArgs(MouseButtons.Left, 1, (int)(r.X + r.Width / 2), (int)(r.Y + r.Height / 2), 0);
                    // From the "more colours" button straight onto the first swatch, then a click.
                    Call(plate, "OnMouseMove", at(button));
                    Call(plate, "OnMouseMove", at(swatch));
                    Call(plate, "OnMouseClick", at(swatch));
                    Assert.Equal(Color.AliceBlue.ToArgb(), plate.SelectedColor.ToArgb());
                    Assert.Equal(0, moreColours);
                }
            });
        }

        [Fact]
        public void ColorPlateForm_ColourConfirmedInTheMoreColoursDialogEndsWithOk()
        {
            Ui(() =>
            {
                using (ColorPlateForm form = new ColorPlateForm())
                {
                    form.Show();
                    ColorPlate plate = form.ColorPlate;
                    RectangleF button = Field<RectangleF>(plate, "_buttonBounds");
                    MouseEventArgs atButton = new MouseEventArgs(MouseButtons.Left, 1, (int)(button.X + button.Width / 2), (int)(button.Y + button.Height / 2), 0);
                    // The colour dialog is confirmed with its OK button as it opens.
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible);
                        if (dialog == null)
                            return;
                        timer.Stop();
                        ColorSystemTests.AllControls(dialog).OfType<Button>().First(b => b.Text == "OK").PerformClick();
                    };
                    timer.Start();
                    Call(plate, "OnMouseMove", atButton);
                    Call(plate, "OnMouseClick", atButton);
                    timer.Dispose();

                    Assert.Equal(Color.Black.ToArgb(), plate.SelectedColor.ToArgb());
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    Assert.False(form.Visible);
                }
            });
        }

        [Fact]
        public void ToolBarStrip_RestoredFloatingStateKeepsItsBounds_ClosingItsWindowDisposesBoth()
        {
            Ui(() =>
            {
                using (Form form = new Form { Size = new Size(600, 400) })
                {
                    Solrilor.Controls.ToolBar.ToolBarDockArea area = new Solrilor.Controls.ToolBar.ToolBarDockArea();
                    form.Controls.Add(area);
                    Solrilor.Controls.ToolBar.ToolBarStrip strip = new Solrilor.Controls.ToolBar.ToolBarStrip { Text = "Tools" };
                    strip.Items.Add("Zoom");
                    strip.DockWith(area, 0, 0);
                    form.Show();

                    // A floating layout saved earlier is given back to a docked strip.
                    strip.CurrentState = new Solrilor.Interfaces.WinForms.ToolBar.ToolBarDockState { IsFloating = true, FloatLocation = new Point(300, 200), FloatSize = new Size(250, 80) };

                    Form floatForm = strip.FindForm();
                    Assert.NotSame(form, floatForm);
                    Assert.Equal(new Rectangle(300, 200, 250, 80), floatForm.Bounds);
                    Assert.Equal(new Size(250, 80), strip.CurrentState.FloatSize);

                    // Closing the floating strip's own window disposes the window and the strip.
                    floatForm.Close();
                    Assert.True(floatForm.IsDisposed);
                    Assert.True(strip.IsDisposed);
                }
            });
        }

        [Fact]
        public void NumericControl_TakesItsOwnNumberBackUnderACommaCulture()
        {
            Ui(() =>
            {
                // The number field of the formula editor's pause dialog, on a German system.
                System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try
                {
                    using (NumericControl number = new NumericControl())
                    {
                        number.Value = 1.5;
                        Call(Field<TextBox>(number, "textBox1"), "OnKeyDown", new KeyEventArgs(Keys.Enter));
                        Assert.True(number.IsValidNumber);
                        Assert.Equal(1.5, number.Value);
                    }
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            });
        }

        [Fact]
        public void Containers_GridRowsOverlayAndViewerModes()
        {
            Ui(() =>
            {
                // Task containers of the measurement flow control, two per column.
                GridRowContainer grid = new GridRowContainer { NrOfRows = 2 };
                Control[] panes = Enumerable.Range(0, 3).Select(i => new Panel()).ToArray();
                grid.Controls.AddRange(panes);
                Assert.Equal(1, grid.GetColumn(panes[2]));
                Assert.Equal(0, grid.GetRow(panes[2]));
                Assert.Same(panes[1], grid.GetControlFromPosition(0, 1));
                grid.NrOfRows = 1;
                Assert.Equal(2, grid.GetColumn(panes[2]));

                TextOverlay.DisableOverlay = true;
                Assert.Null(TextOverlay.CreateOverlay(new OverlaySettings(null, "Saving", null)));
                TextOverlay.DisableOverlay = false;
                using (TextOverlay overlay = TextOverlay.CreateOverlay(new OverlaySettings(null, "Saving layout", new Bitmap(32, 32))))
                    Assert.Equal("Saving layout", overlay.Text);

                // A viewer panel shows a child only in the modes the child lists.
                using (Form form = new Form())
                {
                    ViewerPanel viewer = new ViewerPanel();
                    form.Controls.Add(viewer);
                    Label edit = new Label(), always = new Label();
                    viewer.Controls.Add(edit);
                    viewer.Controls.Add(always);
                    viewer.SetVisibleViewModes(edit, (string[])new StringArrayConverter().ConvertFrom("Edit, Print"));
                    viewer.SetVisibleViewModes(always, new[] { "None" });
                    form.Show();
                    viewer.ViewMode = "View";
                    Assert.False(edit.Visible);
                    Assert.True(always.Visible);
                    viewer.ViewMode = "Print";
                    Assert.True(edit.Visible);
                }
            });
        }
    }
}
