/*
 * Runs a WPF cleanup screen with two operations. A scan counts aged files in temp, cache and
 * browser folders and can also run a defrag analysis. A clean deletes those files, empties the
 * recycle bin and can also defragment fixed NTFS drives. Every bound value is a string or table
 * property whose setter raises PropertyChanged, so methods change the screen just by assigning
 * properties. The starting method counts the BackgroundWorkers it launches, and each
 * RunWorkerCompleted handler bumps a completed counter; only the handler that makes the two equal
 * restores the header, saves the finish time to Settings and writes the collected log text.
 * Settings.Default supplies the age threshold and the run types, and a Status value in an
 * isolated-storage Settings.xml gates the full operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.IO.IsolatedStorage;
using AldaTor.Properties;
using AldaTor.ApplicationClass;

namespace AldaTor.ViewModel
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand. Each public property keeps a private backing
    /// field and passes its own name to OnPropertyChanged as a literal string. Renaming a property
    /// therefore means changing that string too, or bindings to it stop updating.
    /// </summary>
    class CleanUpVM:INotifyPropertyChanged 
    {
        #region Public Properties

        #region General Properties


        /// <summary>
        /// Shown while a scan or clean runs. The timer worker rewrites it every second in hh:mm:ss
        /// form, and the final completion handler of a run blanks it.
        /// </summary>
        private string _elapsedTime="0";
        public string ElapsedTime
        {
            get
            {
                return _elapsedTime;
            }
            set
            {
                _elapsedTime = value;
                OnPropertyChanged("ElapsedTime");
            }
        }

        /// <summary>
        /// Summary text built at the end of ScanTempFiles: the file count with group separators,
        /// two spaces, a dash, two spaces, the formatted size and " !". For example, 12345 files
        /// totalling 1572864 bytes give "12,345  -  1.5 MB !". RefreshScan empties it.
        /// </summary>
        private string _tempFileCount;
        public string TempFileCount
        {
            get
            {
                return _tempFileCount;
            }
            set
            {
                _tempFileCount = value;
                OnPropertyChanged("TempFileCount");
            }
        }

        /// <summary>
        /// Age threshold in days, read from Settings once at construction. UI edits reach Settings
        /// only when SaveSettings runs. ScanTempFiles and ClearDirectory read Settings directly, so
        /// an unsaved edit does not change which files a run counts or deletes.
        /// </summary>
        private int _lastModifed = Settings.Default.LastModifed;
        /// <summary>
        /// Exposed as a string so a text box can bind to it. The setter parses the text: "14"
        /// stores 14, while "abc" or an empty box stores 0. A threshold of 0 makes every file not
        /// written in the future old enough.
        /// </summary>
        public string LastModifed
        {
            get
            {
                return _lastModifed.ToString();
            }
            set
            {
                if (int.TryParse(value, out _lastModifed) == false)
                {
                    _lastModifed = 0;
                }

                OnPropertyChanged("LastModifed");
            }
        }

        private bool _fileSystemIsChecked = true;
        public bool FileSystemIsChecked
        {
            get
            {
                return _fileSystemIsChecked;
            }
            set
            {
                _fileSystemIsChecked = value;
                OnPropertyChanged("FileSystemIsChecked");
            }
        }

        /// <summary>
        /// Checkbox for adding the defrag analysis to a scan. SaveSettings maps true to ScanType 1
        /// and false to 0, and SetScanType maps the stored value back when the object is built or a
        /// save is refused.
        /// </summary>
        private bool _scanDefragIsChecked = true;
        public bool ScanDefragIsChecked
        {
            get
            {
                return _scanDefragIsChecked;
            }
            set
            {
                _scanDefragIsChecked = value;
                OnPropertyChanged("ScanDefragIsChecked");
            }
        }

        #endregion

        #region SCAN THE COMPUTER PROPERTIES

            #region Selection Properties


        /// <summary>
        /// The visibility properties hold strings such as "Visible", "Hidden" or "Collapsed". WPF's
        /// type converter turns them into Visibility values when bound, so a misspelt value fails
        /// at binding time rather than at compile time.
        /// </summary>
        private string _scanSelectionVisibililty = "Visible";
        public string ScanSelectionVisibililty
        {
            get
            {
                return _scanSelectionVisibililty;
            }
            set
            {
                _scanSelectionVisibililty = value;
                OnPropertyChanged("ScanSelectionVisibililty");
            }
        }

            #endregion

        #region Header Properties

        /// <summary>
        /// Initial header text. RefreshScan writes the same literal back, so both must match for a
        /// refresh to look like a fresh start.
        /// </summary>
        private string _scanHeaderText = "Scan Your PC For Unneeded Files and Disk Fragmentation";
        public string ScanHeaderText
        {
            get
            {
                return _scanHeaderText;
            }
            set
            {
                _scanHeaderText = value;
                OnPropertyChanged("ScanHeaderText");
            }
        }

        /// <summary>
        /// The header colour and the two ScanOffSet values are colour names or #AARRGGBB strings
        /// that WPF converts. A starting scan sets them to White and #D9000000; completion, errors
        /// and RefreshScan restore these defaults.
        /// </summary>
        private string _scanHeaderColor = "MidnightBlue";
        public string ScanHeaderColor
        {
            get
            {
                return _scanHeaderColor;
            }
            set
            {
                _scanHeaderColor = value;
                OnPropertyChanged("ScanHeaderColor");
            }
        }

        private string _scanOffSet0 = "White";
        public string ScanOffSet0
        {
            get
            {
                return _scanOffSet0;
            }
            set
            {
                _scanOffSet0 = value;
                OnPropertyChanged("ScanOffSet0");
            }
        }

        private string _scanOffSet1 = "CadetBlue";
        public string ScanOffSet1
        {
            get
            {
                return _scanOffSet1;
            }
            set
            {
                _scanOffSet1 = value;
                OnPropertyChanged("ScanOffSet1");
            }
        }

            #endregion

        #region In-Progress Properties

        /// <summary>
        /// Visible only between a scan's start and its last completion handler; the error path in
        /// BeginScan also collapses it.
        /// </summary>
        private string _scanningImageVisibility = "Collapsed";
        public string ScanningImageVisibility
        {
            get
            {
                return _scanningImageVisibility;
            }
            set
            {
                _scanningImageVisibility = value;
                OnPropertyChanged("ScanningImageVisibility");
            }
        }

        #endregion        

        #region Results Properties

        /// <summary>
        /// Collapsed when a scan starts and set back to "Visible" only by RefreshScan. The scan
        /// button therefore stays hidden after completion until the user refreshes.
        /// </summary>
        private string _scanCommandVisibility = "Visible";
        public string ScanCommandVisibility
        {
            get
            {
                return _scanCommandVisibility;
            }
            set
            {
                _scanCommandVisibility = value;
                OnPropertyChanged("ScanCommandVisibility");
            }
        }

        /// <summary>
        /// Replaced wholesale by ScanTempFiles: a new table at the end of the file scan, or null if
        /// the scan fails outside its per-folder blocks. Rows are never edited after assignment, so
        /// the property change alone refreshes the grid.
        /// </summary>
        private DataTable _scanFileSystemTable;
        public DataTable ScanFileSystemTable
        {
            get
            {
                return _scanFileSystemTable;
            }
            set
            {
                _scanFileSystemTable = value;
                OnPropertyChanged("ScanFileSystemTable");
            }
        }

        /// <summary>
        /// The analysis worker builds this table through the backing field and adds one row per
        /// analysed drive. The grid is told to reread it only when the analysis completion handler
        /// raises the change.
        /// </summary>
        private DataTable _scanFragmentationTable;
        public DataTable ScanFragmentationTable
        {
            get
            {
                return _scanFragmentationTable;
            }
            set
            {
                _scanFragmentationTable = value;
                OnPropertyChanged("ScanFragmentationTable");
            }
        }

        /// <summary>
        /// Made "Visible" only by whichever scan completion handler finishes the run. Bindings must
        /// use this exact spelling of the name.
        /// </summary>
        private string _scanResultsVisisbility = "Collapsed";
        public string ScanResultsVisisbility
        {
            get
            {
                return _scanResultsVisisbility;
            }
            set
            {
                _scanResultsVisisbility = value;
                OnPropertyChanged("ScanResultsVisisbility");
            }
        }

        /// <summary>
        /// Shown on completion or after an error in BeginScan, so the user can reset the view
        /// through ScanReloadCommand.
        /// </summary>
        private string _scanRefreshVisibility = "Collapsed";
        public string ScanRefreshVisibility
        {
            get
            {
                return _scanRefreshVisibility;
            }
            set
            {
                _scanRefreshVisibility = value;
                OnPropertyChanged("ScanRefreshVisibility");
            }
        }

        #endregion

        #region Progress Properties

        /// <summary>
        /// Progress text. The scan worker sets it to each location as counting starts, and the file
        /// scan completion handler replaces it with a finished message.
        /// </summary>
        private string _scanPath = "";
        public string ScanPath
        {
            get
            {
                return _scanPath;
            }
            set
            {
                _scanPath = value;
                OnPropertyChanged("ScanPath");
            }
        }

        /// <summary>
        /// Defrag analysis progress. Defrag appends a dot each second and trims it back
        /// periodically, and the analysis completion handler sets the final "Analysis Complete" or
        /// "Cancelled".
        /// </summary>
        private string _dfrgAnalysisStatus = "";
        public string DfrgAnalysisStatus
        {
            get
            {
                return _dfrgAnalysisStatus;
            }
            set
            {
                _dfrgAnalysisStatus = value;
                OnPropertyChanged("DfrgAnalysisStatus");
            }
        }

        /// <summary>
        /// Loaded from Settings in the constructor. When a quick scan finishes, it is rewritten
        /// with the current time in the culture's short date-time ("g") form.
        /// </summary>
        private string _lastQuickScan = "";
        public string LastQuickScan
        {
            get
            {
                return _lastQuickScan;
            }
            set
            {
                _lastQuickScan = value;
                OnPropertyChanged("LastQuickScan");
            }
        }

        /// <summary>
        /// Set when a scan that included defrag analysis finishes, by whichever of the two scan
        /// completion handlers runs last.
        /// </summary>
        private string _lastFullScan = "";
        public string LastFullScan
        {
            get
            {
                return _lastFullScan;
            }
            set
            {
                _lastFullScan = value;
                OnPropertyChanged("LastFullScan");
            }
        }

        #endregion

        #endregion

        #region CLEAN THE COMPUTER PROPERTIES

        #region Selection Properties

        /// <summary>
        /// Progress text. ClearDirectory sets it to each folder being cleaned, and the delete
        /// completion handler replaces it with "Cancelled" or a finished message.
        /// </summary>
        private string _cleanPath = "";
        public string CleanPath
        {
            get
            {
                return _cleanPath;
            }
            set
            {
                _cleanPath = value;
                OnPropertyChanged("CleanPath");
            }
        }

        /// <summary>
        /// Maps to CleanType 1 (delete files and defragment) when true, or 0 (delete files only)
        /// when false, in SaveSettings.
        /// </summary>
        private bool _cleanDefragIsChecked = true;
        public bool CleanDefragIsChecked
        {
            get
            {
                return _cleanDefragIsChecked;
            }
            set
            {
                _cleanDefragIsChecked = value;
                OnPropertyChanged("CleanDefragIsChecked");
            }
        }

        /// <summary>
        /// Defrag progress text. Defrag animates it with dots while the tool runs, and the defrag
        /// completion handler sets the final wording.
        /// </summary>
        private string _dfrgStatus = "";
        public string DfrgStatus
        {
            get
            {
                return _dfrgStatus;
            }
            set
            {
                _dfrgStatus = value;
                OnPropertyChanged("DfrgStatus");
            }
        }

        /// <summary>
        /// Rewritten with a "g" timestamp and saved to Settings when a clean with only the delete
        /// worker finishes.
        /// </summary>
        private string _lastQuickClean = "";
        public string LastQuickClean
        {
            get
            {
                return _lastQuickClean;
            }
            set
            {
                _lastQuickClean = value;
                OnPropertyChanged("LastQuickClean");
            }
        }

        /// <summary>
        /// Rewritten and saved when a clean that included defragmentation finishes, by whichever
        /// clean completion handler runs last.
        /// </summary>
        private string _lastFullClean = "";
        public string LastFullClean
        {
            get
            {
                return _lastFullClean;
            }
            set
            {
                _lastFullClean = value;
                OnPropertyChanged("LastFullClean");
            }
        }

        /// <summary>
        /// Set to "Hidden" rather than "Collapsed" while cleaning, so the selection area keeps its
        /// layout space during the run.
        /// </summary>
        private string _cleanSelectionVisibililty = "Visible";
        public string CleanSelectionVisibililty
        {
            get
            {
                return _cleanSelectionVisibililty;
            }
            set
            {
                _cleanSelectionVisibililty = value;
                OnPropertyChanged("CleanSelectionVisibililty");
            }
        }


        #endregion

        #region Header Properties

        /// <summary>
        /// Default header; RefreshClean writes the same literal back, so keep both identical.
        /// </summary>
        private string _cleanHeaderText = "Boost Your PC's Speed and Performance";
        public string CleanHeaderText
        {
            get
            {
                return _cleanHeaderText;
            }
            set
            {
                _cleanHeaderText = value;
                OnPropertyChanged("CleanHeaderText");
            }
        }

        /// <summary>
        /// Clean header colours follow the same pattern as the scan ones: White and #D9000000 while
        /// cleaning, and these defaults after completion, an error or RefreshClean.
        /// </summary>
        private string _cleanHeaderColor = "MidnightBlue";
        public string CleanHeaderColor
        {
            get
            {
                return _cleanHeaderColor;
            }
            set
            {
                _cleanHeaderColor = value;
                OnPropertyChanged("CleanHeaderColor");
            }
        }

        private string _cleanOffSet0 = "White";
        public string CleanOffSet0
        {
            get
            {
                return _cleanOffSet0;
            }
            set
            {
                _cleanOffSet0 = value;
                OnPropertyChanged("CleanOffSet0");
            }
        }

        private string _cleanOffSet1 = "CadetBlue";
        public string CleanOffSet1
        {
            get
            {
                return _cleanOffSet1;
            }
            set
            {
                _cleanOffSet1 = value;
                OnPropertyChanged("CleanOffSet1");
            }
        }

        #endregion

        #region In-Progress Properties

        /// <summary>
        /// Visible only while a clean runs; the last completion handler, the CleanPC error path or
        /// RefreshClean collapses it.
        /// </summary>
        private string _cleanImageVisibility = "Collapsed";
        public string CleanImageVisibility
        {
            get
            {
                return _cleanImageVisibility;
            }
            set
            {
                _cleanImageVisibility = value;
                OnPropertyChanged("CleanImageVisibility");
            }
        }

        /// <summary>
        /// String "True" or "False" converted by binding. CleanPC sets "False" as a clean starts,
        /// and the last clean completion handler or RefreshClean sets "True" again.
        /// </summary>
        private string _cleanMediaIsMuted = "True";
        public string CleanMediaIsMuted
        {
            get
            {
                return _cleanMediaIsMuted;
            }
            set
            {
                _cleanMediaIsMuted = value;
                OnPropertyChanged("CleanMediaIsMuted");
            }
        }


        #endregion        

        #region Results Properties

        /// <summary>
        /// Collapsed when a clean starts; only RefreshClean makes it visible again.
        /// </summary>
        private string _cleanCommandVisibility = "Visible";
        public string CleanCommandVisibility
        {
            get
            {
                return _cleanCommandVisibility;
            }
            set
            {
                _cleanCommandVisibility = value;
                OnPropertyChanged("CleanCommandVisibility");
            }
        }

        /// <summary>
        /// The delete worker fills the backing field directly, with one row for the emptied recycle
        /// bin and one per removed file. The delete completion handler then raises the change.
        /// DeleteTempFiles sets the property to null first, so the previous results disappear at
        /// once.
        /// </summary>
        private DataTable _cleanFileSystemTable;
        public DataTable CleanFileSystemTable
        {
            get
            {
                return _cleanFileSystemTable;
            }
            set
            {
                _cleanFileSystemTable = value;
                OnPropertyChanged("CleanFileSystemTable");
            }
        }

        /// <summary>
        /// Built by the defrag worker with one row per defragmented drive. The grid sees it only
        /// when the defrag completion handler raises the change.
        /// </summary>
        private DataTable _cleanFragmentationTable;
        public DataTable CleanFragmentationTable
        {
            get
            {
                return _cleanFragmentationTable;
            }
            set
            {
                _cleanFragmentationTable = value;
                OnPropertyChanged("CleanFragmentationTable");
            }
        }

        /// <summary>
        /// Set by the delete completion handler to the count with separators plus " !", or to a
        /// no-items message when nothing was deleted.
        /// </summary>
        private string _totalFilesDeleted = "";
        public string TotalFilesDeleted
        {
            get
            {
                return _totalFilesDeleted;
            }
            set
            {
                _totalFilesDeleted = value;
                OnPropertyChanged("TotalFilesDeleted");
            }
        }


        /// <summary>
        /// Shown by the last clean completion handler. FixNow collapses it before a new clean so
        /// earlier results do not linger.
        /// </summary>
        private string _cleanResultsVisisbility = "Collapsed";
        public string CleanResultsVisisbility
        {
            get
            {
                return _cleanResultsVisisbility;
            }
            set
            {
                _cleanResultsVisisbility = value;
                OnPropertyChanged("CleanResultsVisisbility");
            }
        }

        /// <summary>
        /// Shown on completion or after an error in CleanPC, giving access to CleanReloadCommand.
        /// </summary>
        private string _cleanRefreshVisibility = "Collapsed";
        public string CleanRefreshVisibility
        {
            get
            {
                return _cleanRefreshVisibility;
            }
            set
            {
                _cleanRefreshVisibility = value;
                OnPropertyChanged("CleanRefreshVisibility");
            }
        }

        #endregion

        #endregion

        #region Views Properties

        /// <summary>
        /// Index of the selected tab, starting at 2. FixNow switches to index 1 before it starts a
        /// clean.
        /// </summary>
        private int _mainTabIndex = 2;
        public int MainTabIndex
        {
            get
            {
                return _mainTabIndex;
            }
            set
            {
                _mainTabIndex = value;
                OnPropertyChanged("MainTabIndex");
            }
        }

        /// <summary>
        /// String bound to an IsEnabled property. FixNow sets "False" after starting a clean, and
        /// RefreshScan sets "True" again.
        /// </summary>
        private string _fixNowIsEnabled = "True";
        public string FixNowIsEnabled
        {
            get
            {
                return _fixNowIsEnabled;
            }
            set
            {
                _fixNowIsEnabled = value;
                OnPropertyChanged("FixNowIsEnabled");
            }
        }

        private string _cleanPurchaseVisibility="Hidden";
        public string CleanPurchaseVisibility
        {
            get
            {
                return _cleanPurchaseVisibility;
            }
            set
            {
                _cleanPurchaseVisibility = value;
                OnPropertyChanged("CleanPurchaseVisibility");
            }
        }

        private string _fixPurchaseVisibility="Hidden";
        public string FixPurchaseVisibility
        {
            get
            {
                return _fixPurchaseVisibility;
            }
            set
            {
                _fixPurchaseVisibility = value;
                OnPropertyChanged("FixPurchaseVisibility");
            }
        }

        /// <summary>
        /// ValidateUser sets this to "Hidden" when a positive Status and a non-empty Key are
        /// stored, otherwise to "Visible". EnterKey hides it when the Status text is "1".
        /// </summary>
        private string _enterKeyVisibility="Hidden";
        public string EnterKeyVisibility
        {
            get
            {
                return _enterKeyVisibility;
            }
            set
            {
                _enterKeyVisibility = value;
                OnPropertyChanged("EnterKeyVisibility");
            }
        }

        #endregion

    #endregion

        #region Command Declarations

        /// <summary>
        /// Each command is built on first read and cached, so repeated reads by bindings get one
        /// instance tied to the same handler method. This one runs BeginScan through ScanComputer.
        /// </summary>
        private RelayCommand _scanCommand;
        public ICommand ScanCommand
        {
            get
            {
                if (_scanCommand == null)
                {
                    _scanCommand = new RelayCommand(ScanComputer);
                }
                return _scanCommand;
            }
        }

        private RelayCommand _fixNowCommand;
        /// <summary>
        /// Tied to FixNow, which moves to the clean tab and starts a clean, or opens the purchase
        /// page when the status check fails.
        /// </summary>
        public ICommand FixNowCommand
        {
            get
            {
                if (_fixNowCommand == null)
                {
                    _fixNowCommand = new RelayCommand(FixNow);
                }
                return _fixNowCommand;
            }
        }

        private RelayCommand _cleanCommand;
        /// <summary>
        /// Tied to CleanPC, the same entry point FixNow uses.
        /// </summary>
        public ICommand CleanCommand
        {
            get
            {
                if (_cleanCommand == null)
                {
                    _cleanCommand = new RelayCommand(CleanPC);
                }
                return _cleanCommand;
            }
        }

        private RelayCommand _scanReloadCommand;
        /// <summary>
        /// Tied to RefreshScan, which restores the scan view's initial values.
        /// </summary>
        public ICommand ScanReloadCommand
        {
            get
            {
                if (_scanReloadCommand == null)
                {
                    _scanReloadCommand = new RelayCommand(RefreshScan);
                }
                return _scanReloadCommand;
            }
        }

        private RelayCommand _cleanReloadCommand;
        /// <summary>
        /// Tied to RefreshClean, which restores the clean view's initial values.
        /// </summary>
        public ICommand CleanReloadCommand
        {
            get
            {
                if (_cleanReloadCommand == null)
                {
                    _cleanReloadCommand = new RelayCommand(RefreshClean);
                }
                return _cleanReloadCommand;
            }
        }

        private RelayCommand _saveSettingsCommand;
        /// <summary>
        /// Tied to SaveSettings, which writes the checkbox choices and threshold only when nothing
        /// is running.
        /// </summary>
        public ICommand SaveSettingsCommand
        {
            get
            {
                if (_saveSettingsCommand == null)
                {
                    _saveSettingsCommand = new RelayCommand(SaveSettings);
                }
                return _saveSettingsCommand;
            }
        }


        private RelayCommand _cancelCommand;
        /// <summary>
        /// Tied to CancelOperation, which signals every existing worker and the defrag polling
        /// loop.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand(CancelOperation);
                }
                return _cancelCommand;
            }
        }

        private RelayCommand _cmdPurchaseLink=null;
        /// <summary>
        /// Tied to PurchaseLicense, which opens the purchase address through the shell.
        /// </summary>
        public ICommand CmdPurchaseLink
        {
            get
            {
                if (_cmdPurchaseLink == null)
	            {
                    _cmdPurchaseLink = new RelayCommand(PurchaseLicense);
	            }
                return _cmdPurchaseLink;
            }
        }

        private RelayCommand _cmdEnterKey;
        /// <summary>
        /// Tied to EnterKey, which opens the key window at most once at a time.
        /// </summary>
        public ICommand CmdEnterKey
        {
            get
            {
                if (_cmdEnterKey == null)
	            {
                    _cmdEnterKey = new RelayCommand(EnterKey);
            	
	            }
                return _cmdEnterKey;
            }
        }

        #endregion

        #region Private Variables


        /// <summary>
        /// Number of scan workers BeginScan launched for the current run: 1 for the file scan
        /// alone, 2 with defrag analysis. Every scan completion handler compares it with
        /// _scanCompleted.
        /// </summary>
        int _scanProcessCount = 0;
        /// <summary>
        /// Incremented by each scan completion handler. The handler that makes it equal to
        /// _scanProcessCount finishes the run.
        /// </summary>
        int _scanCompleted = 0;
        /// <summary>
        /// Number of clean workers CleanPC launched: 1 for deletion alone, 2 with defragmentation.
        /// </summary>
        int _cleanProcessCount=0;
        /// <summary>
        /// Incremented by each clean completion handler; equality with _cleanProcessCount triggers
        /// the final UI reset, timestamp and log write.
        /// </summary>
        int _cleanProccessCompleted=0;
        /// <summary>
        /// Items removed in the current clean. It starts at the recycle bin item count when
        /// emptying succeeds, and ClearDirectory adds one per deleted file. Only the delete worker
        /// writes it, and only its completion handler reads it.
        /// </summary>
        int _deleteCount = 0;
        /// <summary>
        /// Each run creates new workers. The busy checks in BeginScan, CleanPC and SaveSettings
        /// treat a null worker as idle.
        /// </summary>
        BackgroundWorker _scanThread;
        BackgroundWorker _DeleteTempFilesThread;
        BackgroundWorker _defragThread;
        BackgroundWorker _defragAnalysisThread;
        /// <summary>
        /// Timer worker that publishes ElapsedTime each second while _continueTime stays true.
        /// </summary>
        BackgroundWorker _timeTrackThread;
        /// <summary>
        /// Set true before TrackTime starts the timer. The final completion handler, or the scan
        /// handler's error path, sets it false to end the timer loop.
        /// </summary>
        bool _continueTime = false;
        /// <summary>
        /// Shared with the timer worker, which reads Elapsed every second; each TrackTime call
        /// replaces it with a newly started instance.
        /// </summary>
        Stopwatch _stpWatch;

        /// <summary>
        /// Set by CancelOperation and polled by Defrag each second to kill the running defrag
        /// process. DefragDrives and Defrag clear it, so one request affects one process.
        /// </summary>
        bool _cancelFlag = false;
        /// <summary>
        /// Log text collected across the scan workers. The final scan completion handler writes it
        /// to the log file in one piece and then clears it.
        /// </summary>
        string _scanLogText = "";
        /// <summary>
        /// Log text collected across the delete and defrag workers, written once by whichever clean
        /// completion handler finishes the run.
        /// </summary>
        string _cleanLogText = "";
        /// <summary>
        /// Created by ValidateUser and null until then, or if opening the store throws. Each status
        /// check tests it for null first, so a missing store counts as no status.
        /// </summary>
        AldaTor.ApplicationClass.IsolatedStorage store;
        #endregion

        #region Constructor

        /// <summary>
        /// Order matters here. The checkboxes and last-run times come from Settings, and
        /// ValidateUser creates store before BeginScan reads it to choose its path. A scan
        /// therefore starts as soon as the view model is built.
        /// </summary>
        public CleanUpVM()
        {
            try
            {
                // Trims the log folder before anything else writes to it in this session.
                CleanLog();
                this.ScanDefragIsChecked = SetScanType();
                this.CleanDefragIsChecked = SetCleanType();
                LastFullClean = Settings.Default.LastFullClean;
                LastFullScan = Settings.Default.LastFullScan;
                LastQuickClean = Settings.Default.LastQuickClean;
                LastQuickScan = Settings.Default.LastQuickScan;
                // Creates store and sets EnterKeyVisibility before the first scan reads the stored
                // status.
                ValidateUser();
                BeginScan();
            }
            catch (Exception ex)
            {
                // Any start-up failure is written to the same per-minute log file name WriteToLog
                // uses, then to the Windows Application event log. The user is then offered the
                // file.
                string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\AldaTor\Logs";
                if (System.IO.Directory.Exists(folderPath) == false)
                {
                    System.IO.Directory.CreateDirectory(folderPath);
                }
                // The name holds month, day, year, 12-hour hour and minute separated by spaces, so
                // every write within the same minute appends to one file.
                string fileName = folderPath + @"\Log_" + System.DateTime.Now.ToString("MM dd yyyy hh mm") + ".txt";

                // Append mode creates the file when it does not exist yet and adds to it
                // otherwise.
                using(FileStream fs = new FileStream(fileName, System.IO.FileMode.Append))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(ex.Message);
                    sw.Close();
                }
                string eventSource = "VelteVo PRO";
                string eventLogName = "Application";

                // A source must be registered before WriteEntry can use it; the check registers it
                // only on the first failure that reaches here.
                if (!EventLog.SourceExists(eventSource))
                    EventLog.CreateEventSource(eventSource, eventLogName);

                // Records only the exception message under event id 1; the stack trace is not
                // written anywhere.
                EventLog.WriteEntry(eventSource, ex.Message, EventLogEntryType.Error, 1);

                // Choosing Yes opens the log with its associated program. Choosing No simply
                // returns, leaving the object built with whatever state was set before the
                // failure.
                if (MessageBox.Show("An error occurred causing the program to close unexpectedly.  For more details, view the log." + Environment.NewLine + Environment.NewLine +
                    "Click 'Yes' to view the log.", "Application Startup Exception", MessageBoxButton.YesNo, MessageBoxImage.Hand) == MessageBoxResult.Yes)
                {
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            Process.Start(fileName);
                        }
                        catch (Exception ep)
                        {
                            MessageBox.Show("Unable to open the log file at this time." + "\n" + ep.Message, "Log Path Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Unable to open the log file at this time.", "Log Path Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }


        #endregion

        #region Public Methods

        #region Scan Methods

        /// <summary>
        /// Command handler; the parameter is ignored and the work is done by BeginScan.
        /// </summary>
        private void ScanComputer(object obj)
        {
            BeginScan();
        }

        /// <summary>
        /// Starts a scan unless a clean worker is busy. With a Status text of "1", ScanType 0 runs
        /// the file scan alone, 1 adds defrag analysis, and any other value returns silently.
        /// Without that status it always runs the file scan alone. Counters and the log are reset
        /// first, so completion handlers compare against this run only.
        /// </summary>
        private void BeginScan()
        {
            try
            {
                this._scanProcessCount = 0;
                this._scanCompleted = 0;
                this.ScanPath = "";
                this._scanLogText = "";
                if (store != null && store.ReadAttributeXML("", "Settings.xml", "Status") == "1")
                {


                    // A scan is refused while the delete or defrag worker of a clean is busy. When
                    // either check fails, control falls through to the message below.
                    if (this._DeleteTempFilesThread == null || this._DeleteTempFilesThread.IsBusy == false)
                    {
                        if (this._defragThread == null || this._defragThread.IsBusy == false)
                        {
                            if (Settings.Default.ScanType == 0)
                            {
                                this.ScanHeaderText = "Scanning your computer....";
                                this.ScanHeaderColor = "White";
                                this.ScanOffSet0 = "#D9000000";
                                this.ScanOffSet1 = "#D9000000";
                                this.ScanSelectionVisibililty = "Hidden";
                                this.ScanningImageVisibility = "Visible";
                                this.ScanCommandVisibility = "Collapsed";
                                this.ScanRefreshVisibility = "Collapsed";
                                // Set before TrackTime so the timer loop does not exit on its
                                // first test.
                                this._continueTime = true;
                                this.TrackTime();
                                this.DfrgAnalysisStatus = "Not Running";
                                this._scanThread = new BackgroundWorker();
                                this._scanThread.DoWork += new DoWorkEventHandler(_scanThread_DoWork);
                                this._scanThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_scanThread_RunWorkerCompleted);
                                this._scanThread.RunWorkerAsync();
                                // The count moves after RunWorkerAsync, yet still in time. The
                                // worker's completion is posted back to the thread that started it
                                // and cannot run before this command handler returns.
                                this._scanProcessCount = this._scanProcessCount + 1;
                                return;
                            }
                            if (Settings.Default.ScanType == 1)
                            {
                                // Any running process named defrag, whether started here or
                                // elsewhere, blocks the full scan, because the analysis would
                                // start another defrag process.
                                if (Process.GetProcessesByName("defrag").Length == 0)
                                {
                                    this.ScanHeaderText = "Scanning your computer....";
                                    this.ScanHeaderColor = "White";
                                    this.ScanOffSet0 = "#D9000000";
                                    this.ScanOffSet1 = "#D9000000";
                                    this.ScanSelectionVisibililty = "Hidden";
                                    this.ScanningImageVisibility = "Visible";
                                    this.ScanCommandVisibility = "Collapsed";
                                    this.ScanRefreshVisibility = "Collapsed";
                                    this._continueTime = true;
                                    this._scanThread = new BackgroundWorker();
                                    this._scanThread.DoWork += new DoWorkEventHandler(_scanThread_DoWork);
                                    this._scanThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_scanThread_RunWorkerCompleted);
                                    this._scanThread.RunWorkerAsync();
                                    this._scanProcessCount = this._scanProcessCount + 1;
                                    this.DfrgAnalysisStatus = "Preparing To Begin";
                                    this.TrackTime();
                                    // DefragDrives repeats the status check and starts the
                                    // analysis worker. The second increment makes the expected
                                    // completions two, so the file scan handler later sees a count
                                    // above one and records a full scan.
                                    this.DefragDrives("-a");
                                    this._scanProcessCount = this._scanProcessCount + 1;
                                    return;
                                }
                                
                                MessageBox.Show("A defrag operation is currently in progress.  To scan your system the current defrag process must complete or be terminated.", "Disk Optimization Already In Progress", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return;
                            }
                            return;
                        }
                    }
                    MessageBox.Show("A cleaning operation is in progress.  Please wait for the process to complete before running the scanner.", "Oops.  Optimization In Progress", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                else
                {
                    // Without a Status of "1", ScanType is ignored and only the file scan runs.
                    if (this._DeleteTempFilesThread == null || this._DeleteTempFilesThread.IsBusy == false)
                    {
                        if (this._defragThread == null || this._defragThread.IsBusy == false)
                        {
                            this.ScanHeaderText = "Scanning your computer....";
                            this.ScanHeaderColor = "White";
                            this.ScanOffSet0 = "#D9000000";
                            this.ScanOffSet1 = "#D9000000";
                            this.ScanSelectionVisibililty = "Hidden";
                            this.ScanningImageVisibility = "Visible";
                            this.ScanCommandVisibility = "Collapsed";
                            this.ScanRefreshVisibility = "Collapsed";
                            this._continueTime = true;
                            this.TrackTime();                            
                            this.DfrgAnalysisStatus = "Not Running";
                            this._scanThread = new BackgroundWorker();
                            this._scanThread.DoWork += new DoWorkEventHandler(_scanThread_DoWork);
                            this._scanThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_scanThread_RunWorkerCompleted);
                            this._scanThread.RunWorkerAsync();
                            this._scanProcessCount = this._scanProcessCount + 1;
                            return;
                        }
                    }
                    MessageBox.Show("A cleaning operation is in progress.  Please wait for the process to complete before running the scanner.", "Oops.  Optimization In Progress", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                // The error path shows the message, logs it and switches the header to an error
                // state with the refresh button visible, so the user can reset the view.
                MessageBox.Show(ex.Message);
                WriteToLog(DateTime.Now + " [:] " + ex.Message);
                this.ScanRefreshVisibility = "Visible";
                this.ScanHeaderColor = "MidnightBlue";
                this.ScanningImageVisibility = "Collapsed";
                this.ScanHeaderText = "Error occurred.  Please refresh.";
                this.ScanOffSet0 = "White";
                this.ScanOffSet1 = "CadetBlue";
            }
        }

        /// <summary>
        /// Runs on a pool thread. ScanTempFiles publishes the table and progress through
        /// properties, and its returned lines plus a timing line become _scanLogText. The time uses
        /// the format "0.00 ms", so 1234.567 ms prints as "1234.57 ms".
        /// </summary>
        private void _scanThread_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Stopwatch stpWatch = Stopwatch.StartNew();
                List<string> writeToLog = ScanTempFiles();
                stpWatch.Stop();
                writeToLog.Add(System.DateTime.Now + " [:] Elapsed Time: " + stpWatch.Elapsed.TotalMilliseconds.ToString("0.00 ms") + Environment.NewLine + Environment.NewLine);
                foreach (string line in writeToLog)
                {
                    this._scanLogText += line;
                }

            }
            catch (Exception ex)
            {
                // Failures here are only appended to the scan log; the completion handler still
                // runs and counts this worker as done.
                _scanLogText += Environment.NewLine + System.DateTime.Now + " [:] " + ex.Message + Environment.NewLine;
            }

        }

        /// <summary>
        /// Runs on the UI thread after the file scan worker ends. It counts the completion and
        /// finishes the run only if no other scan worker is outstanding.
        /// </summary>
        private void _scanThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                this._scanCompleted = this._scanCompleted + 1;
                // Set before the equality test, so it reports the file scan as finished even while
                // the defrag analysis is still running.
                this.ScanPath = "File System Scan Completed.";
   
                if (this._scanCompleted == this._scanProcessCount)
                {
                    this.ScanResultsVisisbility = "Visible";
                    this.ScanningImageVisibility = "Collapsed";
                    this.ScanOffSet0 = "White";
                    this.ScanOffSet1 = "CadetBlue";
                    this.ScanHeaderText = "SCAN COMPLETED";
                    this.ScanHeaderColor = "MidnightBlue";
                    this.ScanRefreshVisibility = "Visible";
                    // More than one launched worker means defrag analysis was part of this run, so
                    // the full-scan timestamp is updated instead of the quick one.
                    if (this._scanProcessCount > 1)
                    {
                        Settings.Default.LastFullScan = System.DateTime.Now.ToString("g");
                        Settings.Default.Save();
                        this.LastFullScan = Settings.Default.LastFullScan;
                    }
                    else
                    {
                        Settings.Default.LastQuickScan = System.DateTime.Now.ToString("g");
                        Settings.Default.Save();
                        this.LastQuickScan = Settings.Default.LastQuickScan;
                    }
                    // Stops the timer loop; the ElapsedTime value written next clears the display.
                    this._continueTime = false;
                    this.ElapsedTime = "";
                    WriteToLog(this._scanLogText);
                    this._scanLogText = "";                    
                }

            }
            catch (Exception ex)
            {
                // An exception while finishing is logged and stops the timer, but the header and
                // result panels keep their in-progress look.
                _scanLogText += ex.Message + Environment.NewLine;
                WriteToLog(this._scanLogText);
                this._continueTime = false;
            }
        }

        /// <summary>
        /// Counts, without deleting, the files in each candidate location whose last write is at
        /// least LastModifed days old. It adds one table row per existing folder plus one for the
        /// recycle bin, and sums everything into TempFileCount. Each location has its own try
        /// block, so one failure is logged and the rest still run. A folder that does not exist
        /// adds no row.
        /// </summary>
        private List<string> ScanTempFiles()
        {
            double totalSize = 0;
            long totalFiles = 0;
            // Read from Settings rather than the bound field, so only a saved threshold applies.
            // With 7, each test compares against seven days before that test's own DateTime.Now.
            int dayCount = Settings.Default.LastModifed;
            string folderPath = "";
            List<string> writeToLog = new List<string>();

            // Columns added by name only default to the string type, so counts and size text are
            // stored and shown as text.
            DataTable table = new DataTable();
            table.Columns.Add("Folder Path");
            table.Columns.Add("File Count");
            table.Columns.Add("File Size");


            writeToLog.Add(Environment.NewLine + DateTime.Now + " [:] Beginning File System Scan....." + Environment.NewLine);

            try
            {
                Stopwatch stpWatch = Stopwatch.StartNew();

                //RECYCLE BIN
                List<SHQUERYRBINFO> recycleBinSize = GetRecycleBinSize();
                // GetRecycleBinSize returns null only when its own call threw. The single summary
                // row covers the bins of all drives, and its items and bytes join the totals
                // without any age test.
                if (recycleBinSize != null)
                {
                    try
                    {
                        // Each one-second pause before ScanPath changes keeps a location's name on
                        // screen for at least that long, and adds a second per location to the
                        // run.
                        Thread.Sleep(1000);
                        this.ScanPath = "Recycle Bin";
                        foreach (SHQUERYRBINFO rInfo in recycleBinSize)
                        {
                            DataRow row = table.NewRow();
                            writeToLog.Add(DateTime.Now + " [:] Scanning Recycle Bin " + Environment.NewLine);
                            row["Folder Path"] = "Recycle Bin";
                            row["File Count"] = rInfo.i64NumItems;
                            row["File Size"] = FormatSize(rInfo.i64Size);
                            table.Rows.Add(row);
                            totalFiles = totalFiles + rInfo.i64NumItems;
                            totalSize = totalSize + rInfo.i64Size;
                        }
                        
                    }
                    catch (Exception ex)
                    {                        
                        writeToLog.Add("Exception: " + ex.Message + Environment.NewLine);
                    }
                }

                //LOCAL APPLICATION DATA TEMP
                try
                {
                    // The path is built by concatenating with a backslash, so it assumes Windows
                    // path separators.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp";
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        // The row shows a short label, while the log line above records the full
                        // path.
                        row["Folder Path"] = @"Local Application Data\Temp";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            // Recursive enumeration throws as soon as it reaches a folder it
                            // cannot read. The access-denied handler below then counts what it can
                            // reach by another route.
                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {

                                // GetFileSystemInfos also returns directories; the as-cast leaves
                                // null for them, and the null test skips them.
                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    // Inclusive cutoff: a file written exactly dayCount days ago
                                    // counts here, whereas ClearDirectory deletes only files
                                    // strictly older.
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // Fallback after access is denied. It counts the top-level files, then
                            // the files directly inside each subfolder not marked System, and goes
                            // no deeper.
                            if (Directory.Exists(folderPath) == true)
                            {
                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                foreach (FileInfo currentFile in diTemp.GetFiles())
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    // Bitwise test of the System attribute; subfolders that carry
                                    // it are skipped entirely.
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // Reached whether counting succeeded, used the fallback or failed
                        // silently. The row carries whatever was counted before any failure.
                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;
                    }
                }
                catch (Exception ex)
                {
                    writeToLog.Add("Exception: " + ex.Message + Environment.NewLine);
                }

                //WINDOWS TEMP
                try
                {
                    // Same pattern for the Windows directory's Temp folder; reading it may need
                    // elevated rights, which leads to the fallback above.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Temp";
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;
                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        row["Folder Path"] = @"Windows\Temp";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {
                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (Directory.Exists(folderPath) == true)
                            {
                                // This fallback lists names with Directory.GetFiles and wraps each
                                // one in a FileInfo. It reaches the same top-level files as the
                                // DirectoryInfo route in the previous block.
                                string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                                foreach (string fileName in fileEntries)
                                {
                                    FileInfo currentFile = new FileInfo(fileName);

                                    if (currentFile != null)
                                    {
                                        if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                        {
                                            folderSize = folderSize + currentFile.Length;
                                            fileCount++;
                                        }
                                    }
                                }


                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }


                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;

                    }
                }
                catch (Exception ex)
                {
                    writeToLog.Add("Exception: " + ex.Message + Environment.NewLine);
                }
                
                //PREFETCH
                try
                {
                    // The Prefetch folder under the Windows directory is counted with the same age
                    // test and fallback.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Prefetch";
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;
                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        row["Folder Path"] = @"Prefectch";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {
                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (Directory.Exists(folderPath) == true)
                            {
                                string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                                foreach (string fileName in fileEntries)
                                {
                                    FileInfo currentFile = new FileInfo(fileName);

                                    if (currentFile != null)
                                    {
                                        if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                        {
                                            folderSize = folderSize + currentFile.Length;
                                            fileCount++;
                                        }
                                    }
                                }


                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }


                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;
                    }
                }
                catch (Exception ex)
                {
                    writeToLog.Add("Exception: " + ex.Message + Environment.NewLine);
                }

                //TEMPORARY INTERNET FILES
                try
                {
                    // GetFolderPath can return an empty string for a folder the system does not
                    // define. Directory.Exists is false for it, so the block adds nothing.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;
                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        row["Folder Path"] = @"Temporary Internet Files";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {

                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (Directory.Exists(folderPath) == true)
                            {
                                string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                                foreach (string fileName in fileEntries)
                                {
                                    FileInfo currentFile = new FileInfo(fileName);

                                    if (currentFile != null)
                                    {
                                        if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                        {
                                            folderSize = folderSize + currentFile.Length;
                                            fileCount++;
                                        }
                                    }
                                }


                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }


                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;
                    }
                }
                catch (Exception ex)
                {
                    // From this block on, most exception lines carry a timestamp prefix, unlike
                    // the earlier blocks.
                    writeToLog.Add(DateTime.Now + " [:] Exception: " + ex.Message + Environment.NewLine);
                }

                //COOKIES
                try
                {
                    // Cookies folder, counted recursively like the others.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;
                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        row["Folder Path"] = @"Cookies";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {

                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (Directory.Exists(folderPath) == true)
                            {
                                string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                                foreach (string fileName in fileEntries)
                                {
                                    FileInfo currentFile = new FileInfo(fileName);

                                    if (currentFile != null)
                                    {
                                        if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                        {
                                            folderSize = folderSize + currentFile.Length;
                                            fileCount++;
                                        }
                                    }
                                }


                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }


                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;
                    }
                }
                catch (Exception ex)
                {
                    writeToLog.Add(DateTime.Now + " [:] Exception: " + ex.Message + Environment.NewLine);
                }

                //GOOGLE LOCAL APPLICATION DATA 
                try
                {
                    // Browser profile trees are counted in full here, every aged file in them. The
                    // clean deletes only files under a folder whose path below the root contains
                    // "cache", so the scan total can exceed what a clean removes.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Google\Chrome\User Data";
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;
                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        row["Folder Path"] = @"Google\Chrome\User Data";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {

                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (Directory.Exists(folderPath) == true)
                            {
                                string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                                foreach (string fileName in fileEntries)
                                {
                                    FileInfo currentFile = new FileInfo(fileName);

                                    if (currentFile != null)
                                    {
                                        if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                        {
                                            folderSize = folderSize + currentFile.Length;
                                            fileCount++;
                                        }
                                    }
                                }


                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }


                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;
                    }
                }
                catch (Exception ex)
                {
                    writeToLog.Add(DateTime.Now + " [:] Exception: " + ex.Message + Environment.NewLine);
                }

                //FIREFOX LOCAL APPLICATION DATA
                try
                {
                    // From here on, the blocks have no catch-all after the access-denied handler.
                    // Any other exception while counting jumps to the outer catch, which logs it
                    // and adds no row for this folder.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mozilla\Firefox\Profiles";
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;
                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        row["Folder Path"] = @"Local Application Data\Mozilla\Firefox\Profiles";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {

                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (Directory.Exists(folderPath) == true)
                            {
                                string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                                foreach (string fileName in fileEntries)
                                {
                                    FileInfo currentFile = new FileInfo(fileName);

                                    if (currentFile != null)
                                    {
                                        if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                        {
                                            folderSize = folderSize + currentFile.Length;
                                            fileCount++;
                                        }
                                    }
                                }


                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;
                    }
                }
                catch (Exception ex)
                {
                    writeToLog.Add(DateTime.Now + " [:] Exception: " + ex.Message + Environment.NewLine);
                }

                //FIREFOX APPLICATION DATA
                try
                {
                    // The roaming ApplicationData root is counted separately from the local one,
                    // each as its own row when the folder exists.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Mozilla\Firefox\Profiles";
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;
                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        row["Folder Path"] = @"Application Data\Mozilla\Firefox\Profiles";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {

                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (Directory.Exists(folderPath) == true)
                            {
                                string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                                foreach (string fileName in fileEntries)
                                {
                                    FileInfo currentFile = new FileInfo(fileName);

                                    if (currentFile != null)
                                    {
                                        if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                        {
                                            folderSize = folderSize + currentFile.Length;
                                            fileCount++;
                                        }
                                    }
                                }


                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;
                    }
                }
                catch (Exception ex)
                {
                    writeToLog.Add(DateTime.Now + " [:] Exception: " + ex.Message + Environment.NewLine);
                }

                //OPERA LOCAL APPLICATION DATA
                try
                {
                    // Local application data copy of this browser's folder.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Opera\Opera";
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;
                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        row["Folder Path"] = @"Local Application Data\Opera\Opera";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {

                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (Directory.Exists(folderPath) == true)
                            {
                                string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                                foreach (string fileName in fileEntries)
                                {
                                    FileInfo currentFile = new FileInfo(fileName);

                                    if (currentFile != null)
                                    {
                                        if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                        {
                                            folderSize = folderSize + currentFile.Length;
                                            fileCount++;
                                        }
                                    }
                                }


                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;
                    }
                }
                catch (Exception ex)
                {
                    writeToLog.Add(DateTime.Now + " [:] Exception: " + ex.Message + Environment.NewLine);
                }

                //OPERA APPLICATION DATA
                try
                {
                    // Roaming application data copy of the same folder, counted as a separate row.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Opera\Opera";
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;
                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        row["Folder Path"] = @"Application Data\Opera\Opera";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {

                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (Directory.Exists(folderPath) == true)
                            {
                                string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                                foreach (string fileName in fileEntries)
                                {
                                    FileInfo currentFile = new FileInfo(fileName);

                                    if (currentFile != null)
                                    {
                                        if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                        {
                                            folderSize = folderSize + currentFile.Length;
                                            fileCount++;
                                        }
                                    }
                                }


                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;
                    }
                }
                catch (Exception ex)
                {
                    writeToLog.Add(DateTime.Now + " [:] Exception: " + ex.Message + Environment.NewLine);
                }

                //SAFARI LOCAL APPLICATION DATA
                try
                {
                    // Local application data browser folder, last but one of the locations.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Apple Computer\Safari";
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;
                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        row["Folder Path"] = @"Local Application Data\Apple Computer\Safari";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {

                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (Directory.Exists(folderPath) == true)
                            {
                                string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                                foreach (string fileName in fileEntries)
                                {
                                    FileInfo currentFile = new FileInfo(fileName);

                                    if (currentFile != null)
                                    {
                                        if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                        {
                                            folderSize = folderSize + currentFile.Length;
                                            fileCount++;
                                        }
                                    }
                                }


                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;
                    }
                }
                catch (Exception ex)
                {
                    // This exception line has no timestamp, like those of the first blocks.
                    writeToLog.Add("Exception: " + ex.Message + Environment.NewLine);
                }

                //SAFARI APPLICATION DATA
                try
                {
                    // Last location; after it the totals are logged and published.
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Apple Computer\Safari";
                    if (Directory.Exists(folderPath))
                    {
                        Thread.Sleep(1000);
                        this.ScanPath = folderPath;
                        
                        double folderSize = 0;
                        long fileCount = 0;
                        DataRow row = table.NewRow();
                        writeToLog.Add(DateTime.Now + " [:] Scanning Path " + folderPath + Environment.NewLine);
                        row["Folder Path"] = @"Application Data\Apple Computer\Safari";
                        try
                        {
                            DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                            foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.AllDirectories))
                            {

                                FileInfo currentFile = foundFile as FileInfo;
                                if (currentFile != null)
                                {
                                    if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                    {
                                        folderSize = folderSize + currentFile.Length;
                                        fileCount++;
                                    }
                                }
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            if (Directory.Exists(folderPath) == true)
                            {
                                string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                                foreach (string fileName in fileEntries)
                                {
                                    FileInfo currentFile = new FileInfo(fileName);

                                    if (currentFile != null)
                                    {
                                        if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                        {
                                            folderSize = folderSize + currentFile.Length;
                                            fileCount++;
                                        }
                                    }
                                }


                                DirectoryInfo diTemp = new DirectoryInfo(folderPath);
                                DirectoryInfo[] diTempArray = diTemp.GetDirectories();
                                foreach (DirectoryInfo diDirectory in diTempArray)
                                {
                                    if ((diDirectory.Attributes & FileAttributes.System) != FileAttributes.System)
                                    {
                                        foreach (FileSystemInfo foundFile in diDirectory.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                                        {

                                            FileInfo currentFile = foundFile as FileInfo;
                                            if (currentFile != null)
                                            {
                                                if (currentFile.LastWriteTime <= DateTime.Now.AddDays(dayCount * -1))
                                                {
                                                    folderSize = folderSize + currentFile.Length;
                                                    fileCount++;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        row["File Count"] = fileCount;
                        row["File Size"] = FormatSize(folderSize);
                        table.Rows.Add(row);
                        totalFiles = totalFiles + fileCount;
                        totalSize = totalSize + folderSize;
                    }
                }
                catch (Exception ex)
                {
                    writeToLog.Add("Exception: " + ex.Message + Environment.NewLine);
                }

                stpWatch.Stop();
                // Totals cover the recycle bin and every folder row. For example, rows of 3 files
                // and 2048 bytes and of 5 files and 1048576 bytes log a size of "1 MB" and a count
                // of 8.
                writeToLog.Add(DateTime.Now + " [:] Size: " + FormatSize(totalSize) + Environment.NewLine);
                writeToLog.Add(DateTime.Now + " [:] File Count: " + totalFiles + Environment.NewLine);
                
                // Assigned from the worker thread. The setter raises the change, so the grid
                // receives the finished table in one step.
                this.ScanFileSystemTable = table;
                // "#,0" inserts group separators and still prints zero as "0", so an empty scan
                // shows "0  -  0 bytes !".
                this.TempFileCount = (totalFiles.ToString("#,0") + "  -  " + FormatSize(totalSize) + " !");
                
                return writeToLog;
            }
            catch (Exception ex)
            {
                // Reached only by failures outside the per-location blocks; the table is set to
                // null so that no partial results show.
                writeToLog.Add("Exception: " + ex.Message + Environment.NewLine);
                writeToLog.Add("Failed");
                writeToLog.Add("Failed");
                this.ScanFileSystemTable = null;
                return writeToLog;
            }
        }

        /// <summary>
        /// Picks the largest 1024-based unit the value reaches, rounds to two decimals and formats
        /// with group separators, dropping trailing zeros. 1536 gives "1.5 KB", 1073741824 gives "1
        /// GB" and 500 gives "500 bytes".
        /// </summary>
        private string FormatSize(double size)
        {
            try
            {
                // The literals are 1024 cubed and 1024 squared written in exponent notation.
                if (size >= 1.073741824e+009) //GB
                {

                    size = size / 1.073741824e+009;
                    return Math.Round(size, 2).ToString("#,###.##") + " GB";
                }
                else if (size >= 1.048576e+006) //MB
                {
                    size = size / 1.048576e+006;
                    return Math.Round(size, 2).ToString("#,###.##") + " MB";
                }
                else if (size >= 1024)
                {
                    size = size / 1024;
                    return Math.Round(size, 2).ToString("#,###.##") + " KB";
                }
            }
            catch (Exception ex)
            {
                WriteToLog("Exception: " + ex.Message);
            }
            // Values below 1024 print as plain numbers without rounding, so zero shows as "0
            // bytes".
            return size + " bytes";
        }

        #endregion

        #region Clean Methods

        /// <summary>
        /// One-click path from the scan results. With a Status of "1", it moves to the clean tab,
        /// starts a clean and disables the button until RefreshScan enables it again. Otherwise it
        /// opens the purchase page.
        /// </summary>
        private void FixNow(object obj)
        {
            try
            {
                if (store != null && store.ReadAttributeXML("", "Settings.xml", "Status") == "1")
                {
                    this.MainTabIndex = 1;
                    this.CleanPC(null);
                    this.FixNowIsEnabled = "False";
                    // Hides any earlier clean results, which CleanPC itself leaves in place.
                    this.CleanResultsVisisbility = "Collapsed";
                }
                else
                {
                    this.PurchaseLicense(null);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("An unexpected error occurred." + Environment.NewLine + ex.Message);
            }
       }



        /// <summary>
        /// Refuses to start while a scan or its defrag analysis runs. Otherwise it clears the clean
        /// counters and log, then starts the delete worker alone (CleanType 0) or the delete worker
        /// plus a full defrag (CleanType 1). Any other CleanType returns after the counters are
        /// cleared. Without a Status of "1", it opens the purchase page instead.
        /// </summary>
        private void CleanPC(object obj)
        {
            try
            {
                if (store != null && store.ReadAttributeXML("", "Settings.xml", "Status") == "1")
                {
                    // Only the scan and analysis workers are checked here; when either is busy,
                    // control falls through to the message after these blocks.
                    if (this._scanThread == null || this._scanThread.IsBusy == false)
                    {
                        if (this._defragAnalysisThread == null || this._defragAnalysisThread.IsBusy == false)
                        {
                            this._cleanLogText = "";
                            this._cleanProcessCount = 0;
                            this._cleanProccessCompleted = 0;
                            this.CleanPath = "";


                            // Header lines are added before any worker starts, so they open the
                            // text the final completion handler writes.
                            this._cleanLogText += "**********************************************************************" + Environment.NewLine;
                            this._cleanLogText += "Beginning PC Clean Up....." + Environment.NewLine;

                            if (Settings.Default.CleanType == 0)
                            {
                                this.CleanHeaderText = "Cleaning Your PC....";
                                this.CleanHeaderColor = "White";
                                this.CleanSelectionVisibililty = "Hidden";
                                this.CleanImageVisibility = "Visible";
                                this.CleanCommandVisibility = "Collapsed";
                                this.CleanMediaIsMuted = "False";
                                this.CleanOffSet0 = "#D9000000";
                                this.CleanOffSet1 = "#D9000000";
                                this.CleanRefreshVisibility = "Collapsed";
                                this._continueTime = true;
                                this.TrackTime();
                                this.DfrgStatus = "Not Running";
                                // The delete worker starts before the count moves to 1. Its
                                // completion is posted back to this thread and runs only after
                                // this method returns, so it always sees the final count.
                                this.DeleteTempFiles();
                                this._cleanProcessCount = this._cleanProcessCount + 1;
                                return;
                            }
                            if (Settings.Default.CleanType == 1)
                            {
                                if (store != null && store.ReadAttributeXML("", "Settings.xml", "Status") == "1")
                                {
                                    // A defrag process that is already running, from any source,
                                    // blocks the full clean before any file is touched.
                                    if (Process.GetProcessesByName("defrag").Length == 0)
                                    {
                                        this.CleanHeaderText = "Cleaning Your PC....";
                                        this.CleanHeaderColor = "White";
                                        this.CleanSelectionVisibililty = "Hidden";
                                        this.CleanImageVisibility = "Visible";
                                        this.CleanCommandVisibility = "Collapsed";
                                        this.CleanMediaIsMuted = "False";
                                        this.CleanOffSet0 = "#D9000000";
                                        this.CleanOffSet1 = "#D9000000";
                                        this.CleanRefreshVisibility = "Collapsed";
                                        this._continueTime = true;
                                        // Left empty rather than "Not Running"; Defrag fills it
                                        // once the first drive starts.
                                        this.DfrgStatus = "";
                                        this.TrackTime();
                                        this.DeleteTempFiles();
                                        this._cleanProcessCount = this._cleanProcessCount + 1;
                                        // Deletion and defragmentation run at the same time on
                                        // separate workers. The clean finishes when both
                                        // completion handlers have run.
                                        this.DefragDrives("-f");
                                        this._cleanProcessCount = this._cleanProcessCount + 1;
                                        return;
                                    }
                                    MessageBox.Show("A defrag operation is currently in progress.  To clean your system the current defrag process must complete or be terminated.", "Disk Optimization Already In Progress", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    return;
                                }
                                else
                                {
                                    this.PurchaseLicense(null);
                                    return;
                                }
                            }
                            return;
                        }
                    }
                    MessageBox.Show("A scan operation is in progress.  Please wait for the process to complete before running the optimizing.", "Oops.  Scan In Progress", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    
                }
                else
                {
                    this.PurchaseLicense(null);
                }
            }
            catch(Exception ex)
            {
                // On failure the view switches to an error header with the refresh button, and the
                // partial clean log is discarded.
                WriteToLog("Exception: " + ex.Message + Environment.NewLine);
                this.CleanRefreshVisibility = "Visible";
                this.CleanHeaderColor = "MidnightBlue";
                this.CleanHeaderText = "Error occurred.  Please refresh.";
                this.CleanOffSet0 = "White";
                this.CleanOffSet1 = "CadetBlue";
                this.CleanImageVisibility = "Collapsed";
                this._cleanLogText = "";
            }
        }

        /// <summary>
        /// Resets the deletion count and results, then starts a new cancellable worker, so IsBusy
        /// reflects this run alone.
        /// </summary>
        private void DeleteTempFiles()
        {
            try
            {
                this._deleteCount = 0;
                this.TotalFilesDeleted = "";
                // Setting the property, not the field, raises the change, so the grid empties
                // before the worker starts filling a new table.
                this.CleanFileSystemTable = null;
                this._DeleteTempFilesThread = new BackgroundWorker();
                this._DeleteTempFilesThread.DoWork += new DoWorkEventHandler(_DeleteTempFilesThread_DoWork);
                this._DeleteTempFilesThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_DeleteTempFilesThread_RunWorkerCompleted);
                this._DeleteTempFilesThread.WorkerSupportsCancellation = true;
                this._DeleteTempFilesThread.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                _cleanLogText += Environment.NewLine + ex.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// Runs on a pool thread. It empties the recycle bin, clears each existing temp, cache and
        /// browser folder in a fixed order, then runs two rundll32 calls. Cancellation is checked
        /// before each folder and before the external calls; when found, it sets e.Cancel and
        /// returns, leaving the remaining folders untouched.
        /// </summary>
        private void _DeleteTempFilesThread_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                BackgroundWorker workerThread = sender as BackgroundWorker;

                // Filled through the field so that no change fires mid-run; the completion handler
                // announces the table once.
                this._cleanFileSystemTable = new DataTable();
                this._cleanFileSystemTable.Columns.Add("File Path");
                this._cleanFileSystemTable.Columns.Add("Result");
                // The item count is read before emptying, because afterwards the bin reports no
                // items.
                long recycleBinCount = 0;
                List<SHQUERYRBINFO> recycleBinSize = GetRecycleBinSize();
                if (recycleBinSize != null)
                {
                    try
                    {
                        foreach (SHQUERYRBINFO rInfo in recycleBinSize)
                        {
                            recycleBinCount += rInfo.i64NumItems;
                        }
                    }
                    catch (Exception ex)
                    {
                        _cleanLogText += Environment.NewLine + ex.Message + Environment.NewLine;
                    }
                }
                    // ClearRecyleBin returns 1 only when the shell call reports zero. Any other
                    // result leaves the count at 0 and adds no recycle bin row.
                    int ret = ClearRecyleBin();
                    if (ret > 0)
                    {
                        this._cleanLogText += DateTime.Now + " [:] Recycle Bin Cleared" + Environment.NewLine;
                        // Assigns rather than adds, because DeleteTempFiles reset the count and no
                        // folder has been cleared yet. For example, 12 bin items start the count
                        // at 12, and each file deleted later adds one.
                        this._deleteCount = (int)recycleBinCount;
                        DataRow row = this._cleanFileSystemTable.NewRow();
                        row["File Path"] = "Recycle Bin";
                        row["Result"] = "Cleared";
                        this._cleanFileSystemTable.Rows.Add(row);
                    }

                    string folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp";
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        // Cancellation is noticed only between folders; a folder already being
                        // cleared finishes first.
                        if (!workerThread.CancellationPending)
                        {
                            this.ClearDirectory(folderPath);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Temp";
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        if (!workerThread.CancellationPending)
                        {
                            this.ClearDirectory(folderPath);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Windows) + @"\Prefetch";
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        if (!workerThread.CancellationPending)
                        {
                            this.ClearDirectory(folderPath);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }


                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        if (!workerThread.CancellationPending)
                        {
                            this.ClearDirectory(folderPath);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        if (!workerThread.CancellationPending)
                        {
                            this.ClearDirectory(folderPath);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Google\Chrome\User Data";
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        if (!workerThread.CancellationPending)
                        {
                            // true limits deletion inside this browser profile tree to files whose
                            // folder path below the root contains "cache".
                            this.ClearDirectory(folderPath, true);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Mozilla\Firefox\Profiles";
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        if (!workerThread.CancellationPending)
                        {
                            this.ClearDirectory(folderPath, true);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Mozilla\Firefox\Profiles";
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        if (!workerThread.CancellationPending)
                        {
                            this.ClearDirectory(folderPath, true);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Opera\Opera";
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        if (!workerThread.CancellationPending)
                        {
                            this.ClearDirectory(folderPath, true);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Opera\Opera";
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        if (!workerThread.CancellationPending)
                        {
                            this.ClearDirectory(folderPath, true);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Apple Computer\Safari";
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        if (!workerThread.CancellationPending)
                        {
                            this.ClearDirectory(folderPath, true);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Apple Computer\Safari";
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        if (!workerThread.CancellationPending)
                        {
                            this.ClearDirectory(folderPath, true);
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    // Runs only if no cancellation arrived during the folders; each external call
                    // blocks this worker until it exits.
                    if (!workerThread.CancellationPending)
                    {
                        // The arguments are passed through unchanged and logged exactly as sent.
                        this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] Starting Process: rundll32.exe; arguments: InetCpl.cpl,ClearMyTracksByProcess 8 " + Environment.NewLine;
                        Process clearFolder = new Process();
                        clearFolder.StartInfo.CreateNoWindow = true;
                        // UseShellExecute must be false to redirect the streams, and it also lets
                        // CreateNoWindow take effect.
                        clearFolder.StartInfo.UseShellExecute = false;
                        clearFolder.StartInfo.RedirectStandardError = true;
                        clearFolder.StartInfo.RedirectStandardOutput = true;
                        clearFolder.StartInfo.FileName = "rundll32.exe";
                        clearFolder.StartInfo.Arguments = "InetCpl.cpl,ClearMyTracksByProcess 8";
                        clearFolder.Start();
                        clearFolder.WaitForExit();
                        clearFolder.Dispose();

                        this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] End Process: rundll32.exe; arguments: InetCpl.cpl,ClearMyTracksByProcess 8 " + Environment.NewLine;

                        this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] Starting Process: rundll32.exe; arguments: InetCpl.cpl,ClearMyTracksByProcess 2 " + Environment.NewLine;
                        // A new Process object is needed because the first was disposed after it
                        // exited.
                        clearFolder = new Process();
                        clearFolder.StartInfo.CreateNoWindow = true;
                        clearFolder.StartInfo.UseShellExecute = false;
                        clearFolder.StartInfo.RedirectStandardError = true;
                        clearFolder.StartInfo.RedirectStandardOutput = true;
                        clearFolder.StartInfo.FileName = "rundll32.exe";
                        clearFolder.StartInfo.Arguments = "InetCpl.cpl,ClearMyTracksByProcess 2";
                        clearFolder.Start();
                        clearFolder.WaitForExit();
                        clearFolder.Dispose();

                        this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] End Process: rundll32.exe; arguments: InetCpl.cpl,ClearMyTracksByProcess 2 " + Environment.NewLine;
                    }
                    else
                    {
                        e.Cancel = true;
                        return;
                    }
            }
            catch (Exception ex)
            {
                // Any uncaught failure ends the worker early. It is only appended to the log, so
                // the completion handler sees a normal finish.
                this._cleanLogText += "Exception: " + ex.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the delete worker ends, whether it finished or was
        /// cancelled. The completion count rises in every case, so a cancelled clean still finishes
        /// once the defrag handler, if any, has also run.
        /// </summary>
        private void _DeleteTempFilesThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled)
                {
                    this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] Cancelled: Clean operation was cancelled." + Environment.NewLine;
                    CleanPath = "Cancelled";
                }
                else if (e.Error != null)
                {
                    this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] Error: " + e.Error.Message;
                }
                else
                {
                    CleanPath = "File System Cleanup Completed.";
                }

                this._cleanProccessCompleted = this._cleanProccessCompleted + 1;
                // Announces the table the worker filled through its backing field.
                OnPropertyChanged("CleanFileSystemTable");
                if (this._deleteCount > 0)
                {
                    // "#,#" would print zero as an empty string, which is why zero takes the other
                    // branch; 1234 gives "1,234 !".
                    this.TotalFilesDeleted = _deleteCount.ToString("#,#") + " !";
                }
                else
                {
                    this.TotalFilesDeleted = "No junk items deleted.";
                }

                if (this._cleanProccessCompleted == this._cleanProcessCount)
                {
                    this.CleanHeaderText = "System Cleanup Completed ";
                    this.CleanResultsVisisbility = "Visible";
                    this.CleanImageVisibility = "Collapsed";
                    this.CleanMediaIsMuted = "True";
                    this.CleanHeaderText = "SYSTEM CLEANUP COMPLETED";
                    this.CleanOffSet0 = "White";
                    this.CleanOffSet1 = "CadetBlue";
                    this.CleanHeaderColor = "MidnightBlue";
                    this.CleanRefreshVisibility = "Visible";
                    // More than one launched worker means defragmentation was part of this clean,
                    // so the full-clean time is saved.
                    if (this._cleanProcessCount > 1)
                    {
                        Settings.Default.LastFullClean = System.DateTime.Now.ToString("g");
                        Settings.Default.Save();
                        this.LastFullClean = Settings.Default.LastFullClean;
                    }
                    else
                    {
                        Settings.Default.LastQuickClean = System.DateTime.Now.ToString("g");
                        Settings.Default.Save();
                        this.LastQuickClean = Settings.Default.LastQuickClean;
                    }
                    // Stops the timer, then writes the whole clean log and clears it for the next
                    // run.
                    this._continueTime = false;
                    this.ElapsedTime = "";
                    WriteToLog(this._cleanLogText);
                    this._cleanLogText = "";
                }
            }
            catch (Exception ex)
            {
                WriteToLog("Exception: " + ex.Message + Environment.NewLine);
            }
        }

        /// <summary>
        /// Deletes every file under dirPath, at any depth, whose last write is strictly older than
        /// LastModifed days. Each attempt is logged, and each success adds a row. One failed delete
        /// is logged and the loop moves on; a failure while listing the folder abandons the whole
        /// folder.
        /// </summary>
        private void ClearDirectory(string dirPath, bool cacheOnly = false)
        {
            try
            {
                int DayCount = Settings.Default.LastModifed;

                // The one-second pause keeps each folder name visible in CleanPath and adds a
                // second per folder to the clean.
                Thread.Sleep(1000);
                this.CleanPath = dirPath;

                // The whole file list is gathered first. If any subfolder cannot be read, GetFiles
                // throws and nothing in this folder is deleted.
                string[] fileEntries = Directory.GetFiles(dirPath, "*.*", SearchOption.AllDirectories);
                foreach (string fileName in fileEntries)
                {
                    //in a browser's profile only the files under its cache folders are junk
                    if (cacheOnly && Path.GetDirectoryName(fileName.Substring(dirPath.Length)).IndexOf("cache", StringComparison.OrdinalIgnoreCase) == -1)
                    {
                        // For example, under a profile root, a file in \Default\Cache has a folder
                        // part containing "cache" and stays a candidate, while one in
                        // \Default\Sessions is skipped. A file directly in the root has only "\"
                        // as its folder part and is skipped as well.
                        continue;
                    }

                    // Strict comparison, unlike the inclusive test the scan uses. With a threshold
                    // of 0, every file written before this moment qualifies.
                    if (File.GetLastWriteTime(fileName) < System.DateTime.Now.AddDays(DayCount * -1))
                    {
                        try
                        {
                            _cleanLogText += DateTime.Now + " [:] Attempting to delete: " + fileName + Environment.NewLine;
                            // File.Delete does not throw for a file that no longer exists. A file
                            // removed elsewhere between listing and deletion is therefore still
                            // counted and listed as removed.
                            File.Delete(fileName);
                            this._deleteCount = this._deleteCount + 1;
                            DataRow row = this._cleanFileSystemTable.NewRow();
                            bool continueFlag = true;
                            string pathName = fileName;
                            // Strips one leading segment per pass until no backslash remains,
                            // leaving only the file name. C:\Temp\sub\a.tmp becomes
                            // Temp\sub\a.tmp, then sub\a.tmp, then a.tmp. A name without a
                            // backslash is left unchanged, because Remove(0, 0) removes nothing.
                            while (continueFlag == true)
                            {
                                int slashPosition = pathName.IndexOf("\\");
                                pathName = pathName.Remove(0, slashPosition + 1);
                                slashPosition = pathName.IndexOf("\\");
                                if (slashPosition == -1)
                                {
                                    continueFlag = false;
                                }
                            }
                            row["File Path"] = pathName;
                            row["Result"] = "Removed";
                            this._cleanFileSystemTable.Rows.Add(row);
                            this._cleanLogText += DateTime.Now + " [:] Success" + Environment.NewLine;
                        }
                        catch (Exception ex)
                        {
                            // A file that cannot be deleted, for example one in use, only adds a
                            // log line; no table row is written for it.
                            this._cleanLogText += Environment.NewLine + "Not Deleted: " + ex.Message + Environment.NewLine;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this._cleanLogText += Environment.NewLine + "Exception: " + ex.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// Appends text to the per-minute log file in the program's Logs folder under
        /// LocalApplicationData, creating the folder if needed. Both threads call it. A failure
        /// shows a message box rather than propagating to the caller.
        /// </summary>
        private void WriteToLog(string logText)
        {
            try
            {
                string folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\AldaTor\Logs";
                if (System.IO.Directory.Exists(folderPath) == false)
                {
                    System.IO.Directory.CreateDirectory(folderPath);
                }
                string fileName = folderPath +@"\Log_" + System.DateTime.Now.ToString("MM dd yyyy hh mm") + ".txt";
                using (FileStream fs = new FileStream(fileName, System.IO.FileMode.Append))
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(logText);
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// With a Status of "1", starts a cancellable analysis worker for "-a" or a defrag worker
        /// for "-f". Any other argument, or a missing status, starts nothing.
        /// </summary>
        private void DefragDrives(string defragArgs)
        {
            try
            {
                // Cleared before starting, so a cancel request left over from an earlier run does
                // not kill the new defrag process.
                this._cancelFlag = false;
                if (store != null && store.ReadAttributeXML("", "Settings.xml", "Status") == "1")
                {
                    if (defragArgs == "-a")
                    {
                        this._defragAnalysisThread = new BackgroundWorker();
                        this._defragAnalysisThread.WorkerSupportsCancellation = true;
                        this._defragAnalysisThread.DoWork += new DoWorkEventHandler(_defragAnalysisThread_DoWork);
                        this._defragAnalysisThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_defragAnalysisThread_RunWorkerCompleted);
                        this._defragAnalysisThread.RunWorkerAsync();
                    }
                    else if (defragArgs == "-f")
                    {
                        this._defragThread = new BackgroundWorker();
                        this._defragThread.WorkerSupportsCancellation = true;
                        this._defragThread.DoWork += new DoWorkEventHandler(_defragThread_DoWork);
                        this._defragThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_defragThread_RunWorkerCompleted);
                        this._defragThread.RunWorkerAsync();
                    }
                
                }
            }
            catch (Exception ex)
            {
                WriteToLog(DateTime.Now + " [:] Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the analysis table through its field, then runs the analysis on each drive in
        /// turn on this worker. Cancellation is checked only between drives.
        /// </summary>
        private void _defragAnalysisThread_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                BackgroundWorker workerThread = sender as BackgroundWorker;
                this._scanFragmentationTable = new DataTable();
                this._scanFragmentationTable.Columns.Add("Drive");
                this._scanFragmentationTable.Columns.Add("Volumne Size");
                this._scanFragmentationTable.Columns.Add("Free Space");
                this._scanFragmentationTable.Columns.Add("Fragmented Space");
                this._scanFragmentationTable.Columns.Add("Recommendation");

                DriveInfo[] drives = DriveInfo.GetDrives();
                foreach (DriveInfo drive in drives)
                {
                    if (!workerThread.CancellationPending)
                    {
                        // IsReady is tested first because reading DriveFormat of a drive that is
                        // not ready throws, and && stops before it. Only fixed NTFS drives are
                        // analysed, so removable and network drives get no row.
                        if (drive.IsReady == true && drive.DriveFormat == "NTFS" && drive.DriveType.Equals(DriveType.Fixed))
                        {
                            this.Defrag(drive.Name, "-a");
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure outside Defrag's own handling ends the loop early and is recorded only
                // in the scan log.
                this._scanLogText += Environment.NewLine + "Exception: " + ex.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// Always records LastFullScan, because this worker exists only in scans that include
        /// analysis. When it finishes after the file scan, it also restores the header and writes
        /// the scan log.
        /// </summary>
        private void _defragAnalysisThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled)
                {
                    this._scanLogText += Environment.NewLine + DateTime.Now + " [:] Cancelled: Defrag Analysis was cancelled." + Environment.NewLine;
                    this.DfrgAnalysisStatus = "Cancelled";
                }
                else if (e.Error != null)
                {
                    this._scanLogText += Environment.NewLine + DateTime.Now + " [:] Error: " + e.Error.Message;
                }
                else
                {
                    this.DfrgAnalysisStatus = "Analysis Complete";
                }
                this._scanCompleted = this._scanCompleted + 1;
                // Announces the table the worker filled through its field.
                OnPropertyChanged("ScanFragmentationTable");
                if (this._scanCompleted == this._scanProcessCount)
                {
                    this.ScanResultsVisisbility = "Visible";
                    this.ScanningImageVisibility = "Collapsed";
                    this.ScanOffSet0 = "White";
                    this.ScanOffSet1 = "CadetBlue";
                    this.ScanHeaderText = "SCAN COMPLETED";
                    this.ScanHeaderColor = "MidnightBlue";
                    this.ScanRefreshVisibility = "Visible";
                    Settings.Default.LastFullScan = System.DateTime.Now.ToString("g");
                    Settings.Default.Save();
                    this.LastFullScan = Settings.Default.LastFullScan;
                    this._continueTime = false;
                    this.ElapsedTime = "";
                    WriteToLog(this._scanLogText);
                    this._scanLogText = "";
                }
            }
            catch (Exception ex)
            {
                WriteToLog(DateTime.Now + " [:] " + ex.Message);
            }
        }

        /// <summary>
        /// Same per-drive loop for a real defragmentation, building the clean fragmentation table
        /// through its field.
        /// </summary>
        private void _defragThread_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                BackgroundWorker workerThread = sender as BackgroundWorker;
                this._cleanFragmentationTable = new DataTable();
                this._cleanFragmentationTable.Columns.Add("Drive");
                this._cleanFragmentationTable.Columns.Add("Volumne Size");
                this._cleanFragmentationTable.Columns.Add("Pre-Fragmented Space");
                this._cleanFragmentationTable.Columns.Add("Post-Fragmented Space");
                this._cleanFragmentationTable.Columns.Add("Outcome");

                DriveInfo[] drives = DriveInfo.GetDrives();
                foreach (DriveInfo drive in drives)
                {
                    if (!workerThread.CancellationPending)
                    {
                        if (drive.IsReady == true && drive.DriveFormat == "NTFS" && drive.DriveType.Equals(DriveType.Fixed))
                        {
                            this.Defrag(drive.Name, "-f");
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                        break;
                    
                    }
                }
            }
            catch (Exception ex)
            {
                this._cleanLogText += Environment.NewLine + ex.Message + Environment.NewLine;
            }
        }

        /// <summary>
        /// Always records a full clean, because this worker is started only by CleanPC's CleanType
        /// 1 path.
        /// </summary>
        private void _defragThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled)
                {
                    this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] Cancelled: Disk Optimization was cancelled." + Environment.NewLine;
                    this.DfrgStatus = "Cancelled";
                }
                else if (e.Error != null)
                {
                    this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] Error: " + e.Error.Message;
                }
                else
                {
                    this.DfrgStatus = "Defrag Complete";
                }

                this._cleanProccessCompleted = this._cleanProccessCompleted + 1;
                OnPropertyChanged("CleanFragmentationTable");
                if (this._cleanProccessCompleted == this._cleanProcessCount)
                {
                    this.CleanResultsVisisbility = "Visible";
                    this.CleanImageVisibility = "Collapsed";
                    this.CleanMediaIsMuted = "True";
                    this.CleanHeaderText = "SYSTEM CLEANUP COMPLETED";
                    this.CleanOffSet0 = "White";
                    this.CleanOffSet1 = "CadetBlue";
                    this.CleanHeaderColor = "MidnightBlue";
                    this.CleanRefreshVisibility = "Visible";
                    Settings.Default.LastFullClean = System.DateTime.Now.ToString("g");
                    Settings.Default.Save();
                    this.LastFullClean = Settings.Default.LastFullClean;
                    this._continueTime = false;
                    this.ElapsedTime = "";
                    // Replaces the "Defrag Complete" or "Cancelled" status set above when this
                    // handler finishes the run.
                    this.DfrgStatus = "Disk Defragmentation Complete";
                    WriteToLog(this._cleanLogText);
                    this._cleanLogText = "";
                }
            }
            catch (Exception ex)
            {
                WriteToLog(DateTime.Now + " [:] " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the system defrag tool on one drive with the given switch and polls once a second
        /// until it exits. While polling it animates the status, honours _cancelFlag and drops any
        /// dfrgntfs process to Idle priority. Afterwards it reads all standard output and parses it
        /// into a new row of the scan or clean fragmentation table.
        /// </summary>
        private void Defrag(string drive, string defragArgs)
        {
            try
            {
                // DriveInfo.Name looks like "C:\"; dropping the backslash gives "C:", so the
                // command line becomes "C: -a" or "C: -f".
                drive = drive.Replace("\\", string.Empty);
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = "defrag";
                info.Arguments = drive + " " + defragArgs;
                // Shell execution is turned off so standard output can be redirected and the
                // console window suppressed.
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardOutput = true;
                Process process = new Process();
                process.StartInfo = info;
                process.Start();
                if (defragArgs == "-a")
                {
                    this.DfrgAnalysisStatus = "Analysis on drive (" + drive + ") is in progress.";
                }
                else if (defragArgs == "-f")
                {
                    this.DfrgStatus = "Defrag on drive (" + drive + ") is in progress.";
                }
                while (!process.HasExited)
                {
                    // Kill ends only the defrag process started here. The flag is cleared so the
                    // same request is not applied to another process; the worker's own
                    // cancellation check stops the drive loop.
                    if (this._cancelFlag)
                    {
                        process.Kill();
                        this._cancelFlag = false;
                    }


                    if (defragArgs == "-a")
                    {
                        // Dot animation. For drive C: the base text is 38 characters; one dot is
                        // added each second until the text reaches 44, then it resets, cycling
                        // from one to six dots. The limit of 43 assumes a two-character drive
                        // name.
                        if (_dfrgAnalysisStatus.Length > 43)
                        {
                            DfrgAnalysisStatus = "Analysis on drive (" + drive + ") is in progress.";
                        }
                        Thread.Sleep(1000);
                        DfrgAnalysisStatus += ".";
                    }
                    else if (defragArgs == "-f")
                    {
                        // Same animation for the defrag status. Its base text is 36 characters for
                        // C:, so the limit of 41 also cycles one to six dots.
                        if (_dfrgStatus.Length > 41)
                        {
                            DfrgStatus = "Defrag on drive (" + drive + ") is in progress.";
                        }
                        Thread.Sleep(1000);
                        DfrgStatus += ".";
                    }

                    // Each second, looks up processes named dfrgntfs and sets the first one found
                    // to Idle priority.
                    Process[] processCollection = Process.GetProcessesByName("dfrgntfs");
                    if (processCollection != null && processCollection.Length > 0)
                    {
                        processCollection[0].PriorityClass = ProcessPriorityClass.Idle;
                    }
                }
                // Standard output is read in full only after the process has exited.
                string output = process.StandardOutput.ReadToEnd();
                process.Dispose();



                string substring = output;


                if (defragArgs == "-a")
                {
                    // The raw output goes to the scan log before parsing, so it is kept even when
                    // a field fails to parse.
                    _scanLogText += output;
                    this.DfrgAnalysisStatus = "Analysis on (" + drive + ") drive ended.";

                    Thread.Sleep(2000);
                    DataRow addRow = this._scanFragmentationTable.NewRow();
                    addRow["Drive"] = drive;
                    // An empty output, for example after a kill, fills only the Recommendation
                    // cell with a failure message.
                    if (output != "")
                    {
                        try
                        {
                            // Each field is parsed in its own try. If a keyword is missing,
                            // IndexOf returns -1 and Remove throws; only that cell stays empty,
                            // and the message goes to the scan log.
                            int pos = output.IndexOf("Volume");
                            // Volume size comes from the second "Volume" match. The text up to the
                            // end of the first matching line is dropped, then the rest of the line
                            // after the next "=" is read.
                            substring = output.Remove(0, pos);
                            substring = substring.Remove(0, substring.IndexOf(Environment.NewLine));

                            pos = substring.IndexOf("Volume");
                            substring = substring.Remove(0, pos);
                            pos = substring.IndexOf("=");
                            substring = substring.Remove(0, pos + 1);
                            StringReader sr = new StringReader(substring);
                            string volSize = sr.ReadLine();
                            addRow["Volumne Size"] = volSize;
                        }
                        catch (Exception ex)
                        {
                            this._scanLogText += Environment.NewLine + DateTime.Now + " [:] " + ex.Message + Environment.NewLine;
                        }

                        try
                        {
                            // Free space is the rest of the line after the first "=" following the
                            // first "Free". Values keep the leading space and units exactly as
                            // printed.
                            int pos = output.IndexOf("Free");
                            substring = output.Remove(0, pos);
                            substring = substring.Remove(0, substring.IndexOf("=") + 1);
                            StringReader sr = new StringReader(substring);
                            string freeSpace = sr.ReadLine();
                            addRow["Free Space"] = freeSpace;
                        }
                        catch (Exception ex)
                        {
                            this._scanLogText += Environment.NewLine + DateTime.Now + " [:] " + ex.Message + Environment.NewLine;
                        }

                        try
                        {
                            // Fragmented space comes from the first line containing "Total", read
                            // after its "=".
                            int pos = output.IndexOf("Total");
                            substring = output.Remove(0, pos);
                            substring = substring.Remove(0, substring.IndexOf("=") + 1);
                            StringReader sr = new StringReader(substring);
                            string fragSpace = sr.ReadLine();
                            addRow["Fragmented Space"] = fragSpace;
                        }
                        catch (Exception ex)
                        {
                            this._scanLogText += Environment.NewLine + DateTime.Now + " [:] " + ex.Message + Environment.NewLine;
                        }

                        try
                        {
                            substring = string.Empty;
                            string advice = string.Empty;
                            // The recommendation is the line starting at the first "You", or else
                            // at "It is recommended". With neither, the cell is set to an empty
                            // string.
                            int pos = output.IndexOf("You");
                            if (pos > -1)
                            {
                                substring = output.Remove(0, pos);
                            }
                            else
                            {
                                pos = output.IndexOf("It is recommended");
                                if (pos > -1)
                                {
                                    substring = output.Remove(0, pos);
                                }
                            }
                            if (substring != string.Empty)
                            {
                                StringReader sr = new StringReader(substring);
                                advice = sr.ReadLine();
                            }
                            addRow["Recommendation"] = advice;
                        }
                        catch (Exception ex)
                        {
                            this._scanLogText += Environment.NewLine + DateTime.Now + " [:] " + ex.Message + Environment.NewLine;
                        }
                    }
                    else
                    {
                        addRow["Recommendation"] = "Defrag did not complete.  The process terminated unexpectedly.";
                    }
                    this._scanFragmentationTable.Rows.Add(addRow);
                }
                else if (defragArgs == "-f")
                {
                    // The raw defrag output goes into the clean log before parsing, mirroring the
                    // analysis branch.
                    _cleanLogText += output;
                    this.DfrgStatus = "Defrag on (" + drive + ") drive ended.";

                    Thread.Sleep(2000);
                    DataRow addRow = this._cleanFragmentationTable.NewRow();
                    addRow["Drive"] = drive;

                    try
                    {
                        // Volume size is parsed the same way as in the analysis branch: the value
                        // after "=" on the second "Volume" match.
                        int pos = output.IndexOf("Volume");
                        substring = output.Remove(0, pos);
                        substring = substring.Remove(0, substring.IndexOf(Environment.NewLine));

                        pos = substring.IndexOf("Volume");
                        substring = substring.Remove(0, pos);
                        pos = substring.IndexOf("=");
                        substring = substring.Remove(0, pos + 1);
                        StringReader sr = new StringReader(substring);
                        string volSize = sr.ReadLine();
                        addRow["Volumne Size"] = volSize;
                    }
                    catch (Exception ex)
                    {
                        this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] " + ex.Message + Environment.NewLine;
                    }

                    try
                    {
                        // The pre-defrag value is the first "Total" line, as in the analysis
                        // branch.
                        int pos = output.IndexOf("Total");
                        substring = output.Remove(0, pos);
                        substring = substring.Remove(0, substring.IndexOf("=") + 1);
                        StringReader sr = new StringReader(substring);
                        string fragSpace = sr.ReadLine();
                        addRow["Pre-Fragmented Space"] = fragSpace;
                    }
                    catch (Exception ex)
                    {
                        this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] " + ex.Message + Environment.NewLine;
                    }

                    try
                    {
                        // The post-defrag value is read from the next "Total" line after the first
                        // one, so the output must contain that keyword twice. With only one,
                        // IndexOf gives -1 and this cell stays empty.
                        int pos = output.IndexOf("Total");
                        substring = output.Remove(0, pos);
                        substring = substring.Remove(0, substring.IndexOf(Environment.NewLine));

                        pos = substring.IndexOf("Total");
                        substring = substring.Remove(0, pos);
                        substring = substring.Remove(0, substring.IndexOf("=") + 1);
                        StringReader sr = new StringReader(substring);
                        string fragSpace = sr.ReadLine();
                        addRow["Post-Fragmented Space"] = fragSpace;
                    }
                    catch (Exception ex)
                    {
                        this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] " + ex.Message + Environment.NewLine;
                    }

                    try
                    {
                        // The comparison includes the space left after "=", so only the exact text
                        // " 0%" counts as success. An empty value gives the error outcome, and any
                        // other value the partial one.
                        if (addRow["Post-Fragmented Space"].ToString() != string.Empty && addRow["Post-Fragmented Space"].ToString() == " 0%")
                        {
                            addRow["Outcome"] = "Disk Defragmention completed successfully.";
                        }
                        else if (addRow["Post-Fragmented Space"].ToString() == string.Empty)
                        {
                            addRow["Outcome"] = "Error retrieving defrag results.";
                        }
                        else
                        {
                            addRow["Outcome"] = "Some files could not be defragmented.";
                        }
                    }
                    catch (Exception ex)
                    {
                        this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] " + ex.Message + Environment.NewLine;
                    }

                    this._cleanFragmentationTable.Rows.Add(addRow);
                }
            }
            catch (Exception ex)
            {
                WriteToLog(DateTime.Now + " [:] " + ex.Message);
            }
        }

        /// <summary>
        /// Empties the recycle bins of all drives without a confirmation prompt (no owner window,
        /// null root path). A zero shell result maps to 1; any other result, or an exception, maps
        /// to 0.
        /// </summary>
        private int ClearRecyleBin()
        {
            try
            {
                if (SHEmptyRecycleBin(IntPtr.Zero, null, RecycleFlags.SHERB_NOCONFIRMATION) != 0)
                {
                    return 0;
                }
                return 1;
            }
            catch (Win32Exception ex)
            {
                this._cleanLogText += Environment.NewLine+DateTime.Now + " [:] " + ex.Message;
            }
            catch (Exception ex)
            {
                this._cleanLogText += Environment.NewLine + DateTime.Now + " [:] " + ex.Message;
            }
            return 0;
        }

        /// <summary>
        /// Queries the combined recycle bin totals for all drives into one structure and returns it
        /// in a one-item list. Returns null only when the call throws.
        /// </summary>
        private List<SHQUERYRBINFO> GetRecycleBinSize()
        {
            try
            {
                List<SHQUERYRBINFO> shQueryRbInfoList = new List<SHQUERYRBINFO>();
                SHQUERYRBINFO shQueryRbInfo = new SHQUERYRBINFO();
                // The shell reads cbSize to know which structure layout it was given, so it must
                // be set before the call.
                shQueryRbInfo.cbSize = Marshal.SizeOf(typeof(SHQUERYRBINFO));
                SHQueryRecycleBin(null, ref shQueryRbInfo);
                shQueryRbInfoList.Add(shQueryRbInfo);
                return shQueryRbInfoList;
            }
            catch (Win32Exception ex)
            {
                WriteToLog(DateTime.Now + " [:] " + ex.Message);
            }
            catch (Exception ex)
            {
                WriteToLog(DateTime.Now + " [:] " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Starts a new stopwatch and a worker that publishes the elapsed time each second. Callers
        /// set _continueTime to true first; otherwise the loop exits at once. The loop ends when a
        /// completion handler clears the flag.
        /// </summary>
        private void TrackTime()
        {
            try
            {
                this.ElapsedTime = "";
                _stpWatch = Stopwatch.StartNew();
                this._timeTrackThread = new BackgroundWorker();
                this._timeTrackThread.DoWork += new DoWorkEventHandler(_timeTrackThread_DoWork);
                this._timeTrackThread.RunWorkerAsync();
            }
            catch (Exception)
            {
            }
        }

        private void _timeTrackThread_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                while (this._continueTime)
                {
                    Thread.Sleep(1000);
                    // The format hh\:mm\:ss shows hours, minutes and seconds of the span, so 75
                    // seconds reads 00:01:15. The first value appears after one second.
                    this.ElapsedTime = _stpWatch.Elapsed.ToString(@"hh\:mm\:ss");
                }
                _stpWatch.Stop();
            }
            catch (Exception)
            {
                // If publishing fails, the stopwatch is stopped and the timer ends silently,
                // leaving the last value shown.
                if (_stpWatch != null)
                {
                    if (_stpWatch.IsRunning)
                    {
                        _stpWatch.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the scan view to its initial look by writing the same values the field
        /// initialisers hold. It also clears both scan tables, re-enables Fix Now and discards any
        /// pending scan log text.
        /// </summary>
        private void RefreshScan(object obj)
        {
            try
            {
                this.TempFileCount = "";
                this.ScanHeaderText = "Scan Your PC For Unneeded Files and Disk Fragmentation";
                this.ScanHeaderColor = "MidnightBlue";
                this.ScanOffSet0 = "White";
                this.ScanOffSet1 = "CadetBlue";
                this.ScanSelectionVisibililty = "Visible";
                this.ScanningImageVisibility = "Collapsed";
                this.ScanCommandVisibility = "Visible";
                this.ScanFileSystemTable = null;
                this.ScanFragmentationTable = null;
                this.ScanResultsVisisbility = "Collapsed";
                this.ScanRefreshVisibility = "Collapsed";
                this.FixNowIsEnabled = "True";
                this.FixPurchaseVisibility = "Hidden";
                _scanLogText = "";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns the clean view to its initial look, matching the field initialisers. It clears
        /// both clean tables and the deletion total, and discards any pending clean log text.
        /// </summary>
        private void RefreshClean(object obj)
        {
            try
            {
                this.CleanHeaderText = "Boost Your PC's Speed and Performance";
                this.CleanHeaderColor = "MidnightBlue";
                this.CleanOffSet0 = "White";
                this.CleanOffSet1 = "CadetBlue";
                this.CleanSelectionVisibililty = "Visible";
                this.CleanImageVisibility = "Collapsed";
                this.CleanMediaIsMuted = "True";
                this.CleanCommandVisibility = "Visible";
                this.CleanFileSystemTable = null;
                this.CleanFragmentationTable = null;
                this.TotalFilesDeleted = "";
                this.CleanResultsVisisbility = "Collapsed";
                this.CleanRefreshVisibility = "Collapsed";
                this.CleanPurchaseVisibility = "Hidden";
                _cleanLogText = "";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Saves the checkbox choices and age threshold only when the Status text is "1" and no
        /// scan, delete, analysis or defrag worker is busy. Otherwise it resets the bound values
        /// from Settings, discarding unsaved edits.
        /// </summary>
        private void SaveSettings(object obj)
        {
            try
            {
                if (store != null && store.ReadAttributeXML("","Settings.xml","Status")=="1")
                {
                    if (this._scanThread == null || this._scanThread.IsBusy == false)
                    {
                        if (this._DeleteTempFilesThread == null || this._DeleteTempFilesThread.IsBusy == false)
                        {
                            if (this._defragAnalysisThread == null || this._defragAnalysisThread.IsBusy == false)
                            {
                                if (this._defragThread == null || this._defragThread.IsBusy == false)
                                {
                                    // true maps to 1 and false to 0; BeginScan and CleanPC treat 1
                                    // as the full run.
                                    if (this._scanDefragIsChecked)
                                    {
                                        Settings.Default.ScanType = 1;
                                    }
                                    else
                                    {
                                        Settings.Default.ScanType = 0;
                                    }

                                    if (this._cleanDefragIsChecked)
                                    {
                                        Settings.Default.CleanType = 1;
                                    }
                                    else
                                    {
                                        Settings.Default.CleanType = 0;
                                    }
                                    // The int field is saved, so text rejected by the LastModifed
                                    // setter is stored as 0.
                                    Settings.Default.LastModifed = this._lastModifed;
                                    Settings.Default.Save();
                                    return;
                                }
                            }
                        }
                        
                    }
                    MessageBox.Show("A scan or clean operation is in progress.  Please wait for the process to complete before saving changes.", "Oops.  Operation In Progress", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    this.ScanDefragIsChecked = SetScanType();
                    this.CleanDefragIsChecked = SetCleanType();
                    // Goes through the string setter, so the box shows the saved number again.
                    this.LastModifed = Settings.Default.LastModifed.ToString();
                }
                else
                {
                    this.ScanDefragIsChecked = SetScanType();
                    this.CleanDefragIsChecked = SetCleanType();
                    this.LastModifed = Settings.Default.LastModifed.ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Maps ScanType 0 to false and any other value to true. If reading throws, it shows the
        /// message and returns false.
        /// </summary>
        private bool SetScanType()
        {
            try
            {
                if (Settings.Default.ScanType == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Maps CleanType 0 to false and any other value to true; an exception shows its message
        /// and yields false.
        /// </summary>
        private bool SetCleanType()
        {
            try
            {
                if (Settings.Default.CleanType == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Requests cancellation on each existing worker that accepts it, then sets _cancelFlag for
        /// Defrag. Workers stop only at their next check, between folders or drives. A defrag
        /// process running at that moment is killed at Defrag's next poll.
        /// </summary>
        private void CancelOperation(object obj)
        {
            if (this._defragAnalysisThread != null && this._defragAnalysisThread.WorkerSupportsCancellation == true)
            {
                this._defragAnalysisThread.CancelAsync();
            }

            if (this._scanThread != null && this._scanThread.WorkerSupportsCancellation == true)
            {
                this._scanThread.CancelAsync();
            }

            if (this._defragThread != null && this._defragThread.WorkerSupportsCancellation == true)
            {
                this._defragThread.CancelAsync();
            }

            if (this._DeleteTempFilesThread != null && this._DeleteTempFilesThread.WorkerSupportsCancellation == true)
            {
                this._DeleteTempFilesThread.CancelAsync();
            }

            this._cancelFlag = true;        
        }

        /// <summary>
        /// Housekeeping at start-up. When the top-level files in the log folder total 10485760
        /// bytes (10 MiB) or more, it deletes those older than 30 days whose full path contains
        /// "Log". Below that total, nothing is removed.
        /// </summary>
        private void CleanLog()
        {
            try
            {
                string folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\AldaTor\Logs";
                if (System.IO.Directory.Exists(folderPath))
                {
                    long fileSize = 0;
                    DirectoryInfo dInfo = new DirectoryInfo(folderPath);

                    foreach (FileSystemInfo foundFile in dInfo.GetFileSystemInfos("*.*", SearchOption.TopDirectoryOnly))
                    {
                        FileInfo currentFile = foundFile as FileInfo;
                        if (currentFile != null)
                        {
                            fileSize += currentFile.Length;
                        }
                    }

                    if (fileSize >= 10485760)
                    {
                        string[] fileEntries = Directory.GetFiles(folderPath, "*.*", SearchOption.TopDirectoryOnly);
                        foreach (string fileName in fileEntries)
                        {
                            if (File.GetLastWriteTime(fileName) < System.DateTime.Now.AddDays(-30))
                            {
                                try
                                {
                                    // Contains tests the full path, so every entry in a folder
                                    // whose path already contains "Log" passes this test.
                                    if (fileName.Contains("Log"))
                                    {
                                        File.Delete(fileName);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteToLog(DateTime.Now + " [:] Exception: " + ex.Message);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLog(DateTime.Now + " [:] Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the purchase address through the shell, so its default handler deals with it; a
        /// failure is only logged.
        /// </summary>
        private void PurchaseLicense(object obj)
        {
            try
            {
                ProcessStartInfo pInfo = new ProcessStartInfo("http://www.license-store.example/payment.html");
                Process.Start(pInfo);
            }
            catch (Exception ex)
            {
                WriteToLog(DateTime.Now + " [:] Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// With a Status text of "1", hides the key entry control. Otherwise it opens the key
        /// window, kept on top, only while the application has fewer than two windows open, so a
        /// second key window does not stack on the first.
        /// </summary>
        private void EnterKey(object obj)
        {
            try
            {
                if (store != null && store.ReadAttributeXML("", "Settings.xml", "Status") == "1")
                {
                    this.EnterKeyVisibility = "Hidden";
                }
                else
                {
                    if (Application.Current.Windows.Count < 2)
                    {
                        KeyWindow keyWin = new KeyWindow();
                        keyWin.Topmost = true;
                        keyWin.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLog(ex.Message);
            }
        }

        /// <summary>
        /// Opens the isolated store scoped to user and assembly and keeps it in store for the later
        /// status checks. It sets EnterKeyVisibility from Settings.xml: hidden only when the file
        /// exists with a positive Status and a non-empty Key.
        /// </summary>
        private bool ValidateUser()
        {
            try
            {
                IsolatedStorageFile isolatedStoreFile = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
                this.store = new AldaTor.ApplicationClass.IsolatedStorage(isolatedStoreFile);
                if (store.CheckXMLExists("", "Settings.xml"))
                {
                    // Convert.ToInt32 throws on non-numeric text, and the catch turns that into a
                    // message plus a visible key entry. Other methods require the Status text to
                    // be exactly "1", while this accepts any positive number.
                    int status = Convert.ToInt32(store.ReadAttributeXML("", "Settings.xml", "Status"));
                    string registeredUser = store.ReadAttributeXML("", "Settings.xml", "Key");

                    if (status > 0 && registeredUser != null && registeredUser != String.Empty)
                    {
                        this.EnterKeyVisibility = "Hidden";
                        return true;
                    }
                    else
                    {
                        this.EnterKeyVisibility = "Visible";
                        return false;
                    }
                }
                else
                {
                    this.EnterKeyVisibility = "Visible";
                    return false;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
                this.EnterKeyVisibility = "Visible";
                return false;
            }
        }

        #endregion

        #endregion

        #region Recycle Bin Declarations

        /// <summary>
        /// Shell function used by ClearRecyleBin. A null root path applies it to the bins of all
        /// drives.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Shell32.dll", CharSet = CharSet.Unicode)]
        static extern uint SHEmptyRecycleBin(IntPtr hwnd, string pszRootPath, RecycleFlags dwFlags);

        /// <summary>
        /// Flags passed as dwFlags; only SHERB_NOCONFIRMATION is passed by the code shown.
        /// </summary>
        private enum RecycleFlags : uint
        {
            SHERB_NOCONFIRMATION = 0x00000001,
            SHERB_NOPROGRESSUI = 0x00000001,
            SHERB_NOSOUND = 0x00000004
        }

        /// <summary>
        /// Shell function used by GetRecycleBinSize; the structure is passed by reference and
        /// filled in place.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern Int32 SHQueryRecycleBin(string pszRootPath, ref SHQUERYRBINFO pSHQueryRBInfo);


        /// <summary>
        /// The layout must match the shell's structure field for field: a size field followed by
        /// the total bytes and the item count, both 64-bit integers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHQUERYRBINFO
        {
            public int cbSize;
            public Int64 i64Size;
            public Int64 i64NumItems;
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Raised by every property setter with that property's name; WPF bindings subscribe to it
        /// to refresh their targets.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string PropertyName)
        {
            //if handler is not null, raise event
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        #endregion

    }
}
