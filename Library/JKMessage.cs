/*
 * Holds one mail message as settable properties that Newtonsoft.Json maps to and from Mail.json
 * and JKEditorMessage copies by name; each property added here needs a same-named property on
 * JKEditorMessage, or that copy fails.
 */
namespace TallaZa.JKMailEditor.Library
{
    /// <summary>
    /// One mail message as stored in data/Mail.json; the property names are the JSON keys.
    /// </summary>
    public class JKMessage
    {
        /// <summary>
        /// Strings start empty, so a key missing from the JSON reads as "" rather than null, and
        /// ints start at zero.
        /// </summary>
        public string Subject { get; set; } = "";
        public string Sender { get; set; } = "";
        public string Message { get; set; } = "";
        public int AttachmentType { get; set; }
        public string AttachmentValue { get; set; } = "";
        public int TriggerType { get; set; }
        public string TriggerScript { get; set; } = "";
        public string TriggerID { get; set; } = "";
        public int TriggerOperator { get; set; }
        public string TriggerValue { get; set; } = "";
        public string ImageName { get; set; } = "";
        public int ImageIndex { get; set; }
        public int FlagType { get; set; }
        public string FlagScript { get; set; } = "";
        public string FlagVariableID { get; set; } = "";
        public int FlagOperator { get; set; }
        public string FlagVariableValue { get; set; } = "";
        public string FlagSwitchValue { get; set; } = "";
    }
}
