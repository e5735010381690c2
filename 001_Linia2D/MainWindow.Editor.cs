/*
 * Turns mouse clicks on the Structure and Loads canvases into model edits, according to the chosen
 * editor action and snap. It also pans and zooms whichever canvas is under the mouse or shown. A
 * press is converted to a world point by that canvas's drawer, snapped, then sent to
 * StructureClick or LoadsClick; each edit ends in ModelEdited with the action's name. Multi-click
 * actions keep their progress in FirstNode, FirstMember, PrevPoint and Ghost, which
 * CancelPendingAction clears when the action changes or the model is reset. Window zoom, wheel
 * zoom and fit push the old view onto the drawer's buffer for zoom previous.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using LiniaModel;
using Section = LiniaModel.Section;

namespace Linia2D
{
    /// <summary>
    /// The main window's editor: the actions of Enums.cs carried out by clicks on the Structure and Loads tabs.
    /// </summary>
    public partial class MainWindow
    {
        private EditorActions CurAction = EditorActions.Select;
        private GraphicActions CurGraphicAction = GraphicActions.None;
        private ZoomKind CurZoom = ZoomKind.None;
        private SnapKind CurSnap = SnapKind.None;

        /// <summary>
        /// Select clicks toggle entries in these lists. Move, Rotate, Mirror and Copy give the
        /// ghost copies of them and clear them when the transformation is done.
        /// </summary>
        private List<Node> SelectedNodes = new List<Node>();
        private List<Member> SelectedMembers = new List<Member>();
        private Node FirstNode;            // start of a new member
        private Member FirstMember;        // first member of an intersection or a merge
        /// <summary>
        /// Also the base point from which MoveGhostTo measures a rotation angle.
        /// </summary>
        private Point? PrevPoint;          // previous clicked point, for the perpendicular snap
        private StructureGhost Ghost;      // the selection under a transformation
        private Point DragStart;           // canvas point where a pan or a zoom window starts
        /// <summary>
        /// Made on the first mouse move of a window-zoom drag, in canvas pixels, and dropped on
        /// button up.
        /// </summary>
        private Rectangle ZoomRectangle;

        private void InitEditor()
        {
            // Every value of each enum is offered, and the current choices are shown.
            ActionCB.ItemsSource = Enum.GetValues(typeof(EditorActions));
            ActionCB.SelectedItem = CurAction;
            SnapCB.ItemsSource = Enum.GetValues(typeof(SnapKind));
            SnapCB.SelectedItem = CurSnap;
        }

        // After a new, opened or restored model: the editor starts afresh on it.
        private void ResetEditor()
        {
            TheModel.HighlightNodeWhenMouseEnter = true;
            TheModel.HighlightMemberWhenMouseEnter = true;
            TheModel.HighlightLoadWhenMouseEnter = true;
            SelectedNodes.Clear();
            SelectedMembers.Clear();
            // A first node or ghost left from the old model must not carry over into the new one.
            CancelPendingAction();
            RefreshSections();
        }

        /// <summary>
        /// Rebinds the list to the model's sections. Items.Refresh also shows additions and
        /// removals when ItemsSource is the same list object. The previous section stays selected
        /// if it still exists; otherwise the first is chosen, or null when there are none.
        /// </summary>
        private void RefreshSections()
        {
            Section cur = SectionsCB.SelectedItem as Section;
            SectionsCB.ItemsSource = TheModel.Struct.Sections;
            SectionsCB.Items.Refresh();
            SectionsCB.SelectedItem = TheModel.Struct.Sections.Contains(cur) ? cur : TheModel.Struct.Sections.FirstOrDefault();
        }

        /// <summary>
        /// Abandons a half-done multi-click action; the ghost is erased from the canvas before it
        /// is dropped.
        /// </summary>
        private void CancelPendingAction()
        {
            FirstNode = null;
            FirstMember = null;
            PrevPoint = null;
            if (Ghost != null)
                Ghost.Erase();
            Ghost = null;
        }

        private void ActionCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ActionCB.SelectedItem == null)
                return;
            // A new action drops the pending one, so a start node picked for NewMember is not
            // finished by a click of another action.
            CurAction = (EditorActions)ActionCB.SelectedItem;
            CancelPendingAction();
        }

        private void SnapCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SnapCB.SelectedItem != null)
                CurSnap = (SnapKind)SnapCB.SelectedItem;
        }

        /// <summary>
        /// Each canvas has its own drawer, so pan and zoom are kept per tab. Any canvas not listed
        /// falls through to the moments drawer.
        /// </summary>
        private ModelDrawer DrawerOf(Canvas aCanvas)
        {
            if (aCanvas == StructurePB) return TheModel._StructurePBDrawer;
            if (aCanvas == LoadsPB) return TheModel._LoadsPBDrawer;
            if (aCanvas == DisplacementsPB) return TheModel._DisplacementsPBDrawer;
            if (aCanvas == AxialForcesPB) return TheModel._AxialForcesPBDrawer;
            if (aCanvas == ShearForcesPB) return TheModel._ShearForcesPBDrawer;
            return TheModel._MomentsPBDrawer;
        }

        // The clicked world point moved as the current snap says; a node under the cursor is where a click lands, Origin aside.
        private Point Snap(Point p)
        {
            Member mb = TheModel.MemberAtCursor;
            // With any snap but Origin, a node under the cursor beats the member snaps. With
            // MidPoint, a click on a member's end node returns that node, not the midpoint.
            if (CurSnap != SnapKind.Origin && TheModel.NodeAtCursor != null)
                return new Point(TheModel.NodeAtCursor.X, TheModel.NodeAtCursor.Y);
            switch (CurSnap)
            {
                case SnapKind.Origin:
                    return new Point(0, 0);
                case SnapKind.EndPoint:
                    if (mb != null)
                    {
                        // EndPoint returns the member end nearer the click. For ends (0,0) and
                        // (4,0) and a click at (1,1), the distances are √2 and √10, so (0,0) is
                        // returned; a tie goes to SNode.
                        Point sp = new Point(mb.SNode.X, mb.SNode.Y), ep = new Point(mb.ENode.X, mb.ENode.Y);
                        return (p - sp).Length <= (p - ep).Length ? sp : ep;
                    }
                    break;
                case SnapKind.MidPoint:
                    if (mb != null)
                        return new Point((mb.SNode.X + mb.ENode.X) / 2.0, (mb.SNode.Y + mb.ENode.Y) / 2.0);
                    break;
                case SnapKind.Perpendicular:
                    // Perpendicular drops from the previous clicked point, not the cursor, onto
                    // the member's unbounded line. Without a previous point it falls through to p.
                    if (mb != null && PrevPoint.HasValue)
                        return FootOnMember(mb, PrevPoint.Value, false);
                    break;
                case SnapKind.Nearest:
                    if (mb != null)
                        return FootOnMember(mb, p, true);
                    break;
            }
            // Reached for SnapKind.None, and when a member snap finds no member under the cursor.
            return p;
        }

        // The foot of the perpendicular from p onto the member's line, kept on the member when asked.
        private static Point FootOnMember(Member mb, Point p, bool onMember)
        {
            double dx = mb.ENode.X - mb.SNode.X, dy = mb.ENode.Y - mb.SNode.Y;
            // A zero-length member has no direction, so p is returned as is rather than dividing
            // by zero.
            if (dx == 0 && dy == 0)
                return p;
            // t is the position along SNode→ENode, 0 at SNode and 1 at ENode. With SNode (0,0),
            // ENode (10,0) and p (4,3), t = 40/100 = 0.4, giving (4,0). A p of (12,3) gives t =
            // 1.2, which is clamped to 1, giving (10,0), when onMember is set.
            double t = ((p.X - mb.SNode.X) * dx + (p.Y - mb.SNode.Y) * dy) / (dx * dx + dy * dy);
            if (onMember)
                t = Math.Max(0, Math.Min(1, t));
            return new Point(mb.SNode.X + t * dx, mb.SNode.Y + t * dy);
        }

        // The node at the (snapped) point, else a new node there.
        private Node NodeAtPoint(Point p)
        {
            // A node is added only when NodeAt finds none, so clicks at an existing node reuse it.
            Node nd = TheModel.Struct.NodeAt((float)p.X, (float)p.Y);
            if (nd == null)
            {
                nd = new Node((float)p.X, (float)p.Y);
                TheModel.Struct.AddNode(nd);
            }
            return nd;
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In pan or window-zoom mode a press only starts a drag. Capturing the mouse keeps
            // moves and the release coming to this canvas even outside it. Otherwise the press
            // becomes a snapped world point for the tab's handler, and presses on the result tabs
            // do nothing more.
            Canvas aCanvas = (Canvas)sender;
            DragStart = e.GetPosition(aCanvas);
            if (CurZoom == ZoomKind.Pan || CurZoom == ZoomKind.Window)
            {
                CurGraphicAction = GraphicActions.Zooming;
                aCanvas.CaptureMouse();
                return;
            }
            Point p = Snap(DrawerOf(aCanvas).CanvasToWorld(DragStart));
            if (aCanvas == StructurePB)
                StructureClick(p);
            else if (aCanvas == LoadsPB)
                LoadsClick();
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            Canvas aCanvas = (Canvas)sender;
            Point cp = e.GetPosition(aCanvas);
            ModelDrawer drawer = DrawerOf(aCanvas);
            // A drag whose release never reached this canvas is ended here as if the button came
            // up; the button-up handler does not use its event argument.
            if (CurGraphicAction == GraphicActions.Zooming && e.LeftButton != MouseButtonState.Pressed)
                Canvas_MouseLeftButtonUp(sender, null);
            else if (CurGraphicAction == GraphicActions.Zooming && CurZoom == ZoomKind.Pan)
            {
                // The pixel move is divided by the scale to get world units. Y is added because
                // canvas Y grows downward while world Y grows upward, as the wheel-zoom formula
                // also shows. At scale 10, a 50-pixel move to the right shifts the centre 5 units
                // left, so the drawing follows the cursor.
                drawer.CPX -= (float)((cp.X - DragStart.X) / drawer.Scale);
                drawer.CPY += (float)((cp.Y - DragStart.Y) / drawer.Scale);
                // Resetting the start makes each move pan only by the change since the last one.
                DragStart = cp;
                Redraw();
            }
            else if (CurGraphicAction == GraphicActions.Zooming && CurZoom == ZoomKind.Window)
            {
                if (ZoomRectangle == null)
                {
                    ZoomRectangle = new Rectangle();
                    ZoomRectangle.Stroke = ModelDrawer.Colors.LabelsPen;
                    ZoomRectangle.StrokeDashArray.Add(3);
                    aCanvas.Children.Add(ZoomRectangle);
                }
                // The rectangle runs from the press point to the cursor in whichever direction the
                // drag goes.
                Canvas.SetLeft(ZoomRectangle, Math.Min(cp.X, DragStart.X));
                Canvas.SetTop(ZoomRectangle, Math.Min(cp.Y, DragStart.Y));
                ZoomRectangle.Width = Math.Abs(cp.X - DragStart.X);
                ZoomRectangle.Height = Math.Abs(cp.Y - DragStart.Y);
            }
            else if (Ghost != null && aCanvas == StructurePB)
            {
                // While a transformation is pending, the ghost follows the snapped cursor on the
                // Structure tab.
                MoveGhostTo(Snap(drawer.CanvasToWorld(cp)));
            }
        }

        // The transformation's ghost follows the point: the angle from the base point for a rotation, else the end point.
        private void MoveGhostTo(Point p)
        {
            if (Ghost.Transformation == TransfType.Rotate)
                Ghost.Angle = (float)Math.Atan2(p.Y - PrevPoint.Value.Y, p.X - PrevPoint.Value.X);
            else
                Ghost.EndPoint = p;
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Canvas aCanvas = (Canvas)sender;
            // Only a pan or window-zoom drag ends here; the clicks of editor actions were handled
            // on press.
            if (CurGraphicAction != GraphicActions.Zooming)
                return;
            CurGraphicAction = GraphicActions.None;
            aCanvas.ReleaseMouseCapture();
            if (CurZoom == ZoomKind.Window && ZoomRectangle != null)
            {
                ModelDrawer drawer = DrawerOf(aCanvas);
                // A rectangle of 2 pixels or less on either side is ignored, so a click without a
                // drag does not zoom. Otherwise the view centres on the rectangle, and the scale
                // grows by the smaller size ratio so the whole rectangle stays in view. A 100×50
                // box on an 800×600 canvas multiplies the scale by min(8, 12) = 8.
                if (ZoomRectangle.Width > 2 && ZoomRectangle.Height > 2)
                {
                    PushZoom(drawer);
                    drawer.SetCenterPoint(drawer.CanvasToWorld(Canvas.GetLeft(ZoomRectangle) + ZoomRectangle.Width / 2, Canvas.GetTop(ZoomRectangle) + ZoomRectangle.Height / 2));
                    drawer.Scale *= (float)Math.Min(aCanvas.ActualWidth / ZoomRectangle.Width, aCanvas.ActualHeight / ZoomRectangle.Height);
                }
                // Cleared whether or not it zoomed, so the next drag draws a fresh rectangle.
                ZoomRectangle = null;
                Redraw();
            }
        }

        // Dynamic zoom: the wheel scales about the point under the cursor.
        private void Canvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            Canvas aCanvas = (Canvas)sender;
            ModelDrawer drawer = DrawerOf(aCanvas);
            Point cp = e.GetPosition(aCanvas);
            Point wp = drawer.CanvasToWorld(cp);
            PushZoom(drawer);
            // One notch forward (Delta 120) multiplies the scale by 1.2, and one back divides by
            // it. The centre is then recomputed so the world point wp stays under the cursor: a
            // cursor that is cp.X − width/2 pixels right of centre is that many pixels divided by
            // the scale in world units.
            drawer.Scale *= (float)Math.Pow(1.2, e.Delta / 120.0);
            drawer.CPX = (float)(wp.X - (cp.X - aCanvas.ActualWidth / 2) / drawer.Scale);
            drawer.CPY = (float)(wp.Y + (cp.Y - aCanvas.ActualHeight / 2) / drawer.Scale);
            Redraw();
        }

        private static void PushZoom(ModelDrawer drawer)
        {
            // Centre and scale are saved as one entry; ZoomPreviousBtn takes them back last in,
            // first out.
            drawer.ZoomPreviousBuffer.Add(new Tuple<float, float, float>(drawer.CPX, drawer.CPY, drawer.Scale));
        }

        private void PanTB_Click(object sender, RoutedEventArgs e)
        {
            // Pan and window zoom exclude each other, and unchecking either brings back plain
            // editing clicks.
            WindowZoomTB.IsChecked = false;
            CurZoom = PanTB.IsChecked == true ? ZoomKind.Pan : ZoomKind.None;
        }

        private void WindowZoomTB_Click(object sender, RoutedEventArgs e)
        {
            PanTB.IsChecked = false;
            CurZoom = WindowZoomTB.IsChecked == true ? ZoomKind.Window : ZoomKind.None;
        }

        private void ZoomPreviousBtn_Click(object sender, RoutedEventArgs e)
        {
            ModelDrawer drawer = DrawerOf(CurCanvas);
            // With an empty buffer nothing happens. The restored view is removed from the buffer,
            // so repeated clicks step further back.
            if (drawer.ZoomPreviousBuffer.Count == 0)
                return;
            Tuple<float, float, float> view = drawer.ZoomPreviousBuffer.Last();
            drawer.ZoomPreviousBuffer.RemoveAt(drawer.ZoomPreviousBuffer.Count - 1);
            drawer.SetCenterPoint(view.Item1, view.Item2);
            drawer.Scale = view.Item3;
            Redraw();
        }

        private void FitBtn_Click(object sender, RoutedEventArgs e)
        {
            PushZoom(DrawerOf(CurCanvas));
            FitView();
        }

        // Fits the tab shown to the structure and draws it.
        private void FitView()
        {
            TheModel.SetFrontView(CurCanvas);
            if (CurCanvas == DisplacementsPB)
                DrawReactions();
            // Runs after the view is drawn because it recolours shapes already on the canvas.
            MarkSelection();
        }

        // Shows the selected nodes and members on the Structure tab.
        private void MarkSelection()
        {
            if (CurCanvas != StructurePB)
                return;
            foreach (Shape sh in StructurePB.Children.OfType<Shape>())
            {
                // Shapes are matched to model objects through DataContext: lines to members and
                // ellipses to nodes. Other shapes keep their colours.
                if (sh is Line && SelectedMembers.Contains(sh.DataContext as Member))
                    sh.Stroke = ModelDrawer.Colors.HighlightMemberPen;
                else if (sh is Ellipse && SelectedNodes.Contains(sh.DataContext as Node))
                    sh.Fill = ModelDrawer.Colors.HighlightNodePen;
            }
        }

        private void StructureClick(Point p)
        {
            // Uses the node and member the model reports under the cursor, and p only where a
            // position is needed. Branches that return skip ModelEdited; Select and the first
            // NewMember click redraw the canvas themselves instead.
            Node nd = TheModel.NodeAtCursor;
            Member mb = TheModel.MemberAtCursor;
            switch (CurAction)
            {
                case EditorActions.Select:
                    // A node under the cursor takes priority over a member, and a click on empty
                    // space clears both selections.
                    if (nd != null)
                    {
                        if (!SelectedNodes.Remove(nd)) SelectedNodes.Add(nd);
                    }
                    else if (mb != null)
                    {
                        if (!SelectedMembers.Remove(mb)) SelectedMembers.Add(mb);
                    }
                    else
                    {
                        SelectedNodes.Clear();
                        SelectedMembers.Clear();
                    }
                    Redraw();
                    return;
                case EditorActions.Delete:
                    if (nd != null)
                        TheModel.DeleteNode(nd);
                    else if (mb != null)
                        TheModel.DeleteMember(mb);
                    else
                        return;
                    // Only one of the two was deleted; Remove on a null or absent item just
                    // returns false.
                    SelectedNodes.Remove(nd);
                    SelectedMembers.Remove(mb);
                    break;
                case EditorActions.NewNode:
                    // A click on an existing node adds nothing, so no duplicate node is made.
                    if (TheModel.Struct.NodeAt((float)p.X, (float)p.Y) != null)
                        return;
                    TheModel.Struct.AddNode(new Node((float)p.X, (float)p.Y));
                    break;
                case EditorActions.EditNode:
                    if (nd == null)
                        return;
                    // as a node moved on the canvas: its members' loads follow their new lengths, then the clean-up
                    float nx = nd.X, ny = nd.Y;
                    // Lengths are taken before the dialog, because after a move the members report
                    // their new lengths. AdjustMemberLoads gets the old length and whether the
                    // node is the member's start.
                    List<Tuple<Member, float>> lengths = TheModel.Struct.MembersAtNode[nd].Select(el => new Tuple<Member, float>(el, el.Length)).ToList();
                    EditNodeWindow enw = new EditNodeWindow(nd);
                    enw.Owner = this;
                    // A cancel, or an OK with no change, leaves the model as it was and records
                    // nothing.
                    if (enw.ShowDialog() != true || !enw.NodeChanged)
                        return;
                    if (nd.X != nx || nd.Y != ny)
                    {
                        foreach (Tuple<Member, float> tup in lengths)
                            TheModel.AdjustMemberLoads(tup.Item1, tup.Item1.SNode == nd, tup.Item2);
                        TheModel.DeleteOverlappedNodes();
                        TheModel.DeleteOverlappedMembers();
                        TheModel.DeleteLength0Members();
                    }
                    break;
                case EditorActions.FixedRestraint:
                case EditorActions.PinnedRestraint:
                case EditorActions.XRestraint:
                case EditorActions.YRestraint:
                case EditorActions.NoRestraint:
                    if (nd == null)
                        return;
                    // Fixed restrains all three DOFs, Pinned both translations, X and Y one
                    // translation each, and NoRestraint clears them.
                    nd.Restr = CurAction == EditorActions.FixedRestraint ? DOF.Dx | DOF.Dy | DOF.Gz :
                               CurAction == EditorActions.PinnedRestraint ? DOF.Dx | DOF.Dy :
                               CurAction == EditorActions.XRestraint ? DOF.Dx :
                               CurAction == EditorActions.YRestraint ? DOF.Dy : DOF.None;
                    break;
                case EditorActions.SpringRestraint:
                    if (nd == null)
                        return;
                    EditSpringSupportWindow essw = new EditSpringSupportWindow();
                    essw.Owner = this;
                    if (essw.ShowDialog() != true)
                        return;
                    // The spring is added to the node's supports; the node's Restr is left as it
                    // was.
                    TheModel.Struct.SpringSupports.Add(new SpringSupport(nd, essw.Dir, essw.Stiffness));
                    break;
                case EditorActions.RigidJoint:
                case EditorActions.PinnedJoint:
                    if (nd == null)
                        return;
                    if (CurAction == EditorActions.RigidJoint)
                        nd.IsFixed = true;
                    else
                        nd.IsPinned = true;
                    break;
                case EditorActions.NewMember:
                    if (SectionsCB.SelectedItem == null)
                    {
                        MessageBox.Show("Define a section first (Model, Sections).", "New member", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    // The first click fixes the start node, reusing a node at p or adding one. A
                    // node can therefore be added even if the member is never finished.
                    if (FirstNode == null)
                    {
                        FirstNode = NodeAtPoint(p);
                        PrevPoint = p;
                        ClearResults();
                        Redraw();
                        return;
                    }
                    Node eNode = NodeAtPoint(p);
                    // When AddMember refuses the member, nodes made by NodeAtPoint stay. Either
                    // way the next click starts a new member, and PrevPoint keeps p for a
                    // perpendicular snap.
                    if (!TheModel.Struct.AddMember(new Member(FirstNode, eNode, (Section)SectionsCB.SelectedItem, DOF.None, DOF.None)))
                        MessageBox.Show("There is a member there already, or it would have no length.", "New member", MessageBoxButton.OK, MessageBoxImage.Information);
                    FirstNode = null;
                    PrevPoint = p;
                    break;
                case EditorActions.EditMember:
                    if (mb == null)
                        return;
                    Node oldS = mb.SNode, oldE = mb.ENode;
                    EditMemberWindow emw = new EditMemberWindow(mb);
                    emw.Owner = this;
                    bool? ok = emw.ShowDialog();
                    // If the structure no longer holds the member after the dialog, its ends are
                    // not remapped.
                    if (!TheModel.Struct.Members.Contains(mb))
                        ok = false;
                    // The dialog can move the member to other nodes, so the node-to-members map is
                    // updated for each end that changed.
                    if (ok == true && mb.SNode != oldS)
                    {
                        TheModel.Struct.MembersAtNode[oldS].Remove(mb);
                        TheModel.Struct.MembersAtNode[mb.SNode].Add(mb);
                    }
                    if (ok == true && mb.ENode != oldE)
                    {
                        TheModel.Struct.MembersAtNode[oldE].Remove(mb);
                        TheModel.Struct.MembersAtNode[mb.ENode].Add(mb);
                    }
                    // A change to the nodes counts as an edit even when the dialog was not closed
                    // with OK.
                    if (!((ok == true && emw.MemberChanged) || emw.NodesChanged))
                        return;
                    RefreshSections();
                    break;
                case EditorActions.AssignSection:
                    if (mb == null)
                        return;
                    SectionSelectInGridWindow ssw = new SectionSelectInGridWindow(true);
                    ssw.Owner = this;
                    bool chosen = ssw.ShowDialog() == true && ssw.SectionSelected != null;
                    // The grid dialog can change the sections, so the list is refreshed in any
                    // case, and a change to the sections alone still counts as an edit.
                    RefreshSections();
                    if (chosen)
                        mb.Sec = ssw.SectionSelected;
                    else if (!ssw.SectionsChanged)
                        return;
                    break;
                case EditorActions.RigidEnds:
                case EditorActions.PinnedEnds:
                    if (mb == null)
                        return;
                    // SGz and EGz are both true for PinnedEnds and both false for RigidEnds.
                    mb.SGz = CurAction == EditorActions.PinnedEnds;
                    mb.EGz = CurAction == EditorActions.PinnedEnds;
                    break;
                case EditorActions.SubdivideMember:
                    if (mb == null)
                        return;
                    SubdivideMemberWindow smw = new SubdivideMemberWindow(mb);
                    smw.Owner = this;
                    if (smw.ShowDialog() != true)
                        return;
                    MemberDivider divider = smw.aMemberDivider;
                    // Break points come from the end coordinates taken before any break, so each
                    // is the fraction Dist(i)/Length of the whole member. Each break returns the
                    // part that the next break cuts, Count − 1 breaks are made, and the loop stops
                    // if a break returns null. If Dist gives 3 and 6 with Length 9, t is 1/3 and
                    // then 2/3.
                    float sx = mb.SNode.X, sy = mb.SNode.Y, dx = mb.ENode.X - sx, dy = mb.ENode.Y - sy;
                    Member part = mb;
                    for (int i = 0; i < divider.Count - 1 && part != null; i++)
                    {
                        float t = divider.Dist(i) / divider.Length;
                        part = TheModel.BreakMemberAtPoint(part, new Point(sx + t * dx, sy + t * dy));
                    }
                    break;
                case EditorActions.IntersectMembers:
                case EditorActions.MergeMembers:
                    if (mb == null)
                        return;
                    // The first click stores the member, and clicking it again keeps it waiting
                    // for a different second member.
                    if (FirstMember == null || FirstMember == mb)
                    {
                        FirstMember = mb;
                        return;
                    }
                    bool done = CurAction == EditorActions.IntersectMembers ? TheModel.IntersectMembers(FirstMember, mb) : TheModel.MergeMembers(FirstMember, mb);
                    // The pending member is cleared whether or not the operation succeeded, so a
                    // failed pair has to be picked again.
                    FirstMember = null;
                    if (!done)
                    {
                        MessageBox.Show(CurAction == EditorActions.IntersectMembers ? "The members do not cross." : "The members are not in line and touching.", CurAction.ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    SelectedMembers.Clear();
                    break;
                case EditorActions.Move:
                case EditorActions.Rotate:
                case EditorActions.Mirror:
                case EditorActions.Copy:
                    // The first click, with something selected, builds the ghost from copies of
                    // the selection, based at p; mouse moves then drag it.
                    if (Ghost == null)
                    {
                        if (SelectedNodes.Count == 0 && SelectedMembers.Count == 0)
                        {
                            MessageBox.Show("Select the nodes and members first.", CurAction.ToString(), MessageBoxButton.OK, MessageBoxImage.Information);
                            return;
                        }
                        TransfType tt = CurAction == EditorActions.Move ? TransfType.Move : CurAction == EditorActions.Rotate ? TransfType.Rotate :
                                        CurAction == EditorActions.Mirror ? TransfType.Mirror : TransfType.Copy;
                        PrevPoint = p;
                        Ghost = new StructureGhost(StructurePB, ModelDrawer.Colors.HighlightMemberPen, new List<Node>(SelectedNodes), new List<Member>(SelectedMembers), tt, p);
                        return;
                    }
                    MoveGhostTo(p);
                    // a click on the base point ends no transformation: the ghost waits for the end point
                    if (Ghost.Transformation != TransfType.Rotate && Ghost.EndsOnBasePoint)
                        return;
                    // The second click applies the transformation, removes the ghost and clears
                    // the selection; PrevPoint keeps the point for the next perpendicular snap.
                    Ghost.ExecuteTransformation();
                    Ghost.Erase();
                    Ghost = null;
                    PrevPoint = p;
                    SelectedNodes.Clear();
                    SelectedMembers.Clear();
                    break;
                default:
                    return;
            }
            // Every branch that reaches here changed the model, and the action name labels the
            // edit.
            ModelEdited(CurAction.ToString());
        }

        // Load actions, on the Loads tab, act on the current load case.
        private void LoadsClick()
        {
            LoadCase lc = TheModel.CurLoadCase;
            Node nd = TheModel.NodeAtCursor;
            Member mb = TheModel.MemberAtCursor;
            Load ld = TheModel.LoadAtCursor;
            // Without a current load case, no load action does anything.
            if (lc == null)
                return;
            switch (CurAction)
            {
                case EditorActions.Delete:
                    // Each kind of load lives in its own list of the case. Anything else under the
                    // cursor, or nothing, ends the click.
                    if (ld is NodeLoad) lc.NodeLoads.Remove((NodeLoad)ld);
                    else if (ld is NodalDisplacement) lc.NodalDisplacements.Remove((NodalDisplacement)ld);
                    else if (ld is MemberDistrLoad) lc.MemberDistrLoads.Remove((MemberDistrLoad)ld);
                    else if (ld is MemberConcLoad) lc.MemberConcLoads.Remove((MemberConcLoad)ld);
                    else if (ld is MemberThermalLoad) lc.MemberThermalLoads.Remove((MemberThermalLoad)ld);
                    else return;
                    // Forgotten because the load is no longer in the case.
                    TheModel.LoadAtCursor = null;
                    break;
                case EditorActions.NewNodeLoad:
                    if (nd == null)
                        return;
                    // The dialog starts from a new Y-direction load of 0 on the node, and only OK
                    // adds it.
                    EditNodeLoadWindow enlw = new EditNodeLoadWindow(new NodeLoad(nd, LoadDir.DirY, true, 0));
                    enlw.Owner = this;
                    if (enlw.ShowDialog() != true)
                        return;
                    lc.NodeLoads.Add(enlw.TheNodeLoad);
                    break;
                case EditorActions.NewNodalDisplacement:
                    // A nodal displacement needs a node with at least one restraint.
                    if (nd == null || nd.Restr == DOF.None)
                    {
                        MessageBox.Show("A nodal displacement goes on a restrained node.", "New nodal displacement", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    // The starting direction is Y when RDy is set, else X when RDx is set, else Z.
                    LoadDir dir = nd.RDy ? LoadDir.DirY : nd.RDx ? LoadDir.DirX : LoadDir.DirZ;
                    EditNodalDisplacementWindow endw = new EditNodalDisplacementWindow(new NodalDisplacement(nd, dir, dir != LoadDir.DirZ, 0));
                    endw.Owner = this;
                    if (endw.ShowDialog() != true)
                        return;
                    // Checked after the dialog because the direction can be changed there.
                    if (!CanDisplace(nd, endw.TheNodalDisplacement.Dir))
                    {
                        MessageBox.Show("No support (other than a spring) restrains the node in that direction.", "New nodal displacement", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    lc.NodalDisplacements.Add(endw.TheNodalDisplacement);
                    break;
                case EditorActions.NewMemberLoad:
                    if (mb == null)
                        return;
                    EditMemberLoadsWindow emlw = new EditMemberLoadsWindow(mb);
                    emlw.Owner = this;
                    // The member-loads dialog edits the loads itself, so LoadsChanged alone
                    // decides whether this counts as an edit, whichever button closed it.
                    emlw.ShowDialog();
                    if (!emlw.LoadsChanged)
                        return;
                    break;
                case EditorActions.NewThermalLoad:
                    if (mb == null)
                        return;
                    EditThermalLoadWindow etlw = new EditThermalLoadWindow(0, 0);
                    etlw.Owner = this;
                    if (etlw.ShowDialog() != true)
                        return;
                    lc.MemberThermalLoads.Add(new MemberThermalLoad(mb, etlw.TopValue, etlw.BottomValue));
                    break;
                case EditorActions.EditLoad:
                    // Nothing is recorded when the dialog was cancelled, changed nothing, or there
                    // is no load under the cursor.
                    if (!EditLoad(ld))
                        return;
                    break;
                default:
                    return;
            }
            ModelEdited(CurAction.ToString());
        }

        // A nodal displacement goes on a direction that a support, not a spring, restrains.
        private bool CanDisplace(Node nd, LoadDir dir)
        {
            // Any direction other than X or Y maps to the rotation Gz. A node with Restr Dx | Dy
            // and a spring in Dy can take a displacement in X, but not in Y or Z.
            DOF restr = dir == LoadDir.DirX ? DOF.Dx : dir == LoadDir.DirY ? DOF.Dy : DOF.Gz;
            return nd.Restr.HasFlag(restr) && TheModel.Struct.SpringSupportAtNode(nd, restr) == null;
        }

        // Opens the load's own dialog; true when it changed the load.
        private bool EditLoad(Load ld)
        {
            if (ld is NodeLoad)
            {
                EditNodeLoadWindow w = new EditNodeLoadWindow((NodeLoad)ld);
                w.Owner = this;
                return w.ShowDialog() == true && w.LoadChanged;
            }
            if (ld is NodalDisplacement)
            {
                NodalDisplacement nd = (NodalDisplacement)ld;
                LoadDir oldDir = nd.Dir;
                EditNodalDisplacementWindow w = new EditNodalDisplacementWindow(nd);
                w.Owner = this;
                if (w.ShowDialog() != true || !w.DisplacementChanged)
                    return false;
                // An invalid new direction is reported and the old one put back, with
                // IsADisplacement true for X and Y and false for Z. True is still returned,
                // because the dialog's other changes are kept.
                if (!CanDisplace(nd.Node, nd.Dir))
                {
                    MessageBox.Show("No support (other than a spring) restrains the node in that direction.", "Nodal displacement", MessageBoxButton.OK, MessageBoxImage.Information);
                    nd.Dir = oldDir;
                    nd.IsADisplacement = oldDir != LoadDir.DirZ;
                }
                return true;
            }
            if (ld is MemberLoad)
            {
                EditMemberLoadWindow w = new EditMemberLoadWindow((MemberLoad)ld);
                w.Owner = this;
                return w.ShowDialog() == true && w.LoadChanged;
            }
            if (ld is MemberThermalLoad)
            {
                MemberThermalLoad mtl = (MemberThermalLoad)ld;
                EditThermalLoadWindow w = new EditThermalLoadWindow(mtl.TopValue, mtl.BottomValue);
                w.Owner = this;
                if (w.ShowDialog() != true)
                    return false;
                // Values are copied only on OK, and true is returned even if they are unchanged.
                mtl.TopValue = w.TopValue;
                mtl.BottomValue = w.BottomValue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// These clean-up commands act on the whole model and are always recorded as an edit, even
        /// when nothing was removed.
        /// </summary>
        private void DeleteOverlappedNodesMI_Click(object sender, RoutedEventArgs e)
        {
            TheModel.DeleteOverlappedNodes();
            ModelEdited("Delete overlapped nodes");
        }

        private void DeleteOverlappedMembersMI_Click(object sender, RoutedEventArgs e)
        {
            TheModel.DeleteOverlappedMembers();
            ModelEdited("Delete overlapped members");
        }

        private void DeleteLength0MembersMI_Click(object sender, RoutedEventArgs e)
        {
            TheModel.DeleteLength0Members();
            ModelEdited("Delete length 0 members");
        }

        private void DeleteOrphanNodesMI_Click(object sender, RoutedEventArgs e)
        {
            TheModel.DeleteOrphanNodes();
            ModelEdited("Delete orphan nodes");
        }
    }
}
