/*
 * Remembers, for one waveform display, the choices made at the last save: folder, file name,
 * reduction type and factor for data and for ECR events, whether ECR event reduction was on, and
 * the selection that was saved. It only stores these values; nothing here validates them.
 */
using System.Collections.Generic;
using Solrilor.Utils;

namespace Solrilor.Plots
{
    public class WaveformDisplayHDFInfos
    {
        WaveformDisplay _display;
        string _LastDir = "";
        string _LastFilename = "";
        DataReductionType _LastReductionType;
        DataReductionType _LastReductionTypeECREvents;
        /// <summary>
        /// Both factors start at 1, while the reduction types start at the enum's default value and
        /// the flag at false.
        /// </summary>
        long _LastReductionFactor = 1;
        long _LastReductionFactorECREvents = 1;
        bool _LastECREventsReductionActive;
        /// <summary>
        /// Null until a selection is assigned; the display, by contrast, is fixed at construction
        /// and has no setter.
        /// </summary>
        IList<object> _LastSaveSelection;

        public WaveformDisplayHDFInfos(WaveformDisplay display)
        {
            _display = display;
        }


        public WaveformDisplay Display { get { return _display; } }

        public Solrilor.Utils.DataReductionType LastReductionType
        {
            get => _LastReductionType;
            set => _LastReductionType = value;
        }

        public Solrilor.Utils.DataReductionType LastReductionTypeECREvents
        {
            get => _LastReductionTypeECREvents;
            set => _LastReductionTypeECREvents = value;
        }

        public string LastDir
        {
            get => _LastDir;
            set => _LastDir = value;
        }

        public string LastFilename
        {
            get => _LastFilename;
            set => _LastFilename = value;
        }

        public long LastReductionFactor
        {
            get => _LastReductionFactor;
            set => _LastReductionFactor = value;
        }

        public long LastReductionFactorECREvents
        {
            get => _LastReductionFactorECREvents;
            set => _LastReductionFactorECREvents = value;
        }

        public bool LastECREventsReductionActive
        {
            get => _LastECREventsReductionActive;
            set => _LastECREventsReductionActive = value;
        }

        public IList<object> LastSaveSelection
        {
            get => _LastSaveSelection;
            set => _LastSaveSelection = value;
        }
    }
}
