/*
 * Builds and keeps current a grouped list of formula functions and input channels. Double-clicking
 * an entry inserts its text into the active editor, and selecting an entry shows its help. The
 * constructor builds the list once and subscribes to four sources of change: the function list,
 * external formula loading, the application version type and velocity data sources. Each change
 * calls RefreshListBox, which saves the list's node state, rebuilds every group through
 * InitializeListBoxGroups and restores the state. ChannelItem rows subscribe to their input's data
 * event so the list repaints when the channel attribute changes. Detach ends those subscriptions
 * before each rebuild and on Dispose, which also removes the other subscriptions.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit;

using Solrilor.FormulaInterface;
using Solrilor.Controls;
using Solrilor.TransPC.Devices;
using Solrilor.Utils;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.DataSources;
using Solrilor.ScalarTables;



namespace Solrilor.FormulaEditor
{
  public partial class FunctionBrowser:UserControl
  {
    /// <summary>
    /// Supplies the functions, groups and active editor; its TraceMath events are subscribed in the
    /// constructor and removed in Dispose.
    /// </summary>
    private FormulaEditorManager _manager;
    private IContentHelper _helper;
    private HelpControl _helpControl;

    /// <summary>
    /// Ends the data subscriptions of the channel items. Every group is a row of the list, expanded
    /// or not, and holds its channel items in its own Items.
    /// </summary>
    private static void DetachChannelItems(ListBoxWithGroups list)
    {
      foreach (object row in list.Items)
      {
        ListBoxGroup group = row as ListBoxGroup;
        if (group == null)
          continue;
        foreach (ListBoxItem item in group.Items)
        {
          // Function rows hold TFuncRec items, so the cast yields null for them and they are left
          // alone.
          ChannelItem channel = item.Item as ChannelItem;
          if (channel != null)
            channel.Detach();
        }
      }
    }

    /// <summary>
    /// Order matters here. InitializeComponent must create the list before InitializeListBoxGroups
    /// fills it. _manager must be set before the build because every group comes from
    /// _manager.TraceMath. _helpControl must be set before the helper is created over its
    /// WebBrowser.
    /// </summary>
    public FunctionBrowser(FormulaEditorManager manager, HelpControl helpControl)
    {
      InitializeComponent();
      ApplicationVersion.Instance.ApplicationVersionTypeChanged += new EventHandler<ApplicationEventArgs>(Instance_ApplicationVersionTypeChanged);


      _manager = manager;
      _manager.TraceMath.MathFunctions.ListChanged += new ListChangedEventHandler(MathFunctions_ListChanged);
      _manager.TraceMath.ExternalFormulasLoaded += new EventHandler(TraceMath_ExternalFormulasLoaded);


      InitializeListBoxGroups();

      _helpControl = helpControl;

      _helper = new SqliteContentHelper(_helpControl.WebBrowser);


      this._helpControl.WebBrowser.Navigating += new WebBrowserNavigatingEventHandler(WebBrowser_Navigating);

      TpcDataSourceManager dataSourceManager = TpcDataSourceManager.Instance;
      dataSourceManager.OnNewDataSource += new EventHandler(instance_OnNewDataSource);
      dataSourceManager.OnDataSourceRemoved += new EventHandler(instance_OnDataSourceRemoved);
    }

    public IContentHelper Helper
    {
      get { return _helper; }
    }

   
    public string DialogFilePath { get; set; }


    /// <summary>
    /// Rows take their enabled flag from tFunc.IsEnabled when they are built, so only an
    /// ItemChanged on the property named Enabled, in any letter case, rebuilds the list; additions,
    /// removals and other property changes are ignored here.
    /// </summary>
    private void MathFunctions_ListChanged(object sender, ListChangedEventArgs e)
    {
      if (e.ListChangedType == ListChangedType.ItemChanged && e.PropertyDescriptor.Name.Equals("Enabled", StringComparison.OrdinalIgnoreCase))
      {
        this.RefreshListBox();
      }
    }

    private void TraceMath_ExternalFormulasLoaded(object sender, EventArgs e)
    {
      this.RefreshListBox();
    }

    private void Instance_ApplicationVersionTypeChanged(object sender, ApplicationEventArgs e)
    {
      RefreshListBox();
    }
 
    private void instance_OnNewDataSource(object sender, EventArgs e)
    {
      // The sender is cast directly, so these handlers expect every raising data source to be a
      // WaveformDataSource. Only velocity sources matter, since those are the only data sources
      // listed as channel rows.
      WaveformDataSource waveformDataSource = (WaveformDataSource) sender;
      if (waveformDataSource.MathType == CalculationType.Velocity)
      {
        RefreshListBox();
      }
    }


    private void instance_OnDataSourceRemoved(object sender, EventArgs e)
    {
      WaveformDataSource waveformDataSource = (WaveformDataSource) sender;
      if (waveformDataSource.MathType == CalculationType.Velocity)
      {
        RefreshListBox();
      }
    }


    private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
      return;
    }



    private void listBoxWithGroups1_MouseClick(object sender, MouseEventArgs e)
    {
    }

    
    
    private void listBoxWithGroups1_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateHelpContent();
    }
    

    
    private void listBoxWithGroups1_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      ListBoxItem listBoxItem = listBoxWithGroups1.SelectedItem as ListBoxItem;
      if (listBoxItem==null) return;

      if (_manager.ActiveEditor==null) return;
      // The item's ClickText is passed to InsertText together with the editor's current selection
      // start and length; without an active editor nothing is inserted.
      TextEditor textEditor = _manager.ActiveEditor.Editor;
      ICSharpCode.AvalonEdit.Editing.TextArea ta = _manager.ActiveEditor.Editor.TextArea;


      if (listBoxItem.Item is TFuncRec)
      {
        TFuncRec functionItem = (TFuncRec) listBoxItem.Item;
        if (functionItem != null)
        {
          TextEditorUtils.InsertText(ta, _manager, functionItem.ClickText, textEditor.SelectionStart, textEditor.SelectionLength);
        }
      }
      else if (listBoxItem.Item is ChannelItem)
      {
        ChannelItem channelItem = (ChannelItem)listBoxItem.Item;
        if (channelItem != null)
        {
          TextEditorUtils.InsertText(ta, _manager, channelItem.ClickText, textEditor.SelectionStart, textEditor.SelectionLength);
        }
      }
    }


    /// <summary>
    /// Removes each of the six subscriptions made in the constructor, so the manager and the
    /// objects reached through Instance stop calling this control, then detaches the channel rows
    /// from their inputs.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // A new delegate for the same method and target compares equal, so this removes the
        // handler added in the constructor.
        ApplicationVersion.Instance.ApplicationVersionTypeChanged -= new EventHandler<ApplicationEventArgs>(Instance_ApplicationVersionTypeChanged);
        _manager.TraceMath.MathFunctions.ListChanged -= MathFunctions_ListChanged;
        _manager.TraceMath.ExternalFormulasLoaded -= TraceMath_ExternalFormulasLoaded;
        this._helpControl.WebBrowser.Navigating -= WebBrowser_Navigating;

        TpcDataSourceManager dataSourceManager = TpcDataSourceManager.Instance;
        dataSourceManager.OnNewDataSource -= instance_OnNewDataSource;
        dataSourceManager.OnDataSourceRemoved -= instance_OnDataSourceRemoved;

        DetachChannelItems(listBoxWithGroups1);
      }
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }


    /// <summary>
    /// A rebuild replaces all rows, so the node state is taken before InitializeListBoxGroups and
    /// applied to the new rows afterwards. An exception while rebuilding or restoring ends the
    /// refresh without being passed on, and layout still resumes in finally.
    /// </summary>
    public void RefreshListBox()
    {
      listBoxWithGroups1.SuspendLayout();
      try
      {
        // save state
        List<NodeState> stateList = this.SaveCurrentListBoxState();

        InitializeListBoxGroups();
        // load state
        this.LoadCurrentListBoxState(stateList);
      }
      catch (Exception)
      {
      }
      finally
      {
        listBoxWithGroups1.ResumeLayout();
      }
    }


    /// <summary>
    /// Old channel rows are detached before Clear so their inputs stop raising events into removed
    /// rows. The first group holds each function from GetAllFunctionsSorted(false) without
    /// filtering. Each named group then lists only functions with a non-empty ListEntry. The group
    /// equal to FormulaEditor.Channels also gets one row per input and one velocity row per
    /// velocity data source linked to an input.
    /// </summary>
    private void InitializeListBoxGroups()
    {
      listBoxWithGroups1.SuspendLayout();
      try
      {
        DetachChannelItems(listBoxWithGroups1);
        listBoxWithGroups1.Items.Clear();

        ListBoxGroup listBoxGroup = null;


        // Add group of all functions
        listBoxGroup = new ListBoxGroup(FormulaEditor.AllFunctions);

        // add all mathfunctions separated from groups
        foreach (TFuncRec tFunc in _manager.TraceMath.GetAllFunctionsSorted(false))
        {
          listBoxGroup.Items.Add(new ListBoxItem(tFunc, tFunc.IsEnabled));
        }

        // add group
        listBoxWithGroups1.Items.Add(listBoxGroup);


        // add all groups
        foreach (string groupEntry in _manager.TraceMath.GetAllGroupsSorted(TraceMath.GroupOrder))
        {
          // add group
          listBoxGroup = new ListBoxGroup(groupEntry);

          // add functions
          foreach (TFuncRec tFunc in _manager.TraceMath.GetAllFunctionsOfGroupSorted(groupEntry, false))
          {
            if (!string.IsNullOrEmpty(tFunc.ListEntry))
            {
              listBoxGroup.Items.Add(new ListBoxItem(tFunc, tFunc.IsEnabled));
            }
          }

          // add input channels
          if (groupEntry.Equals(FormulaEditor.Channels))
          {
            // If reading inputs or data sources fails, the channels group keeps the rows added
            // before the failure and is still added to the list.
            try
            {
              //  inputs
              Input[] inputs = TpcSystemHolder.TheTpcSystem.GetAllInputs();
              foreach (Input input in inputs)
              {
                listBoxGroup.Items.Add(new ListBoxItem(new ChannelItem(listBoxWithGroups1, input)));
              }

              TpcDataSourceManager dataSourceManager = TpcDataSourceManager.Instance;
              WaveformDataSource[] dataSources = dataSourceManager.SearchDataSources(new CalculationType[] { CalculationType.Velocity });
              foreach (WaveformDataSource waveformDataSource in dataSources)
              {
                // A velocity source gets a row only when its first linked source is an input
                // source; the row shows that input with the velocity type.
                TpcInputDataSource tpcInputDataSource = waveformDataSource.FirstLinkedDataSource as TpcInputDataSource;
                if (tpcInputDataSource != null)
                {
                  listBoxGroup.Items.Add(new ListBoxItem(new ChannelItem(listBoxWithGroups1, tpcInputDataSource.Input, CalculationType.Velocity)));
                }
              }

            }
            catch (Exception)
            {
            }
          }

          // add group
          listBoxWithGroups1.Items.Add(listBoxGroup);
        }
      }
      finally
      {
        listBoxWithGroups1.ResumeLayout();
      }
    }

    /// <summary>
    /// Wraps one input as a list entry. _ChAttribute caches the last attribute read, so data events
    /// repaint the list only when the attribute changes, and ToString shows the cached value.
    /// </summary>
    public class ChannelItem
    {
      private readonly Input input;
      
      public ChannelItem(ListBoxWithGroups group, Input input)
      {
        _group = group;
        this.input = input;

        // Starts the cache from the present attribute so the first data event compares against a
        // real value.
        _ChAttribute = ChAttribute;
        // Without a list there is nothing to repaint, so the data event is only subscribed when a
        // list is given; the subscription is removed when the list is rebuilt or disposed.
        if (group != null)
        {
          this.input.NewDataAvailable += input_NewDataAvailable;
        }
      }

      /// <summary>
      /// Removes the data subscription when the list is rebuilt or disposed.
      /// </summary>
      public void Detach()
      {
        this.input.NewDataAvailable -= input_NewDataAvailable;
      }

      private ListBoxWithGroups _group;


      public ChannelItem(ListBoxWithGroups group, Input input, CalculationType type) 
        : this(group, input)
      {
        _type = type;
      }
      

      private string _ChAttribute;

      /// <summary>
      /// Any exception from GetAttribute yields "-", so both the display and the change check get a
      /// string back.
      /// </summary>
      public string ChAttribute
      {
        get
        {
          try
          {
            return input.GetAttribute("ChName");
          }
          catch (Exception)
          {
            return "-";
          }
        }
      }

      /// <summary>
      /// Reads the attribute on every data event and invalidates the whole list only when it
      /// differs from the cache. For example, a changed attribute repaints once, and later equal
      /// reads do nothing.
      /// </summary>
      private void input_NewDataAvailable(object sender, InputNewDataAvailableEventArgs e)
      {
        if (ChAttribute.Equals(_ChAttribute) == false)
        {
          _ChAttribute = ChAttribute;
          _group.Invalidate();
        }
      }


      private CalculationType _type = CalculationType.Standard;

      private string ChannelName()
      {
        switch (_type)
        {
          case CalculationType.Velocity:
            return String.Format("@c{0}{1}{2}", input.Device.DeviceIndex, input.Board.BoardAddress, input.InputIndex + 1);
          default:
            return String.Format("c{0}{1}{2}", input.Device.DeviceIndex, input.Board.BoardAddress, input.InputIndex + 1);
        }
      }

      /// <summary>
      /// Combines the name with the cached attribute, for example c121 (Temp); any exception gives
      /// "-".
      /// </summary>
      public override string ToString()
      {
        try
        {
          return String.Format(ChannelName() + " ({0})", _ChAttribute);
        }
        catch (Exception)
        {
          return "-";
        }
      }

      /// <summary>
      /// The name followed by |, for example c121|, is the text that a double-click inserts for a
      /// channel row.
      /// </summary>
      public string ClickText
      {
        get
        {
          return ChannelName() + "|";
        }
      }
    }



    #region store and restore state

    /// <summary>
    /// RefreshListBox calls this pair around a rebuild so the new rows take back the saved node
    /// state.
    /// </summary>
    public List<NodeState> SaveCurrentListBoxState()
    {
      return listBoxWithGroups1.SaveState();
    }

    public void LoadCurrentListBoxState(List<NodeState>stateList)
    {
      listBoxWithGroups1.LoadState(stateList);
    }



    #endregion

    /// <summary>
    /// A function's help key is its SyntaxName when set. Otherwise only a function whose ClickText
    /// is exactly "[] = |" maps to assignmentStatement, and other functions without a SyntaxName
    /// leave the help unchanged. Every channel row maps to hardwarechannel.
    /// </summary>
    private void UpdateHelpContent()
    {
      ListBoxItem listBoxItem = listBoxWithGroups1.SelectedItem as ListBoxItem;
      if (listBoxItem == null) return;

      //  TPC functions
      if (listBoxItem.Item is TFuncRec)
      {
        TFuncRec tFunc = (TFuncRec)listBoxItem.Item;
        if (tFunc != null)
        {
          if (tFunc.SyntaxName != null)
          {
            _helper.SetHelpContent(tFunc.SyntaxName);
          }
          else
          {
            if (tFunc.ClickText.Equals("[] = |"))
            {
              _helper.SetHelpContent("assignmentStatement");
            }
          }
        }
      }
      //  Hardware channel
      else if (listBoxItem.Item is ChannelItem)
      {
        ChannelItem item = (ChannelItem)listBoxItem.Item;
        _helper.SetHelpContent("hardwarechannel");

      }
    }


  }
}
