/*
 * Previews and then applies a move, copy, rotation or mirror of a selection of nodes and members
 * on a drawing canvas. StructureGhost keeps a parallel list of image nodes, GhostNodes[i] being
 * the image of Nodes[i]. Changing EndPoint or Angle erases the dashed preview lines, recomputes
 * every image node from the base point and redraws them. ExecuteTransformation then writes the
 * result into the current model. MemberDivider and MemberPart split a member length into parts
 * that either have a set length or share the remainder equally; MemberPart reads its divider
 * through the static CurMemberDivider, so parts relate to the divider constructed last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LiniaModel;

namespace Linia2D
{
    public class StructureGhost
    {
        private List<Node> Nodes;
        /// <summary>
        /// Image of each entry of Nodes at the same index; the constructor grows both lists
        /// together, and ApplyTransform and ExecuteTransformation rely on them staying aligned.
        /// </summary>
        private List<Node> GhostNodes;
        private List<Member> Members;
        /// <summary>
        /// The first Members.Count entries match Members by index; for Move and Rotate, lines
        /// joining outside nodes to moved image nodes are appended after them.
        /// </summary>
        private List<GhostMember> GhostMembers;
        private List<System.Windows.Shapes.Line> GhostLines;
        /// <summary>
        /// Members whose end node is selected but whose start node is not, each paired with its
        /// length before the transformation so its loads can be adjusted afterwards.
        /// </summary>
        private List<Tuple<Member, float>> MembersToAdjustLoadsAtEnd;
        private List<Tuple<Member, float>> MembersToAdjustLoadsAtBeginning;
        public TransfType Transformation;
        private Point BasePoint;
        private Point _EndPoint;
        private float _Angle;
        /// <summary>
        /// Translation from BasePoint to EndPoint and its length, set by ApplyTransform.
        /// </summary>
        private double DX; private double DY; private double L;
        /// <summary>
        /// Mirror line coefficients: (B, -A) is the unit direction from BasePoint towards EndPoint,
        /// and Cx shifts the projection so it is measured from BasePoint.
        /// </summary>
        private float A; private float B; private float Cx;
        private ModelDrawer Drawer;
        private Canvas TheCanvas;
        private Brush TheBrush;

        public StructureGhost(Canvas aCanvas, Brush aBrush, List<Node> aNodes, List<Member> aMembers, TransfType aTransformation, Point aBasePoint)
        {
            TheCanvas = aCanvas;
            Drawer = Model.CurModel._StructurePBDrawer;
            TheBrush = aBrush;

            Nodes = aNodes;
            GhostNodes = new List<Node>();
            foreach (Node nd in aNodes)
            {
                GhostNodes.Add(new Node(nd.X, nd.Y));
            }
            Members = aMembers;
            GhostMembers = new List<GhostMember>();
            Node SNode; Node ENode;
            // A member end node not yet selected is appended to Nodes, the list passed in, with a
            // matching image node, so every member end has an image and shared ends reuse one
            // image node.
            foreach (Member mb in aMembers)
            {
                int Index = Nodes.IndexOf(mb.SNode);
                if (Index == -1)
                {
                    Nodes.Add(mb.SNode);
                    SNode = new Node(mb.SNode.X, mb.SNode.Y);
                    GhostNodes.Add(SNode);
                }
                else
                {
                    SNode = GhostNodes[Index];
                }
                Index = Nodes.IndexOf(mb.ENode);
                if (Index == -1)
                {
                    Nodes.Add(mb.ENode);
                    ENode = new Node(mb.ENode.X, mb.ENode.Y);
                    GhostNodes.Add(ENode);
                }
                else
                {
                    ENode = GhostNodes[Index];
                }
                GhostMembers.Add(new GhostMember(SNode, ENode));
            }
            Transformation = aTransformation;
            // Only Move and Rotate change existing nodes, so only they show, and later fix,
            // members joining the selection to the rest of the structure.
            if (Transformation == TransfType.Move || Transformation == TransfType.Rotate)
            {
                MembersToAdjustLoadsAtBeginning = new List<Tuple<Member, float>>();
                MembersToAdjustLoadsAtEnd = new List<Tuple<Member, float>>();
                for (int i = 0; i < Nodes.Count(); i++)
                {
                    // A member with both ends selected is skipped, as it moves whole and is
                    // already in GhostMembers; one with a single selected end gets a line from its
                    // fixed node to the moving image node.
                    foreach (Member mb in Model.CurModel.Struct.MembersAtNode[Nodes[i]])
                    {
                        if (!Nodes.Contains(mb.SNode))
                        {
                            MembersToAdjustLoadsAtEnd.Add(new Tuple<Member, float>(mb, mb.Length));
                            GhostMembers.Add(new GhostMember(mb.SNode, GhostNodes[i]));
                        }
                        else if (!Nodes.Contains(mb.ENode))
                        {
                            MembersToAdjustLoadsAtBeginning.Add(new Tuple<Member, float>(mb, mb.Length));
                            GhostMembers.Add(new GhostMember(GhostNodes[i], mb.ENode));
                        }
                    }
                }
                
            }
            BasePoint = aBasePoint;
            GhostLines = new List<Line>();
        }

        private void ApplyTransform()
        {
            DX = EndPoint.X - BasePoint.X;
            DY = EndPoint.Y - BasePoint.Y;
            L = Math.Sqrt(DX * DX + DY * DY);
            A = (float)(- DY / L); B = (float)(DX/L);
            Cx = (float)(- BasePoint.X * B + BasePoint.Y * A);
            for (int i = 0; i < Nodes.Count(); i++)
            {
                GetImage(Nodes[i], GhostNodes[i]);
            }
        }

        public void Draw()
        {
            // Only the list is cleared here; lines from the previous draw must already have been
            // removed from the canvas by Erase, as the property setters do.
            GhostLines.Clear();
            foreach (GhostMember gm in GhostMembers)
            {
                Line mline = Drawer.Line(TheCanvas, TheBrush, 1, gm.SNode.X, gm.SNode.Y, gm.ENode.X, gm.ENode.Y);
                mline.DataContext = this;
                mline.StrokeDashArray.Add(3);
                // Hit testing is off so the dashed preview lines do not catch mouse input meant
                // for the canvas beneath.
                mline.IsHitTestVisible = false;
                GhostLines.Add(mline);
            }
        }

        public void Erase()
        {
            foreach (Line li in GhostLines)
            {
                TheCanvas.Children.Remove(li);
            }
        }

        private void GetImage(Node SourceNode, Node ImageNode)
        {
            switch (Transformation)
            {
                // Copy previews the same translation as Move; they differ only in
                // ExecuteTransformation.
                case TransfType.Move:
                case TransfType.Copy:
                    ImageNode.X = (float)(SourceNode.X + DX);
                    ImageNode.Y = (float)(SourceNode.Y + DY);
                    break;
                case TransfType.Rotate:
                    // Rotation about BasePoint by _Angle in radians; for example base (0,0) and
                    // angle π/2 take (1,0) to (0,1).
                    ImageNode.X = (float)((SourceNode.X - BasePoint.X) * Math.Cos(_Angle) - (SourceNode.Y - BasePoint.Y) * Math.Sin(_Angle) + BasePoint.X);
                    ImageNode.Y = (float)((SourceNode.X - BasePoint.X) * Math.Sin(_Angle) + (SourceNode.Y - BasePoint.Y) * Math.Cos(_Angle) + BasePoint.Y);
                    break;
                case TransfType.Mirror:
                    // dist is the node's distance from BasePoint measured along the line and (px,
                    // py) that offset as a vector, so BasePoint plus (px, py) is the foot of the
                    // perpendicular and the image is twice that point minus the node. Example:
                    // base (0,0), end (1,0) gives A=0, B=1, Cx=0; node (2,3) has dist 2 and maps
                    // to (2,-3).
                    float dist = SourceNode.X * B - SourceNode.Y * A + Cx; float px = dist * B;  float py = -dist * A;
                    ImageNode.X = (float)(2 * BasePoint.X + 2f * px - SourceNode.X);
                    ImageNode.Y = (float)(2 * BasePoint.Y + 2f * py - SourceNode.Y);
                    break;
            }
        }

        public float Angle
        {
            get
            {
                return _Angle;
            }
            set
            {
                // Redraws only on a real change. Rotate images use only BasePoint and the angle,
                // not the mirror coefficients.
                if (_Angle != value)
                {
                    _Angle = value;
                    Erase();
                    ApplyTransform();
                    Draw();
                }
            }
        }

        public Point EndPoint
        {
            get
            {
                return _EndPoint;
            }
            set
            {
                if (_EndPoint != value)
                {
                    _EndPoint = value;
                    Erase();
                    // Erasing first and skipping the redraw when the end is on the base point
                    // makes the preview vanish rather than dividing by a zero length in
                    // ApplyTransform.
                    if (!EndsOnBasePoint)
                    {
                        ApplyTransform();
                        Draw();
                    }
                }
            }
        }

        // An end point on the base point gives no transformation to draw or carry out.
        public bool EndsOnBasePoint
        {
            get { return Math.Abs(_EndPoint.X - BasePoint.X) <= 0.01 && Math.Abs(_EndPoint.Y - BasePoint.Y) <= 0.01; }
        }

        public void ExecuteTransformation()
        {
            switch (Transformation)
            {
                case TransfType.Move:
                case TransfType.Rotate:
                    for (int i = 0; i < Nodes.Count(); i++)
                    {
                        // Real nodes take the image coordinates, which carries every selected
                        // member with them.
                        Nodes[i].X = GhostNodes[i].X; Nodes[i].Y = GhostNodes[i].Y;
                    }
                    // The boolean tells AdjustMemberLoads which end moved: true for members whose
                    // start node was selected, false for those whose end node was; the stored
                    // length is the one from before the move.
                    foreach (Tuple<Member, float> tup in MembersToAdjustLoadsAtBeginning)
                    {
                        Model.CurModel.AdjustMemberLoads(tup.Item1, true, tup.Item2);
                    }
                    foreach (Tuple<Member, float> tup in MembersToAdjustLoadsAtEnd)
                    {
                        Model.CurModel.AdjustMemberLoads(tup.Item1, false, tup.Item2);
                    }
                    // Moved nodes can land on existing ones, so overlapping nodes and members and
                    // members shrunk to zero length are removed afterwards.
                    Model.CurModel.DeleteOverlappedNodes();
                    Model.CurModel.DeleteOverlappedMembers();
                    Model.CurModel.DeleteLength0Members();
                    break;
                case TransfType.Copy:
                case TransfType.Mirror:
                    for (int i = 0; i < Nodes.Count(); i++)
                    {
                        // An image landing on an existing node reuses it; otherwise a new node
                        // takes the source node's restraints.
                        Node nd = Model.CurModel.Struct.NodeAt(GhostNodes[i].X, GhostNodes[i].Y);
                        if (nd == null)
                        {
                            nd = new Node(GhostNodes[i].X, GhostNodes[i].Y, Nodes[i].Restr, -1);
                            Model.CurModel.Struct.AddNode(nd);
                        }
                        Model.CurModel.CloneNodeLoads(Nodes[i], nd);
                    }
                    // GhostMembers[i] is the image of Members[i]; its end nodes exist in the
                    // structure after the loop above, since the constructor put every member end
                    // into Nodes.
                    for (int i = 0; i < Members.Count(); i++)
                    {
                            Node sNode = Model.CurModel.Struct.NodeAt(GhostMembers[i].SNode.X, GhostMembers[i].SNode.Y);
                            Node eNode = Model.CurModel.Struct.NodeAt(GhostMembers[i].ENode.X, GhostMembers[i].ENode.Y);
                        // A member already running the other way between the image nodes gets
                        // loads through CloneMemberLoadsBackward, since its start and end are
                        // swapped relative to the source member.
                        Member mb = Model.CurModel.Struct.MemberAt(eNode, sNode);
                        if (mb != null)
                        {
                            Model.CurModel.CloneMemberLoadsBackward(Members[i], mb);
                        }
                        else
                        {
                            // Otherwise an existing member in the same direction is reused, or a
                            // new one takes the source member's section and end releases.
                            mb = Model.CurModel.Struct.MemberAt(sNode, eNode);
                            if (mb == null)
                            {
                                mb = new Member(sNode, eNode, Members[i].Sec, Members[i].SReleases, Members[i].EReleases);
                            }
                            Model.CurModel.CloneMemberLoads(Members[i], mb);
                        }
                        Model.CurModel.Struct.AddMember(mb);
                    }
                    break;
            }
        }
    }
    public class GhostMember
    {
        public GhostMember(Node aSNode, Node aENode)
        {
            SNode = aSNode;
            ENode = aENode;
        }
        public Node SNode { get; set; }
        public Node ENode { get; set; }
    }
    public class MemberDivider
    {
        /// <summary>
        /// Set by each constructor call; MemberPart reads lengths and counts through it, so parts
        /// work against the divider constructed last.
        /// </summary>
        public static MemberDivider CurMemberDivider;
        public List<MemberPart> MemberParts;
        public bool LengthsChanged;
        public MemberDivider(float aMemberLength)
        {
            CurMemberDivider = this;
            Length = aMemberLength;
            MemberParts = new List<MemberPart>();
            // Starts with two parts that share the length equally.
            Count = 2;

        }

        public float Length { get; set; }

        public int Count
        {
            get
            {
                return MemberParts.Count;
            }
            set
            {
                // Replaces all parts with new equal parts, dropping any set lengths.
                MemberParts.Clear();
                for (int i = 0; i < value; i++)
                {
                    MemberParts.Add(new MemberPart());
                }
            }
        }

        /// <summary>
        /// Member length minus every part with a set length; equal parts share what is left.
        /// Example: Length 10 with three parts, one set to 4, leaves 6, so each of the two equal
        /// parts is 3.
        /// </summary>
        public float LengthToDivide
        {
            get
            {
                float ld = Length;
                foreach (MemberPart mp in MemberParts)
                {
                    if (!mp.IsEqual)
                    {
                        ld = ld - mp.Length;
                    }
                }
                return ld;
            }
        }

        public int EqualsCount
        {
            get
            {
                return MemberParts.FindAll(FindEquals).Count;
            }
        }

        private static bool FindEquals(MemberPart MP)
        {
            return MP.IsEqual;
        }

        /// <summary>
        /// Distance from the member start to the far end of part partIndex; in the example above
        /// Dist(0)=4, Dist(1)=7, Dist(2)=10, and an index past the last part returns Length.
        /// </summary>
        public float Dist(int partIndex)
        {
            if (partIndex > MemberParts.Count - 1)
            {
                return Length;
            }
            else
            {
                float pos = 0f;
                for (int i = 0; i < partIndex + 1; i++)
                {
                    pos += MemberParts[i].Length;
                }
                return pos;
            }
        }
    }
    public class MemberPart
    {
        /// <summary>
        /// Zero marks an equal part whose length is a share of LengthToDivide; any other value is a
        /// set length.
        /// </summary>
        private float _length;
        public int Number
        {
            get
            {
                // One-based position in the current divider's list.
                return MemberDivider.CurMemberDivider.MemberParts.IndexOf(this) + 1;
            }
        }
        public float RelativeLength
        {
            get
            {
                if (_length == 0)
                {
                    return (MemberDivider.CurMemberDivider.LengthToDivide / MemberDivider.CurMemberDivider.EqualsCount) / MemberDivider.CurMemberDivider.Length;
                }
                else
                {
                    return _length / MemberDivider.CurMemberDivider.Length;
                }
            }
            // The new value is kept only if at least one equal part remains and more than 0.001 of
            // length is still left to share; otherwise it is dropped without notice. ld adds back
            // this part's set length and subtracts the new one, and nsec drops by one when an
            // equal part becomes set. Example: Length 10 with two equal parts, setting one to 0.4
            // gives ld 6 and nsec 1, so it is accepted; then setting the other to 0.6 gives nsec 0
            // and is refused.
            set
            {
                float ld = MemberDivider.CurMemberDivider.LengthToDivide;
                int nsec = MemberDivider.CurMemberDivider.EqualsCount;
                if (_length == 0 && value > 0)
                {
                    nsec--;
                }
                ld = ld + _length - value * MemberDivider.CurMemberDivider.Length;
                if (ld > 0.001 && nsec > 0)
                {
                    _length = value * MemberDivider.CurMemberDivider.Length;
                    MemberDivider.CurMemberDivider.LengthsChanged = true;
                }
            }
        }
        public float Length
        {
            get
            {
                if (_length == 0)
                {
                    return MemberDivider.CurMemberDivider.LengthToDivide / MemberDivider.CurMemberDivider.EqualsCount;
                }
                else
                {
                    return _length;
                }
            }
            set
            {
                // Goes through RelativeLength so the same checks apply; a value of 0 turns the
                // part back into an equal part.
                RelativeLength = value / MemberDivider.CurMemberDivider.Length;
            }
        }
        public bool IsEqual
        {
            get
            {
                if (_length != 0)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
