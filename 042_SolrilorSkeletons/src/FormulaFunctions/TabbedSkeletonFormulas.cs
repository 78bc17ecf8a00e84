/*
 * Registers two formula functions that let a formula select or read the active tab page of the
 * editor, which is obtained as IExternFormulaEditor from the formula context's service provider.
 * The constructor builds a TFuncRec for each function and adds both records to Functions and to
 * LightEditionFunctions. Setting the page is marshalled to the main synchronization context, while
 * reading it calls the editor on the calling thread.
 */
using System.Threading;
using Solrilor.FormulaEditor;
using Solrilor.FormulaInterface;
using Solrilor.Scope;
using Solrilor.Utils;
using Solrilor.Controls;
using Solrilor.Experiment;
using Solrilor.Plots;
using Solrilor.Plots.UserInterface;
using Solrilor.Utils.Win32.Dialog;
using Solrilor.DataSources;

using Solrilor.TransPC.Devices;
using Solrilor.MeasurementFlowControl;

namespace Solrilor.Skeletons.FormulaFunctions
{
    public class TabbedSkeletonFormulas : AbstractMathFunction
    {
        public TabbedSkeletonFormulas()
        {
            TFuncRec frSetActiveTabPage = new TFuncRec(
               "SETACTIVETABPAGE",
               "S",
               TDataType.dtNumber,
               new FuncDelegate(SetActiveTabPage),
               "SetActiveTabPage(name)",
               "SetActiveTabPage(|)",
               SkeletonsResources.MiscellaneousFunctions,
               "SetActiveTabPage(name)",
               "*",
               "SetActiveTabPage(name)");
            Functions.Add(frSetActiveTabPage);
            TFuncRec frGetActiveTabPage = new TFuncRec(
               "GETACTIVETABPAGE",
               "",
               TDataType.dtString,
               new FuncDelegate(GetActiveTabPage),
               "GetActiveTabPage()",
               "GetActiveTabPage(|)",
               SkeletonsResources.MiscellaneousFunctions,
               "GetActiveTabPage()",
               "*",
               "GetActiveTabPage()");
            Functions.Add(frGetActiveTabPage);

            LightEditionFunctions.Add(frSetActiveTabPage);
            LightEditionFunctions.Add(frGetActiveTabPage);
        }

        /// <summary>
        /// Expects at least one argument and reads args[0] as the page name. ScrCtx.Send runs the
        /// delegate on the main context and blocks until it returns, so success already holds the
        /// editor's answer when it is returned through IpValue's conversion from bool.
        /// </summary>
        public static IpValue SetActiveTabPage(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IExternFormulaEditor CtrlPanel
               = (IExternFormulaEditor)ctx.ServiceProvider.GetService(typeof(IExternFormulaEditor));
            SynchronizationContext ScrCtx = ctx.MainSyncCtx;
            
            bool success = false;
            ScrCtx.Send(delegate(object obj)
            {
                success = CtrlPanel.SetActiveTabPage(args[0].StringValue);
            }, null);
            
            return success;
        }

        /// <summary>
        /// Returns the editor's active page name and reads no arguments.
        /// </summary>
        public static IpValue GetActiveTabPage(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IExternFormulaEditor CtrlPanel
                = (IExternFormulaEditor)ctx.ServiceProvider.GetService(typeof(IExternFormulaEditor));
            return CtrlPanel.GetActiveTabPage();
        }
    }
}
