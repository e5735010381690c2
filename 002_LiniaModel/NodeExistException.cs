using System;
using System.Windows.Controls;

namespace LiniaModel
{
    /// <summary>
    /// The exception that is thrown if a node already exist in the structure.
    /// </summary>
    public class NodeExistException : System.Exception
    {
        /// <summary>
        /// Creates a new instance of the NodeExistException class.
        /// </summary>
        /// <param name="message">The message containing information about the exception.</param>
        public NodeExistException(string message) : base(message) { }
    }
}
