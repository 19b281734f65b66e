using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TallaZa.JKMailEditor.Library
{
    /// <summary>
    /// The edit copy of the selected message that every editor widget binds to.
    /// </summary>
    public class JKEditorMessage : INotifyPropertyChanged
    {
        /// <summary>
        /// The one shared instance; it is refilled from each message, never replaced.
        /// </summary>
        public static JKEditorMessage CurrentMessage { get; } = new JKEditorMessage();

        private string subject, sender, message, attachmentValue, triggerScript, triggerID, triggerValue,
            imageName, flagScript, flagVariableID, flagVariableValue, flagSwitchValue;
        private int attachmentType, triggerType, triggerOperator, imageIndex, flagType, flagOperator;
        private bool modified;
        // Marked by the window's group handlers until the next load or save.
        private bool attachmentModified, triggerModified, flagModified;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Subject { get => subject; set => Set(ref subject, value); }
        public string Sender { get => sender; set => Set(ref sender, value); }
        public string Message { get => message; set => Set(ref message, value); }
        public int AttachmentType { get => attachmentType; set => Set(ref attachmentType, value); }
        public string AttachmentValue { get => attachmentValue; set => Set(ref attachmentValue, value); }
        public int TriggerType { get => triggerType; set => Set(ref triggerType, value); }
        public string TriggerScript { get => triggerScript; set => Set(ref triggerScript, value); }
        public string TriggerID { get => triggerID; set => Set(ref triggerID, value); }
        public int TriggerOperator { get => triggerOperator; set => Set(ref triggerOperator, value); }
        public string TriggerValue { get => triggerValue; set => Set(ref triggerValue, value); }
        public string ImageName { get => imageName; set => Set(ref imageName, value); }
        public int ImageIndex { get => imageIndex; set => Set(ref imageIndex, value); }
        public int FlagType { get => flagType; set => Set(ref flagType, value); }
        public string FlagScript { get => flagScript; set => Set(ref flagScript, value); }
        public string FlagVariableID { get => flagVariableID; set => Set(ref flagVariableID, value); }
        public int FlagOperator { get => flagOperator; set => Set(ref flagOperator, value); }
        public string FlagVariableValue { get => flagVariableValue; set => Set(ref flagVariableValue, value); }
        public string FlagSwitchValue { get => flagSwitchValue; set => Set(ref flagSwitchValue, value); }
        public bool Modified { get => modified; private set => Set(ref modified, value); }

        //Fills the edit copy from a stored message
        public void LoadFromMessage(JKMessage message)
        {
            if (message == null)
                return;
            // The widgets' change handlers mark groups while the values come in, so the marks are
            // cleared after the copy.
            CopyProperties(message, this);
            ClearModified();
        }

        //Writes the edit copy into a stored message
        public void SaveToMessage(JKMessage message)
        {
            if (message == null)
                return;
            CopyProperties(this, message);
            ClearModified();
        }

        public void AttachmentModified() => attachmentModified = true;

        public void TriggerModified() => triggerModified = true;

        public void FlagModified() => flagModified = true;

        //Compares the edit copy with the stored message
        public void WasMessageModified(JKMessage message)
        {
            Modified = message != null && (attachmentModified || triggerModified || flagModified
                || Subject != message.Subject || Sender != message.Sender || Message != message.Message
                || ImageName != message.ImageName || ImageIndex != message.ImageIndex);
        }

        private void ClearModified()
        {
            attachmentModified = triggerModified = flagModified = false;
            Modified = false;
        }

        // Copies every JKMessage property by name, so both classes keep the same property names.
        private static void CopyProperties(object from, object to)
        {
            foreach (var property in typeof(JKMessage).GetProperties())
                to.GetType().GetProperty(property.Name).SetValue(to, from.GetType().GetProperty(property.Name).GetValue(from));
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
