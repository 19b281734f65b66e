using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace TallaZa.JKMailEditor.Library
{
    /// <summary>
    /// The messages of Mail.json; the bound list follows its adds and removes.
    /// </summary>
    public class JKMessageCollection : ObservableCollection<JKMessage>
    {
        /// <summary>
        /// Set by an add, a remove or AlertCollectionOfExternalChange; JKMailUtility clears it
        /// after a load or save.
        /// </summary>
        internal bool Modified { get; set; }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            Modified = true;
            base.OnCollectionChanged(e);
        }

        //Called when one of the messages was changed in place
        public void AlertCollectionOfExternalChange()
        {
            Modified = true;
        }
    }
}
