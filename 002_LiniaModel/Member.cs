using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

namespace LiniaModel
{
    /// <summary>
    /// Represents a Member.
    /// </summary>
    [Serializable]
    public class Member
    {
        #region fields

        /// <summary>
        /// The section of the member
        /// </summary>
        private Section _Sec;

        /// <summary>
        /// The starting node of the member.
        /// </summary>
        private Node _SNode;

        /// <summary>
        /// The end node of the member.
        /// </summary>
        private Node _ENode;

        /// <summary>
        /// The degrees of freedom released at the starting node.
        /// </summary>
        private DOF _SReleases;

        /// <summary>
        /// The degrees of freedom released at the end node.
        /// </summary>
        private DOF _EReleases;
        #endregion

        /// <summary>
        /// The Starting node.
        /// </summary>
        public Node SNode { get { return _SNode; } set { _SNode = value; } }

        /// <summary>
        /// The end node.
        /// </summary>
        public Node ENode { get { return _ENode; } set { _ENode = value; } }

        /// <summary>
        /// The Section.
        /// </summary>
        public Section Sec
        {
            get { return _Sec; }
            // The event fires after the new section is stored, so handlers see the new Sec and get
            // the old one in the args. It fires even when the same section is assigned again.
            set
            {
                //call SectionChanged event - work only if event is initialized (not null)
                Section oldSec = _Sec;
                _Sec = value;
                if (SectionChanged != null)
                {
                    SectionChanged(this, new SectionEventArgs(oldSec));
                }
            }
        }

        /// <summary>
        /// the degree of freedom released at the starting node.
        /// </summary>
        public DOF SReleases { get { return _SReleases; } set { _SReleases = value; } }

        /// <summary>
        /// Is the x degree of freedom released at the starting node.
        /// </summary>
        public bool SDx
        {
            get
            {
                return (SReleases.HasFlag(DOF.Dx));
            }
            set
            {
                // Sets or clears only the Dx bit and leaves the other released degrees of freedom
                // unchanged.
                if (value) SReleases |= DOF.Dx;
                else SReleases &= ~DOF.Dx;
            }
        }

        /// <summary>
        /// Is the y degree of freedom released at the starting node.
        /// </summary>
        public bool SDy
        {
            get
            {
                return (SReleases.HasFlag(DOF.Dy));
            }
            set
            {
                if (value) SReleases |= DOF.Dy;
                else SReleases &= ~DOF.Dy;
            }
        }

        /// <summary>
        /// Is the rotation degree of freedom released at the starting node.
        /// </summary>
        public bool SGz
        {
            get
            {
                return (SReleases.HasFlag(DOF.Gz));
            }
            set
            {
                if (value) SReleases |= DOF.Gz;
                else SReleases &= ~DOF.Gz;
            }
        }

        /// <summary>
        /// the degree of freedom released at the end node.
        /// </summary>
        public DOF EReleases { get { return _EReleases; } set { _EReleases = value; } }

        /// <summary>
        /// Is the x degree of freedom released at the end node.
        /// </summary>
        public bool EDx
        {
            get
            {
                return (EReleases.HasFlag(DOF.Dx));
            }
            set
            {
                if (value) EReleases |= DOF.Dx;
                else EReleases &= ~DOF.Dx;
            }
        }

        /// <summary>
        /// Is the y degree of freedom released at the end node.
        /// </summary>
        public bool EDy
        {
            get
            {
                return (EReleases.HasFlag(DOF.Dy));
            }
            set
            {
                if (value) EReleases |= DOF.Dy;
                else EReleases &= ~DOF.Dy;
            }
        }

        /// <summary>
        /// Is the rotation degree of freedom released at the end node.
        /// </summary>
        public bool EGz
        {
            get
            {
                return (EReleases.HasFlag(DOF.Gz));
            }
            set
            {
                if (value) EReleases |= DOF.Gz;
                else EReleases &= ~DOF.Gz;
            }
        }

        /// <summary>
        /// Returns the x dimension.
        /// </summary>
        public float DeltaX { get { return ENode.X - SNode.X; } }

        /// <summary>
        /// Returns the y dimension.
        /// </summary>
        public float DeltaY { get { return ENode.Y - SNode.Y; } }

