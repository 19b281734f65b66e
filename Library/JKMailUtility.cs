using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace TallaZa.JKMailEditor.Library
{
    /// <summary>
    /// Loads and saves the project's data/Mail.json and edits its message collection.
    /// </summary>
    public class JKMailUtility
    {
        /// <summary>
        /// One collection for the program's life; loads refill it.
        /// </summary>
        public JKMessageCollection MessageCollection { get; } = new JKMessageCollection();

        /// <summary>
        /// The project's data folder, which holds Mail.json.
        /// </summary>
        public string DataFilePath { get; private set; }

        public bool WasCollectionModified => MessageCollection.Modified;

        private string MailFile => Path.Combine(DataFilePath, "Mail.json");

        //Takes folder as the project root and loads its Mail.json
        public bool SetUpPath(string folder)
        {
            SetRootDirectory(folder);
            return TryLoadFile();
        }

        public void SetRootDirectory(string folder)
        {
            DataFilePath = Path.Combine(folder, "data");
        }

        //Replaces the collection's messages with the file's; false leaves the collection as it was
        public bool TryLoadFile()
        {
            if (!File.Exists(MailFile))
                return false;
            List<JKMessage> messages;
            try
            {
                messages = JsonConvert.DeserializeObject<List<JKMessage>>(File.ReadAllText(MailFile));
            }
            catch (JsonException)
            {
                return false;
            }
            // An empty file reads as null.
            if (messages == null)
                return false;
            MessageCollection.Clear();
            foreach (var message in messages)
                MessageCollection.Add(message);
            MessageCollection.Modified = false;
            return true;
        }

        public void SaveToJSON()
        {
            File.WriteAllText(MailFile, JsonConvert.SerializeObject(MessageCollection, Formatting.Indented));
            MessageCollection.Modified = false;
        }

        //Starts a new Mail.json with one message, since the list must never be empty
        public void InitializeCollection()
        {
            Directory.CreateDirectory(DataFilePath);
            MessageCollection.Clear();
            AddNewJKMessage();
            SaveToJSON();
        }

        public void AddNewJKMessage()
        {
            MessageCollection.Add(new JKMessage { Subject = "New Message" });
        }

        public bool RemoveJKMessage(int index)
        {
            if (index < 0 || index >= MessageCollection.Count)
                return false;
            MessageCollection.RemoveAt(index);
            return true;
        }
    }
}
