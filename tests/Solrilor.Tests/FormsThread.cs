using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Solrilor.Tests
{
    /// <summary>
    /// Mono's WinForms posts every completion (BackgroundWorker, WindowsFormsSynchronizationContext)
    /// to a control made on the first thread that touches WinForms. That has to be the message loop
    /// thread of ControlsTests, else completions posted from forms of later tests are never run; so
    /// the thread is started before any test, when the test assembly is loaded.
    /// </summary>
    internal static class FormsThread
    {
        [ModuleInitializer]
        internal static void StartFirst()
        {
            if (Environment.GetEnvironmentVariable("DISPLAY") != null)
                typeof(ControlsTests).GetMethod("Ui", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new Action(() => { }) });
        }
    }
}