        /// <summary>
        /// Returns the length of the member.
        /// </summary>
        public float Length { get { return (float)Math.Sqrt(DeltaX * DeltaX + DeltaY * DeltaY); } }

        /// <summary>
        /// Return the Ordinal number of the member minus 1.
        /// </summary>
        public int Ord { get { return Structure.CurStructure.Members.IndexOf(this); } }

        /// <summary>
        /// The material of the member.
        /// </summary>
        public Material Mat { get { return Sec.Material; } }

        /// <summary>
        /// Return the number of the member.
        /// </summary>
        public int MemberNumber { get { return Ord + 1; } }

        #region Constructors

        /// <summary>
        /// Create an empty member.
        /// </summary>
        public Member()
        {
            // Until SNode and ENode are set, DeltaX, DeltaY and Length throw. Until Sec is set,
            // Mat throws.
            _SNode = null;
            _ENode = null;
            _Sec = null;
            _SReleases = DOF.None;
            _EReleases = DOF.None;
        }

        /// <summary>
        /// Create a member between 2 nodes with a specific section.
        /// </summary>
        /// <param name="sNode">The start node.</param>
        /// <param name="eNode">The end node.</param>
        /// <param name="secc">The section.</param>
        /// <param name="sReleases">The start releases.</param>
        /// <param name="eReleases">The end releases.</param>
        public Member(Node sNode, Node eNode, Section secc, DOF sReleases, DOF eReleases)
        {
            _SNode = sNode; _ENode = eNode; _Sec = secc ; _SReleases = sReleases; _EReleases = eReleases;
        }

        /// <summary>
        /// Create a member between 2 nodes with specific id's.
        /// </summary>
        /// <param name="sNode">The start node id.</param>
        /// <param name="eNode">The end node id.</param>
        /// <param name="secc">The section id.</param>
        /// <param name="sReleases">The start nodes released degrees of freedom.</param>
        /// <param name="eReleases">The end nodes' released degrees of freedom.</param>
        public Member(int sNode, int eNode, int secc, DOF sReleases, DOF eReleases)
            : this(Structure.CurStructure.Nodes[sNode - 1], Structure.CurStructure.Nodes[eNode - 1], Structure.CurStructure.Sections[secc - 1],
                sReleases, eReleases)
        {
        }

        /// <summary>
        /// The ids in the XML are 1-based and resolved through Structure.CurStructure. Its nodes
        /// and sections must therefore be loaded before members. The releases are the integer value
        /// of the DOF flags.
        /// </summary>
        public Member(XElement XMember)
            : this(int.Parse(XMember.Attribute("startnode").Value), int.Parse(XMember.Attribute("endnode").Value),
            int.Parse(XMember.Attribute("section").Value), (DOF)int.Parse(XMember.Attribute("startreleases").Value), (DOF)int.Parse(XMember.Attribute("endreleases").Value))
        {

        }

        /// <summary>
        /// Creates a new member from another member.
        /// </summary>
        /// <param name="aMember">Member to copy.</param>
        public Member(Member aMember)
            : this(aMember.SNode, aMember.ENode, aMember.Sec, aMember.SReleases, aMember.EReleases)
        {
        }
        #endregion

