/*
 * Edits a list of mail messages through one shared working copy. The mail list is bound to the
 * utility's message collection, and the editor widgets are bound to the static
 * JKEditorMessage.CurrentMessage. Selecting a list item loads it into that copy, and edits are
 * written back into a list item only by an explicit save. The collection reaches disk only through
 * SaveToJSON. The inhibit and forceChange flags steer MailList_SelectionChanged when the code
 * itself changes the selection. The constructor binds the widgets, then resolves the project path,
 * and only then attaches the change handlers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using TallaZa.JKMailEditor.Library;
using MessageBox = System.Windows.MessageBox;


namespace TallaZa.JKMailEditor.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Owns the message collection and the data file path; it is created once in the
        /// constructor and used by every file and collection action.
        /// </summary>
        private readonly JKMailUtility util;
        /// <summary>
        /// Set true around selection changes made by deleting and reloading, so the selection
        /// handler loads the new item without offering to save the working copy.
        /// </summary>
        bool inhibit = false;
        /// <summary>
        /// Set only while the selection is put back to the previous item after a cancelled save
        /// prompt, so the handler returns at once instead of prompting again.
        /// </summary>
        bool forceChange = false;

        public MainWindow()
        {
            InitializeComponent();
            Closing += MainWindow_Closing;
            // The utility must exist before the bindings below, because MailList binds to its
            // MessageCollection.
            util = new JKMailUtility();

            //requirement for this should only set widgets after initialization
            MailList.DataContext = util.MessageCollection;
            // Every editor widget binds to the same static CurrentMessage instance, so typing
            // changes that working copy and never a list item directly.
            SaveButton.DataContext = JKEditorMessage.CurrentMessage;
            RevertButton.DataContext = JKEditorMessage.CurrentMessage;
            SubjectBox.DataContext = JKEditorMessage.CurrentMessage;
            SenderBox.DataContext = JKEditorMessage.CurrentMessage;
            MessageText.DataContext = JKEditorMessage.CurrentMessage;
            AttachmentBox.DataContext = JKEditorMessage.CurrentMessage;
            AttachmentText.DataContext = JKEditorMessage.CurrentMessage;
            TriggerBox.DataContext = JKEditorMessage.CurrentMessage;
            ScriptBox.DataContext = JKEditorMessage.CurrentMessage;
            TriggerID.DataContext = JKEditorMessage.CurrentMessage;
            OperatorBox.DataContext = JKEditorMessage.CurrentMessage;
            TriggerValue.DataContext = JKEditorMessage.CurrentMessage;
            FlagBox.DataContext = JKEditorMessage.CurrentMessage;
            FlagSwitchValue.DataContext = JKEditorMessage.CurrentMessage;
            FlagScriptBox.DataContext = JKEditorMessage.CurrentMessage;
            FlagVariableID.DataContext = JKEditorMessage.CurrentMessage;
            FlagOperator.DataContext = JKEditorMessage.CurrentMessage;
            FlagVariableValue.DataContext = JKEditorMessage.CurrentMessage;
            ImgNameBox.DataContext = JKEditorMessage.CurrentMessage;
            ImgIndexBox.DataContext = JKEditorMessage.CurrentMessage;

            //Attempt to set a path automatically
            if (util.SetUpPath(AppDomain.CurrentDomain.BaseDirectory) == false)
            {
                //If failed, throw initialization prompt
                if (!InitializationPrompt())
                    System.Windows.Application.Current.Shutdown();
            }

            //These events should only fire after the path has been set up
            SubjectBox.TextChanged += OnFieldUpdate;
            SenderBox.TextChanged += OnFieldUpdate;
            MessageText.TextChanged += OnFieldUpdate;
            // Attachment, trigger and flag widgets each get their own handler, which marks that
            // section of the working copy before the shared modified check; image fields use the
            // plain handler.
            AttachmentText.TextChanged += OnAttachmentUpdate;
            AttachmentBox.SelectionChanged += OnAttachmentUpdate;
            TriggerBox.SelectionChanged += OnTriggerUpdate;
            ScriptBox.TextChanged += OnTriggerUpdate;
            TriggerID.TextChanged += OnTriggerUpdate;
            OperatorBox.SelectionChanged += OnTriggerUpdate;
            TriggerValue.TextChanged += OnTriggerUpdate;
            FlagBox.SelectionChanged += OnFlagUpdate;
            FlagSwitchValue.TextChanged += OnFlagUpdate;
            FlagScriptBox.TextChanged += OnFlagUpdate;
            FlagVariableID.TextChanged += OnFlagUpdate;
            FlagOperator.SelectionChanged += OnFlagUpdate;
            FlagVariableValue.TextChanged += OnFlagUpdate;
            ImgNameBox.TextChanged += OnFieldUpdate;
            ImgIndexBox.SelectionChanged += OnFieldUpdate;
        }

        //Field update handlers
        #region - Field Update Handlers -

        //Event handler for whenever text is changed in the REGULAR fields (see above)
        private void OnFieldUpdate(object sender, RoutedEventArgs e)
        {
            // Hands the selected list item to the working copy so it can be compared against the
            // current field values.
            CheckIfMailWasModified();
        }

        //Event handler for whenever text is changed in the ATTACHMENT fields (see above)
        private void OnAttachmentUpdate(object sender, RoutedEventArgs e)
        {
            // Runs before the comparison, so the check sees whatever AttachmentModified changes;
            // trigger and flag handlers keep the same order.
            JKEditorMessage.CurrentMessage.AttachmentModified();
            CheckIfMailWasModified();
        } 

        //Event handler for whenever text is changed in the TRIGGER fields (see above)
        private void OnTriggerUpdate(object sender, RoutedEventArgs e)
        {
            JKEditorMessage.CurrentMessage.TriggerModified();
            CheckIfMailWasModified();
        }

        //Event handler for whenever text is changed in the FLAG fields (see above)
        private void OnFlagUpdate(object sender, RoutedEventArgs e)
        {
            JKEditorMessage.CurrentMessage.FlagModified();
            CheckIfMailWasModified();
        }
        #endregion
        //Button and menu clicks
        #region - Button and Menu Clicks -

        //About button
        private void About_Click(object sender, RoutedEventArgs e)
        {
            new AboutBox().ShowDialog();
        }

        //Add button
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            util.AddNewJKMessage();
        }

        //Delete button
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The index is read before removal, because removing the selected item changes the
            // selection.
            var index = MailList.SelectedIndex;
            // At least one message must remain, so deleting the last one is refused.
            if(MailList.Items.Count > 1)
            {
                // Removing the selected item fires a selection change; inhibit stops that change
                // from offering to save the deleted message's edits.
                inhibit = true;
                var result = MessageBox.Show("Are you sure you want to remove this message?", "Remove Message", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK && util.RemoveJKMessage(index))
                {
                    // Selects the item before the removed one. For example, deleting index 3
                    // selects 2, and deleting index 0 selects the new first item at 0.
                    MailList.SelectedIndex = Math.Max(index - 1, 0);
                }
                inhibit = false;
            }
            else
            {
                MessageBox.Show("Mail List cannot be empty.", "Cannot Delete Mail");
            }      
        }

        //Revert changes and reload from the file
        private void RevertButton_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("This will revert all changes to this message!", "Revert Changes", System.Windows.MessageBoxButton.OKCancel);
            if(result == MessageBoxResult.OK)
            {
                // Overwrites the working copy with the selected list item, discarding unsaved
                // edits; the list is refreshed to redraw its entries.
                JKEditorMessage.CurrentMessage.LoadFromMessage(MailList.SelectedItem as JKMessage);
                MailList.Items.Refresh();
            }
        }

        //Save button
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Copies the working copy into the selected list item only; nothing is written to disk
            // until the menu Save or the closing prompt.
            SaveMessageToCollection(MailList.SelectedItem as JKMessage);
            MailList.Items.Refresh();
        }


        //Menu item clicks
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item's Name picks the action; a source that is not a MenuItem gives null
            // and matches no case.
            var menu = e.OriginalSource as System.Windows.Controls.MenuItem;
            switch (menu?.Name)
            {
                case "Set":
                    // Yes commits the current message and writes the file before switching
                    // folders; No switches without saving; Cancel leaves everything as it was.
                    MessageBoxResult result = MessageBox.Show("Do you wish to save any changes before changing project directory?", "Save Any Changes", MessageBoxButton.YesNoCancel);
                    if(result == MessageBoxResult.Yes)
                    {
                        SaveMessageToCollection(MailList.SelectedItem as JKMessage);
                        util.SaveToJSON();
                        if (PromptFileBrowser())
                        {
                            // After a successful switch, the first message is selected and loaded
                            // explicitly into the editor.
                            MailList.SelectedIndex = 0;
                            JKEditorMessage.CurrentMessage.LoadFromMessage(MailList.SelectedItem as JKMessage);
                        }
                    }
                    else if(result == MessageBoxResult.No)
                    {
                        if (PromptFileBrowser())
                        {
                            MailList.SelectedIndex = 0;
                            JKEditorMessage.CurrentMessage.LoadFromMessage(MailList.SelectedItem as JKMessage);
                        }
                    }
                    break;
                case "Save":
                    // The working copy is committed first so the JSON includes the message being
                    // edited.
                    SaveMessageToCollection(MailList.SelectedItem as JKMessage);
                    util.SaveToJSON();
                    break;
                case "Reload":
                    var reloadResult = MessageBox.Show("This will wipe out any changes and return to the version from the file! Proceed?", "Reload File", MessageBoxButton.YesNo);
                    if (reloadResult == MessageBoxResult.Yes)
                    {
                        // Reloading replaces the list contents; inhibit keeps the resulting
                        // selection changes from offering to save the edits being thrown away.
                        inhibit = true;
                        if (util.TryLoadFile())
                        {
                            MailList.SelectedIndex = 0;
                            JKEditorMessage.CurrentMessage.LoadFromMessage(MailList.SelectedItem as JKMessage);

                        }
                        else
                        {
                            MessageBox.Show("Error Reloading File!", "Reloading Error");
                        }
                        inhibit = false;
                    }
                    break;
                case "Exit":
                    System.Windows.Application.Current.Shutdown();
                    break;
                case "LineBreak":
                    // Assigning MessageText.Text raises TextChanged, so the inserted marker goes
                    // through the normal modified check.
                    InsertTextInMessage("<br>");
                    break;
                case "PageBreak":
                    InsertTextInMessage("<pg>");
                    break;
            }
        }

        //Method for when the window is closed (will prompt to save changes if any)
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // Asks only when the collection or the working copy has changes. Yes saves both, No
            // closes without saving, and Cancel stops the close and brings the window back to the
            // front.
            if (util.WasCollectionModified || JKEditorMessage.CurrentMessage.Modified)
            {
                var result = MessageBox.Show("Mail messages in the collection were modified. Would you like to save these changes?", "Close Application?", System.Windows.MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.Yes)
                {
                    SaveMessageToCollection(MailList.SelectedItem as JKMessage);
                    util.SaveToJSON();
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                    Activate();
                }
            }
        }

        //Method for the changing of an item in the mail list
        private void MailList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns early while the selection is being restored, and when the list is empty,
            // since there is no item to load.
            if (forceChange || !MailList.HasItems)
                return;
            var curr = MailList.SelectedItem as JKMessage;

            //if an item was deselected
            if (e.RemovedItems.Count > 0)
            {
                // Only the first removed item is used; it is the message the working copy was
                // loaded from.
                var old = e.RemovedItems[0] as JKMessage;
                if (JKEditorMessage.CurrentMessage.Modified && !inhibit)
                {
                    // Yes and No both give true, so the newly selected item is loaded. Cancel
                    // gives false, so the old item is reselected with forceChange set and the
                    // unsaved edits stay in the editor.
                    if (SavePrompt(old))
                    {
                        JKEditorMessage.CurrentMessage.LoadFromMessage(curr);
                    }
                    else
                    {
                        forceChange = true;
                        MailList.SelectedIndex = MailList.Items.IndexOf(old);
                        forceChange = false;
                    }
                }
                else
                {
                    JKEditorMessage.CurrentMessage.LoadFromMessage(curr);
                }
            }
            else
            {
                // With no removed item, such as the first selection, there are no edits to
                // protect, so the item loads directly.
                JKEditorMessage.CurrentMessage.LoadFromMessage(curr);
            }
        }

        #endregion

        //Other methods
        #region - Other Methods -

        //Prompt to set up project directory - if the user opens a folder that doesn't contain a Mail.json file, they will be prompted if they wish to initialize the folder as a MailCollection directory
        private bool InitializationPrompt()
        {
            // Yes initialises a new collection at the current path, No opens the folder browser,
            // and Cancel or closing the box returns false, which makes the constructor shut the
            // application down.
            MessageBoxResult result = MessageBox.Show("Could not detect data/Mail.json! Initialize this directory - " + util.DataFilePath + "?",
                "Set Directory Path", MessageBoxButton.YesNoCancel);
            if (result == MessageBoxResult.Yes)
            {
                util.InitializeCollection();
                return true;
            }
            if(result == MessageBoxResult.No)
            {
                // The two prompts can call each other: a chosen folder that fails to load brings
                // this prompt back. They keep alternating until a folder loads or is initialised,
                // or the user cancels.
                return PromptFileBrowser();
            }
                return false;
        }

        //Prompt to set up project directory
        private bool PromptFileBrowser()
        {
            //attempt to set the directory
            FolderBrowserDialog setFile = new FolderBrowserDialog
            {
                ShowNewFolderButton = false,
                Description = "Select Project Root"
            };

            // A cancelled dialog falls through to return false and leaves the root unchanged.
            DialogResult result = setFile.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The root is set before loading. If loading fails, the initialization prompt
                // offers to set up this new root, and cancelling it puts the old root back.
                var oldRoot = System.IO.Path.GetDirectoryName(util.DataFilePath);
                util.SetRootDirectory(setFile.SelectedPath);
                if (util.TryLoadFile())
                {
                    MessageBox.Show("Root Directory Set To " + util.DataFilePath, "Set Root Directory");
                    return true;
                }
                    
                else if (InitializationPrompt())
                    return true;
                // Reached only when the new folder neither loaded nor was initialised.
                util.SetRootDirectory(oldRoot);
            }
            return false;
        }

        //method to check if the selected mail was modified
        private void CheckIfMailWasModified()
        {
            JKEditorMessage.CurrentMessage.WasMessageModified(MailList.SelectedItem as JKMessage);
        }

        //Prompt to save if a mail was modified on selection change
        public bool SavePrompt(JKMessage message)
        {
            // Yes commits the edits into the given message, No discards them, and Cancel or
            // closing the box returns false, so the caller keeps the old selection.
            var result = MessageBox.Show("Save changes to message?", "Save Message", System.Windows.MessageBoxButton.YesNoCancel);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    SaveMessageToCollection(message);
                    return true;
                case MessageBoxResult.No:
                    return true;
            }

            return false;
        }

        //Method for updating something in the collection (alert it of an update)
        private void SaveMessageToCollection(JKMessage message)
        {
            // Callers pass the item the working copy came from: the selected item, or during a
            // selection change the deselected one. Any other item would be overwritten with this
            // message's fields.
            JKEditorMessage.CurrentMessage.SaveToMessage(message);
            util.MessageCollection.AlertCollectionOfExternalChange();
        }

        //Method used by the line/page break buttons to insert text in a specific spot in the current message
        private void InsertTextInMessage(string text)
        {
            // CaretIndex lies between 0 and the text length, so Insert stays in range. For
            // example, "Hello" with the caret at 5 becomes "Hello<br>".
            MessageText.Text = MessageText.Text.Insert(MessageText.CaretIndex, text);
        }
        #endregion
    }
}
