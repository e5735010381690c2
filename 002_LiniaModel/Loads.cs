/*
 * Defines the load objects applied to a structural model: forces and moments on nodes, prescribed
 * nodal displacements and rotations, and distributed loads along members, plus a comparer that
 * matches load cases by name. Each load class round-trips through XML: a constructor reads
 * attributes from an XElement and resolves the saved 1-based node or member number against
 * Structure.CurStructure, and GetAsXml writes the same attribute names back with invariant-culture
 * numbers. Each Draw renders a load through the shared Model.CurModel._LoadsPBDrawer and tags the
 * shapes and labels it adds with the load as DataContext. ReDraw relies on that tag to remove the
 * old shapes before drawing again, and the mouse handlers rely on it to publish the hovered load
 * to Model.CurModel. ConvertTo scales stored values using the model's current InputUnits as the
 * source, so it has to run while those units still describe the stored values.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Collections;
using System.Xml.Linq;

namespace LiniaModel
{
    //Helper Comparer class for comparing LoadCases by name
    class LoadCaseNameEqualityComparer : IEqualityComparer<LoadCase>
    {
        /// <summary>
        /// Two load cases count as equal when their names match under ordinary case-sensitive
        /// string equality; every other part of the case is ignored, so Distinct or a HashSet built
        /// with this comparer keeps only one case per name.
        /// </summary>
        public bool Equals(LoadCase LC1, LoadCase LC2)
        {
            if (LC1.Name == LC2.Name)
                return true;
            else
                return false;
        }

        public int GetHashCode(LoadCase bx)
        {
            // A case with a null name hashes to 0, which stays consistent with Equals treating two
            // null names as equal.
            if (bx == null || bx.Name == null)
                return 0;
            return bx.Name.GetHashCode();
        }
    }

    //base class of both nodal loads and member loads
    [Serializable]
    public abstract class Load 
    {
        private LoadDir _Dir;
        public LoadDir Dir
        {
            get { return _Dir; }
            set { _Dir = value; }
        }
        //returns a string for the load direction
        public string DirString
        {
            get
            {
                // Only DirX and DirY have a label; any other direction, DirZ included, yields an
                // empty string.
                switch (Dir)
                {
                    case LoadDir.DirX: return "X Axis";
                    case LoadDir.DirY: return "Y Axiz";
                    default: return "";
                }
            }
        }
    }
    //the nodal load class
    [Serializable]
    public class NodeLoad : Load
    {
        //class vars
        private Node _Node;
        /// <summary>
        /// True means the load is a force; false means it is a moment. The sign of the load lives
        /// in _Value, not in the direction.
        /// </summary>
        private bool _IsAForce;
        private float _Value;

        //constructors, one for xml data containing the saved model 
        //the others for code that sets the properties manually
        public NodeLoad()
        {
            // Only the load type is set here; Node stays null, Value stays 0 and Dir keeps the
            // enum's default until the caller assigns them.
            _IsAForce = true;            
        }
        public NodeLoad(NodeLoad aLoad)
        {
            // The node is shared by reference, so the copy stays attached to the same structure
            // node as the source load.
            this._Node = aLoad.Node;
            this.Dir = aLoad.Dir;
            this._IsAForce = aLoad.IsAForce;
            this._Value = aLoad.Value;
        }
        public NodeLoad(Node node, LoadDir dir, bool isAForce, float value)
        {
            this._Node = node;
            this.Dir = dir;
            this._IsAForce = isAForce;
            this._Value = value;
        }
        public NodeLoad(XElement XNodeLoad)
        {
            // The saved number is 1-based, so node n is looked up at index n-1. The structure's
            // nodes must therefore be loaded, in number order, before any load element is read.
            _Node = Structure.CurStructure.Nodes[int.Parse(XNodeLoad.Attribute("node").Value) - 1];
            // The direction strings match those GetAsXml writes. Any other value leaves Dir at its
            // default.
            switch (XNodeLoad.Attribute("direction").Value)
            {
                case "x":
                    Dir = LoadDir.DirX;
                    break;
                case "y":
                    Dir = LoadDir.DirY;
                    break;
                case "z":
                    Dir = LoadDir.DirZ;
                    break;
            }
            // GetAsXml writes lowercase true or false here, which bool.Parse accepts because it
            // ignores case.
            _IsAForce = bool.Parse(XNodeLoad.Attribute("isaforce").Value);
            _Value = XmlNumber.Parse(XNodeLoad.Attribute("value").Value);
        }
        
        //properties and getters and setters
        public Node Node
        {
            get { return _Node; }
            set { _Node = value; }
        }
        //returns the number of the loaded node
        public int NodeNumber
        {
            get { return this.Node.NodeNumber; }
        }
        public bool IsAForce
        {
            get { return _IsAForce; }
            set { _IsAForce = value; }
        }

        //returns a string for the type of the load 
        public string ForceTypeString
        {
            get { if (IsAForce) return "Force"; else return "Moment"; }
        }

        //the value of the load  
        public float Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        //the draw function, is takes the canvas in which to draw the objects
        public Path Draw(Canvas aCanvas)
        {
            // Angles here are in degrees. Label positions subtract the sine term because canvas Y
            // grows downward, so a positive angle points up the screen.
            float theta = 0;
            Path LoadPath;
            //if the load is a force the load is drawn with the other forces on the canvas
            if (IsAForce)
            {
                //calculating the length of the force arrow on the graph
                float arrowLength = Value * Model.CurModel._LoadsPBDrawer.ConcLoadScale;
                //calculating the angle
                switch (Dir)
                {
                    // The sign of the value picks the side, and the arrow length is passed as an
                    // absolute value. For example, DirX with Value 5 gives theta 180, so the label
                    // sits Math.Abs(arrowLength) to the left of the node. Value -5 gives 0,
                    // placing it to the right, and Value 0 gives 90. For DirY, a positive value
                    // gives 90 and a negative one gives -90.
                    case LoadDir.DirX:
                        theta = 90 + 90 * Math.Sign(Value);
                        break;
                    case LoadDir.DirY:
                        theta = 90 * Math.Sign(Value);
                        break;
                }
                //drawing the force
                LoadPath = Model.CurModel._LoadsPBDrawer.DrawConcForce(aCanvas, ModelDrawer.Colors.NodeLoadsPen, Model.CurModel._LoadsPBDrawer.NodeLoadsStrokeWidth, this.Node.X, this.Node.Y, Math.Abs(arrowLength), Model.CurModel._LoadsPBDrawer.ConcLoadArrowSize, theta);
                //adding the values in the label
                if (ModelDrawer.ShowGraphicsValuesLabels)
                {
                    // The label is placed at the far end of the arrow. For example, theta 180 and
                    // an arrow length of 20 put it at Node.X - 20, Node.Y.
                    float LabelX = (float)(this.Node.X + Math.Abs(arrowLength) * Math.Cos(theta * Math.PI / 180));
                    float LabelY = (float)(this.Node.Y - Math.Abs(arrowLength) * Math.Sin(theta * Math.PI / 180));
                    // The label is taken to be the last child the drawer added. Tagging it with
                    // this load lets ReDraw find and remove it along with the arrow.
                    Model.CurModel._LoadsPBDrawer.DrawShuffledLabel(aCanvas, this.Value.ToString("F3"), ModelDrawer.Colors.LabelsPen, LabelX, LabelY, 3, -16);
                    (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = this;
                }
            }
            //if it is not a force it is a moment or torque
            else
            {
                //determine its angle
                theta = 270 * Math.Sign(Value);
                //draw the moment
                LoadPath = Model.CurModel._LoadsPBDrawer.Arc(aCanvas, ModelDrawer.Colors.NodeLoadsPen, Model.CurModel._LoadsPBDrawer.MemberConcLoadsStrokeWidth, this.Node.X, this.Node.Y, Model.CurModel._LoadsPBDrawer.MomentSize, 270 - 135 * Math.Sign(Value), 270 * Math.Sign(Value), true);
                //adding the values in the label
                if (ModelDrawer.ShowGraphicsValuesLabels)
                {
                    // A moment label is anchored on the node itself. Its last offset grows with
                    // MomentSize, whereas force labels use a fixed -16.
                    Model.CurModel._LoadsPBDrawer.DrawShuffledLabel(aCanvas, this.Value.ToString("F3"), ModelDrawer.Colors.LabelsPen, this.Node.X, this.Node.Y, 3, -Model.CurModel._LoadsPBDrawer.MomentSize - 3);
                    (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = this;
                }
            }
            //attaching the mouse event handlers
            LoadPath.DataContext = this;
            //mouse enter this path the load dialog should be shown with the proper load
            LoadPath.MouseEnter += new System.Windows.Input.MouseEventHandler(NodeLoadEnter);
            //exiting show the load as it originaly was
            LoadPath.MouseLeave += new System.Windows.Input.MouseEventHandler(NodeLoadLeave);
            // Only the arrow or arc is returned. A label, if drawn, is reached only through its
            // DataContext tag on the canvas.
            return LoadPath;
        }
        
        //redraw the load
        public Path ReDraw(Canvas aCanvas)
        {
            //find the parts of the load in the canvas and remove them
            for (int counter = 0; counter < aCanvas.Children.Count; counter++)
                if (((FrameworkElement)aCanvas.Children[counter])
                    .DataContext == this)
                {
                    // Removing a child shifts the next one into the same index. Stepping the
                    // counter back makes that child get checked too; without this, two adjacent
                    // tagged shapes would leave one behind. The loop casts every child to
                    // FrameworkElement.
                    aCanvas.Children.RemoveAt(counter);
                    counter--;
                }
            //draw the new shape
            return Draw(aCanvas);
        }
        //mouse event handlers connecting the graphic shapes with the actual load class
        public void NodeLoadEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Draw set the shape's DataContext to this load, so casting it back publishes this
            // load as the one under the cursor.
            Model.CurModel.LoadAtCursor = (sender as Shape).DataContext as Load;
            Model.CurModel.ShapeAtCursor = sender as Shape;
            if (Model.CurModel.HighlightLoadWhenMouseEnter)
            {
                (sender as Shape).Stroke = ModelDrawer.Colors.HighlightNodeLoadPen;
                (sender as Shape).InvalidateVisual();
            }
        }
        public void NodeLoadLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The normal pen is restored even when highlighting was off, so a shape always leaves
            // with its default stroke.
            Model.CurModel.LoadAtCursor = null;
            Model.CurModel.ShapeAtCursor = null;
            (sender as Shape).Stroke = ModelDrawer.Colors.NodeLoadsPen;
            (sender as Shape).InvalidateVisual();
        }
        
        //conversions
        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            // Forces scale by the factor between the old and new force units. Moments instead use
            // a factor computed from the whole old and new unit sets rather than a single unit.
            if (IsAForce)
                Value *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            else
                Value *= Units.MomentUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
        }
        //geting the load data in an xml format for storage
        internal XElement GetAsXml()
        {
            XElement XNodeLoad = new XElement("NodeLoad");
            // When there is no current structure, -1 is written in place of the node number.
            // Otherwise the number written is the one the XML constructor turns back into index
            // number-1.
            XNodeLoad.SetAttributeValue("node", (Structure.CurStructure != null ? _Node.NodeNumber : -1));
            // A direction outside x, y and z is saved as an empty string, which the reader's
            // switch leaves unmatched.
            string dirString = "";
            switch (Dir)
            {
                case LoadDir.DirX:
                    dirString = "x";
                    break;
                case LoadDir.DirY:
                    dirString = "y";
                    break;
                case LoadDir.DirZ:
                    dirString = "z";
                    break;
            }
            XNodeLoad.SetAttributeValue("direction", dirString);
            XNodeLoad.SetAttributeValue("isaforce", _IsAForce);
            // Invariant culture keeps '.' as the decimal separator whatever the user's locale is.
            XNodeLoad.SetAttributeValue("value", _Value.ToString(CultureInfo.InvariantCulture));
            return XNodeLoad;
        }
    }
    //nodal displacement class contains mostly the same code as the nodal load class
    [Serializable]
    public class NodalDisplacement : Load
    {
        private Node _Node;

        /// <summary>
        /// True means a translation along Dir; false means a rotation.
        /// </summary>
        private bool _IsADisplacement;

        private float _Value;

        /// <summary>
        /// Unlike NodeLoad's default, the direction is set explicitly here, to X.
        /// </summary>
        public NodalDisplacement()
        {
            this.Dir = LoadDir.DirX;
            this._IsADisplacement = true;
        }

        public NodalDisplacement(NodalDisplacement aLoad)
        {
            // The node is shared by reference with the source object, just as in NodeLoad's copy
            // constructor.
            this._Node = aLoad.Node;
            this._IsADisplacement = aLoad.IsADisplacement;
            this.Dir = aLoad.Dir;
            this._Value = aLoad.Value;
        }

        public NodalDisplacement(Node node, LoadDir dir, bool isADisplacement, float value)
        {
            this._Node = node;
            this.Dir = dir;
            this._IsADisplacement = isADisplacement;
            this._Value = value;
        }
        public NodalDisplacement(XElement XNodalDisplacement)
        {
            // The same 1-based lookup as in NodeLoad applies, so the nodes must already be present
            // in Structure.CurStructure.
            _Node = Structure.CurStructure.Nodes[int.Parse(XNodalDisplacement.Attribute("node").Value) - 1];
            switch (XNodalDisplacement.Attribute("direction").Value)
            {
                case "x":
                    Dir = LoadDir.DirX;
                    break;
                case "y":
                    Dir = LoadDir.DirY;
                    break;
                case "z":
                    Dir = LoadDir.DirZ;
                    break;
            }
            // The flag is stored under its own attribute name, "isadisplacement", not "isaforce".
            _IsADisplacement = bool.Parse(XNodalDisplacement.Attribute("isadisplacement").Value);
            _Value = XmlNumber.Parse(XNodalDisplacement.Attribute("value").Value);
        }

        public Node Node
        {
            get { return _Node; }
            set { _Node = value; }
        }

        /// <summary>
        /// Unlike NodeLoad.NodeNumber, this returns the number as text.
        /// </summary>
        public string NodeNumber
        {
            get { return this.Node.NodeNumber.ToString(); }
        }

        public bool IsADisplacement
        {
            get { return _IsADisplacement; }
            set { _IsADisplacement = value; }
        }

        public string DisplacementTypeString
        {
            get { if (IsADisplacement) return "Displacement"; else return "Rotation"; }
        }

        public float Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public Shape Draw(Canvas aCanvas)
        {
            float theta = 0;
            Shape LoadPath;
            if (IsADisplacement)
            {
                // The length is made absolute at once, so only theta carries the sign.
                float arrowLength = Math.Abs(Value * Model.CurModel._LoadsPBDrawer.NodalDisplacementsScale);
                switch (Dir)
                {
                    // The angles here are the mirror of NodeLoad's. DirX with Value 2 gives theta
                    // 0, putting the label to the right of the node, while -2 gives 180. DirY with
                    // Value 2 gives -90, so the label lands arrowLength below the node on the
                    // canvas, and -2 gives 90.
                    case LoadDir.DirX:
                        theta = 90 - 90 * Math.Sign(Value);
                        break;
                    case LoadDir.DirY:
                        theta = -90 * Math.Sign(Value);
                        break;
                }
                // A plain line is drawn from the node toward theta, not a force arrow.
                LoadPath = Model.CurModel._LoadsPBDrawer.LineRel(aCanvas, ModelDrawer.Colors.NodalDisplacementsPen, Model.CurModel._LoadsPBDrawer.NodalDisplacementsStrokeWidth, this.Node.X, this.Node.Y, arrowLength, theta);
                if (ModelDrawer.ShowGraphicsValuesLabels)
                {
                    float LabelX = (float)(this.Node.X + arrowLength * Math.Cos(theta * Math.PI / 180));
                    float LabelY = (float)(this.Node.Y - arrowLength * Math.Sin(theta * Math.PI / 180));
                    Model.CurModel._LoadsPBDrawer.DrawShuffledLabel(aCanvas, this.Value.ToString("F3"), ModelDrawer.Colors.LabelsPen, LabelX, LabelY, 3, -16);
                    (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = this;
                }
            }
            else
            {
                // The two angle arguments after the size follow the sign of the value. A positive
                // value gives 135 and 270, a negative one gives 405 and -270, and zero gives 270
                // and 0.
                LoadPath = Model.CurModel._LoadsPBDrawer.Arc(aCanvas, ModelDrawer.Colors.NodalDisplacementsPen, Model.CurModel._LoadsPBDrawer.NodalDisplacementsStrokeWidth, this.Node.X, this.Node.Y, Model.CurModel._LoadsPBDrawer.NodalDisplacementsSize, 270 - 135 * Math.Sign(Value), 270 * Math.Sign(Value), true);
                if (ModelDrawer.ShowGraphicsValuesLabels)
                {
                    Model.CurModel._LoadsPBDrawer.DrawShuffledLabel(aCanvas, this.Value.ToString("F3"), ModelDrawer.Colors.LabelsPen, this.Node.X, this.Node.Y, 3, -Model.CurModel._LoadsPBDrawer.NodalDisplacementsSize - 3);
                    (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = this;
                }
            }
            // A dash pattern of 3 on and 1 off, measured in stroke thicknesses, gives
            // displacements a dashed stroke unlike the solid shapes NodeLoad draws.
            LoadPath.StrokeDashArray.Add(3);
            LoadPath.StrokeDashArray.Add(1);
            LoadPath.DataContext = this;
            LoadPath.MouseEnter += new System.Windows.Input.MouseEventHandler(NodalDisplacementEnter);
            LoadPath.MouseLeave += new System.Windows.Input.MouseEventHandler(NodalDisplacementLeave);
            (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = this;
            return LoadPath;
        }

        public Shape ReDraw(Canvas aCanvas)
        {
            // This uses the same removal loop as NodeLoad.ReDraw. The counter steps back after
            // each removal so that shifted children are not skipped.
            for (int counter = 0; counter < aCanvas.Children.Count; counter++)
                if (((FrameworkElement)aCanvas.Children[counter])
                    .DataContext == this)
                {
                    aCanvas.Children.RemoveAt(counter);
                    counter--;
                }
            return Draw(aCanvas);
        }
        /// <summary>
        /// This publishes the hovered displacement to the model and, if enabled, highlights it with
        /// the displacement highlight pen.
        /// </summary>
        public void NodalDisplacementEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Model.CurModel.LoadAtCursor = (sender as Shape).DataContext as Load;
            Model.CurModel.ShapeAtCursor = sender as Shape;
            if (Model.CurModel.HighlightLoadWhenMouseEnter)
            {
                (sender as Shape).Stroke = ModelDrawer.Colors.HighlightNodalDisplacementPen;
                (sender as Shape).InvalidateVisual();
            }
        }
        public void NodalDisplacementLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // This clears the hovered load and shape and restores the dashed shape's normal pen.
            Model.CurModel.LoadAtCursor = null;
            Model.CurModel.ShapeAtCursor = null;
            (sender as Shape).Stroke = ModelDrawer.Colors.NodalDisplacementsPen;
            (sender as Shape).InvalidateVisual();
        }
        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            // Translations scale by the length-unit factor and rotations by the angle-unit factor,
            // each taken from the model's current input units to the new ones.
            if (IsADisplacement)
                Value *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
            else
                Value *= Model.CurModel.InputUnits.AngleUnit.FactorTo(NewUnits.AngleUnit.ShortName);
        }
        internal XElement GetAsXml()
        {
            XElement XNodalDisplacement = new XElement("NodalDisplacement");
            // As with node loads, -1 is written when there is no current structure.
            XNodalDisplacement.SetAttributeValue("node", (Structure.CurStructure != null ? _Node.NodeNumber : -1));
            string dirString = "";
            switch (Dir)
            {
                case LoadDir.DirX:
                    dirString = "x";
                    break;
                case LoadDir.DirY:
                    dirString = "y";
                    break;
                case LoadDir.DirZ:
                    dirString = "z";
                    break;
            }
            XNodalDisplacement.SetAttributeValue("direction", dirString);
            XNodalDisplacement.SetAttributeValue("isadisplacement", _IsADisplacement);
            XNodalDisplacement.SetAttributeValue("value", _Value.ToString(CultureInfo.InvariantCulture));
            return XNodalDisplacement;
        }
    }
    //another base class for the member loads class
    [Serializable]
    public abstract class MemberLoad : Load
    {
        private Member _Member;
        /// <summary>
        /// True means the load acts along global axes; false means it acts along the member's local
        /// axes. Draw uses this flag to decide whether to rotate by the member's angle.
        /// </summary>
        private bool _IsGlobal;
        private bool _IsAForce;
        /// <summary>
        /// When true, the derived class stores its start distance and length as fractions of the
        /// member length instead of absolute distances.
        /// </summary>
        private bool _AreDistancesRelative;
        
        public Member Member
        {
            get { return _Member; }
            set { _Member = value; }
        }

        public string MemberNumber
        {
            // The member number is returned as text, and the property needs Member to be set.
            get { return this.Member.MemberNumber.ToString(); }
        }

        public bool IsGlobal
        {
            get { return _IsGlobal; }
            set { _IsGlobal = value; }
        }

        //a function that returns a string if the coord system is global it returns global, otherwise local
        public string CoordSystemString
        {
            get { if (IsGlobal) return "Global"; else return "Local"; }
        }

        public bool IsAForce
        {
            get { return _IsAForce; }
            set { _IsAForce = value; }
        }

        //instead of actual distance this variable specifies the starting point and length relative to the member length
        public bool AreDistancesRelative
        {
            get { return _AreDistancesRelative; }
            set { _AreDistancesRelative = value; }
        }

        //returns a string specifying whether the type of the load is a force
        public string ForceTypeString
        {
            // The label follows IsAForce only; the direction plays no part in it.
            get { if (IsAForce) return "Force"; else return "Moment"; ; }
        }

        //the sign the load's values take on a member that runs the other way: a local force turns round with the member's axes, a moment or a global force does not
        public float ReversedSign
        {
            get { return !IsGlobal && IsAForce ? -1 : 1; }
        }
    }

    [Serializable]
    public class MemberDistrLoad : MemberLoad
    {
        //the starting distance and length of the load
        private float _SDist;

        /// <summary>
        /// _Length holds the loaded length either as a fraction or as an absolute distance,
        /// depending on AreDistancesRelative.
        /// </summary>
        private float _Length;

        //the values the load interpolates between
        private float _SValue;

        /// <summary>
        /// _EValue is the value at the load's far end. Draw passes it to the drawer together with
        /// _SValue at the start.
        /// </summary>
        private float _EValue;

        /// <summary>
        /// The order of assignment matters. Member and AreDistancesRelative must be set before the
        /// distance setters, which branch on the flag and read Member.Length. SDist must also be
        /// set before Length, because the absolute Length setter clips against the stored start.
        /// </summary>
        public MemberDistrLoad(Member member, LoadDir dir, bool isGlobal, bool isAForce, bool areDistancesRelative, float sValue, float eValue, float sDist, float length)
        {
            this.Member = member;
            this.Dir = dir;
            this.IsGlobal = isGlobal;
            this.IsAForce = isAForce;
            this.AreDistancesRelative = areDistancesRelative;
            _SValue = sValue;
            _EValue = eValue;
            if (AreDistancesRelative)
            {
                RelSDist = sDist;
                RelLength = length;
            }
            else
            {
                SDist = sDist;
                Length = length;
            }
        }

        /// <summary>
        /// The member is found from its 1-based number, so the structure's members must be loaded
        /// first. The remaining fields follow the constructor's order: the flags first, then the
        /// start, then the length.
        /// </summary>
        public MemberDistrLoad(XElement XMemberDistrLoad)
        {
            this.Member = Structure.CurStructure.Members[int.Parse(XMemberDistrLoad.Attribute("member").Value) - 1];
            switch (XMemberDistrLoad.Attribute("direction").Value)
            {
                case "x":
                    Dir = LoadDir.DirX;
                    break;
                case "y":
                    Dir = LoadDir.DirY;
                    break;
                case "z":
                    Dir = LoadDir.DirZ;
                    break;
            }
            IsGlobal = bool.Parse(XMemberDistrLoad.Attribute("isglobal").Value);
            IsAForce = bool.Parse(XMemberDistrLoad.Attribute("isaforce").Value);
            AreDistancesRelative = bool.Parse(XMemberDistrLoad.Attribute("aredistancesrelative").Value);
            _SValue = XmlNumber.Parse(XMemberDistrLoad.Attribute("startvalue").Value);
            _EValue = XmlNumber.Parse(XMemberDistrLoad.Attribute("endvalue").Value);
            if (AreDistancesRelative)
            {
                // For relative loads both attributes hold fractions of the member length;
                // otherwise they hold absolute distances. This matches what GetAsXml writes.
                RelSDist = XmlNumber.Parse(XMemberDistrLoad.Attribute("startdistance").Value);
                RelLength = XmlNumber.Parse(XMemberDistrLoad.Attribute("length").Value);
            }
            else
            {
                SDist = XmlNumber.Parse(XMemberDistrLoad.Attribute("startdistance").Value);
                Length = XmlNumber.Parse(XMemberDistrLoad.Attribute("length").Value);
            }
        }
        
        /// <summary>
        /// The member is shared by reference. The distances are copied through the properties that
        /// match the source's mode, so the stored numbers carry over unchanged apart from the
        /// setters' clamping.
        /// </summary>
        public MemberDistrLoad(MemberDistrLoad memberDistrLoad)
        {
            this.Member = memberDistrLoad.Member;
            this.Dir = memberDistrLoad.Dir;
            this.IsGlobal = memberDistrLoad.IsGlobal;
            this.IsAForce = memberDistrLoad.IsAForce;
            this.AreDistancesRelative = memberDistrLoad.AreDistancesRelative;
            this._SValue = memberDistrLoad.SValue;
            this._EValue = memberDistrLoad.EValue;
            if (this.AreDistancesRelative)
            {
                this.RelSDist = memberDistrLoad.RelSDist;
                this.RelLength = memberDistrLoad.RelLength;
            }
            else
            {
                this.SDist = memberDistrLoad.SDist;
                this.Length = memberDistrLoad.Length;
            }
        }

        /// <summary>
        /// This leaves Member null. Every distance property except the absolute SDist and Length
        /// setters reads Member.Length, so Member must be assigned before any of them is used.
        /// </summary>
        public MemberDistrLoad()
        {
        }
        public float SValue
        {
            get { return _SValue; }
            set { _SValue = value; }
        }

        public float EValue
        {
            get { return _EValue; }
            set { _EValue = value; }
        }

        //distances are relative to the aspect ratio (distance/length) if layes between 0 and 1
        public float SDist
        {
            // In relative mode the stored fraction is scaled up by the member length. For example,
            // a fraction of 0.25 on a member 8 long reads as 2.
            get
            {
                if (AreDistancesRelative)
                    return _SDist * this.Member.Length;
                else
                    return _SDist;
            }
            set
            {
                if (AreDistancesRelative)
                {
                    // The absolute value is converted to a fraction and clamped to the range 0 to
                    // 1. For example, 10 on a member 8 long gives 1.25, which is stored as 1.
                    _SDist = value / this.Member.Length;
                    if (_SDist < 0)
                        _SDist = 0;
                    else if (_SDist > 1)
                        _SDist = 1;
                }
                else
                {
                    // In absolute mode the start is clamped to the range 0 to Member.Length. The
                    // upper bound is checked only when a member is attached.
                    _SDist = value;
                    if (_SDist < 0)
                        _SDist = 0;
                    else if ((this.Member != null)
                        && (_SDist > this.Member.Length))
                        _SDist = this.Member.Length;
                }
            }
        }

        public float RelSDist
        {
            get
            {
                // Outside relative mode the fraction is computed on the fly. For example, a stored
                // start of 2 on a member 8 long reads as 0.25.
                if (AreDistancesRelative)
                    return _SDist;
                else
                    return _SDist / this.Member.Length;
            }
            set
            {
                if (AreDistancesRelative)
                {
                    _SDist = value;
                    if (_SDist < 0)
                        _SDist = 0;
                    else if (_SDist > 1)
                        _SDist = 1;
                }
                else
                {
                    // A fraction given while in absolute mode is stored as a distance. For
                    // example, 0.5 on a member 8 long stores 4, clamped to the range 0 to the
                    // member length.
                    _SDist = value * this.Member.Length;
                    if (_SDist < 0)
                        _SDist = 0;
                    else if (_SDist > this.Member.Length)
                        _SDist = this.Member.Length;
                }
            }
        }

        public float Length
        {
            get
            {
                if (AreDistancesRelative)
                    return _Length * this.Member.Length;
                else
                    return _Length;
            }
            set
            {
                if (AreDistancesRelative)
                {
                    // In relative mode the length fraction is clamped only to the range 0 to 1.
                    // Start plus length is not checked against the member end here.
                    _Length = value / this.Member.Length;
                    if (_Length < 0)
                        _Length = 0;
                    else if (_Length > 1)
                        _Length = 1;
                }
                else
                {
                    // In absolute mode the length is cut so the load ends no later than the member
                    // end. For example, a start of 6 and a length of 5 on a member 8 long leave a
                    // length of 2. A start beyond the end would make the result negative, which
                    // the next check raises to 0.
                    _Length = value;
                    if ((this.Member != null)
                        && (_SDist + _Length > this.Member.Length))
                        _Length = this.Member.Length - _SDist;
                    if (_Length < 0)
                        _Length = 0;
                }
            }
        }

        public float RelLength
        {
            get
            {
                // The same conversion as RelSDist applies: the stored absolute length is divided
                // by the member length when it is read as a fraction.
                if (AreDistancesRelative)
                    return _Length;
                else
                    return _Length / this.Member.Length;
            }
            set
            {
                if (AreDistancesRelative)
                {
                    _Length = value;
                    if (_Length < 0)
                        _Length = 0;
                    else if (_Length > 1)
                        _Length = 1;
                }
                else
                {
                    // Unlike the Length setter, this clamp uses the whole member length, not the
                    // room left after the start.
                    _Length = value * this.Member.Length;
                    if (_Length < 0)
                        _Length = 0;
                    else if (_Length > this.Member.Length)
                        _Length = this.Member.Length;
                }
            }
        }
        //drawing the load
        public Path Draw(Canvas aCanvas)
        {
            // The angle starts at 180 for a DirX force and is reset to 90 for a DirY force or any
            // moment. Local loads and moments then subtract the member's angle. For example, a
            // member from (0,0) to (3,4) is at about 53.13 degrees, so a local DirY force gets
            // theta of about 36.87. A global DirX force keeps 180.
            float theta = 180;
            //calculating the angle the load is supposed to be drawn on
            if (Dir == LoadDir.DirY || !IsAForce)
                theta = 90;
            if (!IsGlobal || !IsAForce)
                theta -= (float)(Math.Atan2(this.Member.ENode.Y - this.Member.SNode.Y, this.Member.ENode.X - this.Member.SNode.X) * 180 / Math.PI);

            //calculating the position of the arrow start and end relative to the member
            float ratioX = this.Member.DeltaX / this.Member.Length;
            // ratioX and ratioY turn a distance along the member into canvas offsets. For example,
            // DeltaX 3, DeltaY 4 and length 5 give ratios of 0.6 and 0.8, so a start distance of
            // 2.5 lands at SNode plus (1.5, 2).
            float ratioY = this.Member.DeltaY / this.Member.Length;
            //drawing the distributed load
            Path LoadPath = Model.CurModel._LoadsPBDrawer.DrawDistrForce(aCanvas, ModelDrawer.Colors.MemberDistrLoadsPen, Model.CurModel._LoadsPBDrawer.MemberDistrLoadsStrokeWidth, this.Member.SNode.X + SDist * ratioX, this.Member.SNode.Y + SDist * ratioY, this.Member.SNode.X + (SDist + Length) * ratioX, this.Member.SNode.Y + (SDist + Length) * ratioY, SValue, EValue, theta, IsAForce);
            //adding the values to the graph
            if (ModelDrawer.ShowGraphicsValuesLabels)
            {
                // Each label sits at its end of the load, pushed along theta by the value times
                // DistrLoadScale. Because the value is not made absolute, a negative value puts
                // its label on the opposite side.
                float LabelX = (float)(this.Member.SNode.X + SDist * ratioX + SValue * Model.CurModel._LoadsPBDrawer.DistrLoadScale * Math.Cos(theta * Math.PI / 180));
                float LabelY = (float)(this.Member.SNode.Y + SDist * ratioY - SValue * Model.CurModel._LoadsPBDrawer.DistrLoadScale * Math.Sin(theta * Math.PI / 180));
                Model.CurModel._LoadsPBDrawer.DrawShuffledLabel(aCanvas, this.SValue.ToString("F3"), ModelDrawer.Colors.LabelsPen, LabelX, LabelY, 3, -16);
                (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = this;
                // The end label uses SDist + Length, the same end point the drawer was given, and
                // is tagged like the start label so that ReDraw removes both.
                LabelX = (float)(this.Member.SNode.X + (SDist + Length) * ratioX + EValue * Model.CurModel._LoadsPBDrawer.DistrLoadScale * Math.Cos(theta * Math.PI / 180));
                LabelY = (float)(this.Member.SNode.Y + (SDist + Length) * ratioY - EValue * Model.CurModel._LoadsPBDrawer.DistrLoadScale * Math.Sin(theta * Math.PI / 180));
                Model.CurModel._LoadsPBDrawer.DrawShuffledLabel(aCanvas, this.EValue.ToString("F3"), ModelDrawer.Colors.LabelsPen, LabelX, LabelY, 3, -16);
                (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = this;
            }
            //applying the mouse event handlers
            LoadPath.DataContext = this;
            // The handlers find this load through the DataContext set just above.
            LoadPath.MouseEnter += new System.Windows.Input.MouseEventHandler(MemberDistrLoadEnter);
            LoadPath.MouseLeave += new System.Windows.Input.MouseEventHandler(MemberDistrLoadLeave);
            return LoadPath;
        }
        //redrawing the member load after some change has been made 
        public Path ReDraw(Canvas aCanvas)
        {
            // As in the node classes, the loop removes every child tagged with this load, the
            // labels included. The counter steps back so that shifted children are still checked.
            for (int counter = 0; counter < aCanvas.Children.Count; counter++)
                if (((FrameworkElement)aCanvas.Children[counter])
                    .DataContext == this)
                {
                    aCanvas.Children.RemoveAt(counter);
                    counter--;
                }

            return Draw(aCanvas);
        }
        //mouse event handlers
        public void MemberDistrLoadEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // This publishes the hovered member load to the model and, if enabled, highlights it
            // with the distributed-load highlight pen.
            Model.CurModel.LoadAtCursor = (sender as Shape).DataContext as Load;
            Model.CurModel.ShapeAtCursor = sender as Shape;
            if (Model.CurModel.HighlightLoadWhenMouseEnter)
            {
                (sender as Shape).Stroke = ModelDrawer.Colors.HighlightMemberDistrLoadPen;
                (sender as Shape).InvalidateVisual();
            }
        }
        public void MemberDistrLoadLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // This clears the model's hovered load and shape and restores the normal
            // distributed-load pen.
            Model.CurModel.LoadAtCursor = null;
            Model.CurModel.ShapeAtCursor = null;
            (sender as Shape).Stroke = ModelDrawer.Colors.MemberDistrLoadsPen;
            (sender as Shape).InvalidateVisual();
        }
        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            // A force per unit length uses the distributed-force factor. A moment per unit length
            // has the dimension of a force, so it takes the plain force-unit factor.
            if (IsAForce)
            {
                SValue *= Units.DistributedForceUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
                EValue *= Units.DistributedForceUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            }
            else
            {
                SValue *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
                EValue *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            }
            // Relative distances are unitless fractions and keep their value. Absolute ones are
            // scaled by the length factor, with the start converted before the length.
            if (!AreDistancesRelative)
            {
                SDist *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
                Length *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
            }
        }

        internal XElement GetAsXml()
        {
            XElement XMemberDistrLoad = new XElement("MemberDistrLoad");
            // As with nodal loads, -1 is written when there is no current structure. Otherwise the
            // member number written is the one the XML constructor reads back as index number-1.
            XMemberDistrLoad.SetAttributeValue("member", (Structure.CurStructure != null ? Member.MemberNumber : -1));
            string dirString = "";
            switch (Dir)
            {
                case LoadDir.DirX:
                    dirString = "x";
                    break;
                case LoadDir.DirY:
                    dirString = "y";
                    break;
                case LoadDir.DirZ:
                    dirString = "z";
                    break;
            }
            XMemberDistrLoad.SetAttributeValue("direction", dirString);
            XMemberDistrLoad.SetAttributeValue("isglobal", IsGlobal);
            XMemberDistrLoad.SetAttributeValue("isaforce", IsAForce);
            XMemberDistrLoad.SetAttributeValue("aredistancesrelative", AreDistancesRelative);
            XMemberDistrLoad.SetAttributeValue("startvalue", _SValue.ToString(CultureInfo.InvariantCulture));
            XMemberDistrLoad.SetAttributeValue("endvalue", _EValue.ToString(CultureInfo.InvariantCulture));
            // Fractions are written for relative loads and absolute distances otherwise, so the
            // XML constructor can feed each back to the matching property.
            XMemberDistrLoad.SetAttributeValue("startdistance", AreDistancesRelative ? RelSDist.ToString(CultureInfo.InvariantCulture) : SDist.ToString(CultureInfo.InvariantCulture));
            XMemberDistrLoad.SetAttributeValue("length", AreDistancesRelative ? RelLength.ToString(CultureInfo.InvariantCulture) : Length.ToString(CultureInfo.InvariantCulture));
            return XMemberDistrLoad;
        }
    }
}
