using System;

namespace LiniaModel
{
    /// <summary>
    /// Provides the change in value for an object's name.
    /// </summary>
    public class ObjectRenameEventArgs : EventArgs
    {
        /// <summary>
        /// Holds only the name before the change, set once in the constructor and read-only
        /// afterwards.
        /// </summary>
        private string _OldName;

        public ObjectRenameEventArgs(string oldName)
        {
            _OldName = oldName;
        }

        public string OldName
        {
            get { return _OldName; }
        }
    }
}
