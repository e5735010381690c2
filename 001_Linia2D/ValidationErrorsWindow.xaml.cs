/*
 * Lists validation errors in one text block and shows them. Each entry is written as its first
 * string in bold, followed directly by its second string and then a line break. Alternate entries
 * get a pale background, and OK closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Linia2D {
    /// <summary>
    /// Interaction logic for ValidationErrorsWindow.xaml
    /// </summary>
    public partial class ValidationErrorsWindow : Window {
        public ValidationErrorsWindow(List<Tuple<string, string>> ValidationErrors) {
            InitializeComponent();
            Brush BackMsgColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF9FFEF"));

            for (int i = 0; i < ValidationErrors.Count; ++i) {
                Tuple<string, string> ValidationError = ValidationErrors[i];

                Inline BoldValidationErrorMsg = new Bold(new Run(ValidationError.Item1));
                // Entries at even indices (the first, third and so on) are shaded, giving
                // alternating row colours. For example, i = 0 and i = 2 are shaded and i = 1 is
                // not.
                if (i % 2 == 0) {
                    BoldValidationErrorMsg.Background = BackMsgColor;
                }

                ErrorsTBlock.Inlines.Add(BoldValidationErrorMsg);

                // Follows the bold part with no separator, so any spacing must already be in the
                // strings.
                Inline ValidationErrorMsg = new Run(ValidationError.Item2);
                if (i % 2 == 0) {
                    ValidationErrorMsg.Background = BackMsgColor;
                }
                ErrorsTBlock.Inlines.Add(ValidationErrorMsg);

                ErrorsTBlock.Inlines.Add(new LineBreak());
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }
    }
}
