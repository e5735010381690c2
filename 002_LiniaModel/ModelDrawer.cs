using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using System.Collections.Generic;
using System.Linq;


namespace LiniaModel
{
    /// <summary>
    /// Holds the view transform (centre point CPX/CPY in world units, Scale in pixels per world
    /// unit) and draws WPF shapes onto a canvas. Every call appends new children and none are
    /// removed here, so a redraw needs the canvas cleared first.
    /// </summary>
    public class ModelDrawer
    {
        /// <summary>
        /// WorldToCanvas and CanvasToWorld centre on this canvas's size. Line and Circle use the
        /// size of the canvas passed to them, so drawing on a canvas of another size mixes two
        /// centres.
        /// </summary>
        public Canvas _Canvas;

        /// <summary>
        /// Shared by all drawers. It must be assigned before DrawSimple, DrawSpring,
        /// DrawAngularSpring or DrawOriginAxes run, since they read its pens.
        /// </summary>
        public static DrawerColors Colors;

        public float CPX; // Posición x del Punto Central//
        public float CPY; // Posición y del Punto Central//

        public List<System.Tuple<float, float, float>> ZoomPreviousBuffer;

        /// <summary>
        /// Pixels per world unit. It defaults to 0, which maps every world point to the canvas
        /// centre and makes CanvasToWorld divide by zero, giving infinity or NaN.
        /// </summary>
        public float Scale;

        /// <summary>
        /// Symbol sizes and stroke widths are in pixels, so they do not change with zoom.
        /// </summary>
        public int NodeSize = 6;
        public int DistrLoadArrowSize = 10;
        public int ConcLoadArrowSize = 12;
        public int SupportsSize = 21;
        public int SpringsSize = 21;
        public int MomentSize = 35;
        public int DistrMomentSize = 25;
        public int NodalDisplacementsSize = 20;

        public int NodesStrokeWidth = 1, SupportsStrokeWidth = 1, SpringsStrokeWidth = 1;
        public int MembersStrokeWidth = 2;
        public int NodeLoadsStrokeWidth = 3, NodalDisplacementsStrokeWidth = 3;
        public int MemberDistrLoadsStrokeWidth = 2, MemberConcLoadsStrokeWidth = 3, MemberThermalLoadsStrokeWidth = 3;
        public int MemberDisplacementsStrokeWidth = 1, MemberInternalForces1StrokeWidth = 2, MemberInternalForces2StrokeWidth = 1;

        /// <summary>
        /// Static, so these switches apply to every drawer at once.
        /// </summary>
        public static bool ShowOriginAxes = true;
        public static bool ShowNodesLabels = false, ShowMembersLabels = false, ShowSecLabels = false, ShowMatLabels = false;
        public static bool ShowGraphicsValuesLabels = true;

        // Graphics Scales //
        // Loads //
        public static float _DistrLoadScaleBase = 0.1f;
        /// <summary>
        /// The multipliers are static even though the properties are per instance, so setting a
        /// scale on one drawer changes it for all of them.
        /// </summary>
        private static float _DistrLoadScaleMultiplier = 1f;
        /// <summary>
        /// The getter returns base times multiplier. The setter stores value / base, so the getter
        /// gives back exactly the value set. For example, base 0.1 set to 0.5 stores a multiplier
        /// of 5.
        /// </summary>
        public float DistrLoadScale
        {
            get
            {
                return _DistrLoadScaleBase * _DistrLoadScaleMultiplier;
            }
            set
            {
                // Zero or negative input resets the multiplier, so the scale falls back to its
                // base instead of flipping or hiding the drawing.
                if (value <= 0)
                    _DistrLoadScaleMultiplier = 1;
                else
                    _DistrLoadScaleMultiplier = value / _DistrLoadScaleBase;
            }
        }

        public static float _ConcLoadScaleBase = 0.0004f;
        private static float _ConcLoadScaleMultiplier = 1f;
        /// <summary>
        /// Same base-times-multiplier rule as DistrLoadScale. A user-set scale is kept as a ratio
        /// to the base.
        /// </summary>
        public float ConcLoadScale
        {
            get
            {
                return _ConcLoadScaleBase * _ConcLoadScaleMultiplier;
            }
            set
            {
                if (value <= 0)
                    _ConcLoadScaleMultiplier = 1;
                else
                    _ConcLoadScaleMultiplier = value / _ConcLoadScaleBase;
            }
        }

        // Results //
        public static float _NodalDisplacementsScaleBase = 1f;
        private static float _NodalDisplacementsScaleMultiplier = 1f;
        /// <summary>
        /// The result scales follow the same rule. A value of zero or less restores the base.
        /// </summary>
        public float NodalDisplacementsScale
        {
            get
            {
                return _NodalDisplacementsScaleBase * _NodalDisplacementsScaleMultiplier;
            }
            set
            {
                if (value <= 0)
                    _NodalDisplacementsScaleMultiplier = 1;
                else
                    _NodalDisplacementsScaleMultiplier = value / _NodalDisplacementsScaleBase;
            }
        }

        public static float _DisplacementsScaleBase = 1f;
        private static float _DisplacementsScaleMultiplier = 1f;
        public float DisplacementsScale
        {
            get
            {
                return _DisplacementsScaleBase * _DisplacementsScaleMultiplier;
            }
            set
            {
                if (value <= 0)
                    _DisplacementsScaleMultiplier = 1;
                else
                    _DisplacementsScaleMultiplier = value / _DisplacementsScaleBase;
            }
        }

        public static float _AxialsScaleBase = 0.3f / 10;
        private static float _AxialsScaleMultiplier = 1f;
        public float AxialsScale
        {
            get
            {
                return _AxialsScaleBase * _AxialsScaleMultiplier;
            }
            set
            {
                if (value <= 0)
                    _AxialsScaleMultiplier = 1;
                else
                    _AxialsScaleMultiplier = value / _AxialsScaleBase;
            }
        }

        public static float _ShearsScaleBase = 3f / 100;
        private static float _ShearsScaleMultiplier = 1f;
        public float ShearsScale
        {
            get
            {
                return _ShearsScaleBase * _ShearsScaleMultiplier;
            }
            set
            {
                if (value <= 0)
                    _ShearsScaleMultiplier = 1;
                else
                    _ShearsScaleMultiplier = value / _ShearsScaleBase;
            }
        }