        #region Drawing Methods
        /// <summary>
        /// Draw the element.
        /// </summary>
        /// <param name="aCanvas">Canvas to draw onto.</param>
        /// <returns>The line drawn.</returns>
        public Line Draw(Canvas aCanvas)
        {
            // The pen is chosen by section index modulo the palette size. For example, section
            // index 7 with 5 pens uses pen 2, so members with the same section share a colour.
            int SecIndex = Model.CurModel.Struct.Sections.IndexOf(Sec) % ModelDrawer.Colors.MembersPens.Count<Brush>();
            Model.CurModel.Struct._CurDrawer.Line(aCanvas, ModelDrawer.Colors.MembersPens[SecIndex], Model.CurModel.Struct._CurDrawer.MembersStrokeWidth, SNode.X, SNode.Y, ENode.X, ENode.Y);
            // Relies on the drawer having appended the new line as the last child of the canvas.
            Line SelectedLine = (Line)aCanvas.Children[aCanvas.Children.Count - 1];
            SelectedLine.MouseEnter += MemberEnter;
            SelectedLine.MouseLeave += MemberLeave;
            SelectedLine.DataContext = this;

            // All labels are anchored at the member midpoint. The last argument offsets them by 0,
            // 15 and 30 so the number, section and material labels stack instead of overlapping.
            float LabelsX = (SNode.X + ENode.X) / 2;
            float LabelsY = (SNode.Y + ENode.Y) / 2;
            if (ModelDrawer.ShowMembersLabels)
            {
                Model.CurModel.Struct._CurDrawer.DrawShuffledLabel(aCanvas, MemberNumber.ToString(), ModelDrawer.Colors.LabelsPen, LabelsX, LabelsY, 3, 0);
                //set the datacontext of a label as the member it represents to allow labels to disappear
                //when their members disappear
                ((aCanvas.Children[aCanvas.Children.Count - 1]) as FrameworkElement).DataContext = SelectedLine;
            }

            if (ModelDrawer.ShowSecLabels)
            {
                Model.CurModel.Struct._CurDrawer.DrawShuffledLabel(aCanvas, Sec.Name, ModelDrawer.Colors.LabelsPen, LabelsX, LabelsY, 3, 15);
                //set the datacontext of a label as the member it represents to allow labels to disappear
                //when their members disappear
                ((aCanvas.Children[aCanvas.Children.Count - 1]) as FrameworkElement).DataContext = SelectedLine;
            }

            if (ModelDrawer.ShowMatLabels)
            {
                Model.CurModel.Struct._CurDrawer.DrawShuffledLabel(aCanvas, Mat == null ? "" : Mat.Name, ModelDrawer.Colors.LabelsPen, LabelsX, LabelsY, 3, 30);
                //set the datacontext of a label as the member it represents to allow labels to disappear
                //when their members disappear
                ((aCanvas.Children[aCanvas.Children.Count - 1]) as FrameworkElement).DataContext = SelectedLine;
            }

            return SelectedLine;
        }

        /// <summary>
        /// ReDraw the element. Overload of draw that deletes the visual children and redraw it.
        /// </summary>
        /// <param name="aCanvas">Canvas to draw onto.</param>
        /// <returns>The line drawn.</returns>
        public Line ReDraw(Canvas aCanvas)
        {
            //remove the line previously representing the object.
            for (int x = 0; x < aCanvas.Children.Count; x++)
            {
                // Only the first shape whose DataContext is this member is removed. The labels
                // carry the line as DataContext, not the member, so they do not match here.
                if (aCanvas.Children[x] is Shape && (((Shape)(aCanvas.Children[x])).DataContext) as Member == this)
                {
                    aCanvas.Children.RemoveAt(x);
                    break;
                }
            }
            return Draw(aCanvas);
        }

        /// <summary>
        /// Event sender for mouse entering the line representing the member.
        /// </summary>
        /// <param name="sender">The line representing the member.</param>
        /// <param name="e">The Mouse Event arguments.</param>
        public void MemberEnter(object sender, MouseEventArgs e)
        {
            // Draw set the line's DataContext to its member, which is what makes this cast hold.
            Model.CurModel.MemberAtCursor = (Member)(sender as Line).DataContext;
            Model.CurModel.ShapeAtCursor = sender as Shape;

            if (Model.CurModel.HighlightMemberWhenMouseEnter)
            {
                (sender as Line).Stroke = ModelDrawer.Colors.HighlightMemberPen;
                (sender as Line).InvalidateVisual();
            }
        }

        /// <summary>
        /// Event sender for mouse leaving the line representing the memeber.
        /// </summary>
        /// <param name="sender">The line representing the member.</param>
        /// <param name="e">The Mouse Event arguments.</param>
        public void MemberLeave(object sender, MouseEventArgs e)
        {
            Model.CurModel.MemberAtCursor = null;
            Model.CurModel.ShapeAtCursor = null;

            //restore the color and redraw the line.
            (sender as Line).Stroke = ModelDrawer.Colors.MembersPens[Model.CurModel.Struct.Sections.IndexOf(Sec) % ModelDrawer.Colors.MembersPens.Count<Brush>()];
            (sender as Line).InvalidateVisual();
        }

