using System;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>
    /// Runs WinForms code on one UI thread that stays for the whole test run. Mono posts the
    /// callbacks of every WindowsFormsSynchronizationContext (a worker's progress and completion)
    /// to the first thread that made one, so that thread must keep running and pumping messages:
    /// it is started when the test assembly is loaded, before any test shows a form on a thread
    /// of its own.
    /// </summary>
    internal static class UiThread
    {
        private static Control _uiControl;

        /// <summary>
        /// Not in the domain where the add-in test runs the main program: the program has its own
        /// message loop there and must not get a second one from this assembly.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            if (AppDomain.CurrentDomain.FriendlyName != MainProgramTests.ProgramDomain)
                Run(() => { });
        }

        public static void Run(Action action)
        {
            lock (typeof(UiThread))
            {
                if (_uiControl == null)
                {
                    var ready = new ManualResetEvent(false);
                    var thread = new Thread(() =>
                    {
                        _uiControl = new Control();
                        _uiControl.CreateControl();
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                        ready.Set();
                        // Mono's X11 driver may throw out of the loop on an expose of a window
                        // another thread has just destroyed; the loop is entered again.
                        while (true)
                        {
                            try { Application.Run(); }
                            catch (NullReferenceException) { }
                        }
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                    Assert.True(ready.WaitOne(60000), "The UI thread did not start (no display?).");
                }
            }
            Exception error = null;
            var done = new ManualResetEvent(false);
            _uiControl.BeginInvoke(new Action(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }));
            Assert.True(done.WaitOne(60000), "The dialogs did not close.");
            if (error != null)
                throw new Exception(error.Message, error);
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marks a method the compiler calls when the module is loaded (the attribute is not in net48).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
