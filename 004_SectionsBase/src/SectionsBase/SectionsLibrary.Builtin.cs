using System;
using System.Collections.Generic;

namespace Sections
{
    /// <summary>
    /// Biblioteca noua, cu standardele incorporate
    /// </summary>
    [Serializable]
    public partial class SectionsLibrary
    {
        public SectionsLibrary()
        {
            SectionsStandards = new List<SectionsStandard>();
        }
    }
}
