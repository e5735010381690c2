namespace Linia2D {
    using System;
    using System.Printing;

    /// <summary>
 /// This class represents a paper size that must be used when different libraries are used on the same execution.
 /// Like System.Printing and System.Drawing.Printing.
 /// </summary>
    public class HibridPaperSize
    {

        public HibridPaperSize(System.Drawing.Printing.PaperSize aAPISize, System.Printing.PageMediaSize aWPFSize)
        {
            // Name is copied once from the API size, so replacing APISize later leaves Name
            // unchanged; a null aAPISize throws here.
            this.Name = aAPISize.PaperName;
            this.APISize = aAPISize;
            this.WPFSize = aWPFSize;
        }

        public String Name { get; set; }
        public System.Drawing.Printing.PaperSize APISize { get; set; }
        public System.Printing.PageMediaSize WPFSize {get; set;}
    }
}
