/*
 * Holds one structural load case: a type, a self-weight direction, nodal loads, imposed nodal
 * displacements and member distributed, concentrated and thermal loads, together with the analysis
 * results stored against it. Loads enter through the XML constructor or the editing methods and
 * leave through GetAsXml, whose attribute spellings and omissions mirror what the constructor
 * reads back. Result collections are never computed here; once filled, they feed the Canvas
 * drawing methods, unit conversion and point queries, which expect an entry for every member of
 * Model.CurModel.Struct. CurNode and CurMember are shared selection state that the filtered list
 * properties read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Documents;

namespace LiniaModel
{
    /// <summary>
    /// A load case is a ResultTarget that reports IsALoadCase true and IsACombination false. The
    /// type and self-weight string switches in the XML constructor and in GetAsXml must stay in
    /// step, so that every value written can be read back.
    /// </summary>
    [Serializable]
    public class LoadCase : ResultTarget
    {
        public const int MaxNodLoad = 20000, MaxBarLoad = 60000;
        public const int MaxLoadCases = 30, MaxLoadComb = 30;

        //----- DATA -----
        private LoadCaseType _Type;

        /// <summary>
        /// Each input load refers to its own Node or Member, which is how the current-node and
        /// current-member filters and the Discharge methods find it.
        /// </summary>
        private List<NodeLoad> _NodeLoads;
        private List<NodalDisplacement> _NodalDisplacements;
        private List<MemberDistrLoad> _MemberDistrLoads;
        private List<MemberConcLoad> _MemberConcLoads;
        private List<MemberThermalLoad> _MemberThermalLoads;

        /// <summary>
        /// A new load case starts with YNeg, but one read from XML without a selfweight attribute
        /// gets None. None is never written, so a missing attribute round-trips as None.
        /// </summary>
        private SlfWDir _SelfWeight;

        //----- RESULTS -----
        private List<NodeDisplacements> _NodesDisplacements;
        /// <summary>
        /// The result collections are only cleared, converted, drawn and queried in this class;
        /// their contents arrive through the public setters or by mutating the lists the getters
        /// return.
        /// </summary>
        private List<SupportForce> _SupportForces;
        private List<MemberEndsForces> _MembersEndsForces; //List intead of Dictionary is used, to be independent of the read order of the input
        /// <summary>
        /// Holds the piecewise internal-force pieces of each member. ResultsAtMemberPoint takes the
        /// first piece whose EDist exceeds the queried distance, so each list is expected in
        /// ascending EDist order.
        /// </summary>
        private Dictionary<Member, List<SubMember>> _MembersInternalForcesData;
        /// <summary>
        /// Distances must be in ascending order, because the drawing methods walk this list in step
        /// with MembersResults to decide which points get a numeric label.
        /// </summary>
        private Dictionary<Member, List<float>> _MembersSignificantPoints; //Key is Member
        /// <summary>
        /// Sampled results per member, ordered by Dist, read by the three force diagrams and by the
        /// displaced-shape drawing.
        /// </summary>
        private Dictionary<Member, List<MemberPointResults>> _MembersResults; //Key is Member, Results are in all SignificantPoints

        /// <summary>
        /// Read by LoadsAtCurrentNode and DisplacementsAtCurrentNode, so it must be set before
        /// those properties are read; while it is null, the filters match only loads whose Node is
        /// also null.
        /// </summary>
        public Node CurNode;
        /// <summary>
        /// Read by DistrLoadsAtCurrentMember and ConcLoadsAtCurrentMember in the same way that
        /// CurNode is read by the node filters.
        /// </summary>
        public Member CurMember;

        //----- CONTRUCTORS -----
        public LoadCase()
        {
            // Tries "Load Case 1", "Load Case 2" and so on until the name is not in
            // Model.CurModel.LoadCases under LoadCaseNameEqualityComparer. With "Load Case 1" and
            // "Load Case 2" already taken, the loop runs three times and keeps "Load Case 3".
            // Model.CurModel and its LoadCases must exist before any LoadCase is built.
            int LoadCaseNumber = 1;
            do
            {
                Name = "Load Case " + LoadCaseNumber.ToString();
                LoadCaseNumber++;
            }
            while (Model.CurModel.LoadCases.Contains(this, new LoadCaseNameEqualityComparer())); //Ensures unique name

            _Type = LoadCaseType.Generic;

            // Input lists start empty rather than null, so the XML constructor can add to them
            // straight after chaining to this constructor.
            _NodeLoads = new List<NodeLoad>();
            _NodalDisplacements = new List<NodalDisplacement>();
            _MemberDistrLoads = new List<MemberDistrLoad>();
            _MemberConcLoads = new List<MemberConcLoad>();
            _MemberThermalLoads = new List<MemberThermalLoad>();

            _SelfWeight = SlfWDir.YNeg;

            //Results
            _SupportForces = new List<SupportForce>();
            // Result containers start empty, so HaveResults stays false until all five of the
            // collections it checks have been filled.
            _NodesDisplacements = new List<NodeDisplacements>();
            _MembersEndsForces = new List<MemberEndsForces>();
            _MembersInternalForcesData = new Dictionary<Member, List<SubMember>>();
            _MembersSignificantPoints = new Dictionary<Member, List<float>>();
            _MembersResults = new Dictionary<Member, List<MemberPointResults>>();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the generated unique name is
        /// immediately replaced by the file's name attribute. A missing name attribute makes .Value
        /// throw NullReferenceException.
        /// </summary>
        public LoadCase(XElement XLoadCase)
            : this()
        {
            Name = XLoadCase.Attribute("name").Value;

            //Type
            if (XLoadCase.Attribute("type") != null)
                switch (XLoadCase.Attribute("type").Value)
                {
                    // These spellings must match those written by GetAsXml. Any unrecognised value
                    // falls back to Generic, the same as a missing attribute.
                    case "Dead": _Type = LoadCaseType.Dead; break;
                    case "Live": _Type = LoadCaseType.Live; break;
                    case "Wind": _Type = LoadCaseType.Wind; break;
                    case "Seism": _Type = LoadCaseType.Seism; break;
                    case "EarthPressure": _Type = LoadCaseType.EarthPressure; break;
                    case "LiquidPressure": _Type = LoadCaseType.LiquidPressure; break;
                    case "Settlement": _Type = LoadCaseType.Settlement; break;
                    case "Temperature": _Type = LoadCaseType.Temperature; break;
                    default: _Type = LoadCaseType.Generic; break;
                }
            else //Old versions of the file format lack this, so set to generic when not found
                _Type = LoadCaseType.Generic;

            //Selfweight Option
            if (XLoadCase.Attribute("selfweight") != null)
                switch (XLoadCase.Attribute("selfweight").Value)
                {
                    // Both the explicit "none" and any unrecognised text give None. The four axis
                    // strings are the exact spellings GetAsXml emits.
                    case "none": _SelfWeight = SlfWDir.None; break;
                    case "Y-": _SelfWeight = SlfWDir.YNeg; break;
                    case "X+": _SelfWeight = SlfWDir.XPos; break;
                    case "Y+": _SelfWeight = SlfWDir.YPos; break;
                    case "X-": _SelfWeight = SlfWDir.XNeg; break;
                    default: _SelfWeight = SlfWDir.None; break;
                }
            else //Old versions of the file format lack this, so set to none when not found
                _SelfWeight = SlfWDir.None;

            //Read NodeLoads
            IEnumerable<XElement> xData;

            // Each load group is optional. An absent container element leaves its list empty, so
            // files without a group still load.
            XElement xNodeLoads = XLoadCase.Element("NodeLoads");
            if (xNodeLoads != null)
            {
                // Elements takes only the direct NodeLoad children of NodeLoads, in document
                // order, which becomes the list order.
                xData = from el in xNodeLoads.Elements("NodeLoad")
                        select el;

                //Load the loads
                foreach (XElement Nload in xData)
                    _NodeLoads.Add(new NodeLoad(Nload));
            }

            //Read NodalDisplacements
            XElement xNodalDisplacements = XLoadCase.Element("NodalDisplacements");
            if (xNodalDisplacements != null)
            {
                xData = from el in xNodalDisplacements.Elements("NodalDisplacement")
                        select el;

                //Load the loads
                foreach (XElement Ndispls in xData)
                    _NodalDisplacements.Add(new NodalDisplacement(Ndispls));
            }

            //Read MemberDistrLoad
            XElement xMemberDistrLoads = XLoadCase.Element("MemberDistrLoads");
            if (xMemberDistrLoads != null)
            {
                xData = from el in xMemberDistrLoads.Elements("MemberDistrLoad")
                        select el;

                //Load the loads
                foreach (XElement Eload in xData)
                    _MemberDistrLoads.Add(new MemberDistrLoad(Eload));
            }

            //Read MemberConcLoad
            XElement xMemberConcLoads = XLoadCase.Element("MemberConcLoads");
            if (xMemberConcLoads != null)
            {
                // Unlike the first three groups, the concentrated and thermal groups use
                // Descendants, so matching elements nested at any depth under the container are
                // also read.
                xData = from el in xMemberConcLoads.Descendants("MemberConcLoad")
                        select el;

                //Load the loads
                foreach (XElement Eload in xData)
                    _MemberConcLoads.Add(new MemberConcLoad(Eload));
            }

            //Read MemberThermalLoad
            XElement xMemberThermalLoads = XLoadCase.Element("MemberThermalLoads");
            if (xMemberThermalLoads != null)
            {
                xData = from el in xMemberThermalLoads.Descendants("MemberThermalLoad")
                        select el;

                //Load the loads
                foreach (XElement Eload in xData)
                    _MemberThermalLoads.Add(new MemberThermalLoad(Eload));
            }
        }

        //----- PROPERTIES -----
        #region Properties
        public LoadCaseType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        /// <summary>
        /// Returns the live list, so callers that add or remove loads change this load case
        /// directly.
        /// </summary>
        public List<NodeLoad> NodeLoads
        {
            get { return _NodeLoads; }
            set { _NodeLoads = value; }
        }

        /// <summary>
        /// Builds a new list of the loads whose Node equals CurNode under ==. The copy can be
        /// reordered or shortened without touching NodeLoads, but its items are the same objects.
        /// No match gives an empty list, not null.
        /// </summary>
        public List<NodeLoad> LoadsAtCurrentNode
        {
            get
            {
                IEnumerable<NodeLoad> nl = from el in NodeLoads
                                           where ((el.Node == CurNode))
                                           select el;

                List<NodeLoad> Result = new List<NodeLoad>();
                foreach (var item in nl)
                    Result.Add(item);
                
                return Result;
            }
        }

        public List<NodalDisplacement> NodalDisplacements
        {
            get { return _NodalDisplacements; }
            set { _NodalDisplacements = value; }
        }

        /// <summary>
        /// The same CurNode filter as LoadsAtCurrentNode, applied to imposed displacements,
        /// returning a fresh list.
        /// </summary>
        public List<NodalDisplacement> DisplacementsAtCurrentNode
        {
            get
            {
                IEnumerable<NodalDisplacement> nl = from el in NodalDisplacements
                                                    where ((el.Node == CurNode))
                                                    select el;

                List<NodalDisplacement> Result = new List<NodalDisplacement>();
                foreach (var item in nl)
                    Result.Add(item);

                return Result;
            }
        }

        public List<MemberDistrLoad> MemberDistrLoads
        {
            get { return _MemberDistrLoads; }
            set { _MemberDistrLoads = value; }
        }

        /// <summary>
        /// Member counterpart of the node filters: keeps, in list order, the distributed loads
        /// whose Member equals CurMember, in a fresh list.
        /// </summary>
        public List<MemberDistrLoad> DistrLoadsAtCurrentMember
        {
            get
            {
                IEnumerable<MemberDistrLoad> nl = from el in MemberDistrLoads
                                                   where ((el.Member == CurMember))
                                                   select el;

                List<MemberDistrLoad> Result = new List<MemberDistrLoad>();
                foreach (var item in nl)
                    Result.Add(item);

                return Result;
            }
        }

        public List<MemberConcLoad> MemberConcLoads
        {
            get { return _MemberConcLoads; }
            set { _MemberConcLoads = value; }
        }

        /// <summary>
        /// The same CurMember filter for concentrated loads; thermal loads have no filtered view
        /// here.
        /// </summary>
        public List<MemberConcLoad> ConcLoadsAtCurrentMember
        {
            get
            {
                IEnumerable<MemberConcLoad> nl = from el in MemberConcLoads
                                                  where ((el.Member == CurMember))
                                                  select el;

                List<MemberConcLoad> Result = new List<MemberConcLoad>();
                foreach (var item in nl)
                    Result.Add(item);

                return Result;
            }
        }

        public List<MemberThermalLoad> MemberThermalLoads
        {
            get { return _MemberThermalLoads; }
            set { _MemberThermalLoads = value; }
        }

        public SlfWDir SelfWeight
        {
            get { return _SelfWeight; }
            set { _SelfWeight = value; }
        }

        public bool HaveResults
        {
            get
            {
                // True only if all five collections are non-null and non-empty;
                // MembersSignificantPoints is not part of the test. After a solve that filled
                // everything except SupportForces, this returns false, and ConvertTo then leaves
                // every result unconverted.
                return (NodesDisplacements != null && NodesDisplacements.Count() > 0 &&
                SupportForces != null && SupportForces.Count() > 0 &&
                MembersEndsForces != null && MembersEndsForces.Count() > 0 &&
                MembersInternalForcesData != null && MembersInternalForcesData.Count() > 0 &&
                MembersResults != null && MembersResults.Count() > 0);
            }
        }

        /// <summary>
        /// Result collections can be replaced wholesale. A null assigned here makes HaveResults
        /// false, and makes ClearResults throw NullReferenceException.
        /// </summary>
        public List<NodeDisplacements> NodesDisplacements { get { return _NodesDisplacements; } set { _NodesDisplacements = value; } }
        public List<SupportForce> SupportForces { get { return _SupportForces; } set { _SupportForces = value; } }
        public List<MemberEndsForces> MembersEndsForces { get { return _MembersEndsForces; } set { _MembersEndsForces = value; } }
        public Dictionary<Member, List<SubMember>> MembersInternalForcesData { get { return _MembersInternalForcesData; } set { _MembersInternalForcesData = value; } }
        public Dictionary<Member, List<float>> MembersSignificantPoints { get { return _MembersSignificantPoints; } set { _MembersSignificantPoints = value; } }
        public Dictionary<Member, List<MemberPointResults>> MembersResults { get { return _MembersResults; } set { _MembersResults = value; } }
        #endregion Properties

        //----- METHODS -----
        public void ClearResults()
        {
            // Empties each collection in place rather than replacing it, so references handed out
            // earlier see the emptied collections. All six must be non-null.
            SupportForces.Clear();
            NodesDisplacements.Clear();
            MembersEndsForces.Clear();
            MembersInternalForcesData.Clear();
            MembersSignificantPoints.Clear();
            MembersResults.Clear();
        }

        #region Draw
        /// <summary>
        /// Draws the input loads group by group. Canvas children added later render above earlier
        /// ones at equal ZIndex, so thermal loads end up on top.
        /// </summary>
        internal void DrawLoads(Canvas aCanvas)
        {
            foreach (var item in NodeLoads)
                item.Draw(aCanvas);
            foreach (var item in NodalDisplacements)
                item.Draw(aCanvas);
            foreach (var item in MemberDistrLoads)
                item.Draw(aCanvas);
            foreach (var item in MemberConcLoads)
                item.Draw(aCanvas);
            foreach (var item in MemberThermalLoads)
                item.Draw(aCanvas);
        }

        /// <summary>
        /// Draws each member's displaced shape from its sampled results at the current
        /// DisplacementsScale. It then optionally labels every node with its X and Y translations
        /// and its rotation.
        /// </summary>
        internal void DrawDisplacements(Canvas aCanvas)
        {
            // Nothing is drawn until MembersResults has content. After that, every member of
            // Model.CurModel.Struct needs an entry, or the indexer throws KeyNotFoundException.
            if (MembersResults != null && MembersResults.Count > 0)
            {
                foreach (Member mbr in Model.CurModel.Struct.Members)
                    mbr.DrawDisplaced(aCanvas, MembersResults[mbr], Model.CurModel._DisplacementsPBDrawer.DisplacementsScale);

                // Labels read NodesDisplacements by nd.Ord, so each list position must equal the
                // Ord of its node. Values 0 and 1 are shown in the input length unit, and Values 2
                // is scaled by AngleConvFactor into the input angle unit.
                if (ModelDrawer.ShowGraphicsValuesLabels)
                {
                    // Unit suffixes are built once per call, for example "(m)" when the length
                    // unit's ShortName is "m".
                    string Ld_U = "(" + Model.CurModel.InputUnits.LengthUnit.ShortName + ")";
                    string Ang_U = "(" + Model.CurModel.InputUnits.AngleUnit.ShortName + ")";

                    foreach (Node nd in Model.CurModel.Struct.Nodes)
                    {
                        // Each label is tagged with its node by taking the canvas's last child,
                        // which relies on DrawShuffledLabel appending its label as the final
                        // child. ToString("F4") prints four decimals, so 0.000123 shows as 0.0001.
                        Model.CurModel._DisplacementsPBDrawer.DrawShuffledLabel(aCanvas, "∆X " + NodesDisplacements[nd.Ord].Values[0].ToString("F4") + Ld_U, ModelDrawer.Colors.LabelsPen, nd.X, nd.Y, 5, 0); //Draw X label
                        (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = nd;
                        Model.CurModel._DisplacementsPBDrawer.DrawShuffledLabel(aCanvas, "∆Y " + NodesDisplacements[nd.Ord].Values[1].ToString("F4") + Ld_U, ModelDrawer.Colors.LabelsPen, nd.X, nd.Y, 5, 15); //Draw Y label
                        (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = nd;
                        // The rotation is converted for display only; the stored value is left
                        // unchanged.
                        float rotation = NodesDisplacements[nd.Ord].Values[2] * Model.CurModel.AngleConvFactor;
                        Model.CurModel._DisplacementsPBDrawer.DrawShuffledLabel(aCanvas, "Ѳ " + rotation.ToString("F4") + Ang_U, ModelDrawer.Colors.LabelsPen, nd.X, nd.Y, 5, 30); //Draw Z lab
                        (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = nd;
                    }
                }
            }
        }

        /// <summary>
        /// Draws each member's axial force diagram as an outline offset perpendicular to the
        /// member. A side line runs from the axis to the tip at each result point, the tips are
        /// joined into a polyline, and optional numeric labels mark the significant points.
        /// </summary>
        internal void DrawAxialForces(Canvas aCanvas)
        {
            if (MembersResults != null && MembersResults.Count > 0)
            {
                foreach (Member mbr in Model.CurModel.Struct.Members)
                {
                    // OrthoAlpha turns the member direction into the offset angle. For a member
                    // from (0,0) to (4,0), Atan2 gives 0 and OrthoAlpha is 270; cos is 0 and sin
                    // is -1, so a tip sits at (xOrig, yOrig + length). The moment diagram uses 90
                    // instead of 270, so for the same sign it lands on the opposite side.
                    float OrthoAlpha = 270.0f - (float)(Math.Atan2(mbr.ENode.Y - mbr.SNode.Y, mbr.ENode.X - mbr.SNode.X) * 180.0 / Math.PI);
                    // j persists across the inner loop, so the significant-point scan resumes
                    // where the previous result point left it.
                    float xPrev = 0.0f, yPrev = 0.0f, mLength = mbr.Length;
                    int j = 0;

                    for (int i = 0; i < MembersResults[mbr].Count; i++)
                    {
                        //Calculate base Line coordinates:
                        float xOrig = mbr.SNode.X + (mbr.ENode.X - mbr.SNode.X) * MembersResults[mbr][i].Dist / mLength;
                        // The base point is the linear interpolation Dist / Length along the
                        // member; for the (0,0)-(4,0) member with Dist 1, it is (1, 0). Dist must
                        // therefore be in the same length unit as mbr.Length.
                        float yOrig = mbr.SNode.Y + (mbr.ENode.Y - mbr.SNode.Y) * MembersResults[mbr][i].Dist / mLength;

                        //Calculate Axial Force Line coordinates
                        float intePLength = MembersResults[mbr][i].AxialForce * Model.CurModel._LoadsPBDrawer.AxialsScale;
                        // The offset length is the force times AxialsScale, so its sign picks the
                        // side: with a scale of 0.01, a force of -250 gives -2.5, and the tip
                        // falls on the other side of the axis. The first point only seeds the
                        // previous tip; each later point draws a segment from that tip to its own.
                        if (i == 0)
                        {
                            xPrev = xOrig + intePLength * (float)Math.Cos(OrthoAlpha * Math.PI / 180.0);
                            yPrev = yOrig - intePLength * (float)Math.Sin(OrthoAlpha * Math.PI / 180.0);
                        }
                        else
                        {
                            float xFinal = xOrig + intePLength * (float)Math.Cos(OrthoAlpha * Math.PI / 180.0);
                            float yFinal = yOrig - intePLength * (float)Math.Sin(OrthoAlpha * Math.PI / 180.0);

                            // Tags the newly added Line with its member through DataContext, which
                            // depends on Line appending its shape as the last canvas child.
                            Model.CurModel._AxialForcesPBDrawer.Line(aCanvas, ModelDrawer.Colors.MemberInternalForces1Pen, Model.CurModel._AxialForcesPBDrawer.MemberInternalForces1StrokeWidth, xPrev, yPrev, xFinal, yFinal);
                            (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = mbr;

                            // After this update, xPrev and yPrev hold the current point's tip,
                            // which is also where the label below is placed.
                            xPrev = xFinal;
                            yPrev = yFinal;
                        }

                        //Draw Side Lines
                        Model.CurModel._AxialForcesPBDrawer.LineRel(aCanvas, ModelDrawer.Colors.MemberInternalForces2Pen, Model.CurModel._AxialForcesPBDrawer.MemberInternalForces2StrokeWidth, xOrig, yOrig, intePLength, OrthoAlpha);
                        (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = mbr;

                        // A merge walk over two ascending lists: j advances until the significant
                        // point is no longer below Dist, and a label is drawn only on an exact
                        // float match. With significant points 0, 2 and 4 and results at 0, 1, 2,
                        // 3 and 4, labels appear at 0, 2 and 4 only.
                        if (ModelDrawer.ShowGraphicsValuesLabels)
                        {
                            for (; MembersSignificantPoints[mbr][j] < MembersResults[mbr][i].Dist; j++) ;
                            if (MembersSignificantPoints[mbr][j] == MembersResults[mbr][i].Dist)
                            {
                                //=> The point is significant for this plot's calculation => Draw numeric value
                                Model.CurModel._AxialForcesPBDrawer.DrawLabel(aCanvas, MembersResults[mbr][i].AxialForce.ToString("F2"), ModelDrawer.Colors.LabelsPen, xPrev, yPrev);
                                (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = mbr;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Built the same way as DrawAxialForces, but with ShearForce and ShearsScale and the same
        /// 270-degree offset, so positive shear and positive axial force are drawn on the same
        /// side.
        /// </summary>
        internal void DrawShearForces(Canvas aCanvas)
        {
            if (MembersResults != null && MembersResults.Count > 0)
            {
                foreach (Member mbr in Model.CurModel.Struct.Members)
                {
                    float OrthoAlpha = 270.0f - (float)(Math.Atan2(mbr.ENode.Y - mbr.SNode.Y, mbr.ENode.X - mbr.SNode.X) * 180.0 / Math.PI);
                    float xPrev = 0.0f, yPrev = 0.0f, mLength = mbr.Length;
                    int j = 0;

                    for (int i = 0; i < MembersResults[mbr].Count; i++)
                    {
                        //Calculate base Line coordinates:
                        float xOrig = mbr.SNode.X + (mbr.ENode.X - mbr.SNode.X) * MembersResults[mbr][i].Dist / mLength;
                        float yOrig = mbr.SNode.Y + (mbr.ENode.Y - mbr.SNode.Y) * MembersResults[mbr][i].Dist / mLength;

                        //Calculate Shear Force Line coordinates
                        float intePLength = MembersResults[mbr][i].ShearForce * Model.CurModel._LoadsPBDrawer.ShearsScale;
                        if (i == 0)
                        {
                            xPrev = xOrig + intePLength * (float)Math.Cos(OrthoAlpha * Math.PI / 180.0);
                            yPrev = yOrig - intePLength * (float)Math.Sin(OrthoAlpha * Math.PI / 180.0);
                        }
                        else
                        {
                            float xFinal = xOrig + intePLength * (float)Math.Cos(OrthoAlpha * Math.PI / 180.0);
                            float yFinal = yOrig - intePLength * (float)Math.Sin(OrthoAlpha * Math.PI / 180.0);

                            Model.CurModel._ShearForcesPBDrawer.Line(aCanvas, ModelDrawer.Colors.MemberInternalForces1Pen, Model.CurModel._AxialForcesPBDrawer.MemberInternalForces1StrokeWidth, xPrev, yPrev, xFinal, yFinal);
                            (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = mbr;

                            xPrev = xFinal;
                            yPrev = yFinal;
                        }

                        //Draw Side Lines
                        Model.CurModel._ShearForcesPBDrawer.LineRel(aCanvas, ModelDrawer.Colors.MemberInternalForces2Pen, Model.CurModel._AxialForcesPBDrawer.MemberInternalForces2StrokeWidth, xOrig, yOrig, intePLength, OrthoAlpha);
                        (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = mbr;

                        // Labels fall on the same significant points as in the axial plot, since
                        // both walk MembersSignificantPoints identically.
                        if (ModelDrawer.ShowGraphicsValuesLabels)
                        {
                            for (; MembersSignificantPoints[mbr][j] < MembersResults[mbr][i].Dist; j++) ;
                            if (MembersSignificantPoints[mbr][j] == MembersResults[mbr][i].Dist)
                            {
                                //=> The point is significant for this plot's calculation => Draw numeric value
                                Model.CurModel._ShearForcesPBDrawer.DrawLabel(aCanvas, MembersResults[mbr][i].ShearForce.ToString("F2"), ModelDrawer.Colors.LabelsPen, xPrev, yPrev);
                                (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = mbr;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moment counterpart of the force diagrams, scaled by MomentsScale and offset by 90
        /// degrees minus the member angle.
        /// </summary>
        internal void DrawMoments(Canvas aCanvas)
        {
            if (MembersResults != null && MembersResults.Count > 0)
            {
                foreach (Member mbr in Model.CurModel.Struct.Members)
                {                    
                    //Elements are drawn on their own orthogonal direction always the same way
                    float OrthoAlpha = 90.0f - (float)(Math.Atan2(mbr.ENode.Y - mbr.SNode.Y, mbr.ENode.X - mbr.SNode.X) * 180.0 / Math.PI);
                    float xPrev = 0.0f, yPrev = 0.0f, mLength = mbr.Length;
                    int j = 0;
                                        
                    for (int i = 0; i < MembersResults[mbr].Count; i++)
                    {
                        //Calculate base Moment Line coordinates:
                        float xOrig = mbr.SNode.X + (mbr.ENode.X - mbr.SNode.X) * MembersResults[mbr][i].Dist / mLength;
                        float yOrig = mbr.SNode.Y + (mbr.ENode.Y - mbr.SNode.Y) * MembersResults[mbr][i].Dist / mLength;

                        //Calculate Moment Line coordinates
                        float intePLength = MembersResults[mbr][i].Moment * Model.CurModel._LoadsPBDrawer.MomentsScale;
                        // For the (0,0)-(4,0) member, OrthoAlpha is 90 and sin is 1, so a positive
                        // moment tip sits at yOrig - length, the reverse of the axial and shear
                        // plots.
                        if (i == 0)
                        {
                            xPrev = xOrig + intePLength * (float)Math.Cos(OrthoAlpha * Math.PI / 180.0);
                            yPrev = yOrig - intePLength * (float)Math.Sin(OrthoAlpha * Math.PI / 180.0);
                        }
                        else
                        {
                            float xFinal = xOrig + intePLength * (float)Math.Cos(OrthoAlpha * Math.PI / 180.0);
                            float yFinal = yOrig - intePLength * (float)Math.Sin(OrthoAlpha * Math.PI / 180.0);
                            
                            Model.CurModel._MomentsPBDrawer.Line(aCanvas, ModelDrawer.Colors.MemberInternalForces1Pen, Model.CurModel._AxialForcesPBDrawer.MemberInternalForces1StrokeWidth, xPrev, yPrev, xFinal, yFinal);
                            (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = mbr;

                            xPrev = xFinal;
                            yPrev = yFinal;
                        }
                        
                        //Draw Side Lines
                        Model.CurModel._MomentsPBDrawer.LineRel(aCanvas, ModelDrawer.Colors.MemberInternalForces2Pen, Model.CurModel._AxialForcesPBDrawer.MemberInternalForces2StrokeWidth, xOrig, yOrig, intePLength, OrthoAlpha);
                        (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = mbr;

                        if (ModelDrawer.ShowGraphicsValuesLabels)
                        {
                            for (; MembersSignificantPoints[mbr][j] < MembersResults[mbr][i].Dist; j++) ;
                            if (MembersSignificantPoints[mbr][j] == MembersResults[mbr][i].Dist)
                            {
                                //=> The point is significant for this plot's calculation => Draw numeric value
                                Model.CurModel._MomentsPBDrawer.DrawLabel(aCanvas, MembersResults[mbr][i].Moment.ToString("F2"), ModelDrawer.Colors.LabelsPen, xPrev, yPrev);
                                (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = mbr;
                            }
                        }
                    }
                }
            }
        }
        #endregion Draw

        //These methods are for editing the LoadCase.
        public void DeleteMemberDistrLoads(List<MemberDistrLoad> MemberDistrLoadsToRemove)
        {
            // List.Remove drops the first element equal to each given load and ignores loads that
            // are not present. Passing the same load twice removes two equal entries if the list
            // holds two.
            foreach (MemberDistrLoad eLoad in MemberDistrLoadsToRemove)
                MemberDistrLoads.Remove(eLoad);
        }

        public void DeleteMemberConcLoads(List<MemberConcLoad> MemberConcLoadsToRemove)
        {
            foreach (MemberConcLoad pLoad in MemberConcLoadsToRemove)
                MemberConcLoads.Remove(pLoad);
        }

        public void DeleteMemberThermalLoads(List<MemberThermalLoad> MemberThermalLoadsToRemove)
        {
            foreach (MemberThermalLoad teLoad in MemberThermalLoadsToRemove)
                MemberThermalLoads.Remove(teLoad);
        }

        /// <summary>
        /// The same first-match removal, for nodal loads.
        /// </summary>
        public void DeleteNodeLoads(List<NodeLoad> NodeLoadsToRemove)
        {
            foreach (NodeLoad nLoad in NodeLoadsToRemove)
                NodeLoads.Remove(nLoad);
        }

        public void DeleteNodalDisplacements(List<NodalDisplacement> NodalDisplacementsToRemove)
        {
            foreach (NodalDisplacement nDispl in NodalDisplacementsToRemove)
                NodalDisplacements.Remove(nDispl);
        }

        ///This method is called when Members are deleted from the model. All Loads that belong to that member should also be deleted
        public void DischargeMembers(List<Member> MembersToDischarge)
        {
            //Distributed loads
            List<MemberDistrLoad> MDLToRemove = new List<MemberDistrLoad>();
            // Matches are gathered first and removed afterwards, because removing from
            // MemberDistrLoads while foreach enumerates it would throw InvalidOperationException.
            // The break stops at the first matching member, so a load is queued once even if its
            // member appears twice in the input.
            foreach (MemberDistrLoad eLoad in MemberDistrLoads)
                foreach (Member mbr in MembersToDischarge)
                    if (eLoad.Member == mbr)
                    {
                        MDLToRemove.Add(eLoad);
                        break;
                    }
            foreach (MemberDistrLoad eLoad in MDLToRemove)
                MemberDistrLoads.Remove(eLoad);

            //Concentrated Loads
            List<MemberConcLoad> MCLToRemove = new List<MemberConcLoad>();
            // The same gather-then-remove pass, for concentrated loads.
            foreach (MemberConcLoad pLoad in MemberConcLoads)
                foreach (Member mbr in MembersToDischarge)
                    if (pLoad.Member == mbr)
                    {
                        MCLToRemove.Add(pLoad);
                        break;
                    }
            foreach (MemberConcLoad pLoad in MCLToRemove)
                MemberConcLoads.Remove(pLoad);

            //ThermalLoads
            List<MemberThermalLoad> MTLToRemove = new List<MemberThermalLoad>();
            // The same pass, for thermal loads. Each group costs loads times members comparisons,
            // and an empty input list removes nothing.
            foreach (MemberThermalLoad teLoad in MemberThermalLoads)
                foreach (Member mbr in MembersToDischarge)
                    if (teLoad.Member == mbr)
                    {
                        MTLToRemove.Add(teLoad);
                        break;
                    }
            foreach (MemberThermalLoad teLoad in MTLToRemove)
                MemberThermalLoads.Remove(teLoad);
        }

        ///This method is called when Nodes are deleted from the model. All Loads that belong to that Node should also be deleted
        public void DischargeNodes(List<Node> NodesToDischarge)
        {
            //Nodal Loads
            List<NodeLoad> NLToRemove = new List<NodeLoad>();
            // Node counterpart of DischargeMembers, applying the same two-pass removal and
            // first-match break to nodal loads and then to imposed displacements.
            foreach (NodeLoad nLoad in NodeLoads)
                foreach (Node nod in NodesToDischarge)
                    if (nLoad.Node == nod)
                    {
                        NLToRemove.Add(nLoad);
                        break;
                    }
            foreach (NodeLoad nLoad in NLToRemove)
                NodeLoads.Remove(nLoad);

            //Nodal Displacements
            List<NodalDisplacement> NDToRemove = new List<NodalDisplacement>();
            foreach (NodalDisplacement nDispl in NodalDisplacements)
                foreach (Node nod in NodesToDischarge)
                    if (nDispl.Node == nod)
                    {
                        NDToRemove.Add(nDispl);
                        break;
                    }
            foreach (NodalDisplacement nDispl in NDToRemove)
                NodalDisplacements.Remove(nDispl);
        }

        /// <summary>
        /// Returns Name, so any ToString-based display shows the load case name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Converts every input load to NewUnits, then converts the results only when HaveResults
        /// is true; partial results are left in their old units.
        /// </summary>
        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            foreach (NodeLoad nLoad in NodeLoads)
                nLoad.ConvertTo(NewUnits);
            foreach (NodalDisplacement nDispl in NodalDisplacements)
                nDispl.ConvertTo(NewUnits);
            foreach (MemberConcLoad pLoad in MemberConcLoads)
                pLoad.ConvertTo(NewUnits);
            foreach (MemberDistrLoad eLoad in MemberDistrLoads)
                eLoad.ConvertTo(NewUnits);
            foreach (MemberThermalLoad tLoad in MemberThermalLoads)
                tLoad.ConvertTo(NewUnits);

            if (HaveResults)
            {
                foreach (NodeDisplacements nodeD in NodesDisplacements)
                    nodeD.ConvertTo(NewUnits);
                foreach (SupportForce sF in SupportForces)
                    sF.ConvertTo(NewUnits);
                foreach (MemberEndsForces mF in MembersEndsForces)
                    mF.ConvertTo(NewUnits);
                // Every member in Model.CurModel.Struct must have entries in
                // MembersInternalForcesData, MembersSignificantPoints and MembersResults, or the
                // indexers throw KeyNotFoundException.
                foreach (Member mbr in Model.CurModel.Struct.Members)
                {
                    foreach (SubMember submbr in MembersInternalForcesData[mbr])
                        submbr.ConvertTo(NewUnits);
                }

                // Significant points are bare floats, so they are scaled here by a factor from the
                // model's current InputUnits length unit to the new one. This call must therefore
                // run while InputUnits still hold the old units; if FactorTo returns 1000, a point
                // at 2.5 becomes 2500.
                float lengthConvFactor = Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
                foreach (Member mbr in Model.CurModel.Struct.Members)
                {
                    for (int i = 0; i < MembersSignificantPoints[mbr].Count(); i++)
                        MembersSignificantPoints[mbr][i] *= lengthConvFactor;
                }
                foreach (Member mbr in Model.CurModel.Struct.Members)
                {
                    foreach (MemberPointResults mpR in MembersResults[mbr])
                        mpR.ConvertTo(NewUnits);
                }
            }
        }

        /// <summary>
        /// Returns the stored results at an exact distance, or else evaluates the governing
        /// sub-member's functions at that distance.
        /// </summary>
        internal MemberPointResults[] ResultsAtMemberPoint(Member aMember, float aPoint)
        {
            if (HaveResults)
            {
                //First try to see if it's in the member point results
                IEnumerable<MemberPointResults> mpr = from el in MembersResults[aMember]
                                                      where (aPoint == el.Dist)
                                                      select el;

                //If not, evaluate the internal forces function
                if (mpr.Count() == 0)
                {
                    // Only exact float equality counts as a stored hit, so 1.0000001 misses a
                    // stored 1.0 and is evaluated instead. Sub-members are searched in list order
                    // for the first with aPoint below EDist; with EDist values 2 and 5, aPoint 3
                    // selects the second. An aPoint at or beyond the last EDist leaves the query
                    // empty, and First throws InvalidOperationException.
                    IEnumerable<SubMember> sub = from el in MembersInternalForcesData[aMember]
                                                 where (aPoint < el.EDist)
                                                 select el;
                    SubMember submbr = sub.First();

                    //Convert Rad for Inclination presentation
                    float ToRadConvCoef = Units.AngleUnits["rad"].FactorTo(Model.CurModel.InputUnits.AngleUnit.ShortName);

                    // Slope is multiplied by the rad-to-input-angle factor, so it is reported in
                    // the input angle unit. The deflection functions take E, G, I, A and Ay from
                    // the member's material and section.
                    return new MemberPointResults[] { new MemberPointResults(aMember, aPoint)
                    { AxialForce = submbr.AxialAtDist(aPoint),
                        ShearForce = submbr.ShearAtDist(aPoint),
                        Moment = submbr.MomentAtDist(aPoint),
                        DeltaX = submbr.DeltaXAtDist(aPoint, aMember.Mat.E, aMember.Sec.A),
                        DeltaY = submbr.DeltaYAtDist(aPoint, aMember.Mat.E, aMember.Mat.G, aMember.Sec.I, aMember.Sec.A, aMember.Sec.Ay),
                        Slope = submbr.SlopeAtDist(aPoint, aMember.Mat.E, aMember.Mat.G, aMember.Sec.I, aMember.Sec.Ay)*ToRadConvCoef } };
                }
                else //Else return that result
                {
                    //Convert IEnumerable<MemberPointResults> to an array
                    MemberPointResults[] results = new MemberPointResults[mpr.Count()];
                    // mpr is a deferred query, so each Count and ElementAt call rescans
                    // MembersResults[aMember]. Several stored results at the same Dist are all
                    // returned, in list order.
                    for (int i = 0; i < mpr.Count(); i++)
                        results[i] = mpr.ElementAt(i);
                    return results;
                }
            }

            // Without results, returns one result object for distance 0, not aPoint, carrying
            // whatever defaults its constructor sets.
            return new MemberPointResults[] { new MemberPointResults(aMember, 0) };
        }

        /// <summary>
        /// ResultTarget overrides that let shared code tell a load case from a combination.
        /// </summary>
        public override bool IsALoadCase
        {
            get { return true; }
        }

        public override bool IsACombination
        {
            get { return false; }
        }

        //----- XML SERIALIZATION -----
        internal XElement GetAsXml()
        {
            XElement xLoadCase = new XElement("LoadCase");
            // The id is the one-based position in Model.CurModel.LoadCases. It is -1 when there is
            // no model, and 0 when this case is not in the list, since IndexOf then returns -1.
            xLoadCase.SetAttributeValue("id", Model.CurModel != null ? Model.CurModel.LoadCases.IndexOf(this) + 1 : -1); //Primary ID from 1 to Max
            xLoadCase.SetAttributeValue("name", Name);

            //Type
            string Typ = "";
            // Generic has no case, so Typ stays empty and no type attribute is written; the reader
            // maps a missing attribute back to Generic.
            switch (_Type)
            {
                case LoadCaseType.Dead: Typ = "Dead"; break;
                case LoadCaseType.Live: Typ = "Live"; break;
                case LoadCaseType.Wind: Typ = "Wind"; break;
                case LoadCaseType.Seism: Typ = "Seism"; break;
                case LoadCaseType.EarthPressure: Typ = "EarthPressure"; break;
                case LoadCaseType.LiquidPressure: Typ = "LiquidPressure"; break;
                case LoadCaseType.Settlement: Typ = "Settlement"; break;
                case LoadCaseType.Temperature: Typ = "Temperature"; break;
            }
            if (Typ != "") //To save memory
                xLoadCase.SetAttributeValue("type", Typ);
            
            //Selfweight option
            string SW = "";
            // None has no case, so the attribute is omitted, and the reader turns its absence back
            // into None; YNeg is written as "Y-".
            switch (_SelfWeight)
            {
                case SlfWDir.YNeg: SW = "Y-"; break;
                case SlfWDir.YPos: SW = "Y+"; break;
                case SlfWDir.XNeg: SW = "X-"; break;
                case SlfWDir.XPos: SW = "X+"; break;
            }
            if (SW != "") //To save memory
                xLoadCase.SetAttributeValue("selfweight", SW);

            //Nodal Loads
            XElement xNodeLoads = new XElement("NodeLoads");
            // Every container element is written even when empty, so a saved file always has all
            // five groups; the reader accepts containers with no children.
            foreach (NodeLoad nL in _NodeLoads)
                xNodeLoads.Add(nL.GetAsXml());
            xLoadCase.Add(xNodeLoads);

            //Nodal Displacements
            XElement xNodalDisplacements = new XElement("NodalDisplacements");
            foreach (NodalDisplacement nD in _NodalDisplacements)
                xNodalDisplacements.Add(nD.GetAsXml());
            xLoadCase.Add(xNodalDisplacements);

            //Member Loads
            XElement xMBrDistrLoad = new XElement("MemberDistrLoads");
            foreach (MemberDistrLoad dL in _MemberDistrLoads)
                xMBrDistrLoad.Add(dL.GetAsXml());
            xLoadCase.Add(xMBrDistrLoad);

            XElement xMBrConcLoads = new XElement("MemberConcLoads");
            foreach (MemberConcLoad pL in _MemberConcLoads)
                xMBrConcLoads.Add(pL.GetAsXml());
            xLoadCase.Add(xMBrConcLoads);

            XElement xMBrThermalLoad = new XElement("MemberThermalLoads");
            foreach (MemberThermalLoad tL in _MemberThermalLoads)
                xMBrThermalLoad.Add(tL.GetAsXml());
            xLoadCase.Add(xMBrThermalLoad);

            return xLoadCase;
        }

        //----- TRADITIONAL METHODS -----
        public static string[] LoadCaseTypeStr = new string[9] {
            "Generic (G)", "Dead (D)", "Live (L)", "Wind (W)", "Seism (E)", "Earth Pressure (H)", "Liquid Pressure (F)",
            "Settlement (S)", "Temperature (T)" };
    }
}
