/*
 * Runs the sound page of the settings form: a tree of document and reader events, a list of sound
 * files and a list of profiles, all backed by a SoundSettings instance loaded in Initialize.
 * Choosing a file for a selected event assigns it to that event. The first such edit copies the
 * untouched profile, so the edited one becomes a "(modified)" working profile beside an unchanged
 * copy. Profile switches, deletions and save-as keep the combo boxes and SoundSettings in step.
 * Changes enable the host form's Apply button, and SaveData persists through SoundSettings.Save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Media;
using System.IO;
using CaldaVel.MiteTia.Platform.SystemTray.Properties;
using System.Security.Principal;

namespace CaldaVel.MiteTia.Platform.SystemTray
{
    internal class SoundSettingsControl : UserControl, ITabPageListener
    {
        /// <summary>
        /// Indexes into _imageList: 0 is the plain event image, 1 (SoundOn) marks an event with a
        /// file and the enabled test button, 2 (NoSound) an event without one, and 3
        /// (SoundDisabled) the disabled test button.
        /// </summary>
        private const int SoundImageIndex = 1;
        private const int NoSoundImageIndex = 2;
        private const int SoundOnImageIndex = 1;
        private const int SoundDisabledImageIndex = 3;

        public SoundSettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be called before the page is used, because every handler relies on the host form
        /// and the settings loaded here.
        /// </summary>
        public void Initialize(SettingsForm tabControlHostForm)
        {
            _tabControlHostForm = tabControlHostForm;
            _soundSettings = SoundSettings.Load();
            foreach (SoundProfile audioProfile in _soundSettings.Profiles)
            {
                _profileComboBox.Items.Add(audioProfile);
            }
            foreach (SoundFile soundFile in _soundSettings.Files)
            {
                // The file list starts with two fixed designer entries. Inserting at Count - 1
                // places each file before the last one, so with files A and B the list becomes:
                // first entry, A, B, last entry.
                _fileComboBox.Items.Insert(_fileComboBox.Items.Count - 1, soundFile);
            }
            // FileComboBox_SelectionChangeCommitted treats the last fixed entry as browsing for a
            // new file; administrators get no such entry.
            if (IsAdministrator() && _fileComboBox.Items.Count > 0)
            {
                _fileComboBox.Items.RemoveAt(_fileComboBox.Items.Count - 1);
            }
            // UpdateProfileData reads the profile back from the combo box, so the selection has to
            // be set first.
            _profileComboBox.SelectedItem = _soundSettings.ActiveProfile;
            UpdateProfileData();
        }

        public static bool IsAdministrator()
        {
            using (var wi = WindowsIdentity.GetCurrent())
                return new WindowsPrincipal(wi).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public void UpdateListener()
        {
            // Unsaved edits live in the active profile itself, so a modified one is deleted before
            // falling back to the default profile.
            if (_soundSettings.ActiveProfile.IsModified)
            {
                DeleteActiveProfile();
            }
            SelectDefaultProfile();
        }

        public bool DataPassedValidation()
        {
            return true;
        }

        public void SaveData()
        {
            _soundSettings.Save();
        }

        private bool BrowseForSoundFile()
        {
            // Returns true only when a new .wav file was loaded and selected. A cancelled dialog
            // returns false without a message, while a wrong extension or a duplicate name shows
            // an error.
            var result = false;
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = Resources.BrowseSoundFileTitle;
            openFileDialog.Filter = Resources.BrowseSoundFileFilter;
            var dialogResult = openFileDialog.ShowDialog(_tabControlHostForm);
            if (dialogResult == DialogResult.OK)
            {
                var extension = Path.GetExtension(openFileDialog.FileName);
                var filename = Path.GetFileName(openFileDialog.FileName);
                // Both tests ignore case, so Chime.WAV passes the extension check but is refused
                // when chime.wav is already listed.
                if (string.Compare(extension, ".wav", true) == 0 && _soundSettings.Files.FirstOrDefault(it => string.Compare(it.Name, filename, true) == 0) == null)
                {
                    using (var soundStream = openFileDialog.OpenFile())
                    {
                        // SoundFile reads the stream while it is still open; data that is not
                        // valid wave audio throws here and is not caught by this method.
                        var soundFile = new SoundFile(filename, soundStream, false);
                        _soundSettings.AddFile(soundFile);
                        // Rebuilds the file entries in the order SoundSettings.Files yields them,
                        // starting at index 1 so the first fixed entry stays on top.
                        var index = 1;
                        foreach (var it in _soundSettings.Files)
                        {
                            _fileComboBox.Items.Remove(it);
                            _fileComboBox.Items.Insert(index, it);
                            index++;
                        }
                        _fileComboBox.SelectedItem = soundFile;
                        result = true;
                    }
                }
                else
                {
                    MessageBox.Show(
                        _tabControlHostForm,
                        Resources.InvalidSoundFile,
                        _tabControlHostForm.Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return result;
        }

        private void DeleteActiveProfile()
        {
            // Removes the profile from both SoundSettings and the combo box, and leaves the
            // selection and the tree for the caller to update.
            var profile = _soundSettings.ActiveProfile;
            _soundSettings.DeleteProfile(profile);
            _profileComboBox.Items.Remove(profile);
        }

        private void EventTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Group nodes carry no SoundEvent tag, so selecting one takes the else branch with the
            // file list disabled.
            var soundEvent = e.Node.Tag as SoundEvent;
            if (soundEvent != null && soundEvent.File != null)
            {
                _fileComboBox.SelectedItem = soundEvent.File;
                _fileComboBox.Enabled = true;
                _testButton.Enabled = true;
                _fileDeleteButton.Enabled = !soundEvent.File.IsDefault;
            }
            else
            {
                // Index 0 is the first fixed entry, which stands for no file because it is not a
                // SoundFile.
                _fileComboBox.SelectedIndex = 0;
                _fileComboBox.Enabled = soundEvent != null;
                _testButton.Enabled = false;
                _fileDeleteButton.Enabled = false;
            }
        }

        private void FileComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            var treeNode = _eventTreeView.SelectedNode;
            var selectedEvent = (SoundEvent)treeNode.Tag;
            if (selectedEvent != null)
            {
                // The order of the checks matters: the dialog opens only for non-administrators
                // who picked the last entry. A cancelled or refused browse restores the event's
                // current file, or the no-file entry.
                if (!IsAdministrator() && _fileComboBox.SelectedIndex == _fileComboBox.Items.Count - 1 && !BrowseForSoundFile())
                {
                    if (selectedEvent.File != null)
                    {
                        _fileComboBox.SelectedItem = selectedEvent.File;
                    }
                    else
                    {
                        _fileComboBox.SelectedIndex = 0;
                    }
                }
                // The no-file entry is a string, so the as cast yields null and the event's file
                // is cleared below.
                var soundFile = _fileComboBox.SelectedItem as SoundFile;
                if (selectedEvent.File != soundFile)
                {
                    var profile = (SoundProfile)_profileComboBox.SelectedItem;
                    var selectedProfileIndex = -1;
                    // On the first edit of an unmodified profile, a copy with the old files is
                    // added to the list and the settings. The original object then receives the
                    // change and becomes modified.
                    if (profile != null && !profile.IsModified)
                    {
                        var modifiedProfile = profile.Copy();
                        _profileComboBox.Items.Insert(_profileComboBox.SelectedIndex, modifiedProfile);
                        _soundSettings.AddProfile(modifiedProfile);
                        selectedProfileIndex = _profileComboBox.SelectedIndex;
                    }
                    if (soundFile != null)
                    {
                        treeNode.StateImageIndex = SoundImageIndex;
                        selectedEvent.SetFile(soundFile);
                        _testButton.Enabled = true;
                        _fileDeleteButton.Enabled = !soundFile.IsDefault;
                    }
                    else
                    {
                        treeNode.StateImageIndex = NoSoundImageIndex;
                        selectedEvent.SetFile(null);
                        _testButton.Enabled = false;
                        _fileDeleteButton.Enabled = false;
                    }
                    // The combo box keeps the text it read when an item was added, so the edited
                    // profile is removed and reinserted at the remembered index to show its name
                    // with the modified suffix. Deletion is enabled because Copy moved the default
                    // flag away from this profile.
                    if (selectedProfileIndex != -1)
                    {
                        _profileComboBox.Items.RemoveAt(selectedProfileIndex);
                        _profileComboBox.Items.Insert(selectedProfileIndex, profile);
                        _profileComboBox.SelectedIndex = selectedProfileIndex;
                        _profileDeleteButton.Enabled = true;
                    }
                    _tabControlHostForm.EnableApplyButton();
                }
            }
        }

        private void FileDeleteButton_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show(
                _tabControlHostForm,
                Resources.DeleteSoundFile,
                _tabControlHostForm.Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                // The delete button is enabled for a selected non-default file, so the cast
                // expects a SoundFile here.
                var soundFile = (SoundFile)_fileComboBox.SelectedItem;
                _soundSettings.DeleteFile(soundFile);
                _fileComboBox.Items.Remove(soundFile);
                var profile = (SoundProfile)_profileComboBox.SelectedItem;
                // Icons are refreshed from each event's File as SoundSettings.DeleteFile left it,
                // using the tree node named after the event; First throws if no such node exists.
                foreach (var soundEvent in profile.Events)
                {
                    var matches = _eventTreeView.Nodes.Find(soundEvent.Name, true);
                    var node = matches.First();
                    node.StateImageIndex = soundEvent.File != null ? SoundImageIndex : NoSoundImageIndex;
                }
                // No file stays selected afterwards, so the test and delete buttons are turned
                // off.
                _fileComboBox.SelectedIndex = 0;
                _testButton.Enabled = false;
                _fileDeleteButton.Enabled = false;
                _tabControlHostForm.EnableApplyButton();
            }
        }

        private void ProfileComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            var activeProfile = _soundSettings.ActiveProfile;
            // This event fires only for user picks, and nothing happens when the active profile is
            // picked again.
            if (activeProfile != _profileComboBox.SelectedItem)
            {
                if (activeProfile.IsModified)
                {
                    var result = MessageBox.Show(
                        _tabControlHostForm,
                        Resources.SavePreviousProfile,
                        _tabControlHostForm.Text,
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    // Yes saves the edits under a new name without selecting it and No discards
                    // them; in both cases the modified profile is then deleted. Cancel puts the
                    // old profile back in the list, and the code below still re-activates it and
                    // enables Apply.
                    if (result != DialogResult.Cancel)
                    {
                        if (result == DialogResult.Yes)
                        {
                            SaveActiveProfileAs(false);
                        }
                        DeleteActiveProfile();
                    }
                    else
                    {
                        _profileComboBox.SelectedItem = activeProfile;
                    }
                }
                var profile = (SoundProfile)_profileComboBox.SelectedItem;
                _soundSettings.SetActiveProfile(profile);
                UpdateProfileData();
                _tabControlHostForm.EnableApplyButton();
            }
        }

        private void ProfileDeleteButton_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show(
                _tabControlHostForm,
                Resources.DeleteProfile,
                _tabControlHostForm.Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                DeleteActiveProfile();
                SelectDefaultProfile();
                _tabControlHostForm.EnableApplyButton();
            }
        }

        /// <summary>
        /// With select false, as from a profile switch, the new profile is only added. With select
        /// true, a modified working profile is deleted and the new one becomes active.
        /// </summary>
        private void SaveActiveProfileAs(bool select)
        {
            var activeProfile = _soundSettings.ActiveProfile;
            // The dialog gets the existing profiles and the active profile's display name, which
            // may carry the modified suffix.
            using var form = new SaveProfileForm(_soundSettings.Profiles, activeProfile.Name);
            var result = form.ShowDialog(_tabControlHostForm);
            if (result == DialogResult.OK)
            {
                var profile = _soundSettings.SaveProfileAs(activeProfile, form.ProfileName);
                _profileComboBox.Items.Add(profile);
                if (select)
                {
                    if (activeProfile.IsModified)
                    {
                        _soundSettings.DeleteProfile(activeProfile);
                        _profileComboBox.Items.Remove(activeProfile);
                    }
                    _soundSettings.SetActiveProfile(profile);
                    _profileComboBox.SelectedItem = profile;
                    UpdateProfileData();
                }
                _tabControlHostForm.EnableApplyButton();
            }
        }

        private void SaveAsButton_Click(object sender, EventArgs e)
        {
            SaveActiveProfileAs(true);
        }

        private void SelectDefaultProfile()
        {
            // Looks up the default profile by its exact display name; First throws when no profile
            // has that name.
            var profile = _soundSettings.Profiles.First(it => it.Name == "MiteTia Default");
            _soundSettings.SetActiveProfile(profile);
            _profileComboBox.SelectedItem = profile;
            UpdateProfileData();
        }

        private void TestButton_Click(object sender, EventArgs e)
        {
            // Playback is synchronous, so the page is blocked until the sound ends; any error,
            // from the cast or from playback, is shown in a message box.
            try
            {
                var soundFile = (SoundFile)_fileComboBox.SelectedItem;
                soundFile.Play();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    _tabControlHostForm,
                    ex.Message,
                    _tabControlHostForm.Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void TestButton_EnabledChanged(object sender, EventArgs e)
        {
            // Swaps the button image between SoundOn and SoundDisabled to match its enabled state.
            _testButton.ImageIndex = _testButton.Enabled ? SoundOnImageIndex : SoundDisabledImageIndex;
        }

        private void UpdateProfileData()
        {
            var profile = (SoundProfile)_profileComboBox.SelectedItem;
            _profileDeleteButton.Enabled = !profile.IsDefault;
            foreach (var soundEvent in profile.Events)
            {
                var matches = _eventTreeView.Nodes.Find(soundEvent.Name, true);
                var node = matches.First();
                node.StateImageIndex = soundEvent.File != null ? SoundImageIndex : NoSoundImageIndex;
                // The tag links each tree node to this profile's event, and the selection and file
                // handlers read the event from there.
                node.Tag = soundEvent;
            }
            _eventTreeView.ExpandAll();

            // Clears the selection so no event's file is shown, and keeps the file controls
            // disabled until an event is picked.
            _eventTreeView.SelectedNode = null;
            _fileComboBox.SelectedIndex = 0;
            _fileComboBox.Enabled = false;
            _testButton.Enabled = false;
            _fileDeleteButton.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds two event groups, Document with eight events and Reader with three. The profile
        /// list is sorted, and the file list starts with two resource strings that the handlers
        /// treat as the no-file choice and the browse choice.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoundSettingsControl));
            this._messageLabel = new System.Windows.Forms.Label();
            this._fileLabel = new System.Windows.Forms.Label();
            this._profileLabel = new System.Windows.Forms.Label();
            this._eventLabel = new System.Windows.Forms.Label();
            this._eventTreeView = new System.Windows.Forms.TreeView();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this._fileComboBox = new System.Windows.Forms.ComboBox();
            this._testButton = new System.Windows.Forms.Button();
            this._fileDeleteButton = new System.Windows.Forms.Button();
            this._profileComboBox = new System.Windows.Forms.ComboBox();
            this._saveAsButton = new System.Windows.Forms.Button();
            this._profileDeleteButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _messageLabel
            // 
            resources.ApplyResources(this._messageLabel, "_messageLabel");
            this._messageLabel.Name = "_messageLabel";
            this._messageLabel.UseMnemonic = false;
            // 
            // _fileLabel
            // 
            resources.ApplyResources(this._fileLabel, "_fileLabel");
            this._fileLabel.Name = "_fileLabel";
            // 
            // _profileLabel
            // 
            resources.ApplyResources(this._profileLabel, "_profileLabel");
            this._profileLabel.Name = "_profileLabel";
            // 
            // _eventLabel
            // 
            resources.ApplyResources(this._eventLabel, "_eventLabel");
            this._eventLabel.Name = "_eventLabel";
            // 
            // _eventTreeView
            // 
            resources.ApplyResources(this._eventTreeView, "_eventTreeView");
            this._eventTreeView.HideSelection = false;
            this._eventTreeView.Name = "_eventTreeView";
            this._eventTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            CreateEventNode(resources, "Document", "Passed", "Failed", "Caution", "Attention", "Unknown", "FlipDocument", "DocumentInserted", "RemoveDocument"),
            CreateEventNode(resources, "Reader", "ReaderOnline", "ReaderOffline", "SystemError")});
            this._eventTreeView.ShowPlusMinus = false;
            this._eventTreeView.ShowRootLines = false;
            this._eventTreeView.StateImageList = this._imageList;
            this._eventTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.EventTreeView_AfterSelect);
            // 
            // _imageList
            // 
            this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
            this._imageList.TransparentColor = System.Drawing.Color.Magenta;
            this._imageList.Images.SetKeyName(0, "Event");
            this._imageList.Images.SetKeyName(1, "SoundOn");
            this._imageList.Images.SetKeyName(2, "NoSound");
            this._imageList.Images.SetKeyName(3, "SoundDisabled");
            // 
            // _fileComboBox
            // 
            resources.ApplyResources(this._fileComboBox, "_fileComboBox");
            this._fileComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._fileComboBox.Items.AddRange(new object[] {
            resources.GetString("_fileComboBox.Items"),
            resources.GetString("_fileComboBox.Items1")});
            this._fileComboBox.Name = "_fileComboBox";
            this._fileComboBox.SelectionChangeCommitted += new System.EventHandler(this.FileComboBox_SelectionChangeCommitted);
            // 
            // _testButton
            // 
            resources.ApplyResources(this._testButton, "_testButton");
            this._testButton.ImageList = this._imageList;
            this._testButton.Name = "_testButton";
            this._testButton.Click += new System.EventHandler(this.TestButton_Click);
            // 
            // _fileDeleteButton
            // 
            resources.ApplyResources(this._fileDeleteButton, "_fileDeleteButton");
            this._fileDeleteButton.Name = "_fileDeleteButton";
            this._fileDeleteButton.Click += new System.EventHandler(this.FileDeleteButton_Click);
            // 
            // _profileComboBox
            // 
            resources.ApplyResources(this._profileComboBox, "_profileComboBox");
            this._profileComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._profileComboBox.Name = "_profileComboBox";
            this._profileComboBox.Sorted = true;
            this._profileComboBox.SelectionChangeCommitted += new System.EventHandler(this.ProfileComboBox_SelectionChangeCommitted);
            // 
            // _saveAsButton
            // 
            resources.ApplyResources(this._saveAsButton, "_saveAsButton");
            this._saveAsButton.Name = "_saveAsButton";
            this._saveAsButton.Click += new System.EventHandler(this.SaveAsButton_Click);
            // 
            // _profileDeleteButton
            // 
            resources.ApplyResources(this._profileDeleteButton, "_profileDeleteButton");
            this._profileDeleteButton.Name = "_profileDeleteButton";
            this._profileDeleteButton.Click += new System.EventHandler(this.ProfileDeleteButton_Click);
            // 
            // SoundSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._messageLabel);
            this.Controls.Add(this._eventLabel);
            this.Controls.Add(this._profileLabel);
            this.Controls.Add(this._profileDeleteButton);
            this.Controls.Add(this._saveAsButton);
            this.Controls.Add(this._profileComboBox);
            this.Controls.Add(this._fileDeleteButton);
            this.Controls.Add(this._testButton);
            this.Controls.Add(this._fileComboBox);
            this.Controls.Add(this._fileLabel);
            this.Controls.Add(this._eventTreeView);
            this.Name = "SoundSettingsControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Builds an event group node and its event nodes, named by the events, with the texts of the resources
        /// (Mono cannot read tree nodes serialized in resources).
        /// </summary>
        private static System.Windows.Forms.TreeNode CreateEventNode(System.ComponentModel.ComponentResourceManager resources, string name, params string[] events)
        {
            // GetString returns null for a missing resource, and the node text then falls back to
            // the key name.
            var node = new System.Windows.Forms.TreeNode(resources.GetString("_eventTreeView." + name + ".Text") ?? name);
            node.Name = name;
            foreach (var soundEvent in events)
            {
                // Child nodes are named after their events, which is what Nodes.Find searches for
                // in UpdateProfileData and FileDeleteButton_Click; image 0 is the plain event
                // image.
                var child = node.Nodes.Add(soundEvent, resources.GetString("_eventTreeView." + soundEvent + ".Text") ?? soundEvent);
                child.ImageIndex = child.SelectedImageIndex = 0;
            }
            return node;
        }

        #endregion

        private SettingsForm _tabControlHostForm;
        /// <summary>
        /// Loaded in Initialize, it holds the profiles, files and active profile that the combo
        /// boxes mirror.
        /// </summary>
        private SoundSettings _soundSettings;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TreeView _eventTreeView;
        private Button _testButton;
        private Button _fileDeleteButton;
        private System.Windows.Forms.ImageList _imageList;
        private ComboBox _profileComboBox;
        private Button _saveAsButton;
        private Button _profileDeleteButton;
        private Label _fileLabel;
        private Label _profileLabel;
        private Label _eventLabel;
        private ComboBox _fileComboBox;
        private Label _messageLabel;
    }
}
