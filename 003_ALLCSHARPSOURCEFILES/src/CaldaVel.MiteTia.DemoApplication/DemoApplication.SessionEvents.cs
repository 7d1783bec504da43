/*
 * Reacts to the events of a document-reading session by logging each one to the events text box
 * and updating the form's views. For each document, DocumentNew resets per-document state and the
 * info tree, DocumentImageAdded builds one image tab per image, DocumentClassified relabels and
 * redraws those tabs, field changes fill the biographic labels, and DocumentComplete rebuilds the
 * info tree. The tabs are matched back to images through the image Id kept in each tab's Tag. The
 * handlers share four fields: m_DocumentInReader, m_DocumentError, and the reusable flip and
 * MRZ-correction dialogs. Platform status changes build, clear and enable the per-reader service
 * menus.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CaldaVel.MiteTia.SDK;
using CaldaVel.MiteTia.SDK.Events;
using CaldaVel.MiteTia.SDK.TransactionDocument;
using CaldaVel.Common;
using CaldaVel.Common.Imaging;
using CaldaVel.Common.Windows;

namespace CaldaVel.MiteTia.DemoApplication
{
    public partial class DemoApplication : Form
    {
        #region Events

        private void Session_DocumentAlertAdded(DocumentAlertEventArgs e)
        {
            // Logging this event depends on its checkbox, so the log can be kept short. Nothing
            // else is done for an added alert.
            if (IncludeDocumentAlertAdded.Checked)
            {
                EventsTextBoxAppendText($"DocumentAlertAdded, alert = {e.Alert.Name}{Environment.NewLine}");
            }
        }

        private void Session_DocumentClassified(DocumentEventArgs e)
        {
            EventsTextBoxAppendText($"DocumentClassified, type = {e.Document.DocumentInfo.DocumentType.Name}{Environment.NewLine}");
            
            DisplayDocumentType(e.Document);

            // Tabs are only touched when classification changed the orientation or presentation;
            // otherwise the labels and bitmaps from DocumentImageAdded still hold.
            if (e.Document.DocumentInfo.OrientationChanged || e.Document.DocumentInfo.PresentationChanged)
            {
                foreach (TabPage page in TestImageDisplayTab.TabPages)
                {
                    // The Tag holds the image Id set in DocumentImageAdded. A page without a
                    // string tag yields null, and no image matches it.
                    string documentImageId = page.Tag as string;

                    // SingleOrDefault throws if more than one image has this Id, so image Ids must
                    // be unique within the document.
                    DocumentImage documentImage = e.Document.Images.OfType<DocumentImage>().SingleOrDefault(i => i.Id == documentImageId);

                    if (documentImage != null)
                    {
                        if (e.Document.DocumentInfo.PresentationChanged)
                        {
                            // Front images are labelled by lighting alone, and BACK images get the
                            // side added, e.g. "White (BACK)".
                            page.Text = (documentImage.Side == DocumentSide.BACK) ? string.Format("{0} ({1})", documentImage.Lighting, documentImage.Side) : documentImage.Lighting;
                        }

                        // The image panel is expected as the first control of the page, as
                        // DocumentImageAdded adds it. Reassigning OriginalBitmap shows the
                        // reoriented image.
                        if (e.Document.DocumentInfo.OrientationChanged && (page.Controls.Count > 0))
                        {
                            ImagePanel imagePanel = page.Controls[0] as ImagePanel;

                            if (imagePanel != null)
                            {
                                imagePanel.OriginalBitmap = documentImage.Bitmap;
                            }
                        }

                        // The white-light front image is brought forward whenever it is relabelled
                        // or redrawn, as DocumentImageAdded also does.
                        if ((documentImage.Lighting == "White") && (documentImage.Side == DocumentSide.FRONT))
                        {
                            TestImageDisplayTab.SelectedTab = page;
                        }
                    }
                }
            }
        }

        private void Session_DocumentFirstSideClassified(DocumentEventArgs e)
        {
            EventsTextBoxAppendText($"DocumentFirstSideClassified, type = {e.Document.DocumentInfo.DocumentType.Name}{Environment.NewLine}");
        }

        private void Session_DocumentComplete(DocumentEventArgs e)
        {
            EventsTextBoxAppendText($"DocumentComplete, status = {e.Document.DocumentInfo.CompletionStatus}{Environment.NewLine}");

            UpdateUI(e);

            // The status bar is cleared only when document detection is on and no document is in
            // the reader. m_DocumentInReader is set by the inserted and removed events.
            if (Session.DocumentDetectEnabled && !m_DocumentInReader)
            {
                UpdateStatusBar(string.Empty);
            }
            // The tree is emptied first so it shows only this document, even if the event fires
            // more than once.
            DocumentInfoTree.Nodes.Clear();
            DocumentInfoTree.Nodes.Add($"CompletionStatus = {e.Document.DocumentInfo.CompletionStatus}");
            DocumentInfoTree.Nodes.Add($"DocumentError = {e.Document.DocumentInfo.DocumentError}");
            DocumentInfoTree.Nodes.Add(new TreeNode("DocumentType", new[] {
                    new TreeNode($"Class = {e.Document.DocumentInfo.DocumentType.Class}"),
                    new TreeNode($"ClassCode = {e.Document.DocumentInfo.DocumentType.ClassCode}"),
                    new TreeNode($"ClassName = {e.Document.DocumentInfo.DocumentType.ClassName}"),
                    new TreeNode($"Guid = {e.Document.DocumentInfo.DocumentType.Guid}"),
                    new TreeNode($"Id = {e.Document.DocumentInfo.DocumentType.Id}"),
                    new TreeNode($"IsGenericType = {e.Document.DocumentInfo.DocumentType.IsGenericType}"),
                    new TreeNode($"Issue = {e.Document.DocumentInfo.DocumentType.Issue}"),
                    new TreeNode($"IssuerCode = {e.Document.DocumentInfo.DocumentType.IssuerCode}"),
                    new TreeNode($"IssuerName = {e.Document.DocumentInfo.DocumentType.IssuerName}"),
                    new TreeNode($"KeesingCode = {e.Document.DocumentInfo.DocumentType.KeesingCode}"),
                    new TreeNode($"Name = {e.Document.DocumentInfo.DocumentType.Name}"),
                    new TreeNode($"TypeOfIssue = {e.Document.DocumentInfo.DocumentType.TypeOfIssue}"),
                    new TreeNode($"CountryCode = {e.Document.DocumentInfo.DocumentType.CountryCode}"),
                    new TreeNode($"IssuerType = {e.Document.DocumentInfo.DocumentType.IssuerType}") }));
            // Front and back classification results are listed under one node with "Front_" and
            // "Back_" prefixes, so the two sides can be compared.
            DocumentInfoTree.Nodes.Add(new TreeNode("ClassificationDetails", new[] {
                    new TreeNode($"Front_Class = {e.Document.ClassificationDetails.FrontDocumentType.Class}"),
                    new TreeNode($"Front_ClassCode = {e.Document.ClassificationDetails.FrontDocumentType.ClassCode}"),
                    new TreeNode($"Front_ClassName = {e.Document.ClassificationDetails.FrontDocumentType.ClassName}"),
                    new TreeNode($"Front_Guid = {e.Document.ClassificationDetails.FrontDocumentType.Guid}"),
                    new TreeNode($"Front_Id = {e.Document.ClassificationDetails.FrontDocumentType.Id}"),
                    new TreeNode($"Front_IsGenericType = {e.Document.ClassificationDetails.FrontDocumentType.IsGenericType}"),
                    new TreeNode($"Front_Issue = {e.Document.ClassificationDetails.FrontDocumentType.Issue}"),
                    new TreeNode($"Front_IssuerCode = {e.Document.ClassificationDetails.FrontDocumentType.IssuerCode}"),
                    new TreeNode($"Front_IssuerName = {e.Document.ClassificationDetails.FrontDocumentType.IssuerName}"),
                    new TreeNode($"Front_KeesingCode = {e.Document.ClassificationDetails.FrontDocumentType.KeesingCode}"),
                    new TreeNode($"Front_Name = {e.Document.ClassificationDetails.FrontDocumentType.Name}"),
                    new TreeNode($"Front_TypeOfIssue = {e.Document.ClassificationDetails.FrontDocumentType.TypeOfIssue}"),
                    new TreeNode($"Front_CountryCode = {e.Document.ClassificationDetails.FrontDocumentType.CountryCode}"),
                    new TreeNode($"Front_IssuerType = {e.Document.ClassificationDetails.FrontDocumentType.IssuerType}"),
                    new TreeNode($"Back_Class = {e.Document.ClassificationDetails.BackDocumentType.Class}"),
                    new TreeNode($"Back_ClassCode = {e.Document.ClassificationDetails.BackDocumentType.ClassCode}"),
                    new TreeNode($"Back_ClassName = {e.Document.ClassificationDetails.BackDocumentType.ClassName}"),
                    new TreeNode($"Back_Guid = {e.Document.ClassificationDetails.BackDocumentType.Guid}"),
                    new TreeNode($"Back_Id = {e.Document.ClassificationDetails.BackDocumentType.Id}"),
                    new TreeNode($"Back_IsGenericType = {e.Document.ClassificationDetails.BackDocumentType.IsGenericType}"),
                    new TreeNode($"Back_Issue = {e.Document.ClassificationDetails.BackDocumentType.Issue}"),
                    new TreeNode($"Back_IssuerCode = {e.Document.ClassificationDetails.BackDocumentType.IssuerCode}"),
                    new TreeNode($"Back_IssuerName = {e.Document.ClassificationDetails.BackDocumentType.IssuerName}"),
                    new TreeNode($"Back_KeesingCode = {e.Document.ClassificationDetails.BackDocumentType.KeesingCode}"),
                    new TreeNode($"Back_Name = {e.Document.ClassificationDetails.BackDocumentType.Name}"),
                    new TreeNode($"Back_TypeOfIssue = {e.Document.ClassificationDetails.BackDocumentType.TypeOfIssue}"),
                    new TreeNode($"Back_CountryCode = {e.Document.ClassificationDetails.BackDocumentType.CountryCode}"),
                    new TreeNode($"Back_IssuerType = {e.Document.ClassificationDetails.BackDocumentType.IssuerType}") }));
            DocumentInfoTree.Nodes.Add($"ElapsedTime = {e.Document.DocumentInfo.ElapsedTime}");
            DocumentInfoTree.Nodes.Add($"Id = {e.Document.DocumentInfo.Id}");
            DocumentInfoTree.Nodes.Add($"OrientationChanged = {e.Document.DocumentInfo.OrientationChanged}");
            DocumentInfoTree.Nodes.Add($"OrientationCorrection = {e.Document.DocumentInfo.OrientationCorrection}");
            DocumentInfoTree.Nodes.Add($"OrientationCorrectionBack = {e.Document.DocumentInfo.OrientationCorrectionBack}");
            DocumentInfoTree.Nodes.Add($"PresentationChanged = {e.Document.DocumentInfo.PresentationChanged}");
            DocumentInfoTree.Nodes.Add(new TreeNode("ReaderInfo", new[] {
                    new TreeNode($"Calibrated = {e.Document.DocumentInfo.ReaderInfo.Calibrated}"),
                    new TreeNode($"CalibrationDate = {e.Document.DocumentInfo.ReaderInfo.CalibrationDate}"),
                    new TreeNode($"DeviceClass = {e.Document.DocumentInfo.ReaderInfo.DeviceClass}"),
                    new TreeNode($"DeviceName = {e.Document.DocumentInfo.ReaderInfo.DeviceName}"),
                    new TreeNode($"DeviceVersion = {e.Document.DocumentInfo.ReaderInfo.DeviceVersion}"),
                    new TreeNode($"DocumentDetectEnabled = {e.Document.DocumentInfo.ReaderInfo.DocumentDetectEnabled}"),
                    new TreeNode($"DocumentPresent = {e.Document.DocumentInfo.ReaderInfo.DocumentPresent}"),
                    new TreeNode($"DocumentTriggerMode = {e.Document.DocumentInfo.ReaderInfo.DocumentTriggerMode}"),
                    new TreeNode($"DuplexMode = {e.Document.DocumentInfo.ReaderInfo.DuplexMode}"),
                    new TreeNode($"ReaderStatus = {e.Document.DocumentInfo.ReaderInfo.ReaderStatus}"),
                    new TreeNode($"SerialNumber = {e.Document.DocumentInfo.ReaderInfo.SerialNumber}") }));
            DocumentInfoTree.Nodes.Add($"Result = {e.Document.DocumentInfo.Result}");
            DocumentInfoTree.Nodes.Add($"Size = {e.Document.DocumentInfo.Size}");
            DocumentSource source;
            // When the source string parses, its device name, id and source show as child nodes.
            // Otherwise the raw string is shown as a single node.
            if (DocumentSource.TryParse(e.Document.DocumentInfo.Source, out source))
            {
                DocumentInfoTree.Nodes.Add(new TreeNode("Source", new[] {
                        new TreeNode($"DeviceName = {source.DeviceName}"),
                        new TreeNode($"Id = {source.Id}"),
                        new TreeNode($"Source = {source.Source}") }));
            }
            else
            {
                DocumentInfoTree.Nodes.Add($"Source = {e.Document.DocumentInfo.Source}");
            }
            DocumentInfoTree.Nodes.Add($"StandardSize = {e.Document.DocumentInfo.StandardSize}");
            DocumentInfoTree.Nodes.Add($"Timestamp = {e.Document.DocumentInfo.Timestamp}");

        }

        private void Session_DocumentError(DocumentEventArgs e)
        {
            EventsTextBoxAppendText($"DocumentError, error = {e.Document.DocumentInfo.DocumentError}{Environment.NewLine}");

            UpdateUI(e);

            // Keeps the error for the status bar. DocumentNew resets it to null for the next
            // document.
            m_DocumentError = e.Document.DocumentInfo.DocumentError;

            UpdateStatusBar(null);
        }

        private void Session_DocumentFieldChanged(DocumentFieldEventArgs e)
        {
            // The log line depends on its checkbox, but the field handling below runs either way.
            if (IncludeDocumentFieldChanged.Checked)
            {
                EventsTextBoxAppendText($"DocumentFieldChanged, field = {e.Field.Name}{Environment.NewLine}");
            }

            // Only the names listed here change the display, and any other field name is ignored.
            switch (e.Field.Name)
            {
                case "Full Name":
                    {
                        // A null value becomes an empty string, so the label is cleared and not
                        // left with the previous document's value.
                        string name = (e.Field.Value != null) ? e.Field.Value.ToString() : string.Empty;

                        BioName.Text = name;
                    }
                    break;
                case "Sex":
                    {
                        string genderString = (e.Field.Value != null) ? e.Field.Value.ToString() : string.Empty;
                        string genderLower = genderString.ToLower();

                        // The 'f' test runs first because "female" also contains 'm'. Thus "F" and
                        // "female" give Female, "M" and "male" give Male, and a value like "X" is
                        // shown as it is.
                        if (genderLower.IndexOf('f') >= 0)
                        {
                            BioSex.Text = "Female";
                        }
                        else if (genderLower.IndexOf('m') >= 0)
                        {
                            BioSex.Text = "Male";
                        }
                        else
                        {
                            BioSex.Text = genderString;
                        }
                    }
                    break;
                case "Birth Date":
                    {
                        // A value that is null or not a DateTime becomes DateTime.MinValue, which
                        // the check below treats as "no date".
                        DateTime date = (e.Field.Value != null && e.Field.Value is DateTime) ? (DateTime) e.Field.Value : DateTime.MinValue;

                        if (date != DateTime.MinValue)
                        {
                            BioBirthDate.Text = date.ToShortDateString();
                            // The age is derived from the same parsed date, so both labels are set
                            // or cleared together.
                            BioAge.Text = CalculateAge(date).ToString();
                        }
                        else
                        {
                            BioBirthDate.Text = string.Empty;
                            BioAge.Text = string.Empty;
                        }
                    }
                    break;
                case "Expiration Date":
                    {
                        DateTime date = (e.Field.Value != null && e.Field.Value is DateTime) ? (DateTime) e.Field.Value : DateTime.MinValue;

                        if (date != DateTime.MinValue)
                        {
                            // Only a valid date resets the background. The else branch clears just
                            // the text and keeps the colours.
                            BioExpirationDate.BackColor = SystemColors.Control;

                            // The comparison uses the current time of day. A date with a midnight
                            // time equal to today is already earlier than Now, so an expiry of
                            // today shows red.
                            if (date >= DateTime.Now)
                            {
                                BioExpirationDate.ForeColor = Color.Green;
                            }
                            else
                            {
                                BioExpirationDate.ForeColor = Color.Red;
                            }

                            BioExpirationDate.Text = date.ToShortDateString();
                        }
                        else
                        {
                            BioExpirationDate.Text = string.Empty;
                        }
                    }
                    break;
                case "Issue Date":
                    {
                        DateTime date = (e.Field.Value != null && e.Field.Value is DateTime) ? (DateTime) e.Field.Value : DateTime.MinValue;

                        if (date != DateTime.MinValue)
                        {
                            BioIssueDate.Text = date.ToShortDateString();
                        }
                        else
                        {
                            BioIssueDate.Text = string.Empty;
                        }
                    }
                    break;
                case "Document Number":
                    {
                        string docNumber = (e.Field.Value != null) ? e.Field.Value.ToString() : string.Empty;

                        BioDocumentNumber.Text = docNumber;
                    }
                    break;
                case "Photo":
                    {
                        // The photo region is only shown while the biographic tab is selected.
                        // FirstOrDefault passes null to SetRegionDisplay when the field has no
                        // region reference.
                        if (tabControl1.SelectedTab == BiographicTab)
                        {
                            DocumentRegion photoRegion = e.Field.GetReferences(typeof(DocumentRegion)).OfType<DocumentRegion>().FirstOrDefault();

                            SetRegionDisplay(photoRegion);
                        }
                    }
                    break;
            }
        }

        private void Session_DocumentFinalize(DocumentEventArgs e)
        {
            EventsTextBoxAppendText($"DocumentFinalize{Environment.NewLine}");
        }

        private void Session_DocumentFlip(MiteTiaSessionEventArgs e)
        {
            EventsTextBoxAppendText($"DocumentFlip{Environment.NewLine}");

            UpdateStatusBar(Resources["DemoApplication.DocumentFlip.Message"]);

            // The flip dialog is created once and then reused. The handlers are attached only on
            // creation, so repeated flips don't subscribe them twice.
            if (m_DocumentFlipForm == null)
            {
                m_DocumentFlipForm = new DocumentFlipForm(Resources);

                m_DocumentFlipForm.DocumentFlipContinue += DocumentFlipForm_DocumentFlipContinue;
                m_DocumentFlipForm.DocumentFlipCanceled += DocumentFlipForm_DocumentFlipCanceled;
            }

            // ShowDialog blocks this handler until the dialog is closed or hidden.
            // ReaderDocumentInserted hides it for lever-triggered readers.
            m_DocumentFlipForm.ShowDialog(this);
        }

        private void Session_DocumentImageAdded(DocumentImageEventArgs e)
        {
            EventsTextBoxAppendText($"DocumentImageAdded, side = {e.Image.Side}, lighting = {e.Image.Lighting}{Environment.NewLine}");

            DocumentImage image = e.Image;

            // Front images are labelled by lighting alone, and any other side gets the side added,
            // e.g. "UV (BACK)".
            TabPage page = new TabPage((image.Side != DocumentSide.FRONT) ? $"{image.Lighting} ({image.Side})" : image.Lighting);
            // The image Id in the Tag lets DocumentClassified find this page again when the
            // document is reoriented.
            page.Tag = image.Id;

            ImagePanel imagePanel = new ImagePanel();
            imagePanel.SizeMode = ImagePanelSizeMode.ZoomToFit;
            imagePanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            // The panel is the first control on the page, and DocumentClassified reads it back as
            // page.Controls[0].
            page.Controls.Add(imagePanel);

            TestImageDisplayTab.TabPages.Add(page);

            imagePanel.Click += Image_Click;
            imagePanel.Location = Point.Empty;
            // The size is set after the page joins the tab control, so the panel takes the page's
            // size there. The anchors then keep it filling the page.
            imagePanel.Size = page.Size;
            imagePanel.OriginalBitmap = image.Bitmap;
            
            // The white-light front image is selected as it arrives, so it is the tab shown for
            // each document.
            if ((image.Lighting == "White") && (image.Side == DocumentSide.FRONT))
            {
                TestImageDisplayTab.SelectedTab = page;
            }
        }

        private void Session_DocumentNew(DocumentEventArgs e)
        {
            EventsTextBoxAppendText($"DocumentNew{Environment.NewLine}");


            // Any correction dialog left from the previous document is disposed, so it can't act
            // on the new one.
            if (m_CorrectMRZForm != null)
            {
                m_CorrectMRZForm.Dispose();
                m_CorrectMRZForm = null;
            }

            // Clears the previous document's error, which DocumentError sets.
            m_DocumentError = null;

            timerPanel.ResetTimer();

            UpdateStatusBar(Resources["DemoApplication.StatusBar.Message.CapturingDocument"]);

            // The reader named by the new document's device name is passed to SetTriggerReader.
            SetTriggerReader(e.Document.DocumentInfo.ReaderInfo.DeviceName);

            DocumentInfoTree.Nodes.Clear();
        }

        private void Session_DocumentRegionAdded(DocumentRegionEventArgs e)
        {
            // Logging this event depends on its checkbox, since regions can be added often.
            if (IncludeDocumentRegionAdded.Checked)
            {
                EventsTextBoxAppendText($"DocumentRegionAdded, region = {e.Region.Name}{Environment.NewLine}");
            }
        }

        private void Session_PlatformError(PlatformErrorEventArgs e)
        {
            // ErrorInfo may be null. The null-conditional operator then logs an empty error text,
            // and the status bar falls back to the resource message below.
            EventsTextBoxAppendText($"PlatformError, error = {e.ErrorInfo?.Message}{Environment.NewLine}");
            
            Exception exception = e.ErrorInfo;

            if (exception != null)
            {
                UpdateStatusBar(exception.Message);
            }
            else
            {
                UpdateStatusBar(Resources["DemoApplication.StatusBar.Message.PlatformError"]);
            }
        }

        private void Session_PlatformStatusChanged(PlatformStatusEventArgs e)
        {
            EventsTextBoxAppendText($"PlatformStatusChanged, status = {e.NewPlatformStatus}{Environment.NewLine}");
            
            // The blank line sets off each return to detect standby in the log, separating one
            // document's events from the next.
            if (e.NewPlatformStatus == PlatformState.DETECT_STANDBY)
            {
                EventsTextBox.AppendText(Environment.NewLine);
            }

            UpdateStatusBar(null);

            if (e.NewPlatformStatus == PlatformState.DETECT_STANDBY)
            {
                // The menus are filled only when empty, so repeated entries into DETECT_STANDBY
                // don't add the readers twice. All three menus are filled together here and
                // cleared together on STANDBY, so checking one is enough.
                if (MenuServiceTriggerNow.MenuItems.Count == 0)
                {
                    // Readers are sorted by device name so the menu order is stable. The first one
                    // gets the Ctrl+T shortcut.
                    foreach (ReaderInfo readerInfo in Session.GetActiveReaders().OfType<ReaderInfo>().OrderBy(it => it.DeviceName).ToList())
                    {
                        var menuItem = MenuServiceTriggerNow.MenuItems.Add(readerInfo.DeviceName, TriggerNewDocumentOnDevice_Click);
                        // Each item's Name holds the device name of its reader.
                        menuItem.Name = readerInfo.DeviceName;
                        // Triggering and scanning are enabled only for readers in the READY state
                        // when the menu is built. The reset item is left enabled for every reader.
                        menuItem.Enabled = readerInfo.ReaderStatus == ReaderStatus.READY;
                        menuItem.Shortcut = ((menuItem.Index == 0) ? Shortcut.CtrlT : Shortcut.None);

                        var deviceMenuItem = MenuServiceResetDevice.MenuItems.Add(readerInfo.DeviceName, MenuServiceResetDevice_Click);
                        deviceMenuItem.Name = readerInfo.DeviceName;

                        var scanUnknownMenuItem = MenuServiceScanUnknown.MenuItems.Add(readerInfo.DeviceName, ScanUnknownDocumentOnDevice_Click);
                        scanUnknownMenuItem.Name = readerInfo.DeviceName;
                        scanUnknownMenuItem.Enabled = readerInfo.ReaderStatus == ReaderStatus.READY;
                    }
                }
            }
            else if (e.NewPlatformStatus == PlatformState.STANDBY)
            {
                // Leaving to STANDBY drops the reader lists, so the next DETECT_STANDBY rebuilds
                // them from the then-active readers.
                MenuServiceResetDevice.MenuItems.Clear();
                MenuServiceTriggerNow.MenuItems.Clear();
                MenuServiceScanUnknown.MenuItems.Clear();
            }
            // Every other state keeps the items but disables the service menus. The toolbar button
            // mirrors the active-readers menu item.
            this.MenuServiceGetActiveReaders.Enabled = e.NewPlatformStatus == PlatformState.DETECT_STANDBY;
            this.MenuServiceResetDevice.Enabled = e.NewPlatformStatus == PlatformState.DETECT_STANDBY;
            this.MenuServiceTriggerNow.Enabled = e.NewPlatformStatus == PlatformState.DETECT_STANDBY;
            this.MenuServiceScanUnknown.Enabled = e.NewPlatformStatus == PlatformState.DETECT_STANDBY;
            this.ToolStripGetActiveReaders.Enabled = this.MenuServiceGetActiveReaders.Enabled;

        }

        private void Session_ReaderDocumentInserted(MiteTiaSessionEventArgs e)
        {
            EventsTextBoxAppendText($"ReaderDocumentInserted{Environment.NewLine}");

            // The flip dialog is hidden only for lever-triggered readers. Hiding it ends the
            // ShowDialog call made in DocumentFlip.
            if (m_DocumentFlipForm != null && (Session.DocumentTriggerMode == DocumentTriggerType.LEVER))
            {
                m_DocumentFlipForm.Hide();
            }

            // DocumentComplete reads this flag to decide whether to clear the status bar.
            // ReaderDocumentRemoved resets it.
            m_DocumentInReader = true;

            UpdateStatusBar(Resources["DemoApplication.StatusBar.Message.DocumentInserted"]);
        }

        private void Session_ReaderDocumentMayBeRemoved(MiteTiaSessionEventArgs e)
        {
            EventsTextBoxAppendText($"ReaderDocumentMayBeRemoved{Environment.NewLine}");

            UpdateStatusBar(Resources["DemoApplication.StatusBar.Message.DocumentRemoved"]);

        }

        private void Session_ReaderDocumentRemoved(MiteTiaSessionEventArgs e)
        {
            EventsTextBoxAppendText($"ReaderDocumentRemoved{Environment.NewLine}");

            m_DocumentInReader = false;

            UpdateStatusBar(string.Empty);
        }

        private void Session_ReaderKeyRequest(ReaderKeyRequestEventArgs e)
        {
            EventsTextBoxAppendText($"ReaderKeyRequest{Environment.NewLine}");

            string value = e.UncorrectedKey;
            // The key is split at half its length into two machine readable zone lines. A
            // 10-character key gives 5 and 5, and a 9-character key gives 4 and 5, since integer
            // division rounds down.
            string machineReadableZone1 = value.Substring(0, value.Length / 2);
            string machineReadableZone2 = value.Substring(value.Length / 2);

            // Only one correction dialog exists at a time. The earlier one is disposed before its
            // replacement is shown.
            if (m_CorrectMRZForm != null)
            {
                m_CorrectMRZForm.Dispose();
                m_CorrectMRZForm = null;
            }

            m_CorrectMRZForm = new CorrectMRZForm(Session, machineReadableZone1, machineReadableZone2);
            // Show is modeless, so this handler returns at once and the session events keep
            // arriving while the dialog is open.
            m_CorrectMRZForm.Show(this);
        }

        #endregion
    }
}
