/*
 * A concentrated force or moment applied at one point of a member. The single distance field is
 * read as a fraction of member length or as an absolute length, depending on AreDistancesRelative,
 * so that flag and Member must be set before a distance is assigned. Instances come from
 * arguments, from XML or by copying. Draw puts an arrow or arc on a canvas, with hover handlers
 * that report the load under the cursor to the current model. ConvertTo and GetAsXml rescale the
 * values and write them back out.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LiniaModel
{
    [Serializable]
    public class MemberConcLoad : MemberLoad
    {
        /// <summary>
        /// A fraction in [0, 1] of Member.Length when AreDistancesRelative is true, otherwise an
        /// absolute distance in [0, Member.Length]; both setters clamp into that range.
        /// </summary>
        private float _Dist;
        private float _Value;

        /// <summary>
        /// AreDistancesRelative is assigned before the distance so that the matching setter clamps
        /// dist: RelDist to [0, 1], Dist to [0, length].
        /// </summary>
        public MemberConcLoad(Member member, LoadDir dir, bool isGlobal, bool isAForce, bool areDistancesRelative, float value, float dist)
        {
            Member = member;
            this.Dir = dir;
            this.IsGlobal = isGlobal;
            this.IsAForce = isAForce;
            this.AreDistancesRelative = areDistancesRelative;
            _Value = value;
            if (this.AreDistancesRelative)
                this.RelDist = dist;
            else
                this.Dist = dist;
        }

        public MemberConcLoad(XElement XMemberConcLoad)
        {
            // The "member" attribute is 1-based, hence the -1. Structure.CurStructure.Members must
            // already be filled when loads are read.
            Member = Structure.CurStructure.Members[int.Parse(XMemberConcLoad.Attribute("member").Value) - 1];
            // An unrecognised direction string leaves Dir at its default value.
            switch (XMemberConcLoad.Attribute("direction").Value)
            {
                case "x": Dir = LoadDir.DirX; break;
                case "y": Dir = LoadDir.DirY; break;
                case "z": Dir = LoadDir.DirZ; break;
            }
            IsGlobal = Boolean.Parse(XMemberConcLoad.Attribute("isglobal").Value);
            IsAForce = Boolean.Parse(XMemberConcLoad.Attribute("isaforce").Value);
            AreDistancesRelative = Boolean.Parse(XMemberConcLoad.Attribute("aredistancesrelative").Value);
            _Value = XmlNumber.Parse(XMemberConcLoad.Attribute("value").Value);
            // startdistance is read in the mode given by the aredistancesrelative attribute parsed
            // just above, matching what GetAsXml writes.
            if (this.AreDistancesRelative)
                this.RelDist = XmlNumber.Parse(XMemberConcLoad.Attribute("startdistance").Value);
            else
                this.Dist = XmlNumber.Parse(XMemberConcLoad.Attribute("startdistance").Value);
        }

        /// <summary>
        /// The distance is copied through the property that matches the flag, so _Dist keeps the
        /// same meaning in the copy.
        /// </summary>
        public MemberConcLoad(MemberConcLoad memberConcLoad)
        {
            Member = memberConcLoad.Member;
            Dir = memberConcLoad.Dir;
            IsGlobal = memberConcLoad.IsGlobal;
            IsAForce = memberConcLoad.IsAForce;
            AreDistancesRelative = memberConcLoad.AreDistancesRelative;
            if (this.AreDistancesRelative)
                this.RelDist = memberConcLoad.RelDist;
            else
                this.Dist = memberConcLoad.Dist;
            _Value = memberConcLoad.Value;
        }

        public MemberConcLoad()
        {
        }

        public float Value { get { return _Value; } set { _Value = value; } }
        /// <summary>
        /// Getter example: relative _Dist 0.25 on a member of length 4 gives 1. Setter in relative
        /// mode: setting 5 on length 4 stores 5/4, clamped to 1.
        /// </summary>
        public float Dist
        {
            get { if (AreDistancesRelative) return _Dist * Member.Length;
                return _Dist;}
            set
            {
                if (AreDistancesRelative)
                {
                    _Dist = value / Member.Length;
                    if (_Dist < 0)
                        _Dist = 0;
                    else if (_Dist > 1)
                        _Dist = 1;
                }
                else
                {
                    // In absolute mode a null Member skips only the upper clamp; negative values
                    // still become 0.
                    _Dist = value;
                    if (_Dist < 0)
                        _Dist = 0;
                    else if (Member != null && _Dist > Member.Length)
                        _Dist = Member.Length;
                }
            }
        }

       /// <summary>
       /// Inverse view of Dist. Setting 0.5 in absolute mode on a member of length 4 stores 2;
       /// reading it back gives 2/4 = 0.5.
       /// </summary>
       public float RelDist
        {
            get
            {
                if (AreDistancesRelative) return _Dist;
                return _Dist / Member.Length;
            }
            set
            {
                if (AreDistancesRelative)
                {
                    _Dist = value;
                    if (_Dist < 0)
                        _Dist = 0;
                    else if (_Dist > 1)
                        _Dist = 1;
                }
                else
                {
                    _Dist = value * Member.Length;
                    if (_Dist < 0)
                        _Dist = 0;
                    else if (_Dist > Member.Length)
                        _Dist = Member.Length;
                }
            }
        }

       /// <summary>
       /// Y forces and all moments start at 90 degrees and X forces at 180. The point is the start
       /// node plus the member's DeltaX/DeltaY scaled by Dist/Length. Forces become an arrow of
       /// length Value * ConcLoadScale. Moments become an arc whose start angle and sweep follow
       /// the sign of Value: positive gives start 135 and sweep 270, negative gives start 405 and
       /// sweep -270.
       /// </summary>
       public Path Draw(Canvas aCanvas)
       {
           float angle = 0;
           if ((this.Dir == LoadDir.DirY)||(!IsAForce))
               angle = 90;
           else
               angle = 180;

           // Local forces and every moment are turned by the member's angle, which is atan2 of end
           // minus start nodes converted to degrees.
           if ((!IsGlobal)||(!IsAForce))
                angle -= (float)(Math.Atan2(Member.ENode.Y - Member.SNode.Y, Member.ENode.X - Member.SNode.X) * 180 / Math.PI); //Local referential of the member.

           float x = this.Member.SNode.X + this.Member.DeltaX * this.Dist / this.Member.Length;
           float y = this.Member.SNode.Y + this.Member.DeltaY * this.Dist / this.Member.Length;
           Path anArrow;

           if (IsAForce)
           {
               anArrow = Model.CurModel._LoadsPBDrawer.DrawConcForce(aCanvas, ModelDrawer.Colors.MemberConcLoadsPen, Model.CurModel._LoadsPBDrawer.MemberConcLoadsStrokeWidth, x, y, this.Value * Model.CurModel._LoadsPBDrawer.ConcLoadScale, Model.CurModel._LoadsPBDrawer.ConcLoadArrowSize, angle);
               if (ModelDrawer.ShowGraphicsValuesLabels)
               {
                   // The label sits at the far end of the arrow, found with the same angle and
                   // scaled length. Its DataContext is set so ReDraw can find and remove it.
                   Model.CurModel._LoadsPBDrawer.DrawShuffledLabel(aCanvas, this.Value.ToString("F3"), ModelDrawer.Colors.LabelsPen, (float)(x + this.Value * Model.CurModel._LoadsPBDrawer.ConcLoadScale * Math.Cos(angle * Math.PI / 180)), (float)(y - this.Value * Model.CurModel._LoadsPBDrawer.ConcLoadScale * Math.Sin(angle * Math.PI / 180)), 3, -16);
                   ((aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement)).DataContext = this;
               }
           }
           else
           {
               anArrow = Model.CurModel._LoadsPBDrawer.Arc(aCanvas, ModelDrawer.Colors.MemberConcLoadsPen, Model.CurModel._LoadsPBDrawer.MemberConcLoadsStrokeWidth, x, y, Model.CurModel._LoadsPBDrawer.MomentSize, 270 - 135 * Math.Sign(this.Value), 270 * Math.Sign(this.Value), true);
               if (ModelDrawer.ShowGraphicsValuesLabels)
               {
                   Model.CurModel._LoadsPBDrawer.DrawShuffledLabel(aCanvas, this.Value.ToString("F3"), ModelDrawer.Colors.LabelsPen, x, y, 3, -Model.CurModel._LoadsPBDrawer.MomentSize - 3);
                   ((aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement)).DataContext = this;
               }
           }

           // Tying the shape to this load lets the hover handlers and ReDraw find the load again.
           anArrow.DataContext = this;
           //Add handlers
           anArrow.MouseEnter += new MouseEventHandler(this.MemberConcLoadEnter);
           anArrow.MouseLeave += new MouseEventHandler(this.MemberConcLoadLeave);
           return anArrow;
       }

       /// <summary>
       /// Removes every canvas child whose DataContext is this load, both arrow and label. It steps
       /// i back after each removal so the next child is not skipped, then draws again.
       /// </summary>
       public Path ReDraw(Canvas aCanvas)
       {
           for (int i = 0; i < aCanvas.Children.Count; i += 1)
           {
               if ((aCanvas.Children[i] as FrameworkElement).DataContext == this)
               {
                   aCanvas.Children.RemoveAt(i);
                   i -= 1;
               }
           }
           return this.Draw(aCanvas);
       }

       /// <summary>
       /// Records the load and shape under the cursor in the current model. The stroke is
       /// highlighted only when HighlightLoadWhenMouseEnter is set.
       /// </summary>
       public void MemberConcLoadEnter(object sender, MouseEventArgs e)
       {

           Model.CurModel.LoadAtCursor = (Load)((sender as Shape).DataContext);
           Model.CurModel.ShapeAtCursor = (sender as Shape);

           if (Model.CurModel.HighlightLoadWhenMouseEnter)
           {
               (sender as Shape).Stroke = ModelDrawer.Colors.HighlightMemberConcLoadPen;
               (sender as Shape).InvalidateVisual();
           }
       }

       /// <summary>
       /// Clears the cursor state and restores the normal stroke whether or not it was highlighted.
       /// </summary>
       public void MemberConcLoadLeave(object sender, MouseEventArgs e)
       {

           Model.CurModel.LoadAtCursor = null;
           Model.CurModel.ShapeAtCursor = null;

                   (sender as Shape).Stroke = ModelDrawer.Colors.MemberConcLoadsPen;
               (sender as Shape).InvalidateVisual();

 
       }

        /// <summary>
        /// Converts from the model's current InputUnits, so it has to run while those still
        /// describe the stored values. Relative distances are fractions and are left as they are.
        /// </summary>
        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            if (this.IsAForce)
                Value *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            else
                Value *= Units.MomentUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);

            if (!this.AreDistancesRelative)
                Dist *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
        }

        /// <summary>
        /// The member number is written as -1 when there is no current structure. Numbers use the
        /// invariant culture so the XML reads back the same in any locale.
        /// </summary>
        internal XElement GetAsXml()
        {
            XElement XMemberConcLoad = new XElement("MemberConcLoad");
            XMemberConcLoad.SetAttributeValue("member", (Structure.CurStructure != null ? Member.MemberNumber : -1));
            string direction = "";
            switch (Dir)
            {
                case LoadDir.DirX: direction = "x"; break;
                case LoadDir.DirY: direction = "y"; break;
                case LoadDir.DirZ: direction = "z"; break;
            }
            XMemberConcLoad.SetAttributeValue("direction", direction);
            XMemberConcLoad.SetAttributeValue("isglobal", IsGlobal);
            XMemberConcLoad.SetAttributeValue("isaforce", IsAForce);
            XMemberConcLoad.SetAttributeValue("aredistancesrelative", AreDistancesRelative);
            XMemberConcLoad.SetAttributeValue("value", _Value.ToString(CultureInfo.InvariantCulture));
            if (AreDistancesRelative)
                XMemberConcLoad.SetAttributeValue("startdistance", RelDist.ToString(CultureInfo.InvariantCulture));
            else
                XMemberConcLoad.SetAttributeValue("startdistance", Dist.ToString(CultureInfo.InvariantCulture));
            return XMemberConcLoad;
        }
    }
}
