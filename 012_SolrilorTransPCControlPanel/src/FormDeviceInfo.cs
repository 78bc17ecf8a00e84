/*
 * Shows the devices of a TransPCSystem and their boards as a grid of rows, with details of the
 * selected row in a property grid. The constructor builds a list of row objects, one device row
 * followed by one row per board, and copies each row's fields into the grid. The rows list stays
 * index-aligned with the grid rows, so the paint, selection and calibrate handlers find a row's
 * object by its grid index. Once the handle exists, hardware changes rebuild the rows; closing the
 * form unsubscribes. Selecting a device checks once per URL for a web page, which the website
 * button opens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.NetworkTpcFinder;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Win32.Dialog;
using Device = Solrilor.TransPC.Devices.Api2.Device;

namespace Solrilor.TransPC.ControlPanel
{
  public partial class FormDeviceInfo : Form
  {
    #region private variables
    /// <summary>
    /// Null when the form was built without a system; every handler then skips hardware work.
    /// </summary>
    private TransPCSystem _system;
    /// <summary>
    /// Index-aligned with dataGridView1's rows; both are replaced together in UpdateHardware. Board
    /// rows are stored here too, since BoardRowInfo derives from DeviceRowInfo.
    /// </summary>
    private List<DeviceRowInfo> rows;
    /// <summary>
    /// Keyed by the device URL, so the website lookup in SetSelectedDevice runs at most once per
    /// URL for the life of the form.
    /// </summary>
    private Dictionary<String, LXIDevice> _cachedList = new Dictionary<string, LXIDevice>();
    /// <summary>
    /// Blocks calibration; callers can update it through IsAutoSequenceActive while the form is
    /// open.
    /// </summary>
    private bool _isAutoSequenceActive;
    #endregion
    #region public methods
    /// <summary>
    /// The grid is filled here, before the form is shown, but the change event is only hooked once
    /// the window handle exists.
    /// </summary>
    public FormDeviceInfo(TransPCSystem system, bool isAutoSequenceActive)
    {
      InitializeComponent();
      _isAutoSequenceActive = isAutoSequenceActive;
      if(null != system)
      {
        _system = system;
        HandleCreated += FormDeviceInfo_HandleCreated;
        UpdateHardware(_system);
      }
    }
    /// <summary>
    /// Read by buttonCalibrate_Click on every click, so setting it takes effect at once.
    /// </summary>
    public bool IsAutoSequenceActive { get => _isAutoSequenceActive; set => _isAutoSequenceActive = value; }
    #endregion
    #region event handlers
    /// <summary>
    /// Raised by InstalledHardwareChanged; rebuilds both the row list and the grid.
    /// </summary>
    private void TransPCSystem_StatusChanged(object sender, EventArgs e)
    {
      using(TpcControlsTracer.Tracer.CreateActivity("FormDeviceInfo.StatusChanged"))
      {
        UpdateHardware(_system);
      }
    }

    /// <summary>
    /// Starts calibration on the device of each selected row. Board rows carry their device, so
    /// selecting a device and its boards would name the same device several times.
    /// </summary>
    private void buttonCalibrate_Click(object sender, EventArgs e)
    {
      if(_isAutoSequenceActive)
      {
        MsgBox.Show("Can't calibrate while an auto sequence is active.");
        return;
      }
      // Tracks the last device started, so a run of selected rows that share a device calls
      // StartCalibration once.
      Device lastDevice = null;
      foreach(DataGridViewRow row in dataGridView1.SelectedRows)
      {
        if(lastDevice != rows[row.Index].Device)
        {
          lastDevice = rows[row.Index].Device;
          try
          {
            lastDevice.StartCalibration();
          }
          catch(TransPCException ex)
          {
            // An auto sequence already running is not treated as an error and the loop goes on;
            // any other error is traced, shown, and stops the devices not yet reached.
            if(ex.ErrorCode != Solrilor.TpcAccess.Enumerations.ErrorCode.Warning_AutoSequenceAlreadyActive)
            {
              TpcControlsTracer.Tracer.Trace(TraceEventType.Warning, ex.Message);
              MsgBox.Show(ex.Message);
              return;
            }

          }
        }

      }
    }
    /// <summary>
    /// Fills the row background with the row's state colour, or the selection colour, before cells
    /// paint. Device rows suppress all cell painting, so the grid draws nothing else for them and
    /// RowPostPaint draws their text.
    /// </summary>
    private void dataGridView1_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
    {
      if(e.RowIndex < 0)
      {
        return;
      }
      // A device row keeps its text only in the first column, and RowPostPaint draws it across all
      // columns as a header line.
      if(IsDeviceRow(e.RowIndex))
      {
        e.PaintParts = DataGridViewPaintParts.None;
      }
      // Borders are removed for every row; RowPostPaint draws the left and right edges of device
      // rows itself.
      e.PaintParts = e.PaintParts & ~DataGridViewPaintParts.Border;
      // Color the background
      Color background = rows[e.RowIndex].Color;
      if((e.State & DataGridViewElementStates.Selected) != 0)
      {
        background = e.InheritedRowStyle.SelectionBackColor;
      }
      using(Brush br = new SolidBrush(background))
      {
        e.Graphics.FillRectangle(br, e.RowBounds);
      }
    }

    /// <summary>
    /// Draws the header line of a device row after the grid's own painting, which RowPrePaint
    /// suppressed.
    /// </summary>
    private void dataGridView1_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
    {
      if(e.RowIndex < 0)
      {
        return;
      }
      if(IsDeviceRow(e.RowIndex))
      {
        // Spans the visible columns minus the horizontal scroll. Example: columns 300 wide,
        // scrolled 50: width 300 - 50 + 1 = 251.
        Rectangle rect = new Rectangle(0, e.RowBounds.Top, dataGridView1.Columns.GetColumnsWidth(DataGridViewElementStates.Visible) - dataGridView1.HorizontalScrollingOffset + 1, e.RowBounds.Height);
        // Draw the borders left and right
        using(Pen border = new Pen(dataGridView1.GridColor))
        {
          e.Graphics.DrawLine(border, e.RowBounds.Left, e.RowBounds.Top, e.RowBounds.Left, e.RowBounds.Bottom);
          e.Graphics.DrawLine(border, e.RowBounds.Right - 1, e.RowBounds.Top, e.RowBounds.Right - 1, e.RowBounds.Bottom);
        }
        // Created inside the try so the finally disposes it after either colour branch.
        SolidBrush fontBrush = null;
        // Color the header text
        try
        {
          if((e.State & DataGridViewElementStates.Selected) != 0)
          {
            fontBrush = new SolidBrush(e.InheritedRowStyle.SelectionForeColor);
          }
          else
          {
            fontBrush = new SolidBrush(e.InheritedRowStyle.ForeColor);
          }
          // Draw the device id in the header
          object cellValue = dataGridView1.Rows.SharedRow(e.RowIndex).Cells[0].Value;
          if(null != cellValue)
          {
            String text = cellValue.ToString();
            Rectangle textRect = rect;
            // Moves the text left by the scroll offset and widens it by the same amount, so the
            // text scrolls with the grid while its right end stays put; the +2 and -2 that follow
            // leave a two-pixel left margin.
            textRect.X -= dataGridView1.HorizontalScrollingOffset;
            textRect.Width += dataGridView1.HorizontalScrollingOffset;
            textRect.X += 2;
            textRect.Width -= 2;
            // Vertically center one line of text in the row (Mono's row style has no font; the
            // grid's is the one inherited).
            Font font = e.InheritedRowStyle.Font ?? dataGridView1.Font;
            // Integer centring: a row 18 high with a font 13 high moves the text down by (18 - 13)
            // / 2 = 2.
            textRect.Y += (rect.Height - font.Height) / 2;
            textRect.Height = font.Height;
            RectangleF clip = textRect;
            // Makes the clip start at x = 1 and end where rect ends. Example, scrolled 50 with
            // rect width 251: textRect.X = -48 and width 299, so the clip width becomes 299 - (1 -
            // (-48)) = 250, running from x 1 to 251.
            clip.Width -= 1 - clip.X;
            clip.X = 1;
            // Clip the device id with the cell width
            RectangleF oldRect = e.Graphics.ClipBounds;
            e.Graphics.SetClip(clip);
            e.Graphics.DrawString(text, font, fontBrush, textRect);
            e.Graphics.SetClip(oldRect);
          }
        }
        finally
        {
          fontBrush.Dispose();
        }
      }
    }
    /// <summary>
    /// Only a single selection fills the property grid and the website controls; none or several
    /// selected clears both. The calibrate button still works on any number of rows.
    /// </summary>
    private void dataGridView1_SelectionChanged(object sender, EventArgs e)
    {
      if(1 != dataGridView1.SelectedRows.Count)
      {
        // No row selected or more than one row selected
        propertyGrid1.SelectedObject = null;
        SetSelectedDevice(null);
      }
      else
      {
        int selectedRow = dataGridView1.SelectedRows[0].Index;
        // FakePropertyGridAdapter wraps the row's descriptor list; a board row lists board and
        // input details, a device row lists device details.
        propertyGrid1.SelectedObject = new FakePropertyGridAdapter(rows[selectedRow].GetProperties());
        // Board rows are DeviceRowInfo too, so this branch takes both kinds; a board row's Device
        // is the one passed from board.Device in its constructor.
        if(rows[selectedRow] is DeviceRowInfo)
        {
          DeviceRowInfo drInfo = rows[selectedRow];
          SetSelectedDevice(drInfo.Device);
        }
        else if(rows[selectedRow] is BoardRowInfo)
        {
          BoardRowInfo brInfo = (BoardRowInfo)rows[selectedRow];
          SetSelectedDevice(brInfo.Board.Device);
        }
      }
      //Enable calibrate button when minimum one selected row
      buttonCalibrate.Enabled = dataGridView1.SelectedRows.Count > 0;
    }

    /// <summary>
    /// Subscribing here, rather than in the constructor, means an update can only arrive once the
    /// form has a window to draw in.
    /// </summary>
    private void FormDeviceInfo_HandleCreated(object sender, EventArgs e)
    {
      if(null != _system)
      {
        _system.InstalledHardwareChanged += TransPCSystem_StatusChanged;
      }
    }
    /// <summary>
    /// Unsubscribes so the system no longer calls into the closed form.
    /// </summary>
    private void FormDeviceInfo_FormClosing(object sender, FormClosingEventArgs e)
    {
      if(null != _system)
      {
        _system.InstalledHardwareChanged -= TransPCSystem_StatusChanged;
      }
    }
    /// <summary>
    /// Tag holds the address built by SelectDevice; a null Tag or a failed start throws, and the
    /// exception is swallowed so the click does nothing.
    /// </summary>
    private void btWebsite_Click(object sender, EventArgs e)
    {
      try
      {
        String ipAdress = btWebsite.Tag.ToString();
        ProcessStartInfo psi = new ProcessStartInfo(ipAdress);
        Process.Start(psi);
      }
      catch(Exception)
      {

      }

    }
    #endregion

    #region private methods
    /// <summary>
    /// Rebuilds rows and grid from scratch, then shows the temperature column only when some board
    /// reports a temperature above zero.
    /// </summary>
    private void UpdateHardware(TransPCSystem system)
    {
      if(null == system)
      {
        return;
      }
      rows = GetBoardInfo();
      SetRowsToGrid();
      List<Board> boards = system.GetAllBoards();
      bool showTemperature = false;
      // The board's position within its device selects its entry in BoardTemp, so only boards
      // whose position has an entry there are checked.
      for(int i = 0; i < boards.Count; i++)
      {
        TemperatureStatus ts = boards[i]?.Device?.Status?.TemperatureStatus;
        // IndexOf is only called when a status exists; -1 or a missing status skips the board.
        int index = ts != null ? boards[i].Device.Boards.IndexOf(boards[i]) : -1;
        // Example: a board third in its device's list has index 2; if BoardTemp has at least three
        // entries and entry 2 is 45000, the value is above zero and the column is shown.
        if(ts != null && index >= 0 && ts.BoardTemp.WithinRange(index))
        {
          int chipTemp = ts.BoardTemp[index];
          showTemperature |= (chipTemp > 0);
        }
      }
      ColumnTemperature.Visible = showTemperature;
      // The wider left pane makes room for the temperature column; both widths go through
      // ToPixels.
      splitContainer1.SplitterDistance = showTemperature ? 380.ToPixels() : 320.ToPixels();
    }
    /// <summary>
    /// Lists each device as a device row followed by one row per board, in the order of
    /// _system.Devices and dev.Boards.
    /// </summary>
    private List<DeviceRowInfo> GetBoardInfo()
    {
      // Get some information from each board and put them in its own RowInfo
      var deviceInfo = new List<DeviceRowInfo>();
      try
      {
        foreach(Device dev in _system.Devices)
        {
          try
          {
            // Rows added before a TransPCException stay in the list; the catch then appends an
            // error row for the same device after them.
            deviceInfo.Add(new DeviceRowInfo(dev));
            foreach(Board brd in dev.Boards)
            {
              deviceInfo.Add(new BoardRowInfo(brd));
            }
            TpcControlsTracer.Tracer.Trace(TraceEventType.Information, "FormDeviceInfo: Added row for device {0}", dev.Info.Url);
          }
          catch(TransPCException ex)
          {
            TpcControlsTracer.Tracer.TraceException(TraceEventType.Warning, "FormDeviceInfo: Error adding device row", ex);
            // This row keeps the exception, which turns its colour to the error colour and appends
            // the message to its text.
            deviceInfo.Add(new DeviceRowInfo(dev, ex));
          }
        }
      }
      catch(Exception)
      {
      }
      return deviceInfo;
    }
    /// <summary>
    /// Clears the grid and adds one grid row per entry, keeping grid indices equal to indices in
    /// rows.
    /// </summary>
    private void SetRowsToGrid()
    {
      dataGridView1.Rows.Clear();
      foreach(RowInfo info in rows)
      {
        // Device rows give one value (the first column); board rows give five or six.
        dataGridView1.Rows.Add(info.GetFields());
      }
    }
    /// <summary>
    /// Out-of-range indices count as not device rows; any row that is not a BoardRowInfo counts as
    /// a device row.
    /// </summary>
    private bool IsDeviceRow(int rowIndex)
    {
      if(rowIndex < 0 || rowIndex >= rows.Count)
      {
        return false;
      }
      return !(rows[rowIndex] is BoardRowInfo);
    }
    /// <summary>
    /// Updates the label and website button for a device, or for none when device is null. Any
    /// exception, for example from the URL split or the website check, falls back to the no-device
    /// state.
    /// </summary>
    private void SetSelectedDevice(Device device)
    {
      try
      {
        if(null == device)
        {
          SelectNoDevice();
          return;
        }
        // A URL seen before skips the network check, and SelectDevice leaves the button enabled.
        if(_cachedList.ContainsKey(device.Info.Url))
        {
          SelectDevice(device);
          return;
        }
        String[] ipAdress = device.Info.Url.Split(':');
        LXIDevice lxiDevice;
        bool hasWebSite = NetworkHelper.HasWebsite(ipAdress[0], out lxiDevice);
        // Add runs only after the ContainsKey check above, so a URL is never added twice.
        _cachedList.Add(device.Info.Url, lxiDevice);
        // Without a website the label shows the device and the button is disabled.
        SelectDevice(device);
        // Runs after SelectDevice, which enabled the button, so the first check for a device
        // decides whether it stays enabled.
        btWebsite.Enabled = hasWebSite;
      }
      catch(Exception)
      {
        SelectNoDevice();
      }
    }
    private void SelectDevice(Device device)
    {
      lbSelectedDevice.Text = string.Format(ResTpcControls.SelectedDevice, device.Info.DeviceName + " (" + device.Info.Url + ")");
      btWebsite.Enabled = true;
      // Stores the address btWebsite_Click opens: the host part with the port dropped.
      btWebsite.Tag = "http://" + device.Info.Url.Split(':')[0];
    }
    private void SelectNoDevice()
    {
      btWebsite.Enabled = false;
      lbSelectedDevice.Text = string.Format(ResTpcControls.SelectedDevice, "None");
    }
    /// <summary>
    /// The grid is scaled by the helper before the base class scales the form's controls.
    /// </summary>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
      WinFormsScalingHelper.ScaleDataGridView(factor, dataGridView1);
      base.ScaleControl(factor, specified);
    }
    #endregion
    #region Row-Classes


    #region class RowInfo
    /// <summary>
    /// Base row: holds the device, supplies the grid values and property grid entries, and defines
    /// equality by device.
    /// </summary>
    class RowInfo
    {
      public Device Device;
      public RowInfo(Device device)
      {
        Device = device;
      }
      public virtual Object[] GetFields()
      {
        // A single value, the URL, placed in the first column.
        return new Object[] { Device.Info.Url, };
      }
      /// <summary>
      /// Builds the device's property grid entries; any exception ends the list early and returns
      /// the entries added so far.
      /// </summary>
      public virtual List<FakePropertyDescriptor> GetProperties()
      {
        var ret = new List<FakePropertyDescriptor>();
        try
        {
          DeviceInfo info = Device.Info;
          // Hex format: a DeviceId of 255 gives "FF".
          string idString = String.Format("{0:X}", info.DeviceId);
          ret.Add(new FakePropertyDescriptor("Device", "Device", info.DeviceName, string.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "ID", idString, String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Description", info.DeviceDescription, String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Simulation Mode", info.IsSimulatedHardware, String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Server Version", info.ServerSoftwareVersion.ToString(), String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Host", info.Url.Split(':')[0], String.Empty, true));
          // A URL without a colon throws here, so the list stops after "Host".
          ret.Add(new FakePropertyDescriptor("Device", "Port", info.Url.Split(':')[1], String.Empty, true));
          // A server reporting version 1.1.1 shows only the entries above.
          if(info.ServerSoftwareVersion == new Version(1, 1, 1))
          {
            //Version 1.1.1 Only for data transfer -> no information available.
            return ret;
          }
          // X12 pads to twelve hex digits: 0x1A2B gives "000000001A2B".
          ret.Add(new FakePropertyDescriptor("Device", "MAC Address", String.Format("{0:X12}", info.DeviceMACAddress), String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Use Device Time", info.UseLocalTime, String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Auto start Measurement", info.AutoStartMeasurement, String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Auto start AutoSequence", info.AutoStartAutoSequence, String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Server Port 1", info.ServerPort1, String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Server Port 2", info.ServerPort2, String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Target Port", info.TargetPort, String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "2in1 enabled", info.TwoinOneEnabled, string.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Data File", info.DataFileName, String.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Number of Backup Files", info.NumberOfBackupFiles, string.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Harddisk Flush Interval", info.HdFlushInterval.ToString() + "s", string.Empty, true));
          ret.Add(new FakePropertyDescriptor("Device", "Write Trough Cache", info.WriteTroughCache, string.Empty, true));
          bool hasTemp;
          string tempValue = GetCPUTemperature(out hasTemp);
          if(hasTemp)
          {
            ret.Add(new FakePropertyDescriptor("Device", "CPU Temperature", tempValue, String.Empty, true));
          }
        }
        catch(Exception)
        {

        }
        return ret;
      }
      /// <summary>
      /// CPUTemp is divided by 1000, so 52300 gives 52.3 before formatting. A missing device,
      /// status or temperature status yields 0, and 0 counts as no temperature.
      /// </summary>
      protected string GetCPUTemperature(out bool hasTemperature)
      {
        double temp = Device?.Status?.TemperatureStatus?.CPUTemp / 1000D ?? 0D;
        if(temp != 0)
        {
          hasTemperature = true;
        }
        else
        {
          hasTemperature = false;
        }
        string value = temp.NumberToString(NumberFormattingMode.NoScaling, 1, "NoUnit");
        value += " °C";
        return value;
      }
      /// <summary>
      /// A null left side gives false, so null == null is false here; otherwise equality goes
      /// through Equals.
      /// </summary>
      public static bool operator ==(RowInfo lhs, RowInfo rhs)
      {
        if(ReferenceEquals(null, lhs))
        {
          return false;
        }
        return lhs.Equals(rhs);
      }
      public static bool operator !=(RowInfo lhs, RowInfo rhs)
      {
        return !(lhs == rhs);
      }
      /// <summary>
      /// Equal only for the same instance or the same exact runtime type with matching fields, so a
      /// device row never equals a board row of the same device.
      /// </summary>
      public override bool Equals(object obj)
      {
        if(ReferenceEquals(this, obj))
        {
          return true;
        }
        if(ReferenceEquals(null, obj))
        {
          return false;
        }
        if(obj.GetType() != this.GetType())
        {
          return false;
        }
        return CompareFields((RowInfo)obj);
      }

      public override int GetHashCode()
      {
        // Subclasses fold further fields into this hash.
        return Device.GetHashCode();
      }
      protected virtual bool CompareFields(RowInfo other)
      {
        return Device == other.Device;
      }
    }
    #endregion
    #region class DeviceRowInfo
    /// <summary>
    /// Device row: adds a state colour and a status text, and can carry the exception raised while
    /// its boards were read.
    /// </summary>
    class DeviceRowInfo : RowInfo
    {
      private TransPCException exception;
      public DeviceRowInfo(Device device)
        : base(device)
      {
        exception = null;
      }
      public DeviceRowInfo(Device device, TransPCException exception)
        : base(device)
      {
        this.exception = exception;
      }
      /// <summary>
      /// Read by RowPrePaint on every paint. An exception gives the error colour; otherwise Ok
      /// gives the normal colour, an active calibration the calibrating colour, and any other state
      /// the error colour.
      /// </summary>
      public Color Color
      {
        get
        {
          if(null != exception)
          {
            TpcControlsTracer.Tracer.Trace(TraceEventType.Verbose, "FormDeviceInfo.DeviceRowInfo.Color: device:{0}; exception-state", Device);
            return Colors.DeviceErrorBack;
          }

          TpcControlsTracer.Tracer.Trace(TraceEventType.Verbose, "FormDeviceInfo.DeviceRowInfo.Color: device:{0}; state:{1}", Device, Device.Status.DeviceCurrentState);

          switch(Device.Status.DeviceCurrentState)
          {
            case DeviceCurrentState.Ok:
              return Colors.DeviceNormalBack;
            case DeviceCurrentState.Busy_CalibrationActive:
              return Colors.DeviceCalibratingBack;
            default:
              return Colors.DeviceErrorBack;
          }

        }
      }
      /// <summary>
      /// Joins name, URL, the CPU temperature if it is non-zero, and then either the exception
      /// message or, for states other than Ok, the device's error text. Example: "Name  (host:port)
      /// CPU: 52.3 °C".
      /// </summary>
      public override object[] GetFields()
      {
        bool hasTemp;
        String devInfo = GetCPUTemperature(out hasTemp);
        String devState = "";
        if(hasTemp)
        {
          devState = string.Format("{0}  ({1}) CPU: {2}", Device.Info.DeviceName, Device.Info.Url, devInfo);
        }
        else
        {
          devState = string.Format("{0}  ({1})", Device.Info.DeviceName, Device.Info.Url);
        }
        if(null != exception)
        {
          TpcControlsTracer.Tracer.Trace(TraceEventType.Verbose, "FormDeviceInfo.DeviceRowInfo.GetFields: device:{0}; exception-state", Device);
          devState += " - " + exception.Message;
        }
        else
        {
          TpcControlsTracer.Tracer.Trace(TraceEventType.Verbose, "FormDeviceInfo.DeviceRowInfo.GetFields: device:{0}; state:{1}", Device, Device.Status.DeviceCurrentState);
          if(Device.Status.DeviceCurrentState != DeviceCurrentState.Ok)
          {
            devState += " - " + TransPCSystem.ErrorToString(Device.Status.NativeDeviceErrorCode);
          }
        }
        return new Object[] { devState };
      }
      public override int GetHashCode()
      {
        // Adds the Info hash to the device hash from the base class.
        return base.GetHashCode() * 29 + Device.Info.GetHashCode();
      }
    }
    #endregion

    #region class BoardRowInfo

    /// <summary>
    /// Board row. It uses the board's device as its Device, so colour and calibration follow the
    /// device.
    /// </summary>
    class BoardRowInfo : DeviceRowInfo
    {
      public Board Board;
      public BoardRowInfo(Board board)
        : base(board.Device)
      {
        Board = board;
      }

      /// <summary>
      /// Looks the board up in its device's board list to find its entry in BoardTemp; a board not
      /// in that list gives an empty string and false.
      /// </summary>
      private string GetBoardTemperature(out bool hasTemperature)
      {
        string theString = string.Empty;
        int index = Device.Boards.IndexOf(Board);
        hasTemperature = false;
        if(index >= 0)
        {
          // Divided by 1000 like the CPU value; a missing status chain gives 0, which is reported
          // as no temperature.
          double temp = Device?.Status?.TemperatureStatus?.BoardTemp[index] / 1000D ?? 0D;
          string value = temp.NumberToString(NumberFormattingMode.NoScaling, 1, "NoUnit");
          if(temp != 0)
          {
            theString = value + " °C";
            hasTemperature = true;
          }
        }
        return theString;
      }

      /// <summary>
      /// The first value is empty so the device column stays blank; the rest fill board, inputs,
      /// speed and memory. Temperature is appended only when non-zero, giving five or six values.
      /// </summary>
      public override object[] GetFields()
      {
        bool hasTemp;
        String boardTemp = GetBoardTemperature(out hasTemp);
        var ret = new List<object>();
        ret.Add(string.Empty);
        ret.Add(Board.BoardAddress);
        ret.Add(Board.Info.NumberOfInputs.ToString());
        ret.Add(PhysicalUnit.Hertz.NumberToString(Board.Info.MaximumSampleRate));
        // Total memory is the block length times the input count; 4 inputs of 1000 each give 4000
        // before formatting.
        ret.Add(BinaryUnit.Unit.NumberToString(Board.Info.MaximumBlockLength * Board.Inputs.Count));
        if(hasTemp)
        {
          ret.Add(boardTemp);
        }
        return ret.ToArray();
      }
      public override int GetHashCode()
      {
        return base.GetHashCode() * 29 + Board.GetHashCode();
      }
      /// <summary>
      /// Compares the board first, then the device through the base class; Equals has already
      /// checked that other is a BoardRowInfo.
      /// </summary>
      protected override bool CompareFields(RowInfo other)
      {
        if(Board != ((BoardRowInfo)other).Board)
        {
          return false;
        }
        return base.CompareFields(other);
      }
      private static string YesNo(bool yes)
      {
        return yes ? "Yes" : "No";
      }
      /// <summary>
      /// Lists board details, then inputs in groups: a run of neighbouring inputs whose compared
      /// fields all match shares one category.
      /// </summary>
      public override List<FakePropertyDescriptor> GetProperties()
      {
        var ret = new List<FakePropertyDescriptor>();
        ret.Add(new FakePropertyDescriptor("Board", "Board", Board.BoardAddress, string.Empty, true));
        ret.Add(new FakePropertyDescriptor("Board", "Serial Number", Board.Info.SerialNr, String.Empty, true));
        ret.Add(new FakePropertyDescriptor("Board", "Number of Inputs", Board.Info.NumberOfInputs, String.Empty, true));
        ret.Add(new FakePropertyDescriptor("Board", "Memory", string.Format("{0} x {1}", Board.Info.NumberOfInputs, BinaryUnit.Unit.NumberToString(Board.Info.MaximumBlockLength)), string.Empty, true));
        ret.Add(new FakePropertyDescriptor("Board", "Speed", PhysicalUnit.Hertz.NumberToString(Board.Info.MaximumSampleRate), String.Empty, true));
        ret.Add(new FakePropertyDescriptor("Board", "Last Factory Calibration", Board.Info.LastFactoryCalibration, String.Empty, true));
        ret.Add(new FakePropertyDescriptor("Board", "Last User Calibration", Board.Info.LastUserCalibration, String.Empty, true));
        ret.Add(new FakePropertyDescriptor("Board", "Hardware Version", Board.Info.HardwareVersion.ToString(), String.Empty, true));
        ret.Add(new FakePropertyDescriptor("Board", "Driver Version", Board.Info.DriverVersion.ToString(), String.Empty, true));
        ret.Add(new FakePropertyDescriptor("Board", "Firmware Version", Board.Info.FirmwareVersion.ToString(), String.Empty, true));
        ret.Add(new FakePropertyDescriptor("Board", "Operation Mode Options", Board.Info.SupportsEcrExtensions ? "ECR" : "None", String.Empty, true));
        ret.Add(new FakePropertyDescriptor("Board", "Averaging Options", Board.Info.Supports16BitAveraging ? "16Bit" : "14Bit", String.Empty, true));
        var triggerInfo = new JoinedStrings(", ");
        if(Board.Info.SupportsSlewRateTrigger)
        {
          triggerInfo.Append("Advanced");
        }
        if(Board.Info.SupportsPowerTrigger)
        {
          triggerInfo.Append("Power");
        }
        // A board with neither the slew-rate nor the power feature is listed as "Standard".
        if(0 == triggerInfo.Count)
        {
          triggerInfo.Append("Standard");
        }
        ret.Add(new FakePropertyDescriptor("Board", "Trigger Options", triggerInfo.ToString(), String.Empty, true));
        bool hasTemp;
        String boardTemp = GetBoardTemperature(out hasTemp);
        if(hasTemp)
        {
          ret.Add(new FakePropertyDescriptor("Board", "Temperature", boardTemp, String.Empty, true));
        }
        for(int i = 0; i < Board.Inputs.Count; i++)
        {
          Input input = Board.Inputs[i];
          int j = i;
          // Extends the group while the next input matches on every compared field. Supports50Ohm
          // is not compared, so a group shows the first input's value for it.
          while(j + 1 < Board.Inputs.Count)
          {
            Input nextInput = Board.Inputs[j + 1];
            if(input.Info.HardwareVersion != nextInput.Info.HardwareVersion ||
                input.Info.AdcResolutionInBits != nextInput.Info.AdcResolutionInBits ||
                input.Info.MaximumAdcSpeed != nextInput.Info.MaximumAdcSpeed ||
                input.Info.SupportsOffsetFullRange != nextInput.Info.SupportsOffsetFullRange ||
                input.Info.HasFilterModuleType1 != nextInput.Info.HasFilterModuleType1 ||
                input.Info.HasDifferentialModuleType1 != nextInput.Info.HasDifferentialModuleType1 ||
                input.Info.SupportsIcp != nextInput.Info.SupportsIcp ||
                input.Info.SupportsIcpProg != nextInput.Info.SupportsIcpProg)
              break;
            j++;
          }
          // Numbers are 1-based. Example: inputs 0-3 where 0-2 match and 3 differs give "Inputs
          // 1-3" and then "Input 4".
          string category = string.Format(j > i ? "Inputs {0}-{1}" : "Input {0}", (input.InputIndex + 1).ToString(), (Board.Inputs[j].InputIndex + 1).ToString());
          ret.Add(new FakePropertyDescriptor(category, "Hardware Version", input.Info.HardwareVersion.ToString(), String.Empty, true));
          ret.Add(new FakePropertyDescriptor(category, "ADC Speed", PhysicalUnit.Hertz.NumberToString(input.Info.MaximumAdcSpeed), String.Empty, true));
          ret.Add(new FakePropertyDescriptor(category, "Supports Full Offset Range", YesNo(input.Info.SupportsOffsetFullRange), String.Empty, true));
          ret.Add(new FakePropertyDescriptor(category, "Filter Module Type AAF", YesNo(input.Info.HasFilterModuleType1), String.Empty, true));
          ret.Add(new FakePropertyDescriptor(category, "Differential Module Type 1", YesNo(input.Info.HasDifferentialModuleType1), String.Empty, true));
          ret.Add(new FakePropertyDescriptor(category, "Integrated Current Power", YesNo(input.Info.SupportsIcp), String.Empty, true));
          ret.Add(new FakePropertyDescriptor(category, "Integrated programmable ICP/IEPE current source", YesNo(input.Info.SupportsIcpProg), String.Empty, true));
          ret.Add(new FakePropertyDescriptor(category, "50 Ohm Coupling", YesNo(input.Info.Supports50Ohm), String.Empty, true));
          // Jumps past the group; the loop's i++ then moves to the first input after it.
          i = j;
        }
        return ret;
      }
    }
    #endregion
    #endregion
  }
}