        /// <summary>
        /// Each result point lies at Dist along the member from SNode. Its local offsets DeltaX
        /// (along the member) and DeltaY (across it) are rotated by the member angle and scaled.
        /// For a horizontal member (angle 0) a point maps to (SNode.X + Dist + DeltaX*s, SNode.Y +
        /// DeltaY*s). For a vertical member (angle 90°) it maps to (SNode.X - DeltaY*s, SNode.Y +
        /// Dist + DeltaX*s).
        /// </summary>
        internal void DrawDisplaced(Canvas aCanvas, List<MemberPointResults> ResultsList, float ScaleFactor)
        {
            float X1, Y1, X2, Y2;
            float Angle = (float)Math.Atan2(ENode.Y - SNode.Y, ENode.X - SNode.X);

            // Consecutive points are joined, so n results give n-1 segments and fewer than two
            // results draw nothing.
            for (int i = 0; i < ResultsList.Count - 1; i++)
            {
                //calculate X1,Y1,X2,Y2
                X1 = (ENode.X - SNode.X) * ResultsList[i].Dist / Length + SNode.X -
                    ResultsList[i].DeltaY * (float)Math.Sin(Angle) * ScaleFactor + 
                    ResultsList[i].DeltaX * (float)Math.Cos(Angle) * ScaleFactor;

                Y1 = (ENode.Y - SNode.Y) * ResultsList[i].Dist / Length + SNode.Y + 
                    ResultsList[i].DeltaY * (float)Math.Cos(Angle) * ScaleFactor +
                    ResultsList[i].DeltaX * (float)Math.Sin(Angle) * ScaleFactor;

                X2 = (ENode.X - SNode.X) * ResultsList[i + 1].Dist / Length + SNode.X - 
                    ResultsList[i + 1].DeltaY * (float)Math.Sin(Angle) * ScaleFactor +
                    ResultsList[i + 1].DeltaX * (float)Math.Cos(Angle) * ScaleFactor;

                Y2 = (ENode.Y - SNode.Y) * ResultsList[i + 1].Dist / Length + SNode.Y + 
                    ResultsList[i + 1].DeltaY * (float)Math.Cos(Angle) * ScaleFactor +
                    ResultsList[i + 1].DeltaX * (float)Math.Sin(Angle) * ScaleFactor;

                //draw the member.
                Model.CurModel._DisplacementsPBDrawer.Line(aCanvas, ModelDrawer.Colors.MemberDisplacementsPen,
                    Model.CurModel._DisplacementsPBDrawer.MemberDisplacementsStrokeWidth,
                    X1, Y1, X2, Y2);
                (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = this;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when code changes the Member's Section.
        /// </summary>
        [field: NonSerialized]
        public event SectionEventHandler SectionChanged;
        #endregion

        #region Public Methods

        /// <summary>
        /// Compares references, so a different Node object with the same coordinates does not
        /// match.
        /// </summary>
        internal bool ContainsNode(Node aNode)
        {
            return (aNode == SNode || aNode == ENode);
        }

        #endregion


        internal XElement GetAsXml()
        {
            XElement XMember = new XElement("Member");
            // All references are written as 1-based ids, matching the XML constructor. An item
            // missing from its list gives 0, and having no current structure gives -1.
            XMember.SetAttributeValue("id", (Structure.CurStructure != null) ? MemberNumber : -1);
            XMember.SetAttributeValue("startnode", (Structure.CurStructure != null) ? Structure.CurStructure.Nodes.IndexOf(_SNode) + 1 : -1);
            XMember.SetAttributeValue("endnode", (Structure.CurStructure != null) ? Structure.CurStructure.Nodes.IndexOf(_ENode) + 1 : -1);
            XMember.SetAttributeValue("section", (Structure.CurStructure != null) ? Structure.CurStructure.Sections.IndexOf(_Sec) + 1 : -1);
            // The flags are written as an integer so the cast back to DOF restores the same
            // combination.
            XMember.SetAttributeValue("startreleases", (int)_SReleases);
            XMember.SetAttributeValue("endreleases", (int)_EReleases);
            return XMember;
        }
        
    }
}
