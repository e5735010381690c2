/*
 * Holds the brushes used to paint the canvas background, nodes, supports, springs, members, loads,
 * displacements, internal forces and labels, as public fields that drawing code reads directly. A
 * set can be built four ways: from fixed defaults, by copying another set, by reading named
 * elements of an XML element, or through binary deserialization. GetObjectData and the
 * serialization constructor work as a pair: one writes each brush as colour text under the field's
 * name, and the other parses that text back into a new solid brush through ColorBrush. The key
 * strings in both must therefore stay identical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Windows.Media;

namespace LiniaModel
{
    /// <summary>
    /// Contains a full collection of pens to be used for painting 
    /// nodes, supports, members, loads, displacements and internal forces
    /// </summary>
    [Serializable]
    public class DrawerColors : ISerializable
    {
        /// <summary>
        /// Background colour of the drawing surface; despite the Pen suffix, every field here holds
        /// a Brush.
        /// </summary>
        public Brush CanvasBackgroundPen;

        // Elements' pens
        public Brush NodesPen;      // Changed to Brush for compatibility with pathgeometry
        public Brush NodesFillPen;
        public Brush HighlightNodePen;
        public Brush SupportsPen;
        public Brush SpringsPen;
        /// <summary>
        /// Unlike the other fields this is a list: the defaults hold ten brushes, while the XML and
        /// serialized forms hold however many entries they carry, possibly none.
        /// </summary>
        public List<Brush> MembersPens;
        public Brush HighlightMemberPen;

        // Loads' pens
        public Brush NodeLoadsPen;
        public Brush HighlightNodeLoadPen;
        public Brush NodalDisplacementsPen;
        public Brush HighlightNodalDisplacementPen;
        public Brush MemberDistrLoadsPen;
        public Brush HighlightMemberDistrLoadPen;
        public Brush MemberConcLoadsPen;
        public Brush HighlightMemberConcLoadPen;
        public Brush MemberThermalLoadsPen;
        public Brush HighlightMemberThermalLoadPen;

        // Results' pens
        public Brush MemberDisplacementsPen;
        public Brush MemberInternalForces1Pen;
        public Brush MemberInternalForces2Pen;

        // Others' pen
        public Brush LabelsPen;


        /// <summary>
        /// Default palette: every Highlight field gets Aquamarine, NodeLoadsPen and
        /// MemberConcLoadsPen share SteelBlue, and MemberDisplacementsPen and
        /// MemberInternalForces1Pen share Blue.
        /// </summary>
        public DrawerColors()
        {
                CanvasBackgroundPen = Brushes.White;

                NodesPen = Brushes.DarkGreen;
                NodesFillPen = Brushes.DarkGray;
                HighlightNodePen = Brushes.Aquamarine;
                SupportsPen = Brushes.Brown;
                SpringsPen = Brushes.OrangeRed;

                MembersPens = new List<Brush> { Brushes.Red, Brushes.RoyalBlue,
                Brushes.LimeGreen, Brushes.Blue, Brushes.HotPink, Brushes.Olive,
                Brushes.BlueViolet, Brushes.SeaGreen, Brushes.DarkOrange, Brushes.Magenta };
                HighlightMemberPen = Brushes.Aquamarine;

                NodeLoadsPen = Brushes.SteelBlue;
                HighlightNodeLoadPen = Brushes.Aquamarine;
                NodalDisplacementsPen = Brushes.Cyan;
                HighlightNodalDisplacementPen = Brushes.Aquamarine;

                MemberDistrLoadsPen = Brushes.DarkCyan;
                HighlightMemberDistrLoadPen = Brushes.Aquamarine;
                MemberConcLoadsPen = Brushes.SteelBlue;
                HighlightMemberConcLoadPen = Brushes.Aquamarine;
                MemberThermalLoadsPen = Brushes.Orange;
                HighlightMemberThermalLoadPen = Brushes.Aquamarine;

                MemberDisplacementsPen = Brushes.Blue;
                MemberInternalForces1Pen = Brushes.Blue;
                MemberInternalForces2Pen = Brushes.Cyan;

                LabelsPen = Brushes.Black;

        }

        //Copy constructor
        public DrawerColors(DrawerColors aColorSet)
        {
            // Brush fields are copied by reference, so both sets point at the same brush objects,
            // while later replacing a field in one set does not affect the other. A null argument
            // throws on this first access.
            CanvasBackgroundPen = aColorSet.CanvasBackgroundPen;

            NodesPen = aColorSet.NodesPen;
            NodesFillPen = aColorSet.NodesFillPen;
            HighlightNodePen = aColorSet.HighlightNodePen;
            SupportsPen = aColorSet.SupportsPen;
            SpringsPen = aColorSet.SpringsPen;
            HighlightMemberPen = aColorSet.HighlightMemberPen;

            NodeLoadsPen = aColorSet.NodeLoadsPen;
            HighlightNodeLoadPen = aColorSet.HighlightNodeLoadPen;
            NodalDisplacementsPen = aColorSet.NodalDisplacementsPen;
            HighlightNodalDisplacementPen = aColorSet.HighlightNodalDisplacementPen;

            MemberDistrLoadsPen = aColorSet.MemberDistrLoadsPen;
            HighlightMemberDistrLoadPen = aColorSet.HighlightMemberDistrLoadPen;
            MemberConcLoadsPen = aColorSet.MemberConcLoadsPen;
            HighlightMemberConcLoadPen = aColorSet.HighlightMemberConcLoadPen;
            MemberThermalLoadsPen = aColorSet.MemberThermalLoadsPen;
            HighlightMemberThermalLoadPen = aColorSet.HighlightMemberThermalLoadPen;

            MemberDisplacementsPen = aColorSet.MemberDisplacementsPen;
            MemberInternalForces1Pen = aColorSet.MemberInternalForces1Pen;
            MemberInternalForces2Pen = aColorSet.MemberInternalForces2Pen;

            LabelsPen = aColorSet.LabelsPen;

            // The list itself is rebuilt rather than shared, so adding or removing member brushes
            // in the copy leaves the source's list unchanged, though the brushes inside are still
            // the same objects. A null source list makes the foreach throw.
            MembersPens = new List<Brush>();
            foreach (var item in aColorSet.MembersPens)
            {
                MembersPens.Add(item);
            }
        }

        /// <summary>
        /// Each colour is read from the text of the first element with the matching name found at
        /// any depth under ColorsNode. Element order in the XML does not matter, but every name
        /// must be present, since First throws InvalidOperationException when one is missing.
        /// ColorConverter accepts named colours such as Red or hex text such as #FFFF0000, and text
        /// it cannot parse makes the constructor throw. Each field gets a new SolidColorBrush
        /// rather than a shared predefined brush.
        /// </summary>
        public DrawerColors(XElement ColorsNode)
        {
            XElement SingleColor = ColorsNode.Descendants("CanvasBackgroundPen").First();
            // The cast to Color is needed because ConvertFromString returns object; every field
            // below repeats this parse-and-wrap step.
            CanvasBackgroundPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));

            SingleColor = ColorsNode.Descendants("NodesPen").First();
            NodesPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("NodesFillPen").First();
            NodesFillPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("HighlightNodePen").First();
            HighlightNodePen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("SupportsPen").First();
            SupportsPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("SpringsPen").First();
            SpringsPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            // Every descendant element of MembersPens becomes one brush, in document order and at
            // any depth; an empty MembersPens element yields an empty list rather than the ten
            // defaults.
            var ColorsList = ColorsNode.Descendants("MembersPens").First();
            MembersPens = new List<Brush>();
            foreach (var item in ColorsList.Descendants())
            {
                MembersPens.Add(new SolidColorBrush((Color)ColorConverter.ConvertFromString(item.Value)));
            }
            SingleColor = ColorsNode.Descendants("HighlightMemberPen").First();
            HighlightMemberPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));

            SingleColor = ColorsNode.Descendants("NodeLoadsPen").First();
            NodeLoadsPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("HighlightNodeLoadPen").First();
            HighlightNodeLoadPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("NodalDisplacementsPen").First();
            NodalDisplacementsPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("HighlightNodalDisplacementPen").First();
            HighlightNodalDisplacementPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));

            SingleColor = ColorsNode.Descendants("MemberDistrLoadsPen").First();
            MemberDistrLoadsPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("HighlightMemberDistrLoadPen").First();
            HighlightMemberDistrLoadPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("MemberConcLoadsPen").First();
            MemberConcLoadsPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("HighlightMemberConcLoadPen").First();
            HighlightMemberConcLoadPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("MemberThermalLoadsPen").First();
            MemberThermalLoadsPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("HighlightMemberThermalLoadPen").First();
            HighlightMemberThermalLoadPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));

            SingleColor = ColorsNode.Descendants("MemberDisplacementsPen").First();
            MemberDisplacementsPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("MemberInternalForces1Pen").First();
            MemberInternalForces1Pen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
            SingleColor = ColorsNode.Descendants("MemberInternalForces2Pen").First();
            MemberInternalForces2Pen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));

            SingleColor = ColorsNode.Descendants("LabelsPen").First();
            LabelsPen = new SolidColorBrush((Color)ColorConverter.ConvertFromString(SingleColor.Value));
        }

        #region Serializing and deserializing
        // For serializing in binary: brushes are not serializable, their colours are kept as text
        public DrawerColors(SerializationInfo info, StreamingContext ctxt)
        {
            // Each key must match one written by GetObjectData, and a missing key makes GetString
            // throw. The restored brushes are new SolidColorBrush objects, not the predefined ones
            // the default constructor uses.
            CanvasBackgroundPen = ColorBrush(info.GetString("CanvasBackgroundPen"));

            NodesPen = ColorBrush(info.GetString("NodesPen"));
            NodesFillPen = ColorBrush(info.GetString("NodesFillPen"));
            HighlightNodePen = ColorBrush(info.GetString("HighlightNodePen"));
            SupportsPen = ColorBrush(info.GetString("SupportsPen"));
            SpringsPen = ColorBrush(info.GetString("SpringsPen"));
            // The member brushes travel as a single string array under one key, so the list length
            // is restored exactly, and each entry is converted back through ColorBrush in its
            // original order.
            MembersPens = ((string[])info.GetValue("MembersPens", typeof(string[]))).Select(ColorBrush).ToList();
            HighlightMemberPen = ColorBrush(info.GetString("HighlightMemberPen"));

            NodeLoadsPen = ColorBrush(info.GetString("NodeLoadsPen"));
            HighlightNodeLoadPen = ColorBrush(info.GetString("HighlightNodeLoadPen"));
            NodalDisplacementsPen = ColorBrush(info.GetString("NodalDisplacementsPen"));
            HighlightNodalDisplacementPen = ColorBrush(info.GetString("HighlightNodalDisplacementPen"));

            MemberDistrLoadsPen = ColorBrush(info.GetString("MemberDistrLoadsPen"));
            HighlightMemberDistrLoadPen = ColorBrush(info.GetString("HighlightMemberDistrLoadPen"));
            MemberConcLoadsPen = ColorBrush(info.GetString("MemberConcLoadsPen"));
            HighlightMemberConcLoadPen = ColorBrush(info.GetString("HighlightMemberConcLoadPen"));
            MemberThermalLoadsPen = ColorBrush(info.GetString("MemberThermalLoadsPen"));
            HighlightMemberThermalLoadPen = ColorBrush(info.GetString("HighlightMemberThermalLoadPen"));

            MemberDisplacementsPen = ColorBrush(info.GetString("MemberDisplacementsPen"));
            MemberInternalForces1Pen = ColorBrush(info.GetString("MemberInternalForces1Pen"));
            MemberInternalForces2Pen = ColorBrush(info.GetString("MemberInternalForces2Pen"));

            LabelsPen = ColorBrush(info.GetString("LabelsPen"));
        }

        /// <summary>
        /// Called by the formatter when an instance is serialized. Brush.ToString on a
        /// SolidColorBrush gives its colour as #AARRGGBB text, so Brushes.Red is stored as
        /// #FFFF0000, and ColorBrush later turns that text back into an opaque red brush.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("CanvasBackgroundPen", CanvasBackgroundPen.ToString());

            info.AddValue("NodesPen", NodesPen.ToString());
            info.AddValue("NodesFillPen", NodesFillPen.ToString());
            info.AddValue("HighlightNodePen", HighlightNodePen.ToString());
            info.AddValue("SupportsPen", SupportsPen.ToString());
            info.AddValue("SpringsPen", SpringsPen.ToString());
            // Converting to an array keeps the member brushes' order and count; the reading side
            // expects exactly a string array under this key.
            info.AddValue("MembersPens", MembersPens.Select(b => b.ToString()).ToArray());
            info.AddValue("HighlightMemberPen", HighlightMemberPen.ToString());

            info.AddValue("NodeLoadsPen", NodeLoadsPen.ToString());
            info.AddValue("HighlightNodeLoadPen", HighlightNodeLoadPen.ToString());
            info.AddValue("NodalDisplacementsPen", NodalDisplacementsPen.ToString());
            info.AddValue("HighlightNodalDisplacementPen", HighlightNodalDisplacementPen.ToString());

            info.AddValue("MemberDistrLoadsPen", MemberDistrLoadsPen.ToString());
            info.AddValue("HighlightMemberDistrLoadPen", HighlightMemberDistrLoadPen.ToString());
            info.AddValue("MemberConcLoadsPen", MemberConcLoadsPen.ToString());
            info.AddValue("HighlightMemberConcLoadPen", HighlightMemberConcLoadPen.ToString());
            info.AddValue("MemberThermalLoadsPen", MemberThermalLoadsPen.ToString());
            info.AddValue("HighlightMemberThermalLoadPen", HighlightMemberThermalLoadPen.ToString());

            info.AddValue("MemberDisplacementsPen", MemberDisplacementsPen.ToString());
            info.AddValue("MemberInternalForces1Pen", MemberInternalForces1Pen.ToString());
            info.AddValue("MemberInternalForces2Pen", MemberInternalForces2Pen.ToString());

            info.AddValue("LabelsPen", LabelsPen.ToString());
        }

        /// <summary>
        /// Shared by the deserialization constructor for single fields and, through Select, for the
        /// member list; it throws when ColorConverter cannot parse the text as a colour.
        /// </summary>
        private static Brush ColorBrush(string color)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
        }
        #endregion
    }
}
