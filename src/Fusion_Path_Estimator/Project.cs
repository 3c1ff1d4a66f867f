namespace Fusion_Path_Estimator {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using System.Xml;
    using System.Xml.Serialization;

    using Fusion_Path_Estimator.UIComponents.WPF;

    using TELLERAFiles;
    using static Fusion_Path_Estimator.Properties.Resources;
    using static Fusion_Path_Estimator.UIComponents.WPF.TELLERAMessageBox;

    /// <summary>
    ///     Generic class for dealing with TELLERA projects
    /// </summary>  
    public class Project : IDisposable {
        #region Constants and Statics

        /// <summary>
        ///     A select and map view type that is currently displayed
        /// </summary>
        public Type SelectedViewType = null;

        #endregion
        #region Data Members

        private bool _Updated;

        private TELLERAWorkArea LastWorkingArea;
        public string LastPortUsed { get; set; } = "";
        public string LastPinCode { get; set; } = "";
        /// <summary>
        /// Stored in upper case with the invariant culture, and appended to every name the user
        /// types.
        /// </summary>
        private string ConfigFileExtension = new FileType(FileTypes.ConfigurationData).Extension.ToUpper(CultureInfo.InvariantCulture);
        private string OldFilePath;
        private string OldProjectName;
        /// <summary>
        /// Windows separator used when file paths are built by concatenation.
        /// </summary>
        private string delim { get; set; } = @"\";

        #endregion
        #region Public Delegates

        /// <summary>
        ///     Delegate for configuration saved event
        /// </summary>    
        public delegate void ConfigSavedDelegate();

        /// <summary>
        ///     Delegate for new project event
        /// </summary>   
        public delegate void NewProjectDelegate();

        /// <summary>
        ///     Sets the dirty flag to flag that configuration contents have changed
        /// </summary>
        public delegate void SetDirtyFlagDele(bool Value);

        /// <summary>
        ///     Notifies that configuration file has changed
        /// </summary>
        public event ConfigSavedDelegate OnConfigSaved;

        #endregion
        #region Public Properties

        private bool _MenuBarsVisible = true;

        /// <summary>
        ///     Name of configuration file (excluding path)
        /// </summary>
        public string ProjectFilename { get; set; }

        /// <summary>
        ///     True if configuration has had data changes
        /// </summary>
        public bool Updated { get => _Updated; }

        /// <summary>
        ///     Delegate to indicate if the menu bar should be visible
        /// </summary>
        public delegate void MenuBarVisibilityDelegate(bool Value);

        /// <summary>
        ///     Delegate to indicate if the menu bar should be visible
        /// </summary>
        public event MenuBarVisibilityDelegate OnMenuBarVisibleRequest;

        /// <summary>
        ///     Menu bar visibility
        /// </summary>
        public bool MenuBarsVisible {
            get {
                return _MenuBarsVisible;
            }
            set {
                _MenuBarsVisible = value;
                // Subscribers are notified on every assignment, even when the value is unchanged.
                OnMenuBarVisibleRequest?.Invoke(value);
            }
        }

        #endregion
        #region Methods

        /// <summary>
        ///     Clears the current configuration, user is given chance to save changes
        /// </summary>
        public void New(TELLERAWorkArea FromWhere) {
            // The previous project name is kept so BrowseProject_onCancel can put it back.
            LastWorkingArea = FromWhere;

            LastPortUsed = "";
            LastPinCode = "";

            TheConfig.OriginalProjectName = TheConfig.ProjectName;
            TheConfig.ProjectName = "";

            ProjectBrowserNew PF = new ProjectBrowserNew(TheConfig, null, ProjectBrowserNew.BrowserMode.Create);
            PF.onNew += NewBrowseProject_onNew;
            PF.onCancel += BrowseProject_onCancel;
        }
        private void BrowseProject_onCancel(ProjectBrowserNew Sender) {
            TheConfig.ProjectName = TheConfig.OriginalProjectName;
        }
        private void NewBrowseProject_onNew(ProjectBrowserNew Sender, string FullPathName) {
            // Trim strips backslashes from both ends, so "C:\X\Proj\" becomes "C:\X\Proj".
            NewProjectFilePath = FullPathName.Trim('\\');
            TheConfig.ProjectName = NewProjectFilePath;
            // An invalid name stops here, before the configuration is cleared or any folder is
            // created.
            if (NewProjectFilePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0) {
                _ = new ModalDialog("\"" + NewProjectFilePath + "\" " + Properties.Resources.InvalidFileName_Text, Properties.Resources.InvalidFileName_Header);
                return;
            }

            // Inserts the standard folders before the last segment. For example, "C:\Users\A\Proj"
            // becomes "C:\Users\A\Fusion Path Projects\Projects\Proj". A path with no backslash is
            // left unchanged.
            if (!NewProjectFilePath.Contains("Fusion Path Projects")) {
                //new project is in root of test user? This happens when adding a new project within the Corporate area
                string[] v = NewProjectFilePath.Split('\\');
                if (v.Length > 1) {
                    NewProjectFilePath = "";
                    for (int i = 0; i < v.Length - 1; i++) {
                        NewProjectFilePath = NewProjectFilePath + v[i] + delim;
                    }
                    NewProjectFilePath = NewProjectFilePath + @"Fusion Path Projects\Projects\" + v[v.Length - 1];
                }
            }

            // The project name is the last path segment. A single-segment path keeps the name
            // already set above.
            string[] v1 = NewProjectFilePath.Split('\\');
            if (v1.Length > 1) {
                TheConfig.ProjectName = v1[v1.Length - 1];
            }

            // Unsaved changes are offered for saving before anything is cleared. Cancel keeps
            // the configuration and its name as they were.
            if (!TheConfig.IsOKToLoseChanges) {
                BrowseProject_onCancel(Sender);
                return;
            }
            TheConfig.DeleteAll();
            TheConfig.New(this, true);

            if (!Directory.Exists(NewProjectFilePath)) {
                try {
                    Directory.CreateDirectory(NewProjectFilePath);
                    TheConfig.FilePath = NewProjectFilePath;
                    TheConfig.New(this, true);
                    // The call is queued on the dispatcher rather than made directly, so SaveAs
                    // runs only after this handler has returned.
                    MainWindow.TheMainWindow.Dispatcher.BeginInvoke(() => { SaveAs(); });
                } catch (Exception ex) {
                    Helpers.WriteErrorLog(ex, "");
                    _ = new ModalDialog(ex.Message, ErrorMessage_000);
                }
            } else {
                TheConfig.FilePath = NewProjectFilePath;

                // New above cleared IsDirty, so this goes on without asking again.
                if (TheConfig.IsOKToLoseChanges) {
                    TheConfig.New(this, true);

                    MainWindow.TheMainWindow.Dispatcher.BeginInvoke(() => { SaveAs(); });

                    MenuBarsVisible = false;
                }
            }
        }

        private void NewConfig_OnClick(ModalDialog owner, ModalDialog.DialogResultValue Result) {
            if (Result != ModalDialog.DialogResultValue.Yes) {
                return;
            }
            TheConfig.FilePath = NewProjectFilePath;
            if (TheConfig.IsOKToLoseChanges) {
                TheConfig.New(this, true);

                MainWindow.TheMainWindow.Dispatcher.BeginInvoke(() => { SaveAs(); });

                MenuBarsVisible = false;
            }
        }

        /// <summary>
        ///     Save configuration
        /// </summary>
        public void Save() {
            // A configuration still under the placeholder name is asked for a name first, and
            // for leave to overwrite a file of that name. Any other is written to its own file,
            // the one Save(string) has SaveConfig write.
            if (!TheConfig.IsDefaultName) {
                Save(Path.Combine(TheConfig.FilePath, TheConfig.ConfigFilename));
            } else {
                _ = SaveAs(true);
            }
        }

        /// <summary>
        ///     Save configuration answer Yes/No/Cancel from user return false if reply is Cancel.
        /// </summary>
        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "It's necessary in this situation.")]
        public bool SaveAs() {
            //if it's a new config - check if it has a filename
            while (Path.GetFileNameWithoutExtension(TheConfig.ConfigFilename) == PageLabel_NewProject) {
                string DefaultFilename = "";
                _ = new TELLERANewFilenameDialog(NewFileName_Text, TELLERANewFilenameDialog.DialogButtons.OKCancel, OnNewFilenameClick, DefaultFilename, SubMenuItem_SaveConfiguration, true);
                // NewFilename is read right after the dialog is built, so this relies on
                // OnNewFilenameClick having run by then. "Cancel" is the marker that handler
                // stores for the Cancel button.
                if (NewFilename != null && NewFilename == "Cancel") {
                    // Reset so the next prompt does not see the marker left over from this one.
                    NewFilename = "";
                    return (false);
                }
                if (NewFilename != null && NewFilename != "") {
                    if (NewFilename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                        _ = new ModalDialog("\"" + NewFilename + "\" " + InvalidFileName_Text, InvalidFileName_Header);
                        return false;
                    }
                    TheConfig.ConfigFilename = NewFilename + ConfigFileExtension;
                } else {
                    return (false);
                }
                // A typed name equal to the placeholder label is rejected, and the loop prompts
                // again.
                if (Path.GetFileNameWithoutExtension(TheConfig.ConfigFilename) == PageLabel_NewProject) {
                    _ = new ModalDialog("\"" + PageLabel_NewProject + "\" " + InvalidFileName_Text, InvalidFileName_Header);
                }
            }

            if (TheConfig.ConfigFilename == null) {
                string DefaultFilename = Path.GetFileNameWithoutExtension(TheConfig.ConfigFilename);
                _ = new TELLERANewFilenameDialog(NewFileName_Text, TELLERANewFilenameDialog.DialogButtons.OKCancel, OnNewFilenameClick, DefaultFilename, "", true);
                if (NewFilename != null && NewFilename != "" && NewFilename != "Cancel") {
                    TheConfig.ConfigFilename = NewFilename + ConfigFileExtension;
                } else {
                    return (false);
                }
            }

            // Captured before the project browser can change them. The browser's onNew and onOK
            // handlers restore the folder and project name from them when the user declines to
            // overwrite.
            OldFilePath = Path.Combine(TheConfig.FilePath, TheConfig.ConfigFilename);
            OldProjectName = TheConfig.ProjectName;

            // With no project name the save happens later, in the browser's callbacks. This method
            // still returns true, so true does not mean the file was written.
            if (TheConfig.ProjectName == null || TheConfig.ProjectName == "") {
                ProjectBrowserNew PF = new ProjectBrowserNew(TheConfig, null, ProjectBrowserNew.BrowserMode.Create);
                PF.onOK -= ProjectBrowseProject_OnOk;
                PF.onOK += ProjectBrowseProject_OnOk;
                PF.onNew -= ProjectBrowseProject_onNew;
                PF.onNew += ProjectBrowseProject_onNew;
            } else {
                Save(Path.Combine(TheConfig.FilePath, TheConfig.ConfigFilename));
            }

            return true;
        }

        /// <summary>
        ///     Header entry with its index and identifier
        /// </summary>
        public class HeaderType {
            /// <summary>
            /// Gets or sets the header.
            /// </summary>
            /// <value>
            /// The header.
            /// </value>
            public string Header {
                set; get;
            }

            /// <summary>
            /// Gets or sets the Index.
            /// </summary>
            /// <value>
            /// The index.
            /// </value>
            public int Index {
                set; get;
            }
            /// <summary>
            /// Gets or sets the Ident.
            /// </summary>
            /// <value>
            /// The ident.
            /// </value>
            public string Ident {
                set; get;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="HeaderType"/> class.
            /// </summary>
            /// <param name="header">The header.</param>
            /// <param name="index">The index.</param>
            /// <param name="ident">The ident.</param>
            public HeaderType(string header, int index, string ident) {
                Header = header;
                Index = index;
                Ident = ident;
            }
        }
        private string NewFilename;

        /// <summary>
        /// Any result other than OK or Cancel leaves NewFilename at its previous value.
        /// </summary>
        private void OnNewFilenameClick(TELLERANewFilenameDialog.NewFilenameDialogResult Result, string newfilename) {
            switch (Result) {
                case TELLERANewFilenameDialog.NewFilenameDialogResult.OK:
                    NewFilename = newfilename;
                    break;
                case TELLERANewFilenameDialog.NewFilenameDialogResult.Cancel:
                    NewFilename = "Cancel";
                    break;
            }
        }
        /// <summary>
        /// An empty path does nothing. An invalid one shows an error and reopens the browser with
        /// the same handlers.
        /// </summary>
        private void ProjectBrowseProject_onNew(ProjectBrowserNew Sender, string _fullpathname) {
            if (_fullpathname != "") {
                if (_fullpathname.IndexOfAny(Path.GetInvalidPathChars()) >= 0) {
                    _ = new ModalDialog("\"" + _fullpathname + "\" " + InvalidFileName_Text, InvalidFileName_Header);
                    ProjectBrowserNew PF = new ProjectBrowserNew(TheConfig, null, ProjectBrowserNew.BrowserMode.Create);
                    // Each handler is removed before it is added, so it is attached only once per
                    // browser.
                    PF.onOK -= ProjectBrowseProject_OnOk;
                    PF.onOK += ProjectBrowseProject_OnOk;
                    PF.onNew -= ProjectBrowseProject_onNew;
                    PF.onNew += ProjectBrowseProject_onNew;
                    return;
                }
                string filepath = Path.GetDirectoryName(_fullpathname);
                if (!Directory.Exists(filepath)) {
                    _ = Directory.CreateDirectory(filepath);
                }
                TheConfig.FilePath = filepath;

                TheConfig.ConfigFilename = Path.GetFileName(_fullpathname);
                TheConfig.FilePath = Path.GetDirectoryName(_fullpathname);
                // The project name is the folder holding the file, so "C:\P\Alpha\x.abc" gives
                // "Alpha".
                string[] v = TheConfig.FilePath.Split('\\');
                TheConfig.ProjectName = v[v.Length - 1];

                if (!File.Exists(Path.Combine(TheConfig.FilePath, TheConfig.ConfigFilename))) {
                    _ = TheConfig.SaveConfig(_fullpathname);
                    MainWindow.TheMainWindow.SetTitle(TheConfig.ProjectName, TheConfig.ConfigFilename, TheConfig.IsDirty);
                    OnConfigSaved?.Invoke();
                } else {
                    // Yes overwrites and notifies. No falls through to restore the names. Closing
                    // the dialog returns with the browsed values in place.
                    switch (MainWindow.TheMainWindow.GetUserResponse(Configuration_File + " " + TheConfig.ProjectName + ": " + TheConfig.ConfigFilename + ErrorMessage_024, WarningMessage_000, MessageBoxButton.YesNo)) {
                        case MessageBoxResult.Yes:
                            _ = TheConfig.SaveConfig(_fullpathname);
                            MainWindow.TheMainWindow.SetTitle(TheConfig.ProjectName, TheConfig.ConfigFilename, TheConfig.IsDirty);
                            OnConfigSaved?.Invoke();
                            return;
                        case MessageBoxResult.No:
                            break;
                        default:
                            return;
                    }
                    // The folder, file and project names go back to those before browsing.
                    TheConfig.FilePath = Path.GetDirectoryName(OldFilePath);
                    TheConfig.ConfigFilename = Path.GetFileName(OldFilePath);
                    TheConfig.ProjectName = OldProjectName;

                    return;
                }
            }
            return;
        }
        private void ProjectBrowseProject_OnOk(ProjectBrowserNew Sender, string FullPathName) {//If no projet - Save As
            bool SavedOK = false;
            if (FullPathName != "") {
                // Kept so a No answer to the overwrite prompt restores the previous file name; the
                // folder and project name come back from OldFilePath and OldProjectName.
                string cf = TheConfig.ConfigFilename;
                TheConfig.ConfigFilename = Path.GetFileName(FullPathName);
                string configext = Path.GetExtension(FullPathName);
                TheConfig.FilePath = Path.GetDirectoryName(FullPathName);
                string[] v = TheConfig.FilePath.Split('\\');
                TheConfig.ProjectName = v[v.Length - 1];
                if (!File.Exists(TheConfig.FilePath + delim + TheConfig.ConfigFilename)) {
                    // A file that does not exist yet is created through New rather than
                    // SaveConfig.
                    SavedOK = TheConfig.New(this, true);
                } else {
                    switch (MainWindow.TheMainWindow.GetUserResponse(Configuration_File + " " + TheConfig.ProjectName + ": " + TheConfig.ConfigFilename + ErrorMessage_024, WarningMessage_000, MessageBoxButton.YesNo)) {
                        case MessageBoxResult.Yes:
                            SavedOK = TheConfig.SaveConfig(FullPathName);
                            MainWindow.TheMainWindow.SetTitle(TheConfig.ProjectName, TheConfig.ConfigFilename, TheConfig.IsDirty);
                            break;
                        case MessageBoxResult.No:
                            TheConfig.ConfigFilename = cf;
                            TheConfig.FilePath = Path.GetDirectoryName(OldFilePath);
                            TheConfig.ProjectName = OldProjectName;
                            break;
                    }
                }
            }

            // The changed flag is cleared only when New or SaveConfig reported success.
            if (SavedOK) {
                _Updated = false;
            }
        }

        /// <summary>
        ///     Save configuration under the given full file name.
        /// </summary>
        public bool SaveAs(string filename) {
            TheConfig.FilePath = Path.GetDirectoryName(filename);
            TheConfig.ConfigFilename = Path.GetFileName(filename);
            Save(filename);
            return true;
        }

        /// <summary>
        ///     Save configuration file with new filename returns false if reply is Cancel.
        /// </summary>
        public bool SaveAs(bool isdefaultfilename) {
            bool IsNewName = false;
            NewName = TheConfig.ConfigFilename;

            //if it's a new config - check if it has a filename
            while (Path.GetFileNameWithoutExtension(NewName) == PageLabel_NewProject) {
                _ = new TELLERANewFilenameDialog(NewFileName_Text, TELLERANewFilenameDialog.DialogButtons.OKCancel, OnNewFilenameClick, "", SubMenuItem_SaveConfiguration, true);
                if (NewFilename != null && NewFilename == "Cancel") {
                    NewFilename = "";
                    return false;
                }
                if (NewFilename != null && NewFilename != "") {
                    try {
                        if ((NewFilename + ConfigFileExtension).IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                            throw new Exception(ErrorMessage_InvalidName);
                        }
                    } catch (Exception Ex) {
                        Helpers.WriteErrorLog(Ex, "");
                        _ = new TELLERAMessageBox(ErrorMessage_025 + ": " + Ex.Message, ErrorMessage_000);
                        return false;
                    }
                    NewName = NewFilename + ConfigFileExtension;
                    IsNewName = true;
                } else {
                    return false;
                }
            }

            // A configuration that already has a real name is still asked for a new one here.
            if (!IsNewName) {
                _ = new TELLERANewFilenameDialog(NewFileName_Text, TELLERANewFilenameDialog.DialogButtons.OKCancel, OnNewFilenameClick, "", SubMenuItem_SaveConfiguration, true);
                if (NewFilename != null && NewFilename == "Cancel") {
                    NewFilename = "";
                    return false;
                }
                if (NewFilename != null && NewFilename != "") {
                    try {
                        if ((NewFilename + ConfigFileExtension).IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                            throw new Exception(ErrorMessage_InvalidName);
                        }
                    } catch (Exception Ex) {
                        Helpers.WriteErrorLog(Ex, "");
                        _ = new TELLERAMessageBox(ErrorMessage_025 + ": " + Ex.Message, ErrorMessage_000);
                        return false;
                    }
                    NewName = NewFilename + ConfigFileExtension;
                    IsNewName = true;
                } else {
                    return false;
                }
            }

            if (IsNewName) {
                // An existing file is only overwritten after confirmation. FileExists_OnClick then
                // saves under NewName, which is kept in a field so the callback can read it.
                if (File.Exists(TheConfig.FilePath + delim + NewName)) {
                    _ = new ModalDialog(ErrorMessage_Config + " \"" + NewName + "\" " + ErrorMessage_Config2, ModalDialog.MessageBoxButtons.YesNo, ErrorMessage_FileExists, FileExists_OnClick);
                } else {
                    TheConfig.ConfigFilename = NewName;
                    Save(TheConfig.FilePath + delim + TheConfig.ConfigFilename);
                }
            }

            return true;
        }
        private void FileExists_OnClick(ModalDialog Owner, ModalDialog.DialogResultValue Result) {
            // The busy state is set whatever the user answered.
            UiServices.SetBusyState();

            if (Result == ModalDialog.DialogResultValue.Yes) {
                TheConfig.ConfigFilename = NewName;
                Save(TheConfig.FilePath + delim + TheConfig.ConfigFilename);
            }
        }

        /// <summary>
        ///     Save configuration with given name
        /// </summary>
        public void Save(string Filename) {
            XmlTextWriter thefile;

            try {
                // Path.ChangeExtension swaps only the last extension, so "Data.old" gets the
                // backup "Data.BAK" in the same folder.
                string bakfilename = Path.ChangeExtension(Filename, "BAK");

                // A failed delete is only logged. File.Copy below does not overwrite, so a
                // leftover backup makes the copy throw, and the outer catch then reports the error
                // before anything is written.
                try {
                    File.Delete(bakfilename);
                } catch (Exception Ex) {
                    Helpers.WriteErrorLog(Ex, "");
                }
                // The existing file is copied to the backup before it is deleted, so its previous
                // content survives if writing the new file fails.
                if (File.Exists(Filename)) {
                    File.Copy(Filename, bakfilename);
                    File.Delete(Filename);
                }

                // The writer gets only an empty BlankProject root element. The configuration data
                // itself is left to TheConfig.SaveConfig below.
                thefile = new XmlTextWriter(Filename, null);
                thefile.WriteStartElement("BlankProject");
                thefile.WriteEndElement();
                thefile.Flush();
                // The flag is cleared before Close and SaveConfig, so it stays false even if
                // either of those throws afterwards.
                _Updated = false;   //after writing to file
                thefile.Close();

                _ = TheConfig.SaveConfig();

                // Subscribers are notified only when every step above completed without an
                // exception.
                OnConfigSaved?.Invoke();
            } catch (Exception Ex) {
                Helpers.WriteErrorLog(Ex, "");
                _ = new TELLERAMessageBox(ErrorMessage_025 + ": " + Ex.Message, ErrorMessage_000);
            }
        }

        #endregion
        /// <summary>
        ///     Tests if the user wants to save then responds perform action or not
        /// </summary>
        public bool IsOKToLoseChanges {
            // Yes saves first and goes on only if that saved it. No goes on, Cancel blocks it.
            get {
                DialogResult UserResponse = CheckIfSaveRequired();
                if (UserResponse == DialogResult.Yes) {
                    Save();
                    return !TheConfig.IsDirty;
                }
                return UserResponse != DialogResult.Cancel;
            }
        }

        /// <summary>
        ///     Asks the user if they want to save the configuration
        /// </summary>
        private DialogResult CheckIfSaveRequired() {
            // Without recorded changes the answer is No and the user is never asked.
            if (Updated) {
                // ask user if they want to save the changes or not
                return (DialogResult)MainWindow.TheMainWindow.GetUserResponse(WantToSaveChanges, WarningMessage_000, MessageBoxButton.YesNoCancel);
            }
            return DialogResult.No;
        }

        #region Disposable Functions

        /// <summary>
        /// Cleanup on application exit, dispose objects
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Cleanup on application exit, dispose objects
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            // Only the configuration is released, and only when called through Dispose.
            if (disposing && TheConfig != null) {
                TheConfig.Dispose();
            }
        }

        #endregion

        public Configuration TheConfig = new Configuration();
        public GenericViewSettings ViewSettings = new GenericViewSettings();
        private string NewProjectFilePath = "";
        private string NewName = "";

    }

}
