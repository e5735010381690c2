/*
 * Models a joint of a plane frame: its rounded coordinates, which freedoms (Dx, Dy, Gz) are
 * restrained, and how it is drawn and stored as XML. Almost everything goes through the shared
 * Structure.CurStructure and Model.CurModel. Setting Restr keeps the structure's Supports list in
 * step and prunes spring supports and prescribed displacements whose direction is no longer
 * restrained. Draw puts support symbols and a circle on a WPF canvas and ties the symbols to the
 * circle through DataContext, so ReDraw can find and remove them before drawing again. GetAsXml
 * and the XElement constructor use the same attribute names.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;



namespace LiniaModel
{
    [Serializable]
    public class Node
    {
        /// <summary>
        /// Stored rounded to five decimals by the main constructor; the X and Y setters and
        /// ConvertTo write without rounding.
        /// </summary>
        float _X;   // coordenadas globales del nodo (nudo)
        float _Y;
        /// <summary>
        /// Set to -1 by the two-argument constructor; unlike Ord, it does not follow the node's
        /// position in the Nodes list.
        /// </summary>
        int _OrdN;   // número (N) creciente que siempre me permite saber el nodo de cada elemento
        DOF _restr;   // restricciones de desplazamiento del nodo:(x,y,gir) con (x,y) en distancia y gir en rad

        /// <summary>
        /// Kept out of serialisation, so after deserialising it is null until NodeEnter stores a
        /// brush in it.
        /// </summary>
        [NonSerialized]
        Brush NodeFillBrushWhenMouseEnter;  // para guardar el color del nodo cuando el GUI muestra la posibilidad de incluir una nueva carga


        /// <summary>
        /// The coordinates are rounded before anything else. Restr is assigned through its
        /// property, so a restrained node that is already in Nodes is added to Supports here.
        /// </summary>
        public Node(float x, float y,DOF restr, int ordN)
        {
            _X = (float)Math.Round(x, 5); _Y = (float)Math.Round(y, 5);
            Restr = restr;
            _OrdN = ordN;

            // If another node already sits at (x, y), the structure's drawing limits are left as
            // they are.
            if (Structure.CurStructure.NodeAt(x, y) != null) return;


            // When this node is first in Nodes, the limits restart as a zero-size rectangle at its
            // point; otherwise the point is merged in, e.g. limits (0,0,4,3) and a node at (6,-1)
            // give (0,-1,6,4).
            if (Structure.CurStructure.Nodes.IndexOf(this) == 0)
            {
                Structure.CurStructure.Limits.X = x;
                Structure.CurStructure.Limits.Y = y;
                Structure.CurStructure.Limits.Width = 0;
                Structure.CurStructure.Limits.Height = 0;
            }
            else
            {
                Structure.CurStructure.Limits = Rect.Union(Structure.CurStructure.Limits, new Rect(x, y, 0, 0));
            }
        }

        /// <summary>
        /// Copies the coordinates and OrdN as they are, without rounding or touching the limits;
        /// Restr goes through the property, so the Supports bookkeeping runs for the copy.
        /// </summary>
        public Node(Node aNode)
        {
            _X = aNode.X;
            _Y = aNode.Y;
            Restr = aNode.Restr;
            _OrdN = aNode.OrdN;
        }

        public Node(float x, float y) : this(x, y, DOF.None, -1) { }

        /// <summary>
        /// Reads x and y through the two-argument constructor, then ORs each true constraint flag
        /// straight into _restr, so the Restr setter's Supports and pruning logic does not run for
        /// these flags.
        /// </summary>
        public Node(XElement XNode) : this(XmlNumber.Parse(XNode.Attribute("x").Value), XmlNumber.Parse(XNode.Attribute("y").Value))
        {
            if (bool.Parse(XNode.Attribute("txconstraint").Value)) _restr |= DOF.Dx;
            if (bool.Parse(XNode.Attribute("tyconstraint").Value)) _restr |= DOF.Dy;
            if (bool.Parse(XNode.Attribute("gzconstraint").Value)) _restr |= DOF.Gz;
        }

        #region Campos públicos
        #region Property X
        public float X
        {
            get { return _X; }
            set
            {
                _X = value;
            }
        }
        #endregion
        #region Property Y
        public float Y
        {
            get { return _Y; }
            set
            {
                _Y = value;
            }
        }
        #endregion

        /// <summary>
        /// Zero-based position in the current structure's Nodes, or -1 when the node is not in it.
        /// </summary>
        public int Ord
        {
            get { return Structure.CurStructure.Nodes.IndexOf(this); }
        }

        /// <summary>
        /// One-based number used for labels and XML ids; it is 0 for a node outside Nodes.
        /// </summary>
        public int NodeNumber
        {
            get { return Ord + 1; }
        }
        #region Property OrdN
        public int OrdN
        {
            get { return _OrdN; }
            set { _OrdN = value; }
        }
        #endregion

        #region Property Restr
        public DOF Restr
        {
            get
            {
                return _restr;
            }
            set
            {

                // Nothing happens when the value is unchanged, so the pruning below runs only on a
                // real change.
                if (_restr != value)
                {
                    // Entering or leaving the unrestrained state adds the node to Supports or
                    // removes it from there; a node not yet in Nodes is not added.
                    if (_restr == DOF.None)
                    {
                        if (Structure.CurStructure.Nodes.Contains(this)) Structure.CurStructure.Supports.Add(this);
                    }
                    else if (value == DOF.None)
                    {
                        Structure.CurStructure.Supports.Remove(this);
                    }

                    _restr = value;

                    // si ya no hay restricción en este sentido, los muelles desaparecen
                    List<SpringSupport> bssToRemove = new List<SpringSupport>();
                    // Matches are collected first and removed afterwards, so the collection is not
                    // changed while the foreach walks it. E.g. going from Dx|Dy to Dx drops a Dy
                    // spring on this node.
                    foreach (SpringSupport ss in Structure.CurStructure.SpringSupports)
                    {
                        if (ss.Node == this && !this._restr.HasFlag(ss.RestrDir)) bssToRemove.Add(ss);
                    }
                    // bajo este procedimiento no se actualiza la lista cuando se ha borrado un elemento anterior.
                    foreach (SpringSupport ss in bssToRemove)
                    {
                        Structure.CurStructure.SpringSupports.Remove(ss);
                    }

                    // si ya no hay restricción en este sentido, los desplazamientos prescritos desaparecen

                    List<NodalDisplacement> bsnToRemove = new List<NodalDisplacement>();
                    DOF restrnd;

                    // Each load case is scanned. A prescribed displacement on this node is dropped
                    // when its direction is no longer restrained, with DirX mapped to Dx, DirY to
                    // Dy and DirZ to Gz.
                    foreach (LoadCase lc in Model.CurModel.LoadCases)
                    {
                        foreach (NodalDisplacement nd in lc.NodalDisplacements)
                        {
                            restrnd = DOF.None;
                            switch (nd.Dir)
                            {
                                case LoadDir.DirX: restrnd = DOF.Dx; break;
                                case LoadDir.DirY: restrnd = DOF.Dy; break;
                                case LoadDir.DirZ: restrnd = DOF.Gz; break;
                            }

                            if (nd.Node == this && !this._restr.HasFlag(restrnd)) bsnToRemove.Add(nd);
                        }
                        // Removal happens after the inner loop, for the same reason as with the
                        // springs.
                        foreach (NodalDisplacement nd in bsnToRemove)
                        {
                            lc.NodalDisplacements.Remove(nd);
                        }
                    }
                }
            }
        }

        public string RestrString
        {
            get
            {
                // Uses the enum's own text with commas turned into '|', e.g. a text of "Dx, Gz"
                // becomes "Dx| Gz".
                return Restr.ToString().Replace(',', '|');
            }
        }

        public bool RDx
        {
            get
            {
                return (_restr.HasFlag(DOF.Dx));
            }
            // RDx, RDy and RGz each set or clear one flag through Restr, so turning one off also
            // removes springs and prescribed displacements in that direction.
            set
            {
                if (value)
                {
                    Restr = Restr | DOF.Dx;
                }
                else
                {
                    Restr = Restr & ~DOF.Dx;
                }
            }
        }
        public bool RDy
        {
            get
            {
                return (_restr.HasFlag(DOF.Dy));
            }
            set
            {
                if (value)
                {
                    Restr = Restr | DOF.Dy;
                }
                else
                {
                    Restr = Restr & ~DOF.Dy;
                }
            }
        }
        public bool RGz
        {
            get
            {
                return (_restr.HasFlag(DOF.Gz));
            }
            set
            {
                if (value)
                {
                    Restr = Restr | DOF.Gz;
                }
                else
                {
                    Restr = Restr & ~DOF.Gz;
                }
            }
        }
        #endregion
        #endregion

        // IsPinned devuelve true si en el nodo concurren menos de dos barras sin liberación de giro
        public bool IsPinned
        {
            // A node outside the structure counts as pinned. Otherwise each member end at this
            // node without a rotation release is counted. The node is pinned when fewer than two
            // such ends meet and, if rotation is restrained, none do. E.g. one unreleased end
            // gives pinned when RGz is false but fixed when RGz is true; two unreleased ends
            // always give fixed.
            get
            {
                if (!Structure.CurStructure.Nodes.Contains(this)) return true;
                int numUnreleased = 0;

                foreach (Member aMember in Structure.CurStructure.MembersAtNode[this])
                {
                    // SNode decides which end of the member touches this node; any other member is
                    // treated as ending here.
                    if (aMember.SNode == this)
                    {
                        if (!aMember.SReleases.HasFlag(DOF.Gz)) numUnreleased++;
                    }
                    else
                    {
                       if (!aMember.EReleases.HasFlag(DOF.Gz)) numUnreleased++;
                    }                   
                }
                return numUnreleased < 2 && (!RGz || numUnreleased <= 0);
            }
            // Writes the value to SGz or EGz of every member at this node, depending on which of
            // its ends touches the node.
            set
            {
                foreach (Member aMember in Structure.CurStructure.MembersAtNode[this])
                {
                    if (aMember.SNode == this)
                    {
                        aMember.SGz = value;
                    }
                    else
                    {
                        aMember.EGz = value;
                    }
                }
            }
        }

        /// <summary>
        /// Plain negation of IsPinned, both when reading and when writing.
        /// </summary>
        public bool IsFixed
        {
            get
            {
                return !IsPinned;
            }
            set
            {
                IsPinned = !value;
            }
        }

        public Ellipse Draw(Canvas aCanvas)
        {
            // A spring also sets its direction on the node, so spring directions are toggled back
            // out of the restraint flags and only rigid restraints get a support symbol. E.g.
            // Dx|Dy with a Dy spring leaves Dx and draws the X support.
            DOF rigidRestr = Restr;
            IEnumerable<SpringSupport> springs = from ss in Model.CurModel.Struct.SpringSupports
                                            where ss.Node == this
                                            select ss;
            foreach (SpringSupport spring in springs)
            {
                rigidRestr ^= spring.RestrDir;
            }
            List<Shape> Dependants = new List<Shape>();

            // Combinations not listed here, such as Gz alone or no restraint, draw no support
            // symbol.
            switch (rigidRestr)
            {
                case DOF.Dx:
                case DOF.Dx|DOF.Gz: // support X

                    Model.CurModel.Struct._CurDrawer.DrawSimple(aCanvas, ModelDrawer.Colors.SupportsPen, Model.CurModel.Struct._CurDrawer.SupportsSize, this.X, this.Y, true);
                    // Takes the last five canvas children as the symbol's shapes, so this count
                    // has to agree with the number of shapes DrawSimple adds.
                    for (int i = 1; i < 6; i++)
                    {
                        Dependants.Add(aCanvas.Children[(aCanvas.Children.Count - i)] as Shape);
                    }

                    break;

                case DOF.Dy:
                case DOF.Dy| DOF.Gz: // support Y
                    Model.CurModel.Struct._CurDrawer.DrawSimple(aCanvas, ModelDrawer.Colors.SupportsPen, Model.CurModel.Struct._CurDrawer.SupportsSize, this.X, this.Y, false);


                    for (int i = 1; i < 6; i++)
                    {
                        Dependants.Add(aCanvas.Children[(aCanvas.Children.Count - i)] as Shape);
                    }

                    break;
                case DOF.Dx|DOF.Dy: // anclaje a tierra. Support X,Y
                    Model.CurModel.Struct._CurDrawer.DrawPinnedToGround(aCanvas, ModelDrawer.Colors.SupportsPen, Model.CurModel.Struct._CurDrawer.SupportsSize, this.X, this.Y);

                    // Three shapes are taken for the pinned-to-ground symbol.
                    for (int i = 1; i < 4; i++)
                    {
                        Dependants.Add(aCanvas.Children[(aCanvas.Children.Count - i)] as Shape);
                    }

                    break;
                case DOF.Dx | DOF.Dy | DOF.Gz: // support X,Y

                    Model.CurModel.Struct._CurDrawer.DrawGround(aCanvas, ModelDrawer.Colors.SupportsPen, Model.CurModel.Struct._CurDrawer.SupportsSize, this.X, this.Y, true);

                    for (int i = 1; i < 6; i++)
                    {
                        Dependants.Add(aCanvas.Children[(aCanvas.Children.Count - i)] as Shape);
                    }
                    break;
                default:
                    break;
            }


            Ellipse newNode = Model.CurModel.Struct._CurDrawer.Circle(aCanvas, ModelDrawer.Colors.NodesPen,
                Model.CurModel.Struct._CurDrawer.NodesStrokeWidth, this.X, this.Y, Model.CurModel.Struct._CurDrawer.NodeSize);

            newNode.MouseEnter += new MouseEventHandler(NodeEnter);
            newNode.MouseLeave += new MouseEventHandler(NodeLeave);


            // Fixed nodes are filled solid; pinned ones get the canvas background, so they look
            // hollow.
            if (IsFixed) newNode.Fill = ModelDrawer.Colors.NodesPen;
            else newNode.Fill = aCanvas.Background;

            // The circle points to this node, while the support shapes and the label point to the
            // circle. ReDraw and Model.GetDependantShapes use this chain to find everything that
            // belongs to the node.
            newNode.DataContext = this;
            newNode.InvalidateVisual();

            foreach (Shape item in Dependants)
            {
                item.DataContext = newNode;
            }

            if (ModelDrawer.ShowNodesLabels)
            {
                // The label is the last child after DrawShuffledLabel, so it is tied to the circle
                // in the same way.
                Model.CurModel.Struct._CurDrawer.DrawShuffledLabel(aCanvas, this.ToString(), ModelDrawer.Colors.LabelsPen, X, Y, 5, -15);
                (aCanvas.Children[(aCanvas.Children.Count - 1)] as FrameworkElement).DataContext = newNode; // el data contex del sig elemento dibujado
            }

            return newNode;
        }

        /// <summary>
        /// Shapes are collected first and removed after the loop, so Children is not changed while
        /// it is being enumerated. The node is then drawn afresh and the new circle is returned.
        /// </summary>
        public Ellipse ReDraw(Canvas aCanvas)
        {
            List<Shape> ToRemove = new List<Shape>();

            foreach (UIElement el in aCanvas.Children)
            {
                if ((el is Shape) && (el as Shape).DataContext == this)
                {
                    ToRemove.AddRange(Model.GetDependantShapes(aCanvas, el as Shape));
                    ToRemove.Add(el as Shape);
                }
            }
            foreach (Shape shp in ToRemove)
            {
                aCanvas.Children.Remove(shp);
            }

            return Draw(aCanvas);
        }

        public void NodeEnter(object sender, MouseEventArgs e)
        {
            // The node and shape under the cursor are recorded before the highlight check, so they
            // are set even when highlighting is off.
            Model.CurModel.NodeAtCursor = ((sender as Ellipse).DataContext as Node);
            Model.CurModel.ShapeAtCursor = (sender as Shape);
            // si se selecciona el modo añadir nodos no se cambia el color al situar el ratón
            if (!Model.CurModel.HighlightNodeWhenMouseEnter) return;
            // se cambia el color cuando el mouse está dentro, y se guarda el color previo para restaurarlo al salir
            Ellipse el = sender as Ellipse;
            NodeFillBrushWhenMouseEnter = el.Fill;
            el.Fill = ModelDrawer.Colors.HighlightNodePen;
            el.InvalidateVisual();

        }

        public void NodeLeave(object sender, MouseEventArgs e)
        {
            // Fixed nodes always return to the solid fill. Others get the saved brush only when
            // highlighting is on, because otherwise NodeEnter saved nothing.
            if (IsFixed) (sender as Ellipse).Fill = ModelDrawer.Colors.NodesPen;
            else if (Model.CurModel.HighlightNodeWhenMouseEnter) (sender as Ellipse).Fill = NodeFillBrushWhenMouseEnter;

            Model.CurModel.NodeAtCursor = null;
            Model.CurModel.ShapeAtCursor = null;
            (sender as Ellipse).InvalidateVisual();
        }

        public override string ToString()
        {
            return (NodeNumber).ToString();
        }

        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            // The factor is taken from Model.CurModel.InputUnits, so that property must still hold
            // the units the coordinates are in when this runs.
            this._X *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
            this._Y *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
        }

        internal XElement GetAsXml()
        {
            XElement aNode = new XElement("Node");
            // The id is the one-based node number, or -1 with no current structure. Numbers use
            // the invariant culture, so the decimal separator does not depend on the machine's
            // locale.
            aNode.SetAttributeValue("id", Structure.CurStructure != null ? NodeNumber : -1);
            {
                aNode.SetAttributeValue("x", this._X.ToString(CultureInfo.InvariantCulture));
                aNode.SetAttributeValue("y", this._Y.ToString(CultureInfo.InvariantCulture));
                aNode.SetAttributeValue("txconstraint", this.RDx ? "true" : "false");
                aNode.SetAttributeValue("tyconstraint", this.RDy ? "true" : "false");
                aNode.SetAttributeValue("gzconstraint", this.RGz ? "true" : "false");
            }
            return aNode;
        }

    }
}
