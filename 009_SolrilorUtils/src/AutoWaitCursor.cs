using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;


namespace Solrilor.Utils
{
    /// <summary>
    /// Shows the wait cursor while the main window stops answering messages. There is one instance
    /// per process, created through Init on the thread that owns the main form.
    /// </summary>
    public class AutoWaitCursor
    {
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        static extern int SendMessageTimeout(IntPtr hWnd, int Msg, int wParam, string lParam, int fuFlags, int uTimeout, out int lpdwResult);

        [DllImport("USER32.DLL")]
        static extern uint AttachThreadInput(uint attachTo, uint attachFrom, bool attach);

        [DllImport("KERNEL32.DLL")]
        static extern uint GetCurrentThreadId();
        static AutoWaitCursor singletonInstance;
        Thread monitorThread;
        uint mainThreadId;
        IntPtr mainWindowHandle;
        int delay_ms;
        bool quitMonitor;

        public static void Init(Form mainForm, int delay_ms)
        {
            if (singletonInstance != null)
            {
                // A second Init call throws.
                throw new InvalidOperationException("AutoWaitCursor already activated.");
            }
            singletonInstance = new AutoWaitCursor(mainForm, delay_ms);
        }

        private AutoWaitCursor(Form mainForm, int delay_ms)
        {
            this.mainWindowHandle = mainForm.Handle;
            if (this.mainWindowHandle == IntPtr.Zero)
            {
                throw new ArgumentException("Main form handle is zero.");
            }
            this.delay_ms = delay_ms;
            // Taken on the calling thread, which is why Init must run on the UI thread.
            this.mainThreadId = GetCurrentThreadId();
            this.monitorThread = new Thread(this.ThreadLoop);
            this.monitorThread.Name = "AutoWaitCursorThread";
            this.monitorThread.IsBackground = true;
            this.monitorThread.Start();
            // stop monitorThread when app quits 
            // (probably too late to do anything with WM messages, but to be safe we can change the wait cursor back)
            Application.ApplicationExit += delegate
            {
                this.quitMonitor = true;
            };
        }

        private void ThreadLoop()
        {
            try
            {
                var id = GetCurrentThreadId();

				// Sharing input state with the main thread lets Cursor.Current set here affect the
				// main window.
				AttachThreadInput(id, mainThreadId, true);
				try
				{
					while (true)
					{
						// Waits up to delay_ms for the window to answer before changing the
						// cursor, so short stalls show no wait cursor.
						var busy = CheckApplicationBusy(this.delay_ms, this.mainWindowHandle);

						if (this.quitMonitor) break;

						if (busy)
						{
							var currentcursor = Cursor.Current;
							try
							{
                                Cursor.Current = Cursors.WaitCursor;
								do
								{
									// Polls every 200 ms until the window answers or the
									// application exits, then restores the previous cursor.
									busy = CheckApplicationBusy(200, this.mainWindowHandle);
								}
                                while (!this.quitMonitor && busy != false);
							}
							finally
							{
								Cursor.Current = currentcursor;
							}
						}
						else
						{
							Thread.Sleep(200);
						}
						if (this.quitMonitor)
						{
							break;
						}
					}
				}
				finally
				{
					AttachThreadInput(id, mainThreadId, false);
				}
			}
			catch (ThreadAbortException)
			{
				// Resetting the abort ends the thread quietly instead of letting the exception
				// propagate.
				Thread.ResetAbort();
			}
		}

		/// <summary>
		/// Returns true if main thread is still processing window messages and we have to wait some more.
		/// Returns false if main thread has processed a WM_Timer message (even starving WM_Paint messages) 
		/// and responded to the SendMessageTimeout in less than timeout_ms milliseconds.
		/// </summary>
        private bool CheckApplicationBusy(int timeout_ms, IntPtr mainWindowHandle)
        {
            int res;
            // Message 0 is WM_NULL, which the window only has to answer; flag 1 is SMTO_BLOCK. A
            // zero return means the call timed out or failed, and that counts as busy.
            return SendMessageTimeout(mainWindowHandle, 0, 0, null, 1, timeout_ms, out res) == 0;
        }
    }
}
