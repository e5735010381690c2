/*
 * A dialog edits a section's name and seven numeric properties, with unit labels built from a
 * sections standard. The constructor builds the unit strings. Window_Loaded copies the section's
 * values into the text boxes and into float fields, creating a zeroed section if none was given.
 * Each LostFocus handler parses its box into the matching field. The OK handler reruns every
 * parser, writes back only the values that differ, and closes the dialog with a true result.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Media3D;

using System.Xml.Serialization;


using System.Drawing.Printing;

using Sections;
using Section = Sections.Section;

namespace Linia2D
{
   public partial class EditFullSectionWindow : Window
   {
      /// <summary>
      /// Edited in place, so the caller reads the new values from this same object after the dialog
      /// returns.
      /// </summary>
      public Section OriginalSection;
      /// <summary>
      /// Becomes true when any value is written back or when Window_Loaded creates a new section.
      /// </summary>
      public bool SectionModified = false;

      string DistancesUnit, AreasUnit, InertiasUnit;
      /// <summary>
      /// Working copies of the parsed box values, held between the LostFocus handlers and
      /// OkBtn_Click.
      /// </summary>
      float A, Ix, Iy, Ay, Ax, H, B;


      public EditFullSectionWindow(Section aSection, SectionsStandard aStandard)
      {
         InitializeComponent();
         DistancesUnit = aStandard.LengthUnit.ShortName;
         // Example: a short name "cm" with AFactorExp 2 gives "10^2cm" followed by the character
         // at index 2 of PowChars; an exponent of 0 drops the "10^" prefix.
         AreasUnit = (aStandard.AFactorExp != 0 ? "10^" + aStandard.AFactorExp : "") + DistancesUnit + LiniaModel.Units.PowChars[2];
         InertiasUnit = (aStandard.IFactorExp != 0 ? "10^" + aStandard.IFactorExp : "") + DistancesUnit + LiniaModel.Units.PowChars[4];
         DistancesUnit = (aStandard.LFactorExp != 0 ? "10^" + aStandard.LFactorExp : "") + DistancesUnit;

         OriginalSection = aSection;

      }


      private void Window_Loaded(object sender, RoutedEventArgs e)
      {
         // A null section means a new library entry, so it is marked modified even if no value is
         // changed.
         if (OriginalSection == null)
         {
            Title = "New Library Section";
            OriginalSection = new Section("New Section", 0, 0, 0, 0, 0, 0, 0);
            SectionModified = true;
         }

         NameTB.Text = OriginalSection.Name;
         ATB.Text = OriginalSection.A.ToString();
         A = OriginalSection.A;
         UnitsA.Content = AreasUnit;

         IxTB.Text = OriginalSection.Ix.ToString();
         Ix = OriginalSection.Ix;
         UnitsIx.Content = InertiasUnit;

         IyTB.Text = OriginalSection.Iy.ToString();
         Iy = OriginalSection.Iy;
         UnitsIy.Content = InertiasUnit;

         AyTB.Text = OriginalSection.Ay.ToString();
         Ay = OriginalSection.Ay;
         UnitsAy.Content = AreasUnit;

         AxTB.Text = OriginalSection.Ax.ToString();
         Ax = OriginalSection.Ax;
         UnitsAx.Content = AreasUnit;

         HTB.Text = OriginalSection.H.ToString();
         H = OriginalSection.H;
         UnitsH.Content = DistancesUnit;

         WTB.Text = OriginalSection.B.ToString();
         B = OriginalSection.B;
         UnitsW.Content = DistancesUnit;

      }


      private void ATB_LostFocus(object sender, RoutedEventArgs e)
      {
         // On failure TryParse also sets A to 0, so resetting the text to "0" keeps the box and
         // the field in agreement; the other handlers follow the same pattern.
         if (!float.TryParse(ATB.Text, out A))
         {
            ATB.Text = "0";
         }
      }


      private void IxTB_LostFocus(object sender, RoutedEventArgs e)
      {
         if (!float.TryParse(IxTB.Text, out Ix))
         {
            IxTB.Text = "0";
         }
      }


      private void IyTB_LostFocus(object sender, RoutedEventArgs e)
      {
         if (!float.TryParse(IyTB.Text, out Iy))
         {
            IyTB.Text = "0";
         }
      }


      private void AyTB_LostFocus(object sender, RoutedEventArgs e)
      {
         if (!float.TryParse(AyTB.Text, out Ay))
         {
            AyTB.Text = "0";
         }
      }


      private void AxTB_LostFocus(object sender, RoutedEventArgs e)
      {
         if (!float.TryParse(AxTB.Text, out Ax))
         {
            AxTB.Text = "0";
         }
      }


      private void HTB_LostFocus(object sender, RoutedEventArgs e)
      {
         if (!float.TryParse(HTB.Text, out H))
         {
            HTB.Text = "0";
         }
      }


      private void WTB_LostFocus(object sender, RoutedEventArgs e)
      {
         if (!float.TryParse(WTB.Text, out B))
         {
            WTB.Text = "0";
         }
      }


      private void OkBtn_Click(object sender, RoutedEventArgs e)
      {
         // Calling every handler here ensures that text typed into a box that has not yet lost
         // focus is still parsed before comparing.
         ATB_LostFocus(sender, e);
         IxTB_LostFocus(sender, e);
         IyTB_LostFocus(sender, e);
         AyTB_LostFocus(sender, e);
         AxTB_LostFocus(sender, e);
         HTB_LostFocus(sender, e);
         WTB_LostFocus(sender, e);
         if (OriginalSection.Name != NameTB.Text)
         {
            SectionModified = true;
            OriginalSection.Name = NameTB.Text;
         }

         // Uses exact float comparison, so re-entering the same value does not set
         // SectionModified.
         if (OriginalSection.A != A)
         {
            SectionModified = true;
            OriginalSection.A = A;
         }

         if (OriginalSection.Ix != Ix)
         {
            SectionModified = true;
            OriginalSection.Ix = Ix;
         }

         if (OriginalSection.Iy != Iy)
         {
            SectionModified = true;
            OriginalSection.Iy = Iy;
         }

         if (OriginalSection.Ay != Ay)
         {
            SectionModified = true;
            OriginalSection.Ay = Ay;
         }

         if (OriginalSection.Ax != Ax)
         {
            SectionModified = true;
            OriginalSection.Ax = Ax;
         }

         if (OriginalSection.H != H)
         {
            SectionModified = true;
            OriginalSection.H = H;
         }

         if (OriginalSection.B != B)
         {
            SectionModified = true;
            OriginalSection.B = B;
         }

         // Setting DialogResult closes a window shown with ShowDialog, which then returns true.
         DialogResult = true;
      }

   }
}
