using System;
using System.Windows;
using System.Windows.Media;


namespace LiniaModel
{
    // Create a host visual derived from the FrameworkElement class. This class represents the smallest visual object
    // and provides measure/layout and event handling.
    [Serializable]
    public class TextHost : FrameworkElement
    {
        private VisualCollection _children;

        //Constructor
        public TextHost(string aText, Brush aBrush, Point P)
        {
            // Binding the collection to this element makes added visuals its visual children. The
            // two overrides below report them so WPF renders them.
            _children = new VisualCollection(this);
            var TextDrawing = new DrawingVisual();

            // Open the DrawingContext and draw the text
            var TextContext = TextDrawing.RenderOpen();
            // P is relative to this element. Font and size are fixed at Verdana 12, and text runs
            // left to right.
            TextContext.DrawText(new FormattedText(aText, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 12, aBrush), P);
            // Close the DrawingContext to persist changes to the DrawingVisual
            TextContext.Close();

            //Add the Visual to the collection to be rendered
            _children.Add(TextDrawing);
        }

        // Provide a required override for the VisualChildrenCount property.
        protected override int VisualChildrenCount
        {
            get { return _children.Count; }
        }

        // Provide a required override for the GetVisualChild method.
        protected override Visual GetVisualChild(int i)
        {
            if (i < 0 || i >= _children.Count) throw new ArgumentOutOfRangeException();
            return _children[i];
        }
    }
}
