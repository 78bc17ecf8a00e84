/*
 * Keeps one process-wide registry mapping a source name to its SourceCreator, and routes drag
 * events to the callbacks registered under the dragged container's identifier. Sources register
 * once through RegisterInfoCollector, then FindCreator returns their callbacks, while DragOver and
 * DragDrop run them and report whether the callback marked the event handled.
 */
using System;
using System.Collections.Generic;
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;

namespace Solrilor.Plots
{
    /// <summary>
    /// 波形收集器
    /// </summary>
    public class WaveformCreator
    {
        /// <summary>
        /// Created on first read of Instance; nothing removes entries, so registrations last as
        /// long as this instance.
        /// </summary>
        private static WaveformCreator _instance = null;
        private Dictionary<string, SourceCreator> _collectors = new Dictionary<string, SourceCreator>();

        private WaveformCreator()
        {
        }

        public static WaveformCreator Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new WaveformCreator();

                }
                return _instance;
            }
        }

        /// <summary>
        /// 注册收集功能
        /// </summary>
        /// <param name="sourceName">收集源名称</param>
        /// <param name="collectFunc">收集行为</param>
        /// <param name="createFunc">波形创建行为</param>
        /// <param name="dragOverFunc">拖动中断拦截行为</param>
        /// <param name="dragDropFunc">放置中断拦截行为</param>
        /// <returns>收集器添加是否成功</returns>
        public bool RegisterInfoCollector(string sourceName,
                                          Action<TpcWaveformBase, WaveformDescription> collectFunc,
                                          Func<WaveformDescription, TpcWaveformBase> createFunc,
                                          Action<bool, DragDropEventArgs> dragOverFunc,
                                          Func<DragDropEventArgs, List<TpcWaveformBase>> dragDropFunc)
        {
            // A duplicate name keeps the first registration, drops the new callbacks and returns
            // false; a null name makes ContainsKey throw ArgumentNullException.
            if (!_collectors.ContainsKey(sourceName))
            {
                _collectors.Add(sourceName, new SourceCreator(collectFunc, createFunc, dragOverFunc, dragDropFunc));
                return true;
            }
            return false;
        }

        /// <summary>
        /// 查找相应波形收集器
        /// </summary>
        /// <param name="sourceName">收集器名称</param>
        /// <returns>对应值</returns>
        public SourceCreator FindCreator(string sourceName)
        {
            // The null test runs first because ContainsKey throws on a null key; an unknown name
            // yields null instead of an exception.
            if (sourceName != null && _collectors.ContainsKey(sourceName))
            {
                return _collectors[sourceName];
            }
            return null;
        }

        /// <summary>
        /// 拖动过程执行函数
        /// </summary>
        /// <param name="container">拖动源数据</param>
        /// <param name="isInTriggerStip">是否在触发条上</param>
        /// <param name="e">拖动所移入区域事件参数</param>
        /// <returns>中断回调执行结果，是否拦截该事件</returns>
        public bool DragOver(DragDropContainer container, bool isInTriggerStip, DragDropEventArgs e)
        {
            // An unknown identifier returns false without invoking anything.
            if (_collectors.ContainsKey(container.Identifier))
            {
                var collector = _collectors[container.Identifier];
                if (null != collector)
                {
                    // The callback signals interception by setting Handeld on e; the result is
                    // read back from that flag, so leaving it false lets the caller carry on.
                    collector.DragOverFunc(isInTriggerStip, e);
                    if (e.Handeld)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 拖动放置事件执行函数
        /// </summary>
        /// <param name="container">拖动源数据</param>
        /// <param name="e">拖动放置事件参数</param>
        /// <param name="wfms">创建波形</param>
        /// <returns>中断回调执行结果，是否拦截该事件</returns>
        public bool DragDrop(DragDropContainer container, DragDropEventArgs e, out List<TpcWaveformBase> wfms)
        {
            // Assigned up front so the out value is defined on every path, including unknown
            // identifiers.
            wfms = null;
            if (_collectors.ContainsKey(container.Identifier))
            {
                var collector = _collectors[container.Identifier];
                if (null != collector)
                {
                    // The returned list stays in wfms even when the result is false, so callers
                    // can receive waveforms for an event that was not intercepted.
                    wfms = collector.DragDropFunc(e);
                    if (e.Handeld)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
