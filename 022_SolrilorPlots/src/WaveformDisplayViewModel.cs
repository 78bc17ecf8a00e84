using System.ComponentModel;
using Solrilor.Utils;
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
    /// <summary>
    /// What a ribbon or tool bar binds to for one waveform display: the view switches of the plot
    /// and the block navigation commands. Changes of the plot are passed on as PropertyChanged.
    /// </summary>
    public class WaveformDisplayViewModel : NotifyPropertyChangedBase
    {
        private readonly WaveformDisplay _display;

        public WaveformDisplayViewModel(WaveformDisplay display)
        {
            _display = display;
            JumpToPreviousBlock = new RelayCommand(() => Plot.JumpTimeWindow(false), () => Plot != null);
            JumpToNextBlock = new RelayCommand(() => Plot.JumpTimeWindow(true), () => Plot != null);
            FitBlockToScreen = new RelayCommand(() => Plot.JumpToBlockRange(), () => Plot != null);
            display.MainDrawingBase.PropertyChanged += MainDrawing_PropertyChanged;
        }

        private TransASPlot Plot
        {
            get { return _display.MainDrawing; }
        }

        private TransASPlotBase Base
        {
            get { return _display.MainDrawingBase; }
        }

        private void MainDrawing_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChangedEvent(e.PropertyName);
            if (e.PropertyName == "NumAddCrs")
                RaisePropertyChangedEvent("NrOfCursors");
            if (e.PropertyName == "ShowBlockDescription")
                RaisePropertyChangedEvent("ShowBlockNumbers");
        }

        public RelayCommand JumpToPreviousBlock { get; private set; }

        public RelayCommand JumpToNextBlock { get; private set; }

        public RelayCommand FitBlockToScreen { get; private set; }

        public bool CanLockCursorsOnScreen
        {
            get { return ShowCursors; }
        }

        public bool CanMoveCursorSimultaneously
        {
            get { return ShowCursors; }
        }

        public bool CanShowCursors
        {
            get { return true; }
        }

        public bool CanShowBlockNumbers
        {
            get { return Plot != null; }
        }

        public bool CanShowTriggerLines
        {
            get { return Plot != null; }
        }

        public bool LockCursorsOnScreen
        {
            get { return Base.LockCursorsOnScreen; }
            set { Base.LockCursorsOnScreen = value; RaisePropertyChangedEvent("LockCursorsOnScreen"); }
        }

        public bool MoveCursorSimultaneously
        {
            get { return Base.CursorsLocked; }
            set { Base.CursorsLocked = value; RaisePropertyChangedEvent("MoveCursorSimultaneously"); }
        }

        public bool ShowCursors
        {
            get { return Base.ShowCursors; }
            set
            {
                Base.ShowCursors = value;
                RaisePropertyChangedEvent("CanLockCursorsOnScreen");
                RaisePropertyChangedEvent("CanMoveCursorSimultaneously");
            }
        }

        public bool ShowHorizontalCursors
        {
            get { return Base.ShowHorizontalCursors; }
            set { Base.ShowHorizontalCursors = value; }
        }

        public bool ShowBlockNumbers
        {
            get { return Plot != null && Plot.ShowBlockDescription; }
            set { if (Plot != null) Plot.ShowBlockDescription = value; }
        }

        public bool ShowTriggerLines
        {
            get { return Plot != null && Plot.ShowTriggerLines; }
            set { if (Plot != null) Plot.ShowTriggerLines = value; }
        }

        public bool ShowGrid
        {
            get { return Base.ShowGrid; }
            set { Base.ShowGrid = value; }
        }

        public bool ShowLegend
        {
            get { return Base.ShowLegend; }
            set { Base.ShowLegend = value; }
        }

        public int NrOfAreas
        {
            get { return Base.NrOfAreas; }
            set { Base.NrOfAreas = value; }
        }

        public int NrOfCursors
        {
            get { return Base.NumAddCrs; }
            set { Base.NumAddCrs = value; }
        }

        public int NrOfRulersLeft
        {
            get { return Base.NrOfRulersLeft; }
            set { Base.NrOfRulersLeft = value; }
        }

        public int NrOfRulersRight
        {
            get { return Base.NrOfRulersRight; }
            set { Base.NrOfRulersRight = value; }
        }
    }
}
