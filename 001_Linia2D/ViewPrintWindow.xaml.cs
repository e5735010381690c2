/*
 * A WPF print-setup dialog that previews a bitmap on a chosen printer, paper size and orientation.
 * Window_Loaded lists the printers and selects the default one. Each printer choice rebuilds the
 * paper list, pairing System.Drawing paper sizes with WPF media sizes, and rebinds the
 * orientations. Each paper or orientation choice is written into the printer's UserPrintTicket and
 * redraws the preview through AdjustView. The driver's own options dialog is opened through the
 * native DocumentProperties call, and its result is copied back into the ticket and the combo
 * boxes; CurrentPrinter, CurrentPaper and the one PrinterViewPort canvas are shared by all these
 * handlers.
 */
namespace Linia2D
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Printing;
    using System.Printing.Interop;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for ViewPrintWindow.xaml
    /// </summary>
    public partial class ViewPrintWindow : Window
    {
        private LocalPrintServer localPrintServer = new LocalPrintServer();
        /// <summary>
        /// Image shown in the preview; it is set once by the constructor and placed inside
        /// PrinterViewPort on every redraw.
        /// </summary>
        private BitmapSource BMP;

        /// <summary>
        /// One canvas for the whole dialog that holds the bitmap at its printable-area size;
        /// AdjustView rescales it into the preview and PrintBtn_Click strips that scaling again.
        /// </summary>
        public Canvas PrinterViewPort = new Canvas();

        private PrintDocument PD = new PrintDocument();

        public ViewPrintWindow(BitmapSource bmp)
        {
            InitializeComponent();
            BMP = bmp;
        }

        public PrintQueueCollection Printers { get; set; }
        public PrintQueue CurrentPrinter { get; set; }
        public HibridPaperSize CurrentPaper { get; set; }
        /// <summary>
        /// Both view sources are looked up in Window_Loaded, so the selection handlers that use
        /// paperSizeViewSource depend on the window having loaded first.
        /// </summary>
        CollectionViewSource printQueueViewSource;
        CollectionViewSource paperSizeViewSource;

        public struct PrinterMargins
        {
            public double LeftMargin;
            public double TopMargin;
            public double RightMargin;
            public double BottomMargin;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Printers = localPrintServer.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
            }
            catch (PrintSystemException)
            {
                // a network connection that can't be reached: the local printers are offered
                Printers = localPrintServer.GetPrintQueues();
            }
            printQueueViewSource = ((CollectionViewSource)(this.FindResource("printQueueViewSource")));
            paperSizeViewSource = ((CollectionViewSource)(this.FindResource("paperSizeViewSource")));

            string defaultQueueName = null;
            try
            {
                defaultQueueName = localPrintServer.DefaultPrintQueue?.FullName;
            }
            catch (PrintSystemException)
            {
                // there is no default printer
            }
            // Deferred query: it is run only by FirstOrDefault below, and a null default name
            // matches no printer.
            IEnumerable<PrintQueue> queue = from el in Printers
                                            where el.FullName == defaultQueueName
                                            select el;


            printQueueViewSource.Source = Printers;
            PrintQueue defaultQueue = queue.FirstOrDefault();
            if (defaultQueue != null) // else the list's first printer stays selected
                PrinterCB.SelectedItem = defaultQueue;


        }

        public IList<HibridPaperSize> GetPaperSizes(PrintQueue currentPrinter)
        {
            List<HibridPaperSize> LiniaPaperSizes = new List<HibridPaperSize>();
            // System.Drawing sizes are in hundredths of an inch, while WPF media sizes are in
            // 1/96-inch units, so the two lists are matched after converting between the units.
            PrinterSettings.PaperSizeCollection PrinterPapers = GetPrinterSettings(currentPrinter.FullName).PaperSizes;
            ReadOnlyCollection<PageMediaSize> pageMediaSizes = CurrentPrinter.GetPrintCapabilities().PageMediaSizeCapability;
            PageMediaSize WPFPaperSize;

            foreach (PaperSize paper in PrinterPapers)
            {
                WPFPaperSize = null;
                foreach(PageMediaSize mediaSize in pageMediaSizes)
                {
                    // Converts WPF units to hundredths and rounds them, e.g. Letter at 816 × 1056
                    // gives 816/96*100 = 850 and 1056/96*100 = 1100, which equals the API size 850
                    // × 1100; the first match wins.
                    if (paper.Width == Math.Round(mediaSize.Width.GetValueOrDefault() / 96 * 100) && paper.Height == Math.Round(mediaSize.Height.GetValueOrDefault() / 96 * 100))
                    {
                        WPFPaperSize = mediaSize;
                        break;
                    }
                }
                // With no matching WPF size, one is built from the API size, e.g. 850 hundredths
                // becomes 850*96/100.0 = 816.
                if (WPFPaperSize == null)
                {
                     WPFPaperSize = new PageMediaSize(paper.Width * 96 / 100.0, paper.Height * 96 / 100.0);
                }
                LiniaPaperSizes.Add(new HibridPaperSize(paper, WPFPaperSize));
               
            }
            return LiniaPaperSizes;
        }

        /// <summary>
        /// Copies the printer's resolution collection into a plain list, with the same content and
        /// order.
        /// </summary>
        public IList<PrinterResolution> GetQualitys(string currentPrinterName)
        {
            List<PrinterResolution> LiniaQualitys = new List<PrinterResolution>();
            PrinterSettings.PrinterResolutionCollection PrinterQualitys = GetPrinterSettings(currentPrinterName).PrinterResolutions;
            foreach (PrinterResolution quality in PrinterQualitys)
            {
                LiniaQualitys.Add(quality);
            }
            return LiniaQualitys;
        }

        public PrinterSettings GetPrinterSettings(string currentPrinterName)
        {
            // Each call builds new settings that read the named printer's current driver data, so
            // no state is kept between calls.
            return new PrinterSettings() { PrinterName = currentPrinterName };
        }

        private void PrinterCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With nothing selected, CurrentPrinter keeps the previous printer and only the
            // orientation step below runs against it.
            if (PrinterCB.SelectedItem != null)
            {
                CurrentPrinter = (PrintQueue)PrinterCB.SelectedItem;

                // the printer's paper is read first: the new list selects its first paper, which goes into the ticket
                PageMediaSize printerPaper = CurrentPrinter.UserPrintTicket.PageMediaSize;
                paperSizeViewSource.Source = GetPaperSizes(CurrentPrinter);
                SetCurrentPaper(printerPaper);
            }

            ReadOnlyCollection<PageOrientation> PrinterOrientations = CurrentPrinter.GetPrintCapabilities().PageOrientationCapability;
            // A printer that reports no orientations gets a disabled orientation box, and its
            // earlier binding is left as it was.
            if (PrinterOrientations.Count() == 0)
            {
                PrinterPaperOrientationCB.IsEnabled = false;
                return;
            }

            Binding b = new Binding();
            b.Source = PrinterOrientations;
            PrinterPaperOrientationCB.SetBinding(ItemsControl.ItemsSourceProperty, b);
            // IndexOf gives -1 when the ticket's orientation is not in the list, which leaves no
            // item selected.
            PrinterPaperOrientationCB.SelectedIndex = PrinterOrientations.IndexOf((PageOrientation)CurrentPrinter.UserPrintTicket.PageOrientation);
        }

        private void PrinterOptionsBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                CurrentPrinter = (PrintQueue)PrinterCB.SelectedItem;
                using (PrintTicketConverter ticketConvert = new PrintTicketConverter(CurrentPrinter.FullName, CurrentPrinter.ClientPrintSchemaVersion))
                {
                    IntPtr windowHandle = new WindowInteropHelper(this).Handle;
                    // The ticket is converted into a DEVMODE byte buffer so the native dialog can
                    // edit it.
                    byte[] devMode = ticketConvert.ConvertPrintTicketToDevMode(CurrentPrinter.UserPrintTicket, BaseDevModeType.UserDefault);
                    // Pinning keeps the buffer at a fixed address while native code reads and
                    // writes it; the same pointer is passed as input and output, so the edits land
                    // in devMode itself.
                    GCHandle hDevMode = GCHandle.Alloc(devMode, GCHandleType.Pinned);
                    IntPtr ptr = hDevMode.AddrOfPinnedObject();
                    int RetVal = DocumentProperties(windowHandle, IntPtr.Zero, CurrentPrinter.FullName, ptr, ptr, 14);
                    // A return of 1 is taken as the user confirming the dialog; any other result
                    // leaves the ticket unchanged.
                    if (RetVal == 1)
                    {
                        CurrentPrinter.UserPrintTicket = ticketConvert.ConvertDevModeToPrintTicket(devMode);
                        hDevMode.Free();

                        // Setting these selections fires the combo box handlers, which write the
                        // values back into the ticket and redraw the preview.
                        SetPageOrientation(CurrentPrinter.UserPrintTicket.PageOrientation);
                        SetCurrentPaper(CurrentPrinter.UserPrintTicket.PageMediaSize);
                    }
                    else
                    {
                        hDevMode.Free();
                    }
                }
            }
            catch (Exception)
            {
                //fail gracefully 
            }
        }

        /// <summary>
        /// Binds to the Unicode DocumentProperties export of the Windows spooler library.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);



        private void SetPageOrientation(PageOrientation? pageOrientation)
        {
            PrinterPaperOrientationCB.SelectedItem = pageOrientation;
        }

        private void SetCurrentPaper(PageMediaSize pageMediaSize)
        {
            // A size without both dimensions cannot be matched and leaves the current paper
            // selected.
            if (pageMediaSize == null || pageMediaSize.Width == null || pageMediaSize.Height == null)
                return;
            // Converts WPF units to rounded hundredths, so it matches the same way GetPaperSizes
            // paired the sizes; when nothing matches, the selection is unchanged.
            double width = Math.Round(pageMediaSize.Width.Value / 96 * 100);
            double height = Math.Round(pageMediaSize.Height.Value / 96 * 100);

            foreach (HibridPaperSize paper in PrinterPaperSizeCB.Items)
            {
                if (paper.APISize.Width == width && paper.APISize.Height == height)
                {
                    PrinterPaperSizeCB.SelectedItem = paper;
                    break;
                }
            }
        }

        private void PrinterPaperSizeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CurrentPaper = (HibridPaperSize)PrinterPaperSizeCB.SelectedItem;
            if (CurrentPaper == null)
                return;
            // Storing the media size in the ticket is what makes AdjustView and the printout use
            // the chosen paper.
            CurrentPrinter.UserPrintTicket.PageMediaSize = (PageMediaSize)PrinterPaperSizeCB.SelectedValue;
            AdjustView();
         
        }

        private void AdjustView()
        {
            if (CurrentPaper == null)
                return;
            // The preview box is 480 × 260, so its width-to-height ratio is about 1.846.
            float PreviewWidthPerHeight = 480f / 260f;
            float PageWidthPerHeight = 0;
            double PrintableAreaTop = 0, PrintableAreaLeft = 0, PrintableAreaWidth = 0, PrintableAreaHeight = 0, PageHeight = 0;

            System.Drawing.Printing.PrinterSettings RealPrinter = GetPrinterSettings(CurrentPrinter.FullName);
            RealPrinter.DefaultPageSettings.PaperSize = CurrentPaper.APISize;
            System.Drawing.RectangleF PrintableArea = RealPrinter.DefaultPageSettings.PrintableArea;

            // Printable-area values in hundredths of an inch become 1/96-inch units, e.g. a 25
            // offset gives 24.
            float AreaX = PrintableArea.X * 96f / 100f;
            float AreaY = PrintableArea.Y * 96f / 100f;
            float AreaWidth = PrintableArea.Width * 96f / 100f;
            float AreaHeight = PrintableArea.Height * 96f / 100f;



            Size WPFsize;
            System.Windows.Controls.Image printerImage;
            float ImageScale;
            TransformGroup PrinterTransform;

            switch (CurrentPrinter.UserPrintTicket.PageOrientation)
            {
                case PageOrientation.Portrait:
                case PageOrientation.ReversePortrait:
                    PageWidthPerHeight = (float)(CurrentPrinter.UserPrintTicket.PageMediaSize.Width / CurrentPrinter.UserPrintTicket.PageMediaSize.Height);
                    PrintableAreaTop = AreaY;
                    PrintableAreaLeft = AreaX;
                    PrintableAreaWidth = AreaWidth;
                    PageHeight = (double)CurrentPrinter.UserPrintTicket.PageMediaSize.Height;
                    PrintableAreaHeight = AreaHeight;
                    break;

                case PageOrientation.Landscape:
                case PageOrientation.ReverseLandscape:
                    PageWidthPerHeight = (float)(CurrentPrinter.UserPrintTicket.PageMediaSize.Height / CurrentPrinter.UserPrintTicket.PageMediaSize.Width);
                    // In landscape the printable area is turned a quarter turn, e.g. Letter with
                    // width 816, AreaX 24 and AreaWidth 768 gives a top of 816 − 24 − 768 = 24,
                    // and width and height swap.
                    PrintableAreaTop = ((double)CurrentPrinter.UserPrintTicket.PageMediaSize.Width - AreaX - AreaWidth);
                    PrintableAreaLeft = AreaY;
                    PrintableAreaWidth = AreaHeight;
                    PageHeight = (double)CurrentPrinter.UserPrintTicket.PageMediaSize.Width;
                    PrintableAreaHeight = AreaWidth;
                    break;
                default:
                    break;
            }




            // Fits the page into the box: a portrait Letter at 816/1056 ≈ 0.773 is narrower than
            // 1.846, so it gets a height of 260 and a width of about 200.9; only pages wider than
            // 1.846 are limited to a width of 480.
            if (PreviewWidthPerHeight > PageWidthPerHeight)
            {
                Paper.Height = 260;
                Paper.Width = 260 * PageWidthPerHeight;
                Shadow.Height = 260;
                Shadow.Width = 260 * PageWidthPerHeight;
            }
            else
            {
                Paper.Width = 480;
                Paper.Height = 480/ PageWidthPerHeight;
                Shadow.Width = 480;
                Shadow.Height = 480 / PageWidthPerHeight;
            }

            // The container is 10 units larger than the paper in each direction.
            PaperContainer.Width = Paper.Width + 10;
            PaperContainer.Height = Paper.Height + 10;

            // Scale from page units to preview units, e.g. 260/1056 ≈ 0.246 for a portrait Letter
            // page.
            ImageScale = (float)Paper.Height / (float)PageHeight;
            WPFsize = new Size(PrintableAreaWidth, PrintableAreaHeight);

            PrinterViewPort.Width = PrintableAreaWidth;
            PrinterViewPort.Height = PrintableAreaHeight;

            PrinterViewPort.Measure(WPFsize);
            PrinterViewPort.Arrange(new Rect(PrintableAreaLeft, PrintableAreaTop, PrintableAreaWidth, PrintableAreaHeight));

            printerImage = new System.Windows.Controls.Image();
            printerImage.Source = BMP;

            // Fits the bitmap inside the printable area without distortion, e.g. an area of 768 ×
            // 1008 and an image of 1000 × 500 compare 0.76 with 2, so the image is scaled by
            // 768/1000 = 0.768.
            double ViewPortScale = (PrinterViewPort.Width / PrinterViewPort.Height) > (BMP.Width/BMP.Height) ?  PrinterViewPort.Height/BMP.Height : PrinterViewPort.Width/BMP.Width;

            printerImage.LayoutTransform = new ScaleTransform(ViewPortScale, ViewPortScale);

            // Clearing first keeps exactly one image on the canvas across redraws.
            PrinterViewPort.Children.Clear();
            
            PrinterViewPort.Children.Add(printerImage);

            PrinterTransform = new TransformGroup();
            PrinterTransform.Children.Add(new ScaleTransform(ImageScale, ImageScale));
            PrinterTransform.Children.Add(new TranslateTransform(PrintableAreaLeft, PrintableAreaTop));
            PrinterViewPort.LayoutTransform = PrinterTransform;
            // The margin shifts the scaled canvas by the printable-area offset, so it lies where
            // printing starts on the page.
            PrinterViewPort.Margin = new Thickness(PrintableAreaLeft * ImageScale, PrintableAreaTop * ImageScale, 0, 0);
            PrinterViewPort.UpdateLayout();

            // The canvas is already a child of Paper after an earlier redraw, and an element can
            // have only one parent, so it must be removed before it is added again.
            Paper.Children.Clear();
            Paper.Children.Add(PrinterViewPort);
        }

        private void PrinterPaperOrientationCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PrinterPaperOrientationCB.SelectedItem != null)
            {
                CurrentPrinter.UserPrintTicket.PageOrientation = (PageOrientation)PrinterPaperOrientationCB.SelectedItem;
            }
            // AdjustView returns early until a paper has been chosen.
            AdjustView();
        }

        private void PrintBtn_Click(object sender, RoutedEventArgs e)
        {
            // Removing the preview scaling leaves PrinterViewPort at its real printable-area size
            // in page units.
            PrinterViewPort.LayoutTransform = null;
            PrinterViewPort.UpdateLayout();


            // Setting DialogResult closes a window shown with ShowDialog and returns true to the
            // caller.
            this.DialogResult = true;
        }
    }
}