        public static float _MomentsScaleBase = 1f / 50;
        private static float _MomentsScaleMultiplier = 1f;
        public float MomentsScale
        {
            get
            {
                return _MomentsScaleBase * _MomentsScaleMultiplier;
            }
            set
            {
                if (value <= 0)
                    _MomentsScaleMultiplier = 1;
                else
                    _MomentsScaleMultiplier = value / _MomentsScaleBase;
            }
        }

        /// <summary>
        /// These literals must match the field initialisers above, or a reset gives different
        /// scales from a fresh start.
        /// </summary>
        public static void ResetScales()
        {
            // Loads //
            _DistrLoadScaleBase = 0.1f;
            _DistrLoadScaleMultiplier = 1;

            _ConcLoadScaleBase = 0.0004f;
            _ConcLoadScaleMultiplier = 1;

            // Results //
            _NodalDisplacementsScaleBase = 1f;
            _NodalDisplacementsScaleMultiplier = 1;

            _DisplacementsScaleBase = 1f;
            _DisplacementsScaleMultiplier = 1;

            _AxialsScaleBase = 0.3f / 10;
            _AxialsScaleMultiplier = 1;

            _ShearsScaleBase = 3f / 100;
            _ShearsScaleMultiplier = 1;

            _MomentsScaleBase = 1f / 50;
            _MomentsScaleMultiplier = 1;
        }

        /// <summary>
        /// Transforms the scales of the graphics from a set of units to another, changing the scale bases.
        /// </summary>
        /// <param name="CurrentUnits">Current ModelUnitsC.</param>
        /// <param name="NewUnits">New ModelUnitsC.</param>
        public static void TransformScales(ModelUnitsC CurrentUnits, ModelUnitsC NewUnits)
        {
            // Conversion Factors from one unit set to another //
            float CLoadConvFac = Units.DistributedForceUnit.ConversionFactor(CurrentUnits, NewUnits);

            // Only the bases change, while the multipliers are kept, so a user's magnification
            // survives a unit change. Dividing a base by f means a value f times larger draws at
            // the same length.
            _DistrLoadScaleBase /= Units.StressUnit.ConversionFactor(CurrentUnits, NewUnits);
            _ConcLoadScaleBase /= CLoadConvFac;
            _AxialsScaleBase /= CLoadConvFac;
            _ShearsScaleBase /= CLoadConvFac;
            // Moments use the plain force-unit factor, looked up by the force units' short names,
            // not a derived-unit factor.
            _MomentsScaleBase /= Units.ForceUnits[CurrentUnits.ForceUnit.ShortName].FactorTo(NewUnits.ForceUnit.ShortName);
        }


        /// <summary>
        /// The zoom buffer starts empty, not null, so callers can append without checking.
        /// </summary>
        public ModelDrawer(Canvas aCanvas)
        {
            _Canvas = aCanvas;
            ZoomPreviousBuffer = new List<System.Tuple<float, float, float>>();
        }

        public void SetCenterPoint(float X, float Y)
        {
            CPX = X;
            CPY = Y;
        }

        public void SetCenterPoint(Point aPoint)
        {
            // Point holds doubles and the centre is stored as float, so very large coordinates
            // lose precision here.
            CPX = (float)aPoint.X;
            CPY = (float)aPoint.Y;
        }

        /// <summary>
        /// Converts a Point in world space to a Point on the Canvas.
        /// </summary>
        public Point WorldToCanvas(double XWorld, double YWorld)
        {
            // World Y points up and canvas Y points down, hence the negated Y term. With CPX = CPY
            // = 0, Scale 10 and an 800x600 canvas, world (5, 2) maps to (450, 280).
            return new Point((XWorld - CPX) * Scale + (float)_Canvas.ActualWidth / 2, -(YWorld - CPY) * Scale + (float)_Canvas.ActualHeight / 2);
        }

        /// <summary>
        /// Converts a Point on the Canvas to a world space point.
        /// </summary>
        public Point CanvasToWorld(double XCanvas, double YCanvas)
        {
            // Exact inverse of WorldToCanvas: (450, 280) maps back to (5, 2) under the same
            // settings.
            return new Point((XCanvas - _Canvas.ActualWidth / 2) / Scale + CPX, CPY - (YCanvas - _Canvas.ActualHeight / 2) / Scale);
        }

        public Point CanvasToWorld(Point aPoint)
        {
            return new Point((aPoint.X - _Canvas.ActualWidth / 2) / Scale + CPX, CPY - (aPoint.Y - _Canvas.ActualHeight / 2) / Scale);
        }

        /// <summary>
        /// The text is anchored at the converted canvas point of the world position.
        /// </summary>
        internal void DrawLabel(Canvas aCanvas, string aText, Brush aBrush, float X, float Y)
        {
            Point BottomCenter = WorldToCanvas(X, Y);

            aCanvas.Children.Add(new TextHost(aText, aBrush, BottomCenter));
        }

        internal void DrawShuffledLabel(Canvas aCanvas, string aText, Brush aBrush, float X, float Y, int ShuffleX, int ShuffleY)
        {
            Point BottomCenter = WorldToCanvas(X, Y);
            // The shuffle is added after conversion, so it is a fixed pixel offset whatever the
            // zoom.
            BottomCenter.X += ShuffleX;
            BottomCenter.Y += ShuffleY;

            aCanvas.Children.Add(new TextHost(aText, aBrush, BottomCenter));
        }

