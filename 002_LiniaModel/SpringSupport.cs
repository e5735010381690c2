/*
 * An elastic support of given stiffness on one node in one direction. Assigning Node or RestrDir
 * also ORs the direction into the node's Restr, so the node counts as restrained there; Node.Restr
 * in turn deletes springs whose direction is cleared. Both constructors add the node to Supports
 * if it is missing and remove any spring already registered at the same node and direction. Draw
 * tags the shapes it adds with this object through DataContext, and Erase finds them that way.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace LiniaModel
{
    [Serializable]
    public class SpringSupport
    {
        /// <summary>
        /// Draw, ConvertTo and GetAsXml each handle Dx, Dy and Gz on their own; any other value is
        /// drawn, converted and written as nothing.
        /// </summary>
        DOF _restrDir;  // restricción del sistema
        Node _node;     // nodo al que impone la restricción
        float _Stiffness;   // restricción del muelle

        /// <summary>
        /// Node must be set before RestrDir, because the RestrDir setter uses _node; at that first
        /// assignment _restrDir still holds its default value.
        /// </summary>
        public SpringSupport(Node node, DOF restrDir,float stiffness)
        {
            Node = node;    // al mismo tiempo se restringe elnodo
            RestrDir = restrDir;    // al mismo tiempo se restringe el nodo
            _Stiffness = stiffness;

            // The check keeps the node in Supports only once, even if the Restr setter has already
            // added it.
            if (Structure.CurStructure.Supports.IndexOf(node) == -1) Structure.CurStructure.Supports.Add(node);
            // An earlier spring for the same node and direction is removed from SpringSupports.
            SpringSupport ss = Model.CurModel.Struct.SpringSupportAtNode(node, restrDir);
            if (ss != null) Model.CurModel.Struct.SpringSupports.Remove(ss);  // si existía el muelle se quita
        }

        public SpringSupport(XElement XSpringSupport)
        {
             // The node attribute is a one-based index into Nodes, as written by GetAsXml.
             Node = Structure.CurStructure.Nodes[int.Parse(XSpringSupport.Attribute("node").Value) - 1];
             switch (XSpringSupport.Attribute("dir").Value)
             {
                 case "Tx":
                     RestrDir = DOF.Dx;
                     break;
                 case "Ty":
                     RestrDir = DOF.Dy; 
                     break;     
                 case "Gz":
                     RestrDir = DOF.Gz; 
                     break;
                 // Any other text gives DOF.None.
                 default:
                     RestrDir = DOF.None; 
                     break;
             }

             _Stiffness = XmlNumber.Parse(XSpringSupport.Attribute("stiffness").Value);

             if (Structure.CurStructure.Supports.IndexOf(this.Node) == -1) Structure.CurStructure.Supports.Add(this.Node);
             SpringSupport ss = Model.CurModel.Struct.SpringSupportAtNode(_node, _restrDir);
             if (ss != null) Model.CurModel.Struct.SpringSupports.Remove(ss);  // si existía el muelle se quita
        }

        #region Públicos
        #region Propiedad Node
        public Node Node {
            get { return _node; }
            set {
                _node = value;
                // This only adds flags, so moving a spring to another node leaves the old node's
                // restraint in place.
                _node.Restr = _node.Restr | _restrDir;
                } // se restringe el nodo
        }
        public int NodeNumber
        {
            get { return _node.NodeNumber; }
        }
        #endregion
        #region Propiedad RestrDir
        public DOF RestrDir {
            get {
                return _restrDir;
            }
            set {
                _restrDir = value;
                _node.Restr = _node.Restr | _restrDir;  // se restringe el nodo
            } // al mismo tiempo se restringe el nodo
        } 
        #endregion
        #region Propiedad Stiffness
        public float Stiffness
        {
            get { return this._Stiffness; }
            set {
                this._Stiffness = value;
            }

        }
        #endregion
        #endregion

        internal void Draw(Canvas aCanvas)
        {
            // Tags the ten newest canvas children for a translational spring. For a rotational one
            // it tags eight: the last six plus the seventh and eighth from the end. Other
            // directions draw nothing.
            switch (RestrDir)
            {
                case DOF.Dx: 
                    Model.CurModel.Struct._CurDrawer.DrawSpring(aCanvas, ModelDrawer.Colors.SpringsPen, Model.CurModel.Struct._CurDrawer.SpringsSize, this.Node.X, this.Node.Y, true);
                    for (int i = 0; i < 10; i++)
                    {
                        (aCanvas.Children[aCanvas.Children.Count - 1 - i] as Shape).DataContext = this;
                    }
                    break;
                case DOF.Dy:
                    Model.CurModel.Struct._CurDrawer.DrawSpring(aCanvas, ModelDrawer.Colors.SpringsPen, Model.CurModel.Struct._CurDrawer.SpringsSize, this.Node.X, this.Node.Y, false);
                    for (int i = 0; i < 10; i++)
                    {
                        (aCanvas.Children[aCanvas.Children.Count - 1 - i] as Shape).DataContext = this;
                    }
                    break;
                case DOF.Gz:
                    Model.CurModel.Struct._CurDrawer.DrawAngularSpring(aCanvas, ModelDrawer.Colors.SpringsPen, Model.CurModel.Struct._CurDrawer.SpringsSize, this.Node.X, this.Node.Y);
                    (aCanvas.Children[aCanvas.Children.Count - 7] as Shape).DataContext = this;
                    (aCanvas.Children[aCanvas.Children.Count - 8] as Shape).DataContext = this;
                    for (int i = 0; i < 6; i++)
                    {
                        (aCanvas.Children[aCanvas.Children.Count - 1 - i] as Shape).DataContext = this;
                    }
                    break;
                default:
                    break;
            }
        }

        public void ReDraw(Canvas aCanvas)
        {
            Erase(aCanvas);
            Draw(aCanvas);
        }

        public void Erase(Canvas aCanvas)
        {
            List<Shape> ToRemove = new List<Shape>();

            // Shapes are gathered first and removed afterwards, so Children is not changed during
            // its enumeration.
            foreach (UIElement el in aCanvas.Children)
            {
                if ((el is Shape) && (el as Shape).DataContext == this)
                {
                    ToRemove.Add(el as Shape);
                }
            }
            foreach (Shape shp in ToRemove)
            {
                aCanvas.Children.Remove(shp);
            }
        }

        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            // Translational stiffness is scaled like a force per length and rotational stiffness
            // by its own factor, both from the current InputUnits to NewUnits.
            switch (RestrDir)
            {
                case DOF.Dx: 
                case DOF.Dy:
                    this.Stiffness *= Units.DistributedForceUnit.ConversionFactor(Model.CurModel.InputUnits,NewUnits);
                    break;
                case DOF.Gz:
                    this.Stiffness *= Units.RotationalStiffness.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
                    break;
                default:
                    break;
            }
        }

        internal XElement GetAsXml()
        {
            XElement aSpringSupport = new XElement("SpringSupport");
            // The node is written as a one-based index, or -1 with no current structure.
            aSpringSupport.SetAttributeValue("node", Structure.CurStructure != null ?
                Structure.CurStructure.Nodes.IndexOf(_node) + 1 : -1);
            string value = "";
            switch (_restrDir)
            {
                case DOF.Dx: value = "Tx"; break;
                case DOF.Dy: value = "Ty"; break;
                case DOF.Gz: value = "Gz"; break;
                default:
                    break;
            }
            aSpringSupport.SetAttributeValue("dir", value);
            aSpringSupport.SetAttributeValue("stiffness", this._Stiffness.ToString(CultureInfo.InvariantCulture));
            return aSpringSupport;
        }
    }
}
