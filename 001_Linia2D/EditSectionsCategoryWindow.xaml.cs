/*
 * Renames a sections category. Given null, it creates a new category named "New Category" and
 * marks it modified at once, so OK keeps it even with the name unchanged. The caller reads
 * OriginalCategory and CategoryModified.
 */
using System.Windows;
using Sections;

namespace Linia2D
{
    public partial class EditSectionsCategoryWindow : Window
    {
        public SectionsCategory OriginalCategory;
        public bool CategoryModified = false;

        public EditSectionsCategoryWindow(SectionsCategory aCategory)
        {
            InitializeComponent();
            if (aCategory == null)
            {
                Title = "New Sections Category";
                aCategory = new SectionsCategory();
                aCategory.Name = "New Category";
                CategoryModified = true;
            }
            OriginalCategory = aCategory;
            NameTB.Text = OriginalCategory.Name;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (OriginalCategory.Name != NameTB.Text)
            {
                CategoryModified = true;
                OriginalCategory.Name = NameTB.Text;
            }

            DialogResult = true;
        }
    }
}
