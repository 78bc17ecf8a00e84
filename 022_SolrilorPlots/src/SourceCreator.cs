/*
 * Holds the four callbacks registered for one drag source: one taking a waveform and a
 * description, one building a waveform from a description, one run while a drag passes over, and
 * one returning waveforms on drop. The properties are get-only, so the set is fixed once
 * constructed, and no argument is checked for null.
 */
using System;
using System.Collections.Generic;
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;

namespace Solrilor.Plots
{
    public class SourceCreator
    {
        public SourceCreator(Action<TpcWaveformBase, WaveformDescription> collectFunc, Func<WaveformDescription, TpcWaveformBase> createFunc,
            Action<bool, DragDropEventArgs> dragOverFunc, Func<DragDropEventArgs, List<TpcWaveformBase>> dragDropFunc)
        {
            CollectFunc = collectFunc;
            CreateFunc = createFunc;
            DragOverFunc = dragOverFunc;
            DragDropFunc = dragDropFunc;
        }

        /// <summary>
        /// 收集信息方法
        /// </summary>
        public Action<TpcWaveformBase, WaveformDescription> CollectFunc { get; }

        /// <summary>
        /// 创建新波形函数
        /// </summary>
        public Func<WaveformDescription, TpcWaveformBase> CreateFunc { get; }

        /// <summary>
        /// 拖动处理函数
        /// </summary>
        public Action<bool, DragDropEventArgs> DragOverFunc { get; }

        /// <summary>
        /// 放置处理函数
        /// </summary>
        public Func<DragDropEventArgs, List<TpcWaveformBase>> DragDropFunc { get; }
    }
}
