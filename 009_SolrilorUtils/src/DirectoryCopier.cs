using System;
using System.Threading;
using Solrilor.Utils.Collections;
using System.Windows.Forms;
using Solrilor.Utils.Win32.Dialog;
using System.IO;

namespace Solrilor.Utils
{
    /// <summary>
    /// Kopiuje ścieżki albo pliki z podanej listy. 
    /// Kopiowanie można śledzić za pomocą przekazanego obiektu <see cref="IWorker"/> 
    /// </summary>
    public class DirectoryCopier
    {
        #region Fields
        private IWorker _worker;
        private int _totalFileCount;
        private int _filesCopied;
        private string _currentFile;
        private string _currentSrcPath;
        private string _currentDestPath;
        private ListWithEvents<CopyPathItem> _srcPaths = new ListWithEvents<CopyPathItem>();
        private int _reduceFactor = 10;
        private bool _reduceProgressEvents = false;
        /// <summary>
        /// One 64 KB buffer is reused for every file, so an instance can run only one Copy at a
        /// time.
        /// </summary>
        private byte[] _data = new byte[65536];
        #endregion

        #region Constructors
        /// <summary>
        /// Zainicjalizuj obserwatora i przypisz <see cref="IWorker"/> po to aby raportować i sprawdzać <see cref="CancellationToken"/> 
        /// oraz przypisz listę <see cref="CopyPathItem"/> źródlanych i docelowych elementów kopiowania 
        /// </summary>
        /// <param name="worker">Obiekt wykonujący kopiowanie. Raportuje do UI i sprawdza czy jest CancellationTokenRequested</param>
        public DirectoryCopier(IWorker worker)
        {
            Worker = worker;
            // TotalFileCount is computed when items are added, not in Copy. Items must be added
            // before copying, because the progress percentage divides by it.
            _srcPaths.SuspendableListChanged += new EventHandler<ListChangedEventArgs<CopyPathItem>>(_srcPaths_ListChanged);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Lista z informacjami skąd należy skopiować i dokąd pliki.        
        /// </summary>
        public ListWithEvents<CopyPathItem> CopyItems
        {
            get { return _srcPaths; }
            private set { _srcPaths = value; }
        }

        /// <summary>
        /// Obiekt wykonujący kopiowanie. Raportuje do UI i sprawdza czy jest CancellationTokenRequested
        /// </summary>
        public IWorker Worker
        {
            get { return _worker; }
            private set { _worker = value; }
        }

        public int TotalFileCount
        {
            get { return _totalFileCount; }
            private set { _totalFileCount = value; }
        }

        public int FilesCopied
        {
            get { return _filesCopied; }
            private set { _filesCopied = value; }
        }
        
        public string CurrentFile
        {
            get { return _currentFile; }
            private set { _currentFile = value; }
        }

        public string CurrentSrcPath
        {
            get { return _currentSrcPath; }
            private set { _currentSrcPath = value; }
        }

        public string CurrentDestPath
        {
            get { return _currentDestPath; }
            set { _currentDestPath = value; }
        }

        public bool ReduceProgressEvents
        {
            get { return _reduceProgressEvents; }
            set { _reduceProgressEvents = value; }
        }

        #endregion

        /// <summary>
        /// dodajemy nowe elementy które chcemy kopiować
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _srcPaths_ListChanged(object sender, ListChangedEventArgs<CopyPathItem> e)
        {
            // dodajemy nową pracę do wykonania
            if (e.ChangeType == ChangeType.Added || e.ChangeType == ChangeType.AddedMany)
            {
                // Any change type other than an add throws, so this list is only ever expected to
                // grow.
                foreach (CopyPathItem copyPathItem in e.Items)
                {
                    foreach (string path in copyPathItem.SrcPaths)
                    {
                        // liczenie ilosci plikow
                        string[] files = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
                        // Counts files in all subfolders, matching the recursion in CopyDirectory.
                        TotalFileCount += files.Length;
                    }
                }
            }
            
            // nie zaimplementowane obsługi
            else throw new NotImplementedException();
        }
       

        /// <summary>
        /// Wykonaj kopiowanie poda listy ścieżek. 
        /// Kopiowanie można śledzić za pomocą przekazanego obiektu <see cref="IWorker"/> 
        /// </summary>
        public void Copy()
        {            
            // przeiteruj przekazaną listę informacji o kopiowaniu i wykonaj kopiowanie            
            foreach (CopyPathItem item in CopyItems)
            {
                // UI w jakimś stopniu informuje użytkownika
                foreach (string src in item.SrcPaths)
                {
                    // informuj konsument
                    CurrentSrcPath = src;
                    // These are exposed for the consumer to read while CopyDirectory runs.
                    CurrentDestPath = item.DestPath;
                    // kopiuj
                    CopyDirectory(src, item.DestPath, item.CopyOnlySrcChildren, _worker);
                }
            }
        }

        /// <summary>
        /// Wykonaj kopiowanie. Kopiowanie można śledzić za pomocą tworzonej instancji klasy <see cref="IWorker"/> 
        /// </summary>
        /// <param name="sourcePath">Ścieżka źródłowa</param>
        /// <param name="destPath">Ścieżka docelowa</param>
        /// <param name="copyOnlySrcChildren">Kopiuj tylko wnętrze katalogu zamiast samego katalogu</param>
        /// <param name="worker">Obiekt wykonujący kopiowanie. Raportuje do UI i sprawdza czy jest CancellationTokenRequested</param>
        void CopyDirectory(string sourcePath, string destPath, bool copyOnlySrcChildren, IWorker worker)
        {
            // At the top level the root and the current folder are the same path.
            CopyDirectory(sourcePath, sourcePath, destPath, copyOnlySrcChildren, worker);
        }

        /// <summary>
        /// rootSrcPath - do obliczenia ścieżka w docelowej lokalizacji
        /// </summary>
        /// <param name="rootSrcPath"></param>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        /// <param name="copyOnlySrcChildren"></param>
        /// <param name="worker"></param>
        void CopyDirectory(string rootSrcPath, string sourcePath, string destPath, bool copyOnlySrcChildren, IWorker worker)
        {
            // Raportujemy do UI aktualny stan - ewentualnie sprawdzamy i obsługujemy anulowanie 
            worker.ThrowIfCancellationRequested();

            // jeżeli mamy do czynienia z katalogiem to tworzy go
            string destDir = Path.GetDirectoryName(rootSrcPath);

            // jeżeli kopiujemy tylko wnętrze danego katalogu
            if (copyOnlySrcChildren) { destDir = rootSrcPath; }

            // Builds the target path relative to the parent of the root, so the root folder's own
            // name is kept (with this system's separator). Example: root C:\a\b, current
            // C:\a\b\c, target D:\t gives D:\t\b\c.
            // With copyOnlySrcChildren the root itself is stripped, giving D:\t\c.
            string dir = sourcePath.Substring(destDir.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);            
            dir = Path.Combine(destPath, dir);

            // Creates any missing parent folders and does nothing if the folder already exists.
            Directory.CreateDirectory(dir);

            // kopiuj pliki do docelowego katalogu
            string[] files = Directory.GetFiles(sourcePath);

            foreach (string file in files)
            {
                string destFile = Path.Combine(dir, Path.GetFileName(file));
                
                // wykonaj raport jeżeli obecnie kopiujemy plik, 
                // gdyż jeżeli zaczynamy wykonywać nowe zadanie to jest puste
                if (string.IsNullOrEmpty(CurrentFile)) 
                    worker.ReportProgress((int)((double)FilesCopied / TotalFileCount * 100) );

                // przypisz kopiowany plik do właściwości. 
                CurrentFile = file;

                try
                {
                    using (FileStream fsSrc = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        // FileMode.Create overwrites a target file that already exists.
                        using (FileStream fsDest = new FileStream(destFile, FileMode.Create, FileAccess.Write))
                        {
                            long length = fsSrc.Length;
                            int totalBytesRead = 0;

                            while (length > 0)
                            {
                                // Each chunk is at most the buffer size. Cancellation is checked
                                // after every chunk, so large files can be stopped part way
                                // through.
                                int bytesRead = fsSrc.Read(_data, 0, _data.Length);
                                fsDest.Write(_data, 0, bytesRead);
                                totalBytesRead += bytesRead;
                                length -= bytesRead;

                                // Raportujemy do UI aktualny stan - ewentualnie sprawdzamy i obsługujemy anulowanie 
                                worker.ThrowIfCancellationRequested();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while opening or writing a file lands here. The file is still
                    // counted below, so progress can reach 100 even when files were skipped.
                    DialogResult result = MsgBox.Show(string.Format(ResUtils.CopyingError, ex.Message), "", 
                        MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                    
                    // do antulowania zadania
                    if (result == DialogResult.No)
                    {
                        worker.CancelAsync();
                        worker.ThrowIfCancellationRequested();
                    }
                }
                
                // zwiększa ilość plików skopiowanych
                FilesCopied++;

                // Raportujemy do UI aktualny stan - ewentualnie sprawdzamy i obsługujemy anulowanie 
                worker.ThrowIfCancellationRequested();

                if (!ReduceProgressEvents ||
                    ReduceProgressEvents && FilesCopied % _reduceFactor == 0)
                {                
                    // Percent is truncated. Example: 37 of 200 files gives 18. With
                    // ReduceProgressEvents on, a report is sent only when FilesCopied is a
                    // multiple of _reduceFactor, e.g. at 10, 20 and 30.
                    worker.ReportProgress((int)((double)FilesCopied / TotalFileCount * 100));
                }
            }

            // wejdz w podkatalogi
            string[] directories = Directory.GetDirectories(sourcePath);

            foreach (string directory in directories)
            {
                // rootSrcPath is passed down unchanged, so every level computes its target
                // relative to the same starting folder.
                CopyDirectory(rootSrcPath, directory, destPath, copyOnlySrcChildren, worker);
            }
        }
    }
}
