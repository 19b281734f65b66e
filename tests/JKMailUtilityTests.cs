/*
 * Tests JKMailUtility against a temporary project folder whose data/Mail.json each test writes or
 * creates, and tests how JKEditorMessage.CurrentMessage carries edits into stored messages and
 * tracks whether they differ. xUnit builds a new instance for each test, so each test gets its own
 * folder, which Dispose deletes with everything in it.
 */
using System;
using System.IO;
using TallaZa.JKMailEditor.Library;
using Xunit;

namespace TallaZa.JKMailEditor.Tests
{
    // One class, so the tests that share JKEditorMessage.CurrentMessage never run at once.
    public class JKMailUtilityTests : IDisposable
    {
        /// <summary>
        /// The second message leaves most keys out, so those keep JKMessage's defaults; its
        /// FlagSwitchValue "12" is later checked to survive an edit.
        /// </summary>
        private const string TwoMessages = """
            [{"Subject": "Welcome", "Sender": "Mayor", "Message": "Hi<br>there", "AttachmentType": 4, "AttachmentValue": "100"},
             {"Subject": "Second", "FlagType": 1, "FlagSwitchValue": "12"}]
            """;

        private readonly string root = Directory.CreateTempSubdirectory().FullName;

        public void Dispose() => Directory.Delete(root, true);

        private string MailFile => Path.Combine(root, "data", "Mail.json");

        /// <summary>
        /// Asserts the load succeeds, so a broken file must be written only after a good load.
        /// </summary>
        private JKMailUtility LoadProject(string json)
        {
            Directory.CreateDirectory(Path.Combine(root, "data"));
            File.WriteAllText(MailFile, json);
            var util = new JKMailUtility();
            Assert.True(util.SetUpPath(root));
            return util;
        }

        [Fact]
        public void SetUpPathLoadsTheProjectsMessages()
        {
            var util = LoadProject(TwoMessages);

            Assert.Equal(Path.Combine(root, "data"), util.DataFilePath);
            Assert.Equal(new[] { "Welcome", "Second" }, new[] { util.MessageCollection[0].Subject, util.MessageCollection[1].Subject });
            Assert.Equal(4, util.MessageCollection[0].AttachmentType);
            Assert.Equal("12", util.MessageCollection[1].FlagSwitchValue);
            // Loading adds messages, which raises Modified, but TryLoadFile clears it afterwards.
            Assert.False(util.WasCollectionModified);
        }

        [Fact]
        public void AnEditSavedToTheFileIsReadBack()
        {
            var util = LoadProject(TwoMessages);
            var editor = JKEditorMessage.CurrentMessage;
            editor.LoadFromMessage(util.MessageCollection[1]);
            editor.Subject = "Edited";
            editor.TriggerType = 2;
            editor.TriggerID = "7";
            // SaveToMessage changes the stored message in place, which the collection cannot see,
            // so the next line is what raises Modified.
            editor.SaveToMessage(util.MessageCollection[1]);
            util.MessageCollection.AlertCollectionOfExternalChange();
            Assert.True(util.WasCollectionModified);

            util.SaveToJSON();

            Assert.False(util.WasCollectionModified);
            var reloaded = new JKMailUtility();
            Assert.True(reloaded.SetUpPath(root));
            var message = reloaded.MessageCollection[1];
            // FlagSwitchValue was never edited but still reads "12", because the load copied it
            // into the edit copy and the save copied it back.
            Assert.Equal(("Edited", 2, "7", "12"), (message.Subject, message.TriggerType, message.TriggerID, message.FlagSwitchValue));
        }

        [Fact]
        public void AFolderWithoutMailJsonIsInitializedWithOneMessage()
        {
            var util = new JKMailUtility();
            // With no Mail.json the load fails, yet DataFilePath is already set for
            // InitializeCollection.
            Assert.False(util.SetUpPath(root));
            Assert.Equal(Path.Combine(root, "data"), util.DataFilePath);

            // Creates the data folder, adds one message and saves, so Modified ends false.
            util.InitializeCollection();

            Assert.False(util.WasCollectionModified);
            var reloaded = new JKMailUtility();
            Assert.True(reloaded.SetUpPath(root));
            Assert.Equal("New Message", Assert.Single(reloaded.MessageCollection).Subject);
        }

        /// <summary>
        /// Truncated JSON throws JsonException, and an empty file deserializes to null; both make
        /// TryLoadFile return false without clearing.
        /// </summary>
        [Theory]
        [InlineData("[{\"Subject\": ")]
        [InlineData("")]
        public void ABrokenFileKeepsTheCollection(string broken)
        {
            var util = LoadProject(TwoMessages);
            File.WriteAllText(MailFile, broken);

            Assert.False(util.TryLoadFile());
            Assert.Equal(2, util.MessageCollection.Count);
        }

        [Fact]
        public void AddAndRemoveMarkTheCollectionModified()
        {
            var util = LoadProject(TwoMessages);

            util.AddNewJKMessage();
            Assert.Equal("New Message", util.MessageCollection[2].Subject);
            Assert.True(util.WasCollectionModified);

            // Reloading drops the added message, so valid indexes are 0 and 1 and index 2 is out
            // of range.
            Assert.True(util.TryLoadFile());
            Assert.False(util.WasCollectionModified);
            Assert.False(util.RemoveJKMessage(-1));
            Assert.False(util.RemoveJKMessage(2));
            // Out-of-range removals never touch the collection, so Modified stays false.
            Assert.False(util.WasCollectionModified);
            Assert.True(util.RemoveJKMessage(0));
            Assert.Equal("Second", Assert.Single(util.MessageCollection).Subject);
            Assert.True(util.WasCollectionModified);
        }

        [Fact]
        public void TheEditCopyIsModifiedUntilChangedBackLoadedOrSaved()
        {
            var stored = new JKMessage { Subject = "Welcome", ImageIndex = 1 };
            var editor = JKEditorMessage.CurrentMessage;
            // As the window's handlers do while the widgets take the loaded values.
            editor.PropertyChanged += MarkWhileLoading;
            editor.LoadFromMessage(stored);
            editor.PropertyChanged -= MarkWhileLoading;
            Assert.False(editor.Modified);

            editor.Subject = "Changed";
            editor.WasMessageModified(stored);
            // Modified is recomputed by comparison, so changing Subject back to "Welcome" makes it
            // false again.
            Assert.True(editor.Modified);
            editor.Subject = "Welcome";
            editor.WasMessageModified(stored);
            Assert.False(editor.Modified);

            editor.FlagModified();
            editor.WasMessageModified(stored);
            Assert.True(editor.Modified);
            // A null message returns early, keeping the flag mark and Modified.
            editor.LoadFromMessage(null);
            Assert.True(editor.Modified);
            // Saving copies the values and clears the marks, so the comparison then finds no
            // difference.
            editor.SaveToMessage(stored);
            editor.WasMessageModified(stored);
            Assert.False(editor.Modified);

            editor.TriggerModified();
            // A null message always gives false, even with the trigger mark set.
            editor.WasMessageModified(null);
            Assert.False(editor.Modified);
            // Loading clears the trigger mark set above.
            editor.LoadFromMessage(stored);
            editor.WasMessageModified(stored);
            Assert.False(editor.Modified);

            void MarkWhileLoading(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Skips Modified's own notifications, which WasMessageModified raises when it
                // changes Modified.
                if (e.PropertyName == nameof(JKEditorMessage.Modified))
                    return;
                editor.AttachmentModified();
                editor.WasMessageModified(stored);
            }
        }
    }
}
