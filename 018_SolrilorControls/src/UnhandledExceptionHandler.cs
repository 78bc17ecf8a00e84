/*
 * Handles exceptions that nothing else caught in a Windows Forms application. Initialize routes
 * UI-thread exceptions to HandleUnhandledException and other threads' exceptions to
 * HandleUnhandledNoneUIException. Each path runs a custom handler from SetCustomHandler if one is
 * set, and otherwise shows ThreadExceptionDialog. If that handler throws, a fatal message box is
 * shown and the process exits. The UI path also ends the process at once for stack overflow and
 * out-of-memory exceptions. A static ignore set, keyed by a signature string from
 * GetExceptionUidString, lets the default dialog stay silent for errors already marked with
 * Ignore.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections.Generic;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.Controls
{
    namespace CrashReport
    {
        public static class UnhandledExceptionHandler
        {
            /// <summary>
            /// Holds signatures from GetExceptionUidString; the bool value is unused, so the
            /// dictionary works as a set.
            /// </summary>
            private static Dictionary<string, bool> _ignoring = new Dictionary<string, bool>();
            /// <summary>
            /// Optional target used by HandleUnhandledThreadException to move handling onto its
            /// thread.
            /// </summary>
            private static ISynchronizeInvoke _SynchronizingObject;

            private static ExceptionHandlerDelegate _CustomHandler;
            private static ExceptionHandlerDelegate _CustomNoneUIHandler;
            public delegate void ExceptionHandlerDelegate(Exception exception);

            public static void Initialize()
            {
                // Exceptions on the Windows Forms message loop thread take the path with the
                // critical-exception check.
                Application.ThreadException +=
                    (sender, e) => { HandleUnhandledException(e.Exception); };

                // Exceptions from other threads skip the critical check and use the separate
                // non-UI custom handler.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            }

            static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
            {
                Exception ex = (Exception)e.ExceptionObject;
                HandleUnhandledNoneUIException(ex);
            }


            public static void SetSynchronizingObject(ISynchronizeInvoke mainForm)
            {
                _SynchronizingObject = mainForm;
            }

            /// <summary>
            /// Either argument may be null, which restores the default dialog for that path.
            /// </summary>
            public static void SetCustomHandler(ExceptionHandlerDelegate handler, ExceptionHandlerDelegate noneUIHandler)
            {
                _CustomHandler = handler;
                _CustomNoneUIHandler = noneUIHandler;
            }

            public static void HandleUnhandledThreadException(Exception exception)
            {
                // From another thread, Invoke blocks the caller until the handler has finished on
                // the synchronizing object's thread. Without a synchronizing object, the handler
                // runs on the calling thread.
                if (_SynchronizingObject != null && _SynchronizingObject.InvokeRequired)
                    _SynchronizingObject.Invoke(new ExceptionHandlerDelegate(HandleUnhandledException), new object[] { exception });

                else
                    HandleUnhandledException(exception);
            }

            public static bool IsIgnored(Exception exception)
            {
                String uidString = GetExceptionUidString(exception);
                return _ignoring.ContainsKey(uidString);
            }

            public static void Ignore(Exception exception)
            {
                String uidString = GetExceptionUidString(exception);
                // Dictionary.Add throws ArgumentException for a signature already present, so a
                // second Ignore for an equal signature throws unless IsIgnored is checked first.
                _ignoring.Add(uidString, true);
            }

            /// <summary>
            /// Equal signatures mean equal type, error code values, first matched stack frame and
            /// entry version. A null exception yields an empty string.
            /// </summary>
            public static String GetExceptionUidString(Exception exception)
            {
                if (exception == null)
                {
                    return "";
                }

                StringBuilder builder = new StringBuilder();
                builder.Append(exception.GetType().Name);

                // Only public, readable, non-indexed properties named ErrorCode or HResult in any
                // case count. Values whose ToString returns just their type name are skipped.
                Regex propertyNameRegex = new Regex("^(ErrorCode|HResult)$", RegexOptions.IgnoreCase);
                foreach (PropertyInfo property in exception.GetType().GetProperties())
                {
                    if (propertyNameRegex.Match(property.Name).Success && property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        Object value = property.GetValue(exception, new object[] { });
                        if (value != null)
                        {
                            String valueString = value.ToString();
                            if (valueString != value.GetType().FullName)
                            {
                                builder.AppendFormat(" {0}={1}", property.Name, valueString);
                            }
                        }
                    }
                }

                Regex stackTraceRegex = new Regex("at\\s+.+\\.(?<methodname>[^)]+)\\(.*\\)" +
                    "\\s+in\\s+.+\\\\(?<filename>[^:\\\\]+):line\\s+(?<linenumber>[0-9]+)", RegexOptions.IgnoreCase);
                bool isStackTraceFound = false;
                if (exception.StackTrace != null)
                {
                    foreach (String line in exception.StackTrace.Split(new char[] { '\n', '\r' }))
                    {
                        Match match = stackTraceRegex.Match(line);
                        if (match.Success)
                        {
                            String filename = match.Groups["filename"].Value;
                            String methodname = match.Groups["methodname"].Value;
                            String linenumber = match.Groups["linenumber"].Value;
                            builder.AppendFormat(" ({0}:{1}:{2})", filename, methodname, linenumber);
                            isStackTraceFound = true;
                            break;
                        }
                    }
                }

                // Fallback for traces without file and line info: the first frame whose method
                // name does not begin with "System." in any case is appended, without file or
                // line.
                if (!isStackTraceFound)
                {
                    Regex stackTraceRegex2 = new Regex("at\\s+(?<methodname>[^(]+)\\(.*\\)",
                        RegexOptions.IgnoreCase);
                    if (exception.StackTrace != null)
                        foreach (String line in exception.StackTrace.Split(new char[] { '\n', '\r' }))
                        {
                            Match match = stackTraceRegex2.Match(line);
                            if (match.Success)
                            {
                                String methodname = match.Groups["methodname"].Value;
                                if (!methodname.ToUpper().StartsWith("SYSTEM."))
                                {
                                    builder.AppendFormat(" ({0})", methodname);
                                    break;
                                }
                            }
                        }
                }

                // Appending the entry assembly version gives the same error different signatures
                // in different builds. GetEntryAssembly can return null, and then nothing is
                // added.
                Assembly entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly != null)
                {
                    AssemblyName assemblyName = entryAssembly.GetName();
                    if (assemblyName != null)
                    {
                        if (assemblyName.Version != null)
                        {
                            String versionString = String.Format("{0}.{1}.{2}.{3}", assemblyName.Version.Major,
                                assemblyName.Version.Minor, assemblyName.Version.Build, assemblyName.Version.Revision);
                            builder.AppendFormat(" V{0}", versionString);
                        }
                    }
                }
                return builder.ToString();
            }

            /// <summary>
            /// Ignored signatures return silently. This method never adds to the ignore set, and
            /// any dialog result other than Cancel ends the process with code 1.
            /// </summary>
            public static void ShowDefaultExceptionDialog(Exception exception)
            {
                if (IsIgnored(exception))
                    return;

                using (ThreadExceptionDialog dlg = new ThreadExceptionDialog(exception))
                {
                    if (dlg.ShowDialog() != DialogResult.Cancel)
                        ExitProgram(1);

                }
            }

            /// <summary>
            /// Application.Exit asks forms and message loops to close, then Environment.Exit ends
            /// the process with the given code, so this call does not return normally.
            /// </summary>
            public static void ExitProgram(int exitCode)
            {
                Application.Exit();
                Environment.Exit(exitCode);
            }

            /// <summary>
            /// Only these two exception types are treated as critical; derived types also match
            /// because of the is checks.
            /// </summary>
            public static bool IsCriticalException(Exception ex)
            {
                if (ex is StackOverflowException)
                    return true;

                if (ex is OutOfMemoryException)
                    return true;

                return false;
            }

            /// <summary>
            /// Any exception thrown by the custom handler or the default dialog is caught here and
            /// leads to the fatal message and exit.
            /// </summary>
            internal static void HandleUnhandledNoneUIException(Exception exception)
            {
                try
                {
                    if (_CustomNoneUIHandler != null)
                        _CustomNoneUIHandler(exception);

                    else
                        ShowDefaultExceptionDialog(exception);

                }
                catch
                {
                    // The finally block ends the process even if showing the message box itself
                    // throws.
                    try
                    {
                        MsgBox.Show(
                            "Fatal Error: " + exception.Message + "\n Stack Trace: " + exception.StackTrace,
                            "Fatal Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    finally
                    {
                        ExitProgram(1);
                    }
                }
            }

            internal static void HandleUnhandledException(Exception exception)
            {
                // Critical exceptions bypass both custom and default handling; ExitProgram ends
                // the process, so the return is not reached normally.
                if (IsCriticalException(exception))
                {
                    try
                    {
                        MsgBox.Show(
                              "Fatal Error: " + exception.Message + "\n Stack Trace: " + exception.StackTrace,
                              "Fatal Error",
                              MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    finally
                    {
                        ExitProgram(1);
                    }
                    return;
                }

                // Non-critical UI exceptions use the custom handler if set; a failure inside it
                // falls back to the fatal message box and exit.
                try
                {
                    if (_CustomHandler != null)
                        _CustomHandler(exception);

                    else
                        ShowDefaultExceptionDialog(exception);

                }
                catch
                {
                    try
                    {
                        MsgBox.Show(
                            "Fatal Error: " + exception.Message + "\n Stack Trace: " + exception.StackTrace,
                            "Fatal Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    finally
                    {
                        ExitProgram(1);
                    }
                }
            }
        }

    }
}