        /// <summary>
        /// Draws a line on the assigned canvas.
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        /// <param name="aBrush">Brush with which to draw.</param>
        /// <param name="aThickness">Line thickness.</param>
        /// <param name="XI">X Position of the first end, in world coordinates.</param>
        /// <param name="YI">Y Position of the first end, in world coordinates.</param>
        /// <param name="XF">X Position of the second end, in world coordinates.</param>
        /// <param name="YF">Y Position of the second end, in world coordinates.</param>
        public Line Line(Canvas aCanvas, Brush aBrush, int aThickness, float XI, float YI, float XF, float YF)
        {
            Line aLine = new Line();
            aLine.Stroke = aBrush;
            aLine.StrokeThickness = aThickness;
            // Same mapping as WorldToCanvas, but centred on aCanvas's size instead of _Canvas's.
            aLine.X1 = (XI - CPX) * Scale + aCanvas.ActualWidth / 2;
            aLine.Y1 = (-YI + CPY) * Scale + aCanvas.ActualHeight / 2;
            aLine.X2 = (XF - CPX) * Scale + aCanvas.ActualWidth / 2;
            aLine.Y2 = (-YF + CPY) * Scale + aCanvas.ActualHeight / 2;

            aCanvas.Children.Add(aLine);

            return aLine;
        }

        /// <summary>
        /// Draws a line on the assigned canvas from a given position and angle.
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        /// <param name="aBrush">Brush with which to draw.</param>
        /// <param name="aThickness">Line thickness.</param>
        /// <param name="X">X Position of the first end, in world coordinates.</param>
        /// <param name="Y">Y Position of the first end, in world coordinates.</param>
        /// <param name="Length">Line length, in world coordinates.</param>
        /// <param name="Angle">Line angle, in degrees, in relation to the positive x-axis, positive counterclockwise.</param>
        internal Line LineRel(Canvas aCanvas, Brush aBrush, int aThickness, float X, float Y, float Length, float Angle)
        {
            Point point1 = WorldToCanvas(X, Y);
            // The sine is subtracted in world space. After the Y flip in WorldToCanvas, a positive
            // angle moves the end down the screen.
            Point point2 = WorldToCanvas(X + Length * System.Math.Cos(Angle * System.Math.PI / 180), Y - Length * System.Math.Sin(Angle * System.Math.PI / 180));

            Line aLine = new Line();
            aLine.Stroke = aBrush;
            aLine.StrokeThickness = aThickness;
            aLine.X1 = point1.X;
            aLine.Y1 = point1.Y;
            aLine.X2 = point2.X;
            aLine.Y2 = point2.Y;

            aCanvas.Children.Add(aLine);

            return aLine;
        }

        internal Ellipse Circle(Canvas aCanvas, Brush aBrush, int aThickness, float X, float Y, int size)
        {
            Ellipse aCircle = new Ellipse();
            aCircle.Stroke = aBrush;
            aCircle.StrokeThickness = aThickness;
            // size / 2 is integer division, so an odd size places the circle half a pixel off
            // centre. A size of 7 gives an offset of 3.
            aCircle.RenderTransform = new TranslateTransform((X - CPX) * Scale + aCanvas.ActualWidth / 2 - size / 2, (-Y + CPY) * Scale + aCanvas.ActualHeight / 2 - size / 2);
            aCircle.Width = size;
            aCircle.Height = size;

            aCanvas.Children.Add(aCircle);

            return aCircle;
        }

        /// <summary>
        /// Draws an arc on the given canvas. The arc will be formed by the section of a circle with the given diameter, which starts at the angle "StartAngle", and ends at the angle "EndAngle".
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        /// <param name="aBrush">Brush with which to draw.</param>
        /// <param name="aThickness">Line thickness.</param>
        /// <param name="X">X Position of the center of the arc, in world coordinates.</param>
        /// <param name="Y">Y Position of the center of the arc, in world coordinates.</param>
        /// <param name="size">Diameter of the arc.</param>
        /// <param name="sAngle">Arc start angle, in degrees, in relation to the positive x-axis, positive counterclockwise.</param>
        /// <param name="eAngle">Arc end angle, in degrees, in relation to the positive x-axis, positive counterclockwise.</param>
        /// <param name="DrawArrow">Boolean determining whether to draw the arc with an end arrow or not.</param>
        internal Path Arc(Canvas aCanvas, Brush aBrush, int aThickness, float X, float Y, int size, float sAngle, float eAngle, bool DrawArrow)
        {
            Point mCenter = WorldToCanvas(X, Y);

            return CanvasArc(aCanvas, aBrush, aThickness, (float)mCenter.X, (float)mCenter.Y, size, sAngle, eAngle, DrawArrow);
        }

