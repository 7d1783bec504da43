/*
 * Reacts to reader and transaction events from the SDK session, and turns a loaded sample document
 * into the form's display. Reader status changes keep three per-device menus (trigger, reset and
 * scan unknown) in step with the readers. The menus are keyed by device name, and the Ctrl+T
 * shortcut is held by the first trigger entry. LoadSampleFile reads a sample through the session,
 * builds one tab per document image, then fills the type, field, region, alert, biographic and
 * image views in turn, and finally focuses the first entry on the tab that is already selected.
 * Saving, triggering and unknown-document scans run off the UI thread, so the form stays
 * responsive while the device or disk works.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

using CaldaVel.Common;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.MiteTia.DemoApplication.Properties;

namespace CaldaVel.MiteTia.DemoApplication
{
    public partial class DemoApplication : Form
    {
        #region Session Events

        /// <summary>
        /// Keeps the device menus and the readers panel in line with each reader's reported status.
        /// </summary>
        private void Session_ReaderStatusChanged( ReaderStatusEventArgs e )
        {
            // The log line is written for every status change before the menus are touched, so a
            // status with no case below still appears in the events panel.
            EventsTextBoxAppendText( string.Format( "ReaderStatusChanged, device = {0}, status = {1}{2}", e.ReaderInfo.DeviceName, e.ReaderStatus, Environment.NewLine ) );

            string deviceName = e.ReaderInfo.DeviceName;

            // Only Closed, Ready and Incapacitated change the menus; any other status goes
            // straight to the readers panel refresh.
            switch ( e.ReaderStatus )
            {
                case ReaderStatus.Closed:
                    {
                        // ContainsKey and the key indexer match on MenuItem.Name, which is why
                        // each entry created below gets its Name set to the device name.
                        if ( MenuServiceTriggerNow.MenuItems.ContainsKey( deviceName ) )
                        {
                            MenuItem temp = MenuServiceTriggerNow.MenuItems[deviceName];
                            MenuServiceTriggerNow.MenuItems.Remove( temp );

                            // Ctrl+T belongs to the trigger entry at index 0. When that entry's
                            // device closes, the shortcut passes to the new first entry: with
                            // readers A (Ctrl+T) and B, closing A leaves B at index 0 and gives it
                            // Ctrl+T. If no entries remain, no entry holds it.
                            if ( temp.Shortcut == Shortcut.CtrlT )
                            {
                                if ( MenuServiceTriggerNow.MenuItems.Count > 0 )
                                {
                                    MenuServiceTriggerNow.MenuItems[0].Shortcut = Shortcut.CtrlT;
                                }
                            }
                        }

                        // RemoveByKey does nothing when no entry carries the name, so a device
                        // that never became Ready leaves these menus unchanged.
                        MenuServiceResetDevice.MenuItems.RemoveByKey( deviceName );
                        MenuServiceScanUnknown.MenuItems.RemoveByKey( deviceName );
                        break;
                    }
                
                case ReaderStatus.Ready:
                case ReaderStatus.Incapacitated:
                    {
                        MenuItem item;
                        
                        // All three menus get their entries together the first time a device
                        // reports Ready or Incapacitated, so the trigger menu's key also stands in
                        // as the check for the other two.
                        if ( !MenuServiceTriggerNow.MenuItems.ContainsKey( deviceName ) )
                        {
                            // Add(caption, handler) sets only the visible text. Name is set next
                            // so the key lookups and the click handlers, which read the sender's
                            // Name, can find the device.
                            item = MenuServiceTriggerNow.MenuItems.Add( deviceName, TriggerNewDocumentOnDevice_Click );
                            item.Name = deviceName;
                            // Only an entry that lands at index 0 gets Ctrl+T here; later devices
                            // get none until the Closed case hands the shortcut on.
                            item.Shortcut = item.Index == 0 ? Shortcut.CtrlT : Shortcut.None;

                            MenuItem reset = MenuServiceResetDevice.MenuItems.Add( deviceName, MenuServiceResetDevice_Click );
                            reset.Name = deviceName;

                            MenuItem scanUnknown = MenuServiceScanUnknown.MenuItems.Add( deviceName, ScanUnknownDocumentOnDevice_Click );
                            scanUnknown.Name = deviceName;
                        }
                        else
                        {
                            item = MenuServiceTriggerNow.MenuItems[deviceName];
                        }

                        // The trigger entry is greyed out while the reader is Incapacitated and
                        // re-enabled on the next Ready; the reset and scan entries stay enabled
                        // throughout.
                        item.Enabled = e.ReaderStatus == ReaderStatus.Ready;
                        
                        if ( e.ReaderStatus == ReaderStatus.Incapacitated )
                        {
                            // The modal prompt appears on each Incapacitated report. Answering No
                            // leaves the reader alone, with its trigger entry disabled.
                            if ( MessageBox.Show( string.Format( "Reader {0} may be jammed. Would you like to attempt to reset the device?", deviceName ), "Reader Jammed", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
                            {
                                Session.ResetDevice( deviceName );
                            }
                        }
                        break;
                    }
            } // end switch

            // Refreshed after every status change, whatever the switch did.
            UpdateReadersPanel();
        }

        private void Session_TransactionComplete(TransactionEventArgs e)
        {
            // Only logs the event; the display is not changed when a transaction completes.
            EventsTextBoxAppendText(string.Format("TransactionComplete{0}", Environment.NewLine));
        }

        private void Session_TransactionNew(TransactionEventArgs e)
        {
            // The new transaction is logged before ResetUI clears the display, so the events panel
            // is the one place that keeps the history.
            EventsTextBoxAppendText(string.Format("TransactionNew{0}", Environment.NewLine));

            // clear the UI for the new document
            ResetUI();
        }

        #endregion

        #region Event Handlers

        private void OnUITimerTick(object sender, EventArgs e)
        {
            // Mirrors the session's current trigger mode and document-detect flag into the toolbar
            // check marks, so changes made anywhere show up by the next tick.
            ToolStripAutoTrigger.Checked = Session.DocumentTriggerMode == DocumentTriggerType.Continuous;
            ToolStripDocumentDetect.Checked = Session.DocumentDetectEnabled;
        }

        private void MenuServiceResetDevice_Click( object sender, EventArgs e )
        {
            // The device name comes from the menu entry's Name, which was set when the reader
            // first reported Ready or Incapacitated.
            string deviceName = ( sender as MenuItem ).Name;
            Session.ResetDevice( deviceName );
        }

        private void ScanUnknownDocumentOnDevice_Click( object sender, EventArgs e )
        {
            string deviceName = ( sender as MenuItem ).Name;
            ScanUnknownDocumentOnDevice( deviceName );
        }

        private void TriggerNewDocumentOnDevice_Click( object sender, EventArgs e )
        {
            // The entry's Name is the device name, so each reader's trigger entry drives only that
            // reader.
            string deviceName = ( sender as MenuItem ).Name;
            TriggerNewDocumentOnDevice( deviceName );
        }

        #endregion

        #region Flip Form Events

        private void DocumentFlipForm_DocumentFlipContinue( object sender, EventArgs e )
        {
            // Lets the session go on with the current document once the flip form raises its
            // continue event.
            Session.ContinueDocument();
        }

        private void DocumentFlipForm_DocumentFlipCanceled( object sender, EventArgs args )
        {
            // signal the application that the user canceled the document flip request
            Session.CancelDocumentFlip();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Append text to the Events panel
        /// </summary>
        /// <param name="text">Event text to be appended to the event panel</param>
        private void EventsTextBoxAppendText(string text)
        {
            // append the text with prefix datetime if needed
            if (m_bPrivilegeUser)
            {
                // With m_bPrivilegeUser set, each entry is prefixed by the local time as
                // month/day/year and 24-hour clock, followed by two spaces; otherwise the text is
                // appended as given. Callers supply their own trailing newline.
                EventsTextBox.AppendText(string.Format("{0}  {1}", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"),
                    text));
            }
            else
            {
                EventsTextBox.AppendText(text);
            }
        }

        /// <summary>
        /// Load a sample document file and display its contents.
        /// </summary>
        /// <param name="filename">The filename of the sample to be loaded.</param>
        private bool LoadSampleFile(string filename)
        {
            // Starts true and is cleared on a missing file or any exception. A sample that yields
            // no document still returns true after its message is shown.
            bool retVal = true;

            // A missing file is reported without touching the display, so the previous document
            // stays on screen.
            if (System.IO.File.Exists(filename))
            {
                try
                {
                    // open the sample document file and load the contents
                    using (System.IO.FileStream filestream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        // clear out old results and all
                        ResetUI();

                        // Runs after ResetUI has cleared the display. An exception here, like any
                        // thrown while reading the sample, is shown by the catch below and makes
                        // the method return false.
                        CaldaVel.Common.Security.PathValidity.Validate( filename );

                        // The session parses the open stream; a null result is handled by the else
                        // branch with a message and no display.
                        Document sampleDocument = Session.LoadDocumentFromSample(filestream);

                        if (sampleDocument != null)
                        {
                            // One tab per image, titled with its lighting and, when Side is not
                            // None, the side in parentheses. For example, lighting White with Side
                            // None gives the title "White".
                            foreach (DocumentImage img in sampleDocument.Images)
                            {
                                // create the new tab page and configure it first so we can bail out before adding to Images collection.
                                TabPage newPage = new TabPage(img.Side != DocumentSide.None ? string.Format("{0} ({1})", img.Lighting, img.Side) : img.Lighting);

                                // The page's Tag keeps the image id, so the tab can be matched
                                // back to its image.
                                newPage.Tag = img.Id;
                                CaldaVel.Common.Imaging.ImagePanel imagePanel = new CaldaVel.Common.Imaging.ImagePanel();

                                imagePanel.SizeMode = CaldaVel.Common.Imaging.ImagePanelSizeMode.AspectFitAndCenter;
                                imagePanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                                newPage.Controls.Add(imagePanel);
                                TestImageDisplayTab.TabPages.Add(newPage);

                                imagePanel.Click += Image_Click;
                                imagePanel.Location = Point.Empty;
                                // The size is copied after the page joins TestImageDisplayTab,
                                // once the page has taken the tab control's display size. The
                                // four-way anchor then keeps the panel filling the page when it is
                                // resized.
                                imagePanel.Size = newPage.Size;
                                imagePanel.OriginalBitmap = img.Bitmap;

                                // The White image with no side becomes the visible tab; if several
                                // images match, the last one processed wins.
                                if (img.Side == DocumentSide.None && img.Lighting == "White")
                                {
                                    TestImageDisplayTab.SelectedTab = newPage;
                                }
                            }

                            // The fill order matters for the biographic case below: DisplayRegions
                            // resets the region display to null, and the photo lookup then
                            // replaces it.
                            DisplayDocumentType(sampleDocument);
                            DisplayFields(sampleDocument);
                            DisplayRegions(sampleDocument);
                            DisplayAlerts(sampleDocument);
                            DisplayBiographics(sampleDocument);
                            DisplayImages(sampleDocument);

                            // Only the tab already selected in tabControl1 gets focus and has its
                            // first entry selected; an empty view just gets focus.
                            TabPage selectedTab = tabControl1.SelectedTab;

                            if( selectedTab == AlertTab )
                            {
                                DocumentAlertList.Focus();

                                if( DocumentAlertList.Items.Count > 0 )
                                {
                                    DocumentAlertList.Items[ 0 ].Selected = true;
                                }
                            }
                            else if( selectedTab == RegionTab )
                            {
                                DocumentRegionTree.Focus();

                                if( DocumentRegionTree.Nodes.Count > 0 )
                                {
                                    DocumentRegionTree.SelectedNode = DocumentRegionTree.Nodes[ 0 ];
                                }
                            }
                            else if( selectedTab == FieldTab )
                            {
                                DocumentFieldList.Focus();

                                if( DocumentFieldList.Items.Count > 0 )
                                {
                                    DocumentFieldList.Items[ 0 ].Selected = true;
                                }
                            }
                            else if( selectedTab == BiographicTab )
                            {
                                // On the biographic tab, the region shown is the first
                                // DocumentRegion referenced by the Photo field; with no such
                                // region, SetRegionDisplay receives null.
                                DocumentField photoField = sampleDocument.Fields[ "Photo" ];

                                if( photoField != null )
                                {
                                    DocumentRegion photoRegion = photoField.GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>().FirstOrDefault();

                                    SetRegionDisplay( photoRegion );
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(this, "No document information was available in the sample.");
                        }
                    }
                }
                catch (Exception e)
                {
                    // The message includes the file name. By this point ResetUI may already have
                    // cleared the display and some views may be partly filled.
                    MessageBox.Show(this, string.Format("Error trying to load from sample {0}: {1}", filename, e.Message));
                    retVal = false;
                }
            }
            else
            {
                MessageBox.Show(this, string.Format("Could not find selected file: {0}", filename));
                retVal = false;
            }

            return retVal;
        }

        private bool SaveSampleFile( string filename )
        {
            //This is a long running operation, launch it async
            var saveThread = new System.ComponentModel.BackgroundWorker();
            // DoWork runs on a pool thread and receives the file name through the worker argument.
            // It reads Session.CurrentDocument when it runs, and FileMode.Create replaces any
            // existing file.
            saveThread.DoWork += (_sender, _e) =>
                {
                    using ( System.IO.FileStream filestream = new System.IO.FileStream( _e.Argument as string,
                        System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None ) )
                    {
                        Session.CurrentDocument.SaveSample( filestream );
                    }
                };

            // RunWorkerCompleted is raised through the synchronization context captured by
            // RunWorkerAsync, which is the UI thread when the save is started from the form, so it
            // can show a message box. A successful save shows nothing.
            saveThread.RunWorkerCompleted += (_sender, _e) =>
                {
                    if ( _e.Error != null )
                    {
                        MessageBox.Show( this, string.Format( "Error trying to save sample {0}: {1}", filename, _e.Error.Message ) );
                    }
                };

            // Returns true as soon as the worker starts, before the file is written; a save
            // failure surfaces only through the message above.
            saveThread.RunWorkerAsync( filename );

            return true;
        }

        /// <summary>
        /// Initiates a request to scan an unknown document on the specified device.
        /// </summary>
        /// <param name="deviceName">The name of the device to scan on.</param>
        /// <returns></returns>
        private bool ScanUnknownDocumentOnDevice( string deviceName )
        {
            bool retVal = true;

            // The scan is queued to the thread pool so the UI thread does not wait on the device.
            // The device name travels as the state object and is cast back inside.
            ThreadPool.QueueUserWorkItem( target =>
            {
                string deviceName_ = target as string;

                try
                {
                    Session.ScanUnknownDocumentOnDevice( deviceName_ );
                }
                catch ( Exception e )
                {
                    // A failure is logged with the device name, or with "(Unknown)" when the name
                    // is null; no dialog is shown.
                    Log.Warning( e, "Exception thrown while attempting to scan unknown document on device {0}", deviceName_ == null ? "(Unknown)" : deviceName_ );
                    retVal = false;
                }
            }, deviceName );

            return retVal;
        }

        /// <summary>
        /// Notifies MiteTia that the demo application has triggered new documents on the specified device.
        /// </summary>
        /// <param name="deviceName">The device name to trigger.</param>
        /// <returns></returns>
        private bool TriggerNewDocumentOnDevice( string deviceName )
        {
            bool retVal = true;

            // Called on the calling thread before the trigger is queued, so it has finished by the
            // time the session call starts on the pool thread.
            SetTriggerReader( deviceName );

            ThreadPool.QueueUserWorkItem( ( target ) =>
            {
                string deviceName_ = target as string;

                try
                {
                    // Runs on a pool thread; any exception it throws is caught and logged below
                    // instead of reaching the UI.
                    Session.TriggerNewDocumentOnDevice( deviceName_ );
                }
                catch ( Exception e )
                {
                    CaldaVel.Common.Log.Warning( e, "Exception thrown while attempting to trigger new document on device {0}", deviceName_ == null ? "(Unknown)" : deviceName_ );
                    retVal = false;
                }
            }, deviceName );

            return retVal;
        }

        /// <summary>
        /// Display the list of fields of this document.
        /// </summary>
        /// <param name="doc">Reference to the current document instance.</param>
        private void DisplayFields(Document doc)
        {
            // Both field views are cleared first so fields from the previous document do not
            // remain.
            DocumentFieldList.Items.Clear();
            DocumentFieldTree.Nodes.Clear();
            // With ViewFieldKeepTogetherMenuItem checked, fields are ordered by DisplayName and
            // then by Name, so fields sharing a display name sit together; otherwise they are
            // ordered by Name alone. OfType skips entries of any other type.
            foreach ( DocumentField f in (ViewFieldKeepTogetherMenuItem.Checked ? doc.Fields.OfType<DocumentField>().OrderBy(field => field.DisplayName).ThenBy(field => field.Name) : doc.Fields.OfType<DocumentField>().OrderBy(field => field.Name)))
            {
                string valString = string.Empty;

                // The type checks come before the general ToString so that dates show as short
                // dates and byte arrays or bitmaps get a placeholder rather than their type name.
                // A null value shows as "<null>".
                if (f.Value is DateTime)
                {
                    valString = ((DateTime)f.Value).ToShortDateString();
                }
                else if (f.Value is byte[])
                {
                    valString = "<Binary Field>";
                }
                else if (f.Value is Bitmap)
                {
                    valString = "<Image Field>";
                }
                else if (f.Value != null)
                {
                    valString = f.Value.ToString();
                }
                else
                {
                    valString = "<null>";
                }

                // fill the list tree view
                ListViewItem item = new ListViewItem();
                item.Tag = f;

                // For example, Name "DOB" with DisplayName "Birth Date" gives "DOB (Birth Date)";
                // when the two are equal, the name appears once.
                if (f.Name != f.DisplayName)
                {
                    item.Text = string.Format("{0} ({1})", f.Name, f.DisplayName);
                }
                else
                {
                    item.Text = f.Name;
                }

                // The column order after the name is the value, then the data source.
                item.SubItems.Add(valString);
                item.SubItems.Add(f.DataSource.ToString());
                DocumentFieldList.Items.Add(item);

                // The tree root repeats the list text, joined with " = " to the value. Both the
                // list item and the root node carry the field in their Tag.
                TreeNode rootItem = new TreeNode(item.Text + " = " + valString);
                rootItem.Tag = f;
                DocumentFieldTree.Nodes.Add(rootItem);

                TreeNode leafItem = new TreeNode("Description = " + f.Description);
                rootItem.Nodes.Add(leafItem);

                leafItem = new TreeNode("Confidence = " + f.Text.Confidence);
                rootItem.Nodes.Add(leafItem);

                leafItem = new TreeNode("DataSource = " + f.DataSource);
                rootItem.Nodes.Add(leafItem);

                // Lists the Name of each referenced DocumentObject, comma separated; it is empty
                // when there are no references.
                leafItem = new TreeNode("References = " + string.Join(", ", f.GetReferences().OfType<DocumentObject>().Select(o => o.Name)));
                rootItem.Nodes.Add(leafItem);

                TreeNode textNode = new TreeNode("Text = " + f.Text.Text);
                rootItem.Nodes.Add(textNode);

                // The paragraph count node hangs under the field's Text node.
                TreeNode paragraphsRootNode = new TreeNode("Paragraphs = " + f.Text.Paragraphs.Count);
                textNode.Nodes.Add(paragraphsRootNode);

                for (int p = 0; p < f.Text.Paragraphs.Count; p++)
                {
                    TreeNode rootParagraph = new TreeNode("Paragraph[" + p + "]");
                    paragraphsRootNode.Nodes.Add(rootParagraph);

                    leafItem = new TreeNode("Confidence = " + f.Text.Paragraphs[p].Confidence);
                    rootParagraph.Nodes.Add(leafItem);

                    // textNode is reassigned to this paragraph's Text node, so the Lines count
                    // node added next hangs under that node rather than directly under
                    // Paragraph[p].
                    textNode = new TreeNode("Text = " + f.Text.Paragraphs[p].Text);
                    rootParagraph.Nodes.Add(textNode);

                    leafItem = new TreeNode("Rectangle = " + f.Text.Paragraphs[p].Rectangle.ToString());
                    rootParagraph.Nodes.Add(leafItem);

                    TreeNode linesRootNode = new TreeNode("Lines = " + f.Text.Paragraphs[p].Lines.Count);
                    textNode.Nodes.Add(linesRootNode);

                    for (int l = 0; l < f.Text.Paragraphs[p].Lines.Count; l++)
                    {
                        TreeNode rootLine = new TreeNode("Line[" + l + "]");
                        linesRootNode.Nodes.Add(rootLine);

                        leafItem = new TreeNode("Confidence = " + f.Text.Paragraphs[p].Lines[l].Confidence);
                        rootLine.Nodes.Add(leafItem);
                       
                        // Reassigned again for each line. The next paragraph reassigns it before
                        // use, so later Lines nodes still attach to their own paragraph's Text
                        // node.
                        textNode = new TreeNode("Text = " + f.Text.Paragraphs[p].Lines[l].Text);
                        rootLine.Nodes.Add(textNode);

                        leafItem = new TreeNode("Rectangle = " + f.Text.Paragraphs[p].Lines[l].Rectangle.ToString());
                        rootLine.Nodes.Add(leafItem);

                        TreeNode charactersRootNode = new TreeNode("Characters = " + f.Text.Paragraphs[p].Lines[l].Characters.Count);
                        rootLine.Nodes.Add(charactersRootNode);

                        // Each character node holds that character's confidence and its value.
                        for (int c = 0; c < f.Text.Paragraphs[p].Lines[l].Characters.Count; c++)
                        {
                            TreeNode rootChar = new TreeNode("Char[" + c + "]");
                            charactersRootNode.Nodes.Add(rootChar);

                            leafItem = new TreeNode("Confidence = " + f.Text.Paragraphs[p].Lines[l].Characters[c].Confidence);
                            rootChar.Nodes.Add(leafItem);

                            leafItem = new TreeNode("Text = " + f.Text.Paragraphs[p].Lines[l].Characters[c].Char);
                            rootChar.Nodes.Add(leafItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Display the list of regions of this document.
        /// </summary>
        /// <param name="doc">Reference to the current document instance.</param>
        private void DisplayRegions(Document doc)
        {
            DocumentRegionTree.Nodes.Clear();
            // Clears whatever region the previous document had on display.
            SetRegionDisplay(null);

            // Regions are sorted by name. The root Tag holds the region, and the Document Element
            // leaf's Tag holds the region's bitmap.
            foreach ( DocumentRegion r in doc.Regions.OfType<DocumentRegion>().OrderBy(region => region.Name) )
            {
                // fill the list tree view
                TreeNode rootItem = new TreeNode();
                DocumentRegionTree.Nodes.Add(rootItem);

                rootItem.Tag = r;
                rootItem.Text = r.Name;

                TreeNode leafItem = new TreeNode("Rectangle = " + r.Rectangle.ToString());
                rootItem.Nodes.Add(leafItem);

                leafItem = new TreeNode("Document Element = " + r.DocumentElement.ToString());
                rootItem.Nodes.Add(leafItem);
                leafItem.Tag = r.Bitmap; 
            }
        }

        /// <summary>
        /// Display the list of alerts of this document.
        /// </summary>
        /// <param name="doc">Reference to the current document instance.</param>
        private void DisplayAlerts(Document doc)
        {
            DocumentAlertList.Items.Clear();
            // Emptied together with the alert list; nothing in this method adds to it.
            m_RiskDefinitionList.Clear();

            // clear the Skip count
            int skippedNum = 0;

            foreach (DocumentAlert f in doc.Alerts)
            {
                // set the overall image from the result
                int imageIndex = -1;
                // None counts as skipped, and Pass, Caution and Attention map to their own icons.
                // Every other result, Fail and Unknown included, uses the fail icon.
                if ( f.Result == AuthenticationResult.None )
                {
                    ++skippedNum;
                    imageIndex = m_SkippedIndex;
                }
                else if (f.Result == AuthenticationResult.Pass)
                {
                    imageIndex = m_PassIndex;
                }
                else if (f.Result == AuthenticationResult.Caution)
                {
                    imageIndex = m_CautionIndex;
                }
                else if (f.Result == AuthenticationResult.Attention)
                {
                    imageIndex = m_AttentionIndex;
                }
                else
                {
                    imageIndex = m_FailIndex;
                }

                ListViewItem item = new ListViewItem("", imageIndex);
                item.Tag = f;
                item.SubItems.Add(f.DisplayName);
                item.SubItems.Add(f.Description);

                // Get the objects related to this alert and list them in the view list.
                string objs = "";
                // Joined without a trailing separator; references A and B give "A, B".
                foreach (DocumentObject o in f.GetReferences())
                {
                    if (objs.Length > 0)
                    {
                        objs += ", ";
                    }
                    objs += o.Name;
                }
                item.SubItems.Add(objs);
                item.SubItems.Add(f.Disposition);

                DocumentAlertList.Items.Add(item);
            }

            // Get the overall result 
            switch (doc.DocumentInfo.Result)
            {
                // Unknown
                case AuthenticationResult.Unknown:
                    {
                        // Overall result. Unknown here takes the caution colour and icon, and any
                        // result with no case, such as None, leaves AlertText and AlertIcon as
                        // they were.
                        this.AlertText.ForeColor = Color.Goldenrod;
                        this.AlertText.Text = "Unknown";
                        this.AlertIcon.Image = m_CautionIcon;
                    }
                    break;

                // Pass
                case AuthenticationResult.Pass:
                    {
                        AlertText.ForeColor = Color.Green;
                        AlertText.Text = "No Alert";
                        AlertIcon.Image = m_PassIcon;
                    }
                    break;

                // Fail
                case AuthenticationResult.Fail:
                    {
                        AlertText.ForeColor = Color.Red;
                        AlertText.Text = "Alert";
                        AlertIcon.Image = m_FailIcon;
                    }
                    break;

                case AuthenticationResult.Caution:
                    {
                        AlertText.ForeColor = Color.Goldenrod;
                        AlertText.Text = "Caution";
                        AlertIcon.Image = m_CautionIcon;
                    }
                    break;

                case AuthenticationResult.Attention:
                    {
                        AlertText.ForeColor = Color.Blue;
                        AlertText.Text = "Attention";
                        AlertIcon.Image = m_AttentionIcon;
                    }
                    break;
            }

            // The skipped labels change only when at least one alert was skipped; a count of zero
            // leaves them as they were.
            if (skippedNum > 0)
            {
                SkippedNum.Text = skippedNum.ToString();

                // A single skip uses the singular resource message, and two or more use the plural
                // one.
                if (skippedNum > 1)
                {
                    SkippedStatus.Text = Resources[ "DemoApplication.SkippedMessageFor2OrMore" ];
                }
                else
                {
                    SkippedStatus.Text = Resources["DemoApplication.SkippedMessage"];
                }
            }
        }

        /// <summary>
        /// Display the biographic information of this document.
        /// </summary>
        /// <param name="document">Reference to the current document instance.</param>
        private void DisplayBiographics(Document document)
        {
            string nameAndType = string.Empty;

            // Full Name wins when it has a value. Otherwise the name is built from Surname and
            // then Given Name, so X and Y give "X, Y", and either one alone appears without a
            // comma.
            DocumentField nameAndTypeField = document.Fields["Full Name"];
            if (nameAndTypeField != null && nameAndTypeField.Value != null)
            {
                nameAndType = nameAndTypeField.Value.ToString();
            }
            else
            {
                DocumentField surnameField = document.Fields["Surname"];
                DocumentField givenNameField = document.Fields["Given Name"];

                if (surnameField != null && surnameField.Value != null)
                {
                    nameAndType = surnameField.Value.ToString();
                }

                if (givenNameField != null && givenNameField.Value != null)
                {
                    if (nameAndType.Length > 0)
                    {
                        nameAndType += ", ";
                    }

                    nameAndType += givenNameField.Value.ToString();
                }
            }

            BioName.Text = nameAndType;

            string sex = string.Empty;

            DocumentField sexField = document.Fields["Sex"];
            if (sexField != null && sexField.Value != null)
            {
                // 'f' is checked first because "female" also contains 'm'; checking 'm' first
                // would label it Male. A value with neither letter leaves the box empty.
                string mFstring = sexField.Value.ToString().ToLower();

                if (mFstring.IndexOf('f') >= 0)
                {
                    sex = "Female";
                }
                else if (mFstring.IndexOf('m') >= 0)
                {
                    sex = "Male";
                }
            }

            BioSex.Text = sex;

            // DateTime.MinValue marks "no usable date". A missing field, a null value or a
            // non-DateTime value all leave it in place, and the box is then blanked.
            DateTime birthdate = DateTime.MinValue;

            DocumentField birthdateField = document.Fields["Birth Date"];
            if (birthdateField != null && birthdateField.Value != null && birthdateField.Value is DateTime)
            {
                birthdate = (DateTime)birthdateField.Value;
            }

            if (birthdate != DateTime.MinValue)
            {
                BioBirthDate.Text = birthdate.ToShortDateString();
            }
            else
            {
                BioBirthDate.Text = "";
            }

            if (birthdate != DateTime.MinValue)
            {
                // The age is computed only for a real birth date, by passing it to CalculateAge.
                BioAge.Text = CalculateAge(birthdate).ToString();
            }
            else
            {
                BioAge.Text = "";
            }

            DateTime expdate = DateTime.MinValue;

            DocumentField expdateField = document.Fields["Expiration Date"];
            if (expdateField != null && expdateField.Value != null && expdateField.Value is DateTime)
            {
                expdate = (DateTime)expdateField.Value;
            }

            if (expdate != DateTime.MinValue)
            {
                // The back colour is reset to the control colour before the fore colour marks the
                // date as current or past.
                BioExpirationDate.BackColor = SystemColors.Control;

                // Compared with the current local date and time: green when the expiry is now or
                // later, red otherwise.
                if (expdate >= DateTime.Now)
                {
                    BioExpirationDate.ForeColor = Color.Green;
                }
                else
                {
                    BioExpirationDate.ForeColor = Color.Red;
                }

                BioExpirationDate.Text = expdate.ToShortDateString();
            }
            else
            {
                BioExpirationDate.Text = "";
            }

            DateTime issuedate = DateTime.MinValue;

            DocumentField issuedateField = document.Fields["Issue Date"];
            if (issuedateField != null && issuedateField.Value != null && issuedateField.Value is DateTime)
            {
                issuedate = (DateTime)issuedateField.Value;
            }

            if (issuedate != DateTime.MinValue)
            {
                BioIssueDate.Text = issuedate.ToShortDateString();
            }
            else
            {
                BioIssueDate.Text = "";
            }

            string doNum = "";

            DocumentField numberField = document.Fields["Document Number"];
            if (numberField != null && numberField.Value != null)
            {
                doNum = numberField.Value.ToString();
            }

            BioDocumentNumber.Text = doNum;

            DocumentField photoField = document.Fields["Photo"];

            // The `as` cast gives null for any non-Bitmap value, so the picture box is cleared
            // when there is no photo image.
            PhotoPictureBox.Image = photoField == null ? null : photoField.Value as Bitmap;
        }

        /// <summary>
        /// Display the list of images of this document.
        /// </summary>
        /// <param name="document">Reference to the current document instance.</param>
        private void DisplayImages(Document document)
        {
            // Cleared first so images from the previous document do not remain.
            DocumentImagesList.Items.Clear();

            foreach ( DocumentImage img in document.Images )
            {
                // fill the list tree view
                ListViewItem item = new ListViewItem();
                string valString = string.Empty;

                // Uses the same title rule as the image tabs in LoadSampleFile, so list entries
                // match the tab names.
                item.Text = img.Side != DocumentSide.None ? string.Format("{0} ({1})", img.Lighting, img.Side) : img.Lighting;
                item.Tag = img;

                // Add horizontal resolution
                valString = string.Format("{0}", img.Bitmap.HorizontalResolution);
                // The columns are horizontal and vertical resolution from the bitmap, then width
                // and height in pixels, then the PixelFormat name.
                item.SubItems.Add(valString);

                // Add vertical resolution
                valString = string.Format("{0}", img.Bitmap.VerticalResolution);
                item.SubItems.Add(valString);

                // Add width
                valString = string.Format("{0}", img.Bitmap.Width);
                item.SubItems.Add(valString);

                // Add height
                valString = string.Format("{0}", img.Bitmap.Height);
                item.SubItems.Add(valString);

                // Add pixel format
                valString = string.Format("{0}", img.Bitmap.PixelFormat);
                item.SubItems.Add(valString);

                DocumentImagesList.Items.Add(item);
            }
        }

        /// <summary>
        /// Display the document name on the top menu of this document.
        /// </summary>
        /// <param name="document">Reference to the current document instance.</param>
        private void DisplayDocumentType(Document document)
        {
            string docName = document.DocumentInfo.Name;

            // Only generic types whose name contains "ICAO" get the issuing state filled in. For
            // example, "ICAO Passport" with state name N and code C becomes "N (C) Passport". Both
            // values must be non-empty; otherwise the name is kept as is.
            if (document.DocumentInfo.IsGenericType && docName.IndexOf("ICAO") >= 0)
            {
                DocumentField country = document.Fields["Issuing State Code"];
                DocumentField countryName = document.Fields["Issuing State Name"];

                string countryCode = country == null || country.Value == null ? "" : country.Value.ToString();
                string countryNameValue = countryName == null || countryName.Value == null ? "" : countryName.Value.ToString();

                if (countryNameValue.Length > 0 && countryCode.Length > 0)
                {
                    string icaoIssueCode = string.Format("{0} ({1})", countryNameValue, countryCode);
                    docName = docName.Replace("ICAO", icaoIssueCode);
                }
            }

            DocumentType.Text = docName;


            string issueCode = document.DocumentInfo.Issue;
            // The series label is blank when Issue is null or empty.
            DocumentSeries.Text = !string.IsNullOrEmpty(issueCode) ? string.Format("Series {0}", issueCode) : string.Empty;

            // If the document is unknown then just blank this out…
            if (string.Compare(document.DocumentInfo.Name, "Unknown", true) == 0)
            {
                // Compared case-insensitively against the document's own name, not the substituted
                // docName, so "unknown" in any case counts and a substituted name cannot change
                // the outcome.
                AuthenticationLevel.Text = "None";
                AuthenticationLevel.ForeColor = Color.Red;
            }
            else
            {
                // A known, generic document is rated ICAO in goldenrod; any other known document
                // is rated Issuer in green.
                if (document.DocumentInfo.IsGenericType)
                {
                    AuthenticationLevel.Text = "ICAO";
                    AuthenticationLevel.ForeColor = Color.Goldenrod;
                }
                else
                {
                    AuthenticationLevel.Text = "Issuer";
                    AuthenticationLevel.ForeColor = Color.Green;
                }
            }
        }
        #endregion
    }
}
