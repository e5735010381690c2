using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Sections
{
    /// <summary>
    /// Generica biblioteca de secciuni. Poate contine mai multe standarde
    /// </summary>
    public partial class SectionsLibrary: ISerializable
    {
        /// <summary>
        /// Lista cu standardele de sectiuni ce sunt incarcate
        /// </summary>
        public List<SectionsStandard> SectionsStandards { get; set; }

        /// <summary>
        /// Each SectionsStandard in the list, with its categories, is restored through its own
        /// deserialization constructor. The key must match GetObjectData.
        /// </summary>
        public SectionsLibrary(SerializationInfo info, StreamingContext ctxt)
        {
            SectionsStandards = (List<SectionsStandard>)info.GetValue("SectionsStandards", typeof(List<SectionsStandard>));
        }
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("SectionsStandards", SectionsStandards);
        }
    }
}