        internal Path CanvasArc(Canvas aCanvas, Brush aBrush, int aThickness, float X, float Y, float size, float sAngle, float eAngle, bool DrawArrow)
        {
            Point Center = new Point(X, Y);
            // Everything here is in canvas pixels, where Y grows downward, so increasing angles
            // turn clockwise on screen.
            Point Start = new Point(Center.X + size * System.Math.Cos(sAngle * System.Math.PI / 180) / 2, Center.Y + size * System.Math.Sin(sAngle * System.Math.PI / 180) / 2);
            // eAngle is the sweep added to sAngle, not an absolute end angle.
            Point End = new Point(Center.X + size * System.Math.Cos((sAngle + eAngle) * System.Math.PI / 180) / 2, Center.Y + size * System.Math.Sin((sAngle + eAngle) * System.Math.PI / 180) / 2);

            // The head is turned 110 degrees from the radius at Start, a little past the tangent,
            // and leans with the sweep sign. A sweep of 0 gives a sign of 0, so the head lies
            // along sAngle.
            float arrowAngle = sAngle + 110 * System.Math.Sign(eAngle);
            int ArrowSize = 10;
            Point midPoint = Start;
            // The head's back corners sit ArrowSize along arrowAngle and 0.2 * ArrowSize to each
            // side. With ArrowSize 10 that is 10 px out and 2 px sideways, rounded to whole
            // pixels.
            Point point1 = new Point(midPoint.X + (int)System.Math.Round(ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180) + 0.2f * ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180)), midPoint.Y + (int)System.Math.Round(ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180) - 0.2f * ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180)));
            Point point2 = new Point(midPoint.X + (int)System.Math.Round(ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180) - 0.2f * ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180)), midPoint.Y + (int)System.Math.Round(ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180) + 0.2f * ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180)));

            PathFigure ArcFigure = new PathFigure();
            // The arc runs from End back to Start, so the arrowhead drawn at Start marks where the
            // sweep finishes.
            ArcFigure.StartPoint = End;

            ArcSegment myArcSegment = new ArcSegment();
            myArcSegment.Point = Start;
            myArcSegment.Size = new Size(size / 2, size / 2);

            // Because the path runs End to Start, a positive sweep is traced counterclockwise on
            // screen and a negative one clockwise.
            if (eAngle < 0)
                myArcSegment.SweepDirection = SweepDirection.Clockwise;
            else
                myArcSegment.SweepDirection = SweepDirection.Counterclockwise;

            // IsLargeArc is always set, so callers pass sweeps of 180 degrees or more (180 and 270
            // here).
            myArcSegment.IsLargeArc = true;

            ArcFigure.Segments.Add(myArcSegment);

            PathFigure TriangleFigure = new PathFigure();
            TriangleFigure.StartPoint = Start;

            TriangleFigure.Segments.Add(new LineSegment(point1, true));
            TriangleFigure.Segments.Add(new LineSegment(point2, true));
            // Returning to Start closes the triangle.
            TriangleFigure.Segments.Add(new LineSegment(Start, true));

            PathGeometry myPathGeometry = new PathGeometry();
            myPathGeometry.Figures.Add(ArcFigure);
            // The arc figure is always added. DrawArrow only controls the head.
            if (DrawArrow)
                myPathGeometry.Figures.Add(TriangleFigure);

            Path myPath = new Path();
            myPath.Stroke = aBrush;
            myPath.StrokeThickness = aThickness;
            myPath.Data = myPathGeometry;

            aCanvas.Children.Add(myPath);

            return myPath;
        }

        /// <summary>
        /// Draws an arrow on the specified location.
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        /// <param name="aBrush">Brush with which to draw.</param>
        /// <param name="aThickness">Line thickness.</param>
        /// <param name="filled">Boolean determining whether to fill the arrow with the assigned brush or not.</param>
        /// <param name="size">Size of the arrow, in world coordinates.</param>
        /// <param name="X">X Position of the location, in world coordinates.</param>
        /// <param name="Y">Y Position of the location, in world coordinates.</param>
        /// <param name="angle">Arrow angle, in degrees, in relation to the positive x-axis, positive counterclockwise.</param>
        internal void Arrow(Canvas aCanvas, Brush aBrush, int aThickness, bool filled, int size, float X, float Y, float angle)
        {
            Point middlePoint = WorldToCanvas(X, Y);

            // size is added straight to canvas coordinates, so it is in pixels, not world units.
            // The tip sits at (X, Y) and the base lies toward angle, so the arrow points opposite
            // to angle. Canvas Y is down, so the angle turns clockwise on screen.
            Point point1 = new Point(middlePoint.X + (int)System.Math.Round(size * System.Math.Cos(angle * System.Math.PI / 180) + 0.2f * size * System.Math.Sin(angle * System.Math.PI / 180)), middlePoint.Y + (int)System.Math.Round(size * System.Math.Sin(angle * System.Math.PI / 180) - 0.2f * size * System.Math.Cos(angle * System.Math.PI / 180)));
            Point point2 = new Point(middlePoint.X + (int)System.Math.Round(size * System.Math.Cos(angle * System.Math.PI / 180) - 0.2f * size * System.Math.Sin(angle * System.Math.PI / 180)), middlePoint.Y + (int)System.Math.Round(size * System.Math.Sin(angle * System.Math.PI / 180) + 0.2f * size * System.Math.Cos(angle * System.Math.PI / 180)));

            Polygon aPolygon = new Polygon();
            PointCollection aPointCollection = new PointCollection();
            aPointCollection.Add(middlePoint);
            aPointCollection.Add(point1);
            aPointCollection.Add(point2);
            aPolygon.Points = aPointCollection;

            aPolygon.Stroke = aBrush;
            aPolygon.StrokeThickness = aThickness;
            if (filled)
                aPolygon.Fill = aBrush;

            aCanvas.Children.Add(aPolygon);
        }

        internal void CanvasArrow(Canvas aCanvas, Brush aBrush, int aThickness, bool filled, int size, int X, int Y, float angle)
        {
            Point middlePoint = new Point(X, Y);

            // X, Y and size are canvas pixels. The half-width is 0.4 * size, twice the one in
            // Arrow, which gives a broader head.
            Point point1 = new Point(middlePoint.X + (int)System.Math.Round(size * System.Math.Cos(angle * System.Math.PI / 180) + 0.4f * size * System.Math.Sin(angle * System.Math.PI / 180)), middlePoint.Y + (int)System.Math.Round(size * System.Math.Sin(angle * System.Math.PI / 180) - 0.4f * size * System.Math.Cos(angle * System.Math.PI / 180)));
            Point point2 = new Point(middlePoint.X + (int)System.Math.Round(size * System.Math.Cos(angle * System.Math.PI / 180) - 0.4f * size * System.Math.Sin(angle * System.Math.PI / 180)), middlePoint.Y + (int)System.Math.Round(size * System.Math.Sin(angle * System.Math.PI / 180) + 0.4f * size * System.Math.Cos(angle * System.Math.PI / 180)));

            Polygon aPolygon = new Polygon();
            PointCollection aPointCollection = new PointCollection();
            aPointCollection.Add(middlePoint);
            aPointCollection.Add(point1);
            aPointCollection.Add(point2);
            aPolygon.Points = aPointCollection;

            aPolygon.Stroke = aBrush;
            aPolygon.StrokeThickness = aThickness;
            if (filled)
                aPolygon.Fill = aBrush;

            aCanvas.Children.Add(aPolygon);
        }

        /// <summary>
        /// Draws a ground symbol on a given node.
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        /// <param name="brush">Brush with which to draw.</param>
        /// <param name="size">Drawing size.</param>
        /// <param name="X">X Position of the node, in world coordinates.</param>
        /// <param name="Y">Y Position of the node, in world coordinates.</param>
        /// <param name="horizontal">A boolean to determine whether or not to draw the ground symbol horizontally, or vertically.</param>
        internal void DrawGround(Canvas aCanvas, Brush brush, int size, float X, float Y, bool horizontal)
        {
            Point point = WorldToCanvas(X, Y);

            DrawGroundInCanvas(aCanvas, brush, size, point.X, point.Y, horizontal);
        }

        internal void DrawGroundInCanvas(Canvas aCanvas, Brush brush, int size, double X, double Y, bool horizontal)
        {
            Point origen = new Point(X, Y);

            // Creates a set of indexed points that draws a ground symbol that fits the given size.
            Point[] P = new Point[10]; //Reference coordinates.
            // P[0] Starting point and center of the symbol.
            P[0] = new Point(-12, 0);
            // The reference symbol is 24 px wide: a base line from x = -12 to 12 at y = 0, scaled
            // later by size / 24.
            P[5] = new Point(P[0].X + 24, 0);

            // P[1..4] lie on the base at x = -9, -3, 3, 9. P[6..9] lie 5 px below at x = -11, -5,
            // 1, 7, so each hatch stroke slants 2 px left.
            for (int i = 0; i < 4; i++)
            {
                P[i + 1] = new Point(P[0].X + (i + 1) * 6 - 3, 0);
                P[i + 6] = new Point(P[0].X + i * 6 + 1, 5);
            }

            for (int i = 0; i < P.Count(); i++)
            {
                // Scale size.
                P[i].X *= size / 24f;
                P[i].Y *= size / 24f;

                // Rotating (x, y) to (-y, x) turns the symbol 90 degrees about the node. Scaling
                // comes first and the translation last, so the rotation stays about the node.
                if (!horizontal)
                {
                    //Set the vertical orientation.
                    double aux = P[i].X;
                    P[i].X = -P[i].Y;
                    P[i].Y = aux;
                }

                P[i].X += origen.X;
                P[i].Y += origen.Y;
            }

            //Draw the group of lines on the canvas.
            for (int i = 0; i < 5; i++)
            {
                // Stroke i joins P[i] to P[i + 5]. At i = 0 that is the base line. The other
                // strokes are the hatch ticks, so the index pairing must be kept.
                Line aLine = new Line();
                aLine.Stroke = brush;
                aLine.StrokeThickness = 1;
                aLine.X1 = P[i].X;
                aLine.Y1 = P[i].Y;
                aLine.X2 = P[i + 5].X;
                aLine.Y2 = P[i + 5].Y;
                aCanvas.Children.Add(aLine);
            }
        }

        /// <summary>
        /// Draws the symbol of a pinned support attached to the ground on a given node.
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        /// <param name="brush">Brush with which to draw.</param>
        /// <param name="size">Drawing size.</param>
        /// <param name="X">X Position of the node, in world coordinates.</param>
        /// <param name="Y">Y Position of the node, in world coordinates.</param>
        internal void DrawPinnedToGround(Canvas aCanvas, Brush brush, int size, float X, float Y)
        {
            // A triangle with its apex on the node and its base corners at (-10, 10) and (10, 10).
            // At size 24 the base is 20 px wide and 10 px below the node. At SupportsSize 21 every
            // offset is multiplied by 0.875.
            Point P0 = WorldToCanvas(X, Y); ;
            // Creates a set of indexed points that draws a ground symbol that fits the given size.
            Point[] P = new Point[3]; //Reference coordinates.
            // P[0] Starting point and center of the symbol.
            P[0] = new Point(-10, 10);
            P[1] = new Point(P[0].X + 20, 10);
            P[2] = new Point(0, 10);

            for (int i = 0; i < P.Count(); i++)
            {
                // Scale size.
                P[i].X *= size / 24f;
                P[i].Y *= size / 24f;

                P[i].X += P0.X;
                P[i].Y += P0.Y;
            }

            //Draw the group of lines on the canvas.
            for (int i = 0; i < 2; i++)
            {
                Line aLine = new Line();
                aLine.Stroke = brush;
                aLine.StrokeThickness = 1;
                aLine.X1 = P0.X;
                aLine.Y1 = P0.Y;
                aLine.X2 = P[i].X;
                aLine.Y2 = P[i].Y;
                aCanvas.Children.Add(aLine);
            }

            // The base joins the two lower corners and closes the triangle.
            Line bottomLine = new Line();
            bottomLine.Stroke = brush;
            bottomLine.StrokeThickness = 1;
            bottomLine.X1 = P[0].X;
            bottomLine.Y1 = P[0].Y;
            bottomLine.X2 = P[1].X;
            bottomLine.Y2 = P[1].Y;
            aCanvas.Children.Add(bottomLine);
        }

        /// <summary>
        /// Draws the symbol of a simple support on a given node.
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        /// <param name="brush">Brush with which to draw.</param>
        /// <param name="size">Drawing size.</param>
        /// <param name="X">X Position of the node, in world coordinates.</param>
        /// <param name="Y">Y Position of the node, in world coordinates.</param>
        /// <param name="horizontal">A boolean to determine whether or not to draw the ground symbol horizontally, or vertically.</param>
        internal void DrawSimple(Canvas aCanvas, Brush brush, int size, float X, float Y, bool horizontal)
        {
            Point origen = WorldToCanvas(X, Y);
            // Creates a set of indexed points that draws a ground symbol that fits the given size.
            Point[] P = new Point[5]; //Reference coordinates.
            // P[0] Starting point and center of the symbol.
            P[0] = new Point(-10, 10);
            P[1] = new Point(P[0].X + 20, 10);
            P[2] = new Point(P[0].X + 5, 15);
            P[3] = new Point(P[1].X - 5, 15);
            P[4] = new Point(0, 18);

            for (int i = 0; i < P.Count(); i++)
            {
                // Scale size.
                P[i].X *= size / 24f;
                P[i].Y *= size / 24f;

                // Here the rotation is applied when horizontal is true, which is the reverse of
                // DrawGroundInCanvas.
                if (horizontal)
                {
                    //Set the vertical orientation.
                    double aux = P[i].X;
                    P[i].X = -P[i].Y;
                    P[i].Y = aux;
                }

                P[i].X += origen.X;
                P[i].Y += origen.Y;
            }

            //Draw the group of lines on the canvas.
            for (int i = 0; i < 2; i++)
            {
                Line aLine = new Line();
                aLine.Stroke = brush;
                aLine.StrokeThickness = 1;
                aLine.X1 = origen.X;
                aLine.Y1 = origen.Y;
                aLine.X2 = P[i].X;
                aLine.Y2 = P[i].Y;
                aCanvas.Children.Add(aLine);
            }

            Line bottomLine = new Line();
            bottomLine.Stroke = brush;
            bottomLine.StrokeThickness = 1;
            bottomLine.X1 = P[0].X;
            bottomLine.Y1 = P[0].Y;
            bottomLine.X2 = P[1].X;
            bottomLine.Y2 = P[1].Y;
            aCanvas.Children.Add(bottomLine);

            // The rollers at P[2] and P[3] are 8 px across at size 24. They are drawn after the
            // lines and filled with the background colour, so they hide the lines behind them.
            Ellipse circle = new Ellipse();
            circle.Stroke = brush;
            circle.StrokeThickness = 1;
            circle.Width = 8f * size / 24f;
            circle.Height = 8f * size / 24f;
            circle.RenderTransform = new TranslateTransform(P[2].X - circle.Width / 2, P[2].Y - circle.Height / 2);
            circle.Fill = Colors.CanvasBackgroundPen;
            aCanvas.Children.Add(circle);

            circle = new Ellipse();
            circle.Stroke = brush;
            circle.StrokeThickness = 1;
            circle.Width = 8f * size / 24f;
            circle.Height = 8f * size / 24f;
            circle.RenderTransform = new TranslateTransform(P[3].X - circle.Width / 2, P[3].Y - circle.Height / 2);
            circle.Fill = Colors.CanvasBackgroundPen;
            aCanvas.Children.Add(circle);
        }

        /// <summary>
        /// Draws a spring symbol attached to the ground on a given node.
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        /// <param name="brush">Brush with which to draw.</param>
        /// <param name="size">Drawing size.</param>
        /// <param name="X">X Position of the node, in world coordinates.</param>
        /// <param name="Y">Y Position of the node, in world coordinates.</param>
        /// <param name="horizontal">A boolean to determine whether or not to draw the ground symbol horizontally, or vertically.</param>
        internal void DrawSpring(Canvas aCanvas, Brush brush, int size, float X, float Y, bool horizontal)
        {
            // Creates a set of indexed points that draws a spring.
            Point[] P = new Point[6]; //Reference coordinates.
            // P[0] Starting point and center of the symbol.
            P[0] = WorldToCanvas(X, Y);
            // P[0] is already an absolute canvas point. The other points are offsets, which is why
            // the loop below starts at 1.
            P[1] = new Point(-5, 2);
            P[2] = new Point(5, 6);
            P[3] = new Point(-5, 10);
            P[4] = new Point(5, 14);
            // The zigzag alternates 5 px left and right every 4 px downward. P[5] is the far end,
            // where the ground is attached.
            P[5] = new Point(0, 16);

            // Skipping index 0 keeps the node position from being scaled or rotated.
            for (int i = 1; i < P.Count(); i++)
            {
                // Scale size.
                P[i].X *= size / 24f;
                P[i].Y *= size / 24f;

                if (horizontal)
                {
                    //Set the vertical orientation.
                    double aux = P[i].X;
                    P[i].X = -P[i].Y;
                    P[i].Y = aux;
                }

                P[i].X += P[0].X;
                P[i].Y += P[0].Y;
            }

            //Draw the group of lines on the canvas.
            for (int i = 0; i < P.Count() - 1; i++)
            {
                // Consecutive points are joined to form the zigzag. The ground then goes at P[5],
                // turned perpendicular to the spring by passing !horizontal, and always uses the
                // supports pen.
                Line aLine = new Line();
                aLine.Stroke = brush;
                aLine.StrokeThickness = 1;
                aLine.X1 = P[i].X;
                aLine.Y1 = P[i].Y;
                aLine.X2 = P[i + 1].X;
                aLine.Y2 = P[i + 1].Y;
                aCanvas.Children.Add(aLine);
            }

            //Draw ground attached to the spring.
            DrawGroundInCanvas(aCanvas, Colors.SupportsPen, size, P[5].X, P[5].Y, !horizontal);
        }

        /// <summary>
        /// Draws a representative symbol of a torsional spring at a node.
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        /// <param name="brush">Brush with which to draw.</param>
        /// <param name="size">Drawing size.</param>
        /// <param name="X">X Position of the node, in world coordinates.</param>
        /// <param name="Y">Y Position of the node, in world coordinates.</param>
        internal void DrawAngularSpring(Canvas aCanvas, Brush brush, int size, float X, float Y)
        {
            // Create a set of indexed points.
            Point[] P = new Point[4]; //Reference points.
            // P[0] Point at which the geometry will be drawn.

            P[0] = WorldToCanvas(X, Y);

            // Conclusive points.
            P[1] = new Point(P[0].X - 10 * size / 24f / 2, P[0].Y);
            // At size 24 the small arc spans x = -10..0 and the large arc, centred 4 px right with
            // diameter 28, spans -10..18. The large arc therefore ends at P[2].
            P[2] = new Point(P[0].X + 18 * size / 24f, P[0].Y);
            // The 4 px centre shift and this 6 px drop are not scaled, so the pieces meet exactly
            // only at size 24.
            P[3] = new Point(P[2].X, P[0].Y + 6);

            // The small half-arc ends on the node. The large half-arc continues from its left end,
            // forming a spiral.
            CanvasArc(aCanvas, brush, 1, (float)P[1].X, (float)P[1].Y, 10 * size / 24f, 0, 180, false);
            CanvasArc(aCanvas, brush, 1, (float)P[0].X + 4, (float)P[0].Y, 28 * size / 24f, 180, 180, false);

            Line aLine = new Line();
            aLine.Stroke = brush;
            aLine.StrokeThickness = 1;
            aLine.X1 = P[2].X;
            aLine.Y1 = P[2].Y;
            aLine.X2 = P[3].X;
            aLine.Y2 = P[3].Y;
            aCanvas.Children.Add(aLine);

            //Draw ground.
            DrawGroundInCanvas(aCanvas, Colors.SupportsPen, size, P[3].X, P[3].Y, true);
        }

        /// <summary>
        /// Draws a concentrated force on the specified location.
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        /// <param name="aBrush">Brush with which to draw.</param>
        /// <param name="StrokeWidth">Width of the drawing.</param>
        /// <param name="X">X Position of the location, in world coordinates.</param>
        /// <param name="Y">Y Position of the location, in world coordinates.</param>
        /// <param name="Length">Magnitude of the force.</param>
        /// <param name="ArrowSize">Size of the arrow, in world coordinates.</param>
        /// <param name="Angle">Angle of the force, in degrees, in relation to the positive x-axis, positive counterclockwise.</param>
        internal Path DrawConcForce(Canvas aCanvas, Brush aBrush, int StrokeWidth, float X, float Y, float Length, int ArrowSize, float Angle)
        {
            // Positive Length gives Angle, negative gives Angle - 180, and zero gives Angle - 90.
            // The head therefore always leans back along the shaft.
            float arrowAngle = Angle - 90 + 90 * System.Math.Sign(Length);

            Point Start = WorldToCanvas(X, Y);
            // The head tip is at the loaded point, so the force is drawn pointing into (X, Y).
            // ArrowSize is in pixels.
            Point point1 = new Point(Start.X + (int)System.Math.Round(ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180) + 0.2f * ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180)), Start.Y + (int)System.Math.Round(ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180) - 0.2f * ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180)));
            Point point2 = new Point(Start.X + (int)System.Math.Round(ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180) - 0.2f * ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180)), Start.Y + (int)System.Math.Round(ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180) + 0.2f * ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180)));

            Path myPath = new Path();
            // Triangle caps extend the stroke ends so the shaft and head outline join without
            // gaps.
            myPath.StrokeStartLineCap = PenLineCap.Triangle;
            myPath.StrokeEndLineCap = PenLineCap.Triangle;
            myPath.Stroke = aBrush;
            myPath.StrokeThickness = StrokeWidth;

            LineGeometry arrowLine = new LineGeometry();
            arrowLine.StartPoint = Start;
            // Length is in world units, so the shaft grows with zoom while the head does not. A
            // negative Length puts the shaft on the other side of the point.
            arrowLine.EndPoint = WorldToCanvas(X + Length * System.Math.Cos(Angle * System.Math.PI / 180), Y - Length * System.Math.Sin(Angle * System.Math.PI / 180));

            LineGeometry myLineGeometry1, myLineGeometry3, myLineGeometry4;

            myLineGeometry1 = new LineGeometry();
            myLineGeometry1.StartPoint = Start;
            myLineGeometry1.EndPoint = point1;
            myLineGeometry3 = new LineGeometry();
            myLineGeometry3.StartPoint = point1;
            myLineGeometry3.EndPoint = point2;
            myLineGeometry4 = new LineGeometry();
            myLineGeometry4.StartPoint = point2;
            myLineGeometry4.EndPoint = Start;

            GeometryGroup aGeometryGroup = new GeometryGroup();
            aGeometryGroup.Children.Add(arrowLine);
            aGeometryGroup.Children.Add(myLineGeometry1);
            aGeometryGroup.Children.Add(myLineGeometry3);
            aGeometryGroup.Children.Add(myLineGeometry4);

            myPath.Data = aGeometryGroup;

            aCanvas.Children.Add(myPath);

            return myPath;
        }



        /// <summary>
        /// Draws a distributed force on the specified member.
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        /// <param name="aBrush">Brush with which to draw.</param>
        /// <param name="StrokeWidth">Width of the drawing.</param>
        /// <param name="SX">X Position of the start of the load, in world coordinates.</param>
        /// <param name="SY">Y Position of the start of the load, in world coordinates.</param>
        /// <param name="EX">X Position of the end of the load, in world coordinates.</param>
        /// <param name="EY">Y Position of the end of the load, in world coordinates.</param>
        /// <param name="SValue">Value of the load at the start.</param>
        /// <param name="EValue">Value of the load at the end.</param>
        /// <param name="Angle">Angle of the force, in degrees, in relation to the positive x-axis, positive counterclockwise.</param>
        /// <param name="IsAForce">Boolean determining whether to draw a lineal force or a distributed moment.</param>
        public Path DrawDistrForce(Canvas aCanvas, Brush aBrush, int StrokeWidth, float SX, float SY, float EX, float EY, float SValue, float EValue, float Angle, bool IsAForce)
        {
            // Auxiliar variables.
            Point P0, P1, lineStart = new Point(), lineEnd = new Point();

            PathGeometry myPathGeometry = new PathGeometry();

            // The load is sampled at 11 evenly spaced stations, i = 0 to 10 inclusive, along the
            // member.
            for (int i = 0; i <= 10; i++)
            {
                float x, y;
                x = (EX - SX) * i / 10f + SX;
                y = (EY - SY) * i / 10f + SY;

                P0 = WorldToCanvas(x, y);

                // The scale, arrow size and moment size come from the current model's loads
                // drawer, not from this instance. With values 0 to 10 and scale 0.1, station 5 is
                // 0.5 world units long.
                float length = (SValue + i * (EValue - SValue) / 10f) * Model.CurModel._LoadsPBDrawer.DistrLoadScale;

                PathFigure myPathFigure = new PathFigure();
                myPathFigure.StartPoint = P0;

                P1 = WorldToCanvas(x + length * System.Math.Cos(Angle * System.Math.PI / 180), y - length * System.Math.Sin(Angle * System.Math.PI / 180));
                myPathFigure.Segments.Add(new LineSegment(P1, true));

                myPathGeometry.Figures.Add(myPathFigure);

                // The tips of the first and last stations are kept for the outline. Because values
                // vary linearly, all the tips lie on that line.
                if (i == 0)
                    lineStart = new Point(P1.X, P1.Y);

                if (i == 10)
                    lineEnd = new Point(P1.X, P1.Y);

                if (IsAForce)
                {
                    // Stations with zero value get a shaft but no arrowhead.
                    if (System.Math.Sign(length) != 0)
                    {
                        //Draw arrow.
                        float ArrowAngle = Angle;

                        // A negative value puts the shaft on the other side, so the head is turned
                        // 180 degrees to keep it pointing at the member.
                        if (System.Math.Sign(length) == -1)
                            ArrowAngle += 180;

                        Point point1 = new Point(P0.X + (int)System.Math.Round(Model.CurModel._LoadsPBDrawer.DistrLoadArrowSize * System.Math.Cos(ArrowAngle * System.Math.PI / 180) + 0.2f * Model.CurModel._LoadsPBDrawer.DistrLoadArrowSize * System.Math.Sin(ArrowAngle * System.Math.PI / 180)),
                            P0.Y + (int)System.Math.Round(Model.CurModel._LoadsPBDrawer.DistrLoadArrowSize * System.Math.Sin(ArrowAngle * System.Math.PI / 180) - 0.2f * Model.CurModel._LoadsPBDrawer.DistrLoadArrowSize * System.Math.Cos(ArrowAngle * System.Math.PI / 180)));
                        Point point2 = new Point(P0.X + (int)System.Math.Round(Model.CurModel._LoadsPBDrawer.DistrLoadArrowSize * System.Math.Cos(ArrowAngle * System.Math.PI / 180) - 0.2f * Model.CurModel._LoadsPBDrawer.DistrLoadArrowSize * System.Math.Sin(ArrowAngle * System.Math.PI / 180)),
                            P0.Y + (int)System.Math.Round(Model.CurModel._LoadsPBDrawer.DistrLoadArrowSize * System.Math.Sin(ArrowAngle * System.Math.PI / 180) + 0.2f * Model.CurModel._LoadsPBDrawer.DistrLoadArrowSize * System.Math.Cos(ArrowAngle * System.Math.PI / 180)));

                        myPathFigure = new PathFigure();
                        myPathFigure.StartPoint = point1;

                        myPathFigure.Segments.Add(new LineSegment(P0, true));
                        myPathFigure.Segments.Add(new LineSegment(point2, true));

                        myPathGeometry.Figures.Add(myPathFigure);
                    }
                }
                else
                {
                    //Draw an arc
                    float sAngle = 270 - 135 * System.Math.Sign(length);
                    float eAngle = 270 * System.Math.Sign(length);
                    // Integer division happens before the conversion to float, so a size of 25
                    // gives 12.
                    float arcSize = Model.CurModel._LoadsPBDrawer.DistrMomentSize / 2;
                    float arrowAngle;

                    // Moment arcs are centred on the member point P0, not on the station tip P1.
                    Point Start = new Point(P0.X + arcSize * System.Math.Cos(sAngle * System.Math.PI / 180) / 2, P0.Y + arcSize * System.Math.Sin(sAngle * System.Math.PI / 180) / 2);
                    Point End = new Point(P0.X + arcSize * System.Math.Cos((sAngle + eAngle) * System.Math.PI / 180) / 2, P0.Y + arcSize * System.Math.Sin((sAngle + eAngle) * System.Math.PI / 180) / 2);

                    arrowAngle = sAngle + 110 * System.Math.Sign(eAngle);
                    int ArrowSize = 6;
                    Point midPoint = Start;
                    Point point1 = new Point(midPoint.X + (int)System.Math.Round(ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180) + 0.2f * ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180)), midPoint.Y + (int)System.Math.Round(ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180) - 0.2f * ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180)));
                    Point point2 = new Point(midPoint.X + (int)System.Math.Round(ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180) - 0.2f * ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180)), midPoint.Y + (int)System.Math.Round(ArrowSize * System.Math.Sin(arrowAngle * System.Math.PI / 180) + 0.2f * ArrowSize * System.Math.Cos(arrowAngle * System.Math.PI / 180)));

                    PathFigure ArcFigure = new PathFigure();
                    ArcFigure.StartPoint = End;

                    ArcSegment myArcSegment = new ArcSegment();
                    myArcSegment.Point = Start;
                    myArcSegment.Size = new Size(arcSize / 2, arcSize / 2);

                    if (eAngle < 0)
                        myArcSegment.SweepDirection = SweepDirection.Clockwise;
                    else
                        myArcSegment.SweepDirection = SweepDirection.Counterclockwise;

                    myArcSegment.IsLargeArc = true;
                    ArcFigure.Segments.Add(myArcSegment);
                    myPathGeometry.Figures.Add(ArcFigure);

                    PathFigure TriangleFigure = new PathFigure();
                    // This head is two open strokes, unlike the closed triangle in CanvasArc.
                    TriangleFigure.StartPoint = point1;

                    TriangleFigure.Segments.Add(new LineSegment(Start, true));
                    TriangleFigure.Segments.Add(new LineSegment(point2, true));

                    myPathGeometry.Figures.Add(TriangleFigure);
                }
            }

            // Render a line from start to end.
            PathFigure myLineFigure = new PathFigure();
            // For moments this line joins the tips of the stations too, so the diagram's envelope
            // is drawn in both modes.
            myLineFigure.StartPoint = lineStart;

            myLineFigure.Segments.Add(new LineSegment(lineEnd, true));

            myPathGeometry.Figures.Add(myLineFigure);

            Path myPath = new Path();
            myPath.Stroke = aBrush;
            myPath.StrokeThickness = StrokeWidth;
            myPath.Data = myPathGeometry;

            aCanvas.Children.Add(myPath);

            return myPath;
        }

        /// <summary>
        /// Draws an drawing of the reference X and Y axes.
        /// </summary>
        /// <param name="aCanvas">Canvas on which to draw.</param>
        internal void DrawOriginAxes(Canvas aCanvas)
        {
            // Create an images and display them
            Image originIcon = new Image();
            // A pack URI, so the icon must exist as a resource in that component assembly.
            originIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/Linia2D;component/Resources/Origin.ico", System.UriKind.RelativeOrAbsolute));
            // -CPX * Scale + width / 2 is the canvas X of world x = 0, and the Y term likewise.
            // The icon's corner is placed 9 px left of and 54 px above the world origin.
            originIcon.RenderTransform = new TranslateTransform(-CPX * Scale + (float)aCanvas.ActualWidth / 2 - 9, CPY * Scale + (float)aCanvas.ActualHeight / 2 - 54);
            aCanvas.Children.Add(originIcon);
            // The labels sit at fixed pixel offsets from the origin, so they stay beside the icon
            // at any zoom.
            DrawShuffledLabel(aCanvas, "X", Colors.LabelsPen, 0, 0, 54, -15);
            DrawShuffledLabel(aCanvas, "Y", Colors.LabelsPen, 0, 0, 5, -60);
        }
    }
}
