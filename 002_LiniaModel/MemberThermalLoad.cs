/*
 * A temperature load on one member, with separate top and bottom fibre temperatures. Draw shows it
 * as two lines offset to either side of the member, with optional value labels, and wires hover
 * handlers that report the load under the cursor to the current model. ConvertTo rescales the
 * temperatures, and GetAsXml and the XML constructor write and read them.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace LiniaModel
{
    [Serializable]
    public class MemberThermalLoad : Load
    {
        private Member _Member;
        private float _TopValue;
        private float _BottomValue;

        public MemberThermalLoad(Member member, float topValue, float bottomValue)
        {
            this._Member = member;
            this._TopValue = topValue;
            this._BottomValue = bottomValue;
        }

        public MemberThermalLoad(XElement XMemberThermalLoad)
        {
            // The "member" attribute is 1-based, so the current structure's Members must already
            // be loaded.
            _Member = Structure.CurStructure.Members[int.Parse(XMemberThermalLoad.Attribute("member").Value) - 1];
            _TopValue = XmlNumber.Parse(XMemberThermalLoad.Attribute("topvalue").Value);
            _BottomValue = XmlNumber.Parse(XMemberThermalLoad.Attribute("bottomvalue").Value);
        }

        public Member Member { get { return _Member; } set { _Member = value; } }
        public float TopValue { get { return _TopValue; } set { _TopValue = value; } }
        public float BottomValue { get { return _BottomValue; } set { _BottomValue = value; } }


        /// <summary>
        /// Returns without drawing for a zero-length member or a non-positive scale, since both are
        /// divisors below.
        /// </summary>
        public void Draw(Canvas aCanvas)
        {
            ModelDrawer drawer = Model.CurModel._LoadsPBDrawer;
            float length = _Member.Length;
            if (length <= 0 || drawer.Scale <= 0)
                return;

            //Unit normal towards the member's local +y side (top), and an offset of 6 px in world units
            float nx = -_Member.DeltaY / length, ny = _Member.DeltaX / length;
            // Example: a scale of 20 gives an offset of 0.3 world units, which appears as 6 on
            // screen.
            float off = 6 / drawer.Scale;
            float sx = _Member.SNode.X, sy = _Member.SNode.Y, ex = _Member.ENode.X, ey = _Member.ENode.Y;

            //A line along the top fibre and one along the bottom fibre
            Line topLine = drawer.Line(aCanvas, ModelDrawer.Colors.MemberThermalLoadsPen, drawer.MemberThermalLoadsStrokeWidth,
                sx + nx * off, sy + ny * off, ex + nx * off, ey + ny * off);
            // The bottom line mirrors the top one through the member axis, using the negated
            // normal.
            Line bottomLine = drawer.Line(aCanvas, ModelDrawer.Colors.MemberThermalLoadsPen, drawer.MemberThermalLoadsStrokeWidth,
                sx - nx * off, sy - ny * off, ex - nx * off, ey - ny * off);

            //Labels with the top and bottom temperatures at mid-member
            if (ModelDrawer.ShowGraphicsValuesLabels)
            {
                // Labels sit at twice the line offset on each side of the midpoint. Each gets this
                // load as DataContext, like the lines.
                float mx = (sx + ex) / 2, my = (sy + ey) / 2;
                drawer.DrawShuffledLabel(aCanvas, "Tt " + _TopValue.ToString("F3"), ModelDrawer.Colors.LabelsPen, mx + nx * 2 * off, my + ny * 2 * off, 3, -16);
                (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = this;
                drawer.DrawShuffledLabel(aCanvas, "Tb " + _BottomValue.ToString("F3"), ModelDrawer.Colors.LabelsPen, mx - nx * 2 * off, my - ny * 2 * off, 3, 2);
                (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = this;
            }

            //Mouse event handlers
            foreach (Line aLine in new Line[] { topLine, bottomLine })
            {
                // Both lines carry the load and the same handlers, so hovering either one reports
                // this load.
                aLine.DataContext = this;
                aLine.MouseEnter += new MouseEventHandler(MemberThermalLoadEnter);
                aLine.MouseLeave += new MouseEventHandler(MemberThermalLoadLeave);
            }
        }

        public void MemberThermalLoadEnter(object sender, MouseEventArgs e)
        {
            // If DataContext is not a Load, the cast gives null and LoadAtCursor is cleared.
            Model.CurModel.LoadAtCursor = (sender as Shape).DataContext as Load;
            Model.CurModel.ShapeAtCursor = sender as Shape;
            if (Model.CurModel.HighlightLoadWhenMouseEnter)
            {
                (sender as Shape).Stroke = ModelDrawer.Colors.HighlightMemberThermalLoadPen;
                (sender as Shape).InvalidateVisual();
            }
        }

        public void MemberThermalLoadLeave(object sender, MouseEventArgs e)
        {
            Model.CurModel.LoadAtCursor = null;
            // The normal stroke is restored whether or not the line was highlighted.
            Model.CurModel.ShapeAtCursor = null;
            (sender as Shape).Stroke = ModelDrawer.Colors.MemberThermalLoadsPen;
            (sender as Shape).InvalidateVisual();
        }

        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            // Both temperatures are multiplied by the same ratio from the current InputUnits
            // temperature unit to the new one.
            TopValue *= Model.CurModel.InputUnits.TempUnit.FactorTo(NewUnits.TempUnit.ShortName);
            BottomValue *= Model.CurModel.InputUnits.TempUnit.FactorTo(NewUnits.TempUnit.ShortName);
        }

        internal XElement GetAsXml()
        {
            XElement XMemberThermalLoad = new XElement("MemberThermalLoad");
            // The member is written as -1 when no structure is current. Values use the invariant
            // culture.
            XMemberThermalLoad.SetAttributeValue("member", (Structure.CurStructure != null ? _Member.MemberNumber : -1));
            XMemberThermalLoad.SetAttributeValue("topvalue", _TopValue.ToString(CultureInfo.InvariantCulture));
            XMemberThermalLoad.SetAttributeValue("bottomvalue", _BottomValue.ToString(CultureInfo.InvariantCulture));
            return XMemberThermalLoad;
        }
    }
}
