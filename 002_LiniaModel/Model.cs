/*
 * Holds one structural model: the structure, its load cases, combinations and the list of result
 * targets, plus six drawers, each tied to a canvas view. The default constructor builds an empty
 * model with one load case, and the XML constructor chains to it and replaces each part only when
 * its element is present. Geometry edits (break, intersect, merge, overlap and zero-length
 * cleanup, node or member deletion) go through AdjustMemberLoads, the Clone methods and
 * TransferMemberLoads, so loads in every load case follow their members. SetFrontView fits a
 * drawer to the structure limits and redraws. ConvertTo rescales the model data and every drawer
 * when units change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;

namespace LiniaModel
{
    /// <summary>
    /// Drawers, cursor hits and the current selections are marked NonSerialized. The name, units,
    /// structure, load cases, combinations, result targets and the angle factor are plain fields,
    /// so they are serialized with the model.
    /// </summary>
    [Serializable]
    public class Model
    {

        private string _Name;
        [NonSerialized()]
        public static Model CurModel;
        private ModelUnitsC _InputUnits;

        /// <summary>
        /// One drawer per canvas. Each keeps its own centre point and scale, so every view pans and
        /// zooms on its own.
        /// </summary>
        [NonSerialized()]
        public ModelDrawer _StructurePBDrawer;
        [NonSerialized()]
        public ModelDrawer _LoadsPBDrawer;
        [NonSerialized()]
        public ModelDrawer _DisplacementsPBDrawer;
        [NonSerialized()]
        public ModelDrawer _AxialForcesPBDrawer;
        [NonSerialized()]
        public ModelDrawer _ShearForcesPBDrawer;
        [NonSerialized()]
        public ModelDrawer _MomentsPBDrawer;

        private Structure _struct;
        private List<LoadCase> _LoadCases;
        private List<Combination> _Combinations;
        /// <summary>
        /// Load cases and combinations shown in the result views. When the model is read from XML,
        /// the combinations are placed ahead of the load cases.
        /// </summary>
        private List<ResultTarget> _ResultTargets;
        [NonSerialized()]
        public LoadCase LoadCaseInProcess;
        [NonSerialized()]
        public LoadCase CurLoadCase;
        /// <summary>
        /// The draw methods use TargetLoadCase when it is set and otherwise fall back to
        /// TargetCombination.
        /// </summary>
        [NonSerialized()]
        public ResultTarget CurResultTarget;

        [NonSerialized()]
        public Node NodeAtCursor;
        [NonSerialized()]
        public Member MemberAtCursor;
        [NonSerialized()]
        public Load LoadAtCursor;
        [NonSerialized()]
        public Shape ShapeAtCursor;

        /// <summary>
        /// Factor from radians to the current input angle unit. The constructors and ConvertTo
        /// recompute it whenever the units change.
        /// </summary>
        public float AngleConvFactor;

        /// <summary>
        /// Builds a blank model with one empty load case, which is also the only result target.
        /// CurLoadCase is left null here, so DrawLoads draws no loads until a caller picks a load
        /// case.
        /// </summary>
        public Model(Canvas StructurePB, Canvas LoadsPB, Canvas DisplacementsPB, Canvas AxialForcesPB, Canvas ShearForcesPB, Canvas MomentsPB)
        {
            CurModel = this;
            _Name = "";
            _InputUnits = new ModelUnitsC();
            AngleConvFactor = Units.AngleUnits["rad"].FactorTo(InputUnits.AngleUnit.ShortName);
            _StructurePBDrawer = new ModelDrawer(StructurePB);
            _LoadsPBDrawer = new ModelDrawer(LoadsPB);
            _DisplacementsPBDrawer = new ModelDrawer(DisplacementsPB);
            _AxialForcesPBDrawer = new ModelDrawer(AxialForcesPB);
            _ShearForcesPBDrawer = new ModelDrawer(ShearForcesPB);
            _MomentsPBDrawer = new ModelDrawer(MomentsPB);
            _struct = new Structure();
            _LoadCases = new List<LoadCase>();
            LoadCase FirstLoadCase = new LoadCase();
            _LoadCases.Add(FirstLoadCase);
            _Combinations = new List<Combination>();
            _ResultTargets = new List<ResultTarget>();
            _ResultTargets.Add(FirstLoadCase);
        }

        /// <summary>
        /// Runs the default constructor first, then replaces each part only when its element
        /// exists, so a missing element keeps the default. The name attribute is required: if it is
        /// absent, Attribute returns null and reading Value throws.
        /// </summary>
        public Model(XElement XMLModel, Canvas StructurePB, Canvas LoadsPB, Canvas DisplacementsPB, Canvas AxialForcesPB, Canvas ShearForcesPB, Canvas MomentsPB) : this(StructurePB, LoadsPB, DisplacementsPB, AxialForcesPB, ShearForcesPB, MomentsPB)
        {
            _Name = XMLModel.Attribute("name").Value;
            XElement XMLInputUnits = XMLModel.Element("InputUnits");
            if (XMLInputUnits != null)
            {
                _InputUnits = new ModelUnitsC(XMLInputUnits);
                // Recomputed because the unit set was just replaced.
                AngleConvFactor = Units.AngleUnits["rad"].FactorTo(InputUnits.AngleUnit.ShortName);
            }
            XElement XMLStructure = XMLModel.Element("Structure");
            if (XMLStructure != null)
            {
                _struct = new Structure(XMLStructure);
            }

            XElement XMLLoadCases = XMLModel.Element("LoadCases");
            if (XMLLoadCases != null)
            {
                // Clearing drops the default load case from both lists. An empty LoadCases element
                // therefore leaves the model with no load cases and CurLoadCase null.
                LoadCases.Clear();
                ResultTargets.Clear();
                var sel = (from el in XMLLoadCases.Elements("LoadCase")
                           select el);
                foreach (XElement XMLLoadCase in sel)
                {
                    LoadCase curLC = new LoadCase(XMLLoadCase);
                    _LoadCases.Add(curLC);
                    _ResultTargets.Add(curLC);
                }
                // CurLoadCase is only set on this path, to the first case read.
                if (LoadCases.Count() > 0)
                {
                    CurLoadCase = _LoadCases[0];
                }
            }

            XElement XMLCombinations = XMLModel.Element("Combinations");
            if (XMLCombinations != null)
            {
                var sel = (from el in XMLCombinations.Elements("Combination")
                           select el);
                foreach (XElement XMLComb in sel)
                {
                    Combination tmpCmb = new Combination(XMLComb);
                    _Combinations.Add(tmpCmb);
                    // Finds the index of the first load case in the result targets and inserts the
                    // combination there. Trace: with [LC1, LC2], C1 goes to index 0, giving [C1,
                    // LC1, LC2]; C2 then goes to index 1, giving [C1, C2, LC1, LC2]. With no load
                    // cases, i stays 0, so each new combination lands at the front.
                    int i = 0;
                    for (int j = 0; j < ResultTargets.Count(); j++)
                    {
                        if (_ResultTargets[j].IsALoadCase)
                        {
                            i = j;
                            break;
                        }
                    }
                    _ResultTargets.Insert(i, tmpCmb);
                }
            }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public ModelUnitsC InputUnits
        {
            get { return _InputUnits; }
            set { _InputUnits = value; }
        }
        public Structure Struct
        {
            get { return _struct; }
            set { _struct = value; }
        }
        public List<LoadCase> LoadCases
        {
            get { return _LoadCases; }
            set { _LoadCases = value; }
        }
        public List<Combination> Combinations
        {
            get { return _Combinations; }
            set { _Combinations = value; }
        }
        public List<ResultTarget> ResultTargets
        {
            get { return _ResultTargets; }
            set { _ResultTargets = value; }
        }
        /// <summary>
        /// Returns the same list as LoadCases. Every load case is solved.
        /// </summary>
        public List<LoadCase> LoadCasesToSolve
        {
            get { return LoadCases; }
        }
        public bool HighlightLoadWhenMouseEnter { get; set; }
        public bool HighlightNodeWhenMouseEnter { get; set; }
        public bool HighlightMemberWhenMouseEnter { get; set; }

        /// <summary>
        /// Recomputes the structure limits, then picks the drawer by the canvas Name. It centres
        /// that drawer on the middle of the limits box and sets a scale so the structure fills two
        /// thirds of the tighter canvas side. Example: a 900×600 canvas and 30×10 limits give
        /// min(900/1.5/30, 600/1.5/10) = min(20, 40) = 20. A zero extent makes its ratio infinite
        /// in double arithmetic, so Min takes the other ratio. A canvas name that matches no case
        /// only resets the limits.
        /// </summary>
        public void SetFrontView(Canvas aCanvas)
        {
            _struct.ResetLimits();

            switch (aCanvas.Name)
            {
                case "StructurePB":
                    // Centre = left edge plus half the width, and bottom/top edge plus half the
                    // height.
                    _StructurePBDrawer.SetCenterPoint((float)(_struct.Limits.Width / 2.0 + _struct.Limits.X), (float)(_struct.Limits.Y + _struct.Limits.Height / 2.0));
                    _StructurePBDrawer.Scale = (float)Math.Min(_StructurePBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _StructurePBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
                    DrawStructure(aCanvas);
                    break;
                case "LoadsPB":
                    _LoadsPBDrawer.SetCenterPoint((float)(_struct.Limits.Width / 2.0 + _struct.Limits.X), (float)(_struct.Limits.Height / 2.0 + _struct.Limits.Y));
                    _LoadsPBDrawer.Scale = (float)Math.Min(_LoadsPBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _LoadsPBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
                    DrawLoads(aCanvas);
                    break;
                case "DisplacementsPB":
                    _DisplacementsPBDrawer.SetCenterPoint((float)(_struct.Limits.Width / 2.0 + _struct.Limits.X), (float)(_struct.Limits.Height / 2.0 + _struct.Limits.Y));
                    _DisplacementsPBDrawer.Scale = (float)Math.Min(_DisplacementsPBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _DisplacementsPBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
                    DrawDisplacements(aCanvas);
                    break;
                case "AxialForcesPB":
                    _AxialForcesPBDrawer.SetCenterPoint((float)(_struct.Limits.Width / 2.0 + _struct.Limits.X), (float)(_struct.Limits.Height / 2.0 + _struct.Limits.Y));
                    _AxialForcesPBDrawer.Scale = (float)Math.Min(_AxialForcesPBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _AxialForcesPBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
                    DrawAxialForces(aCanvas);
                    break;
                case "ShearForcesPB":
                    _ShearForcesPBDrawer.SetCenterPoint((float)(_struct.Limits.Width / 2.0 + _struct.Limits.X), (float)(_struct.Limits.Height / 2.0 + _struct.Limits.Y));
                    _ShearForcesPBDrawer.Scale = (float)Math.Min(_ShearForcesPBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _ShearForcesPBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
                    DrawShearForces(aCanvas);
                    break;
                case "MomentsPB":
                    _MomentsPBDrawer.SetCenterPoint((float)(_struct.Limits.Width / 2.0 + _struct.Limits.X), (float)(_struct.Limits.Height / 2.0 + _struct.Limits.Y));
                    _MomentsPBDrawer.Scale = (float)Math.Min(_MomentsPBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _MomentsPBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
                    DrawMoments(aCanvas);
                    break;
            }
        }
        /// <summary>
        /// Structure draws through _CurDrawer, so it is pointed at this view's drawer first. The
        /// canvas is cleared so no shapes pile up across redraws.
        /// </summary>
        public void DrawStructure(Canvas aCanvas)
        {
            _struct._CurDrawer = _StructurePBDrawer;
            aCanvas.Children.Clear();
            _struct.Draw(aCanvas);
        }
        /// <summary>
        /// Loads are added before the structure. Canvas children added later render above earlier
        /// ones, so the structure shapes sit on top of the loads.
        /// </summary>
        public void DrawLoads(Canvas aCanvas)
        {
            _struct._CurDrawer = _LoadsPBDrawer;
            aCanvas.Children.Clear();
            if (CurLoadCase != null)
            {
                CurLoadCase.DrawLoads(aCanvas);
            }
            _struct.Draw(aCanvas);
        }
        /// <summary>
        /// The structure is drawn first and the results overlay it. When TargetLoadCase is null,
        /// this relies on TargetCombination being set.
        /// </summary>
        public void DrawDisplacements(Canvas aCanvas)
        {
            _struct._CurDrawer = _DisplacementsPBDrawer;
            aCanvas.Children.Clear();
            _struct.Draw(aCanvas);
            if (CurResultTarget != null)
            {
                if (CurResultTarget.TargetLoadCase != null)
                {
                    CurResultTarget.TargetLoadCase.DrawDisplacements(aCanvas);
                }
                else
                {
                    CurResultTarget.TargetCombination.DrawDisplacements(aCanvas);
                }
            }
        }
        /// <summary>
        /// Same pattern as DrawDisplacements, for bending moments on the moments drawer.
        /// </summary>
        public void DrawMoments(Canvas aCanvas)
        {
            _struct._CurDrawer = _MomentsPBDrawer;
            aCanvas.Children.Clear();
            _struct.Draw(aCanvas);
            if (CurResultTarget != null)
            {
                if (CurResultTarget.TargetLoadCase != null)
                {
                    CurResultTarget.TargetLoadCase.DrawMoments(aCanvas);
                }
                else
                {
                    CurResultTarget.TargetCombination.DrawMoments(aCanvas);
                }
            }
        }
        /// <summary>
        /// Same pattern as DrawDisplacements, for shear forces on the shear drawer.
        /// </summary>
        public void DrawShearForces(Canvas aCanvas)
        {
            _struct._CurDrawer = _ShearForcesPBDrawer;
            aCanvas.Children.Clear();
            _struct.Draw(aCanvas);
            if (CurResultTarget != null)
            {
                if (CurResultTarget.TargetLoadCase != null)
                {
                    CurResultTarget.TargetLoadCase.DrawShearForces(aCanvas);
                }
                else
                {
                    CurResultTarget.TargetCombination.DrawShearForces(aCanvas);
                }
            }
        }
        /// <summary>
        /// Same pattern as DrawDisplacements, for axial forces on the axial drawer.
        /// </summary>
        public void DrawAxialForces(Canvas aCanvas)
        {
            _struct._CurDrawer = _AxialForcesPBDrawer;
            aCanvas.Children.Clear();
            _struct.Draw(aCanvas);
            if (CurResultTarget != null)
            {
                if (CurResultTarget.TargetLoadCase != null)
                {
                    CurResultTarget.TargetLoadCase.DrawAxialForces(aCanvas);
                }
                else
                {
                    CurResultTarget.TargetCombination.DrawAxialForces(aCanvas);
                }
            }
        }
        /// <summary>
        /// Recomputes only the fit scale, using the stored Limits. It does not refresh the limits
        /// or move the centre, so call ResetLimits first if the geometry changed.
        /// </summary>
        public void ResetStructureCanvas()
        {
            _StructurePBDrawer.Scale = (float)Math.Min(_StructurePBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _StructurePBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
        }
        public void ResetLoadsCanvas()
        {
            _LoadsPBDrawer.Scale = (float)Math.Min(_LoadsPBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _LoadsPBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
        }
        public void ResetDisplacementsCanvas()
        {
            _DisplacementsPBDrawer.Scale = (float)Math.Min(_DisplacementsPBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _DisplacementsPBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
        }
        public void ResetAxialForcesCanvas()
        {
            _AxialForcesPBDrawer.Scale = (float)Math.Min(_AxialForcesPBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _AxialForcesPBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
        }
        public void ResetShearForcesCanvas()
        {
            _ShearForcesPBDrawer.Scale = (float)Math.Min(_ShearForcesPBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _ShearForcesPBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
        }
        public void ResetMomentsCanvas()
        {
            _MomentsPBDrawer.Scale = (float)Math.Min(_MomentsPBDrawer._Canvas.ActualWidth / 1.5 / _struct.Limits.Width, _MomentsPBDrawer._Canvas.ActualHeight / 1.5 / _struct.Limits.Height);
        }

        //Ajust the member loads of all the loadcases affected by a lenght change
        //TruncBeginning indicates if the member change happens before or after, that is, 
        //if the begining of the member is truncated or the member is stretched at the end
        public void AdjustMemberLoads(Member aMember, bool TruncBeginning, float PreviousMemberLength)
        {
            IEnumerable<MemberDistrLoad> mdls;
            float ml;
            List<MemberDistrLoad> RemList = new List<MemberDistrLoad>();
            float StDist;
            IEnumerable<MemberConcLoad> mcls;
            List<MemberConcLoad> RemConcList = new List<MemberConcLoad>();
            foreach (LoadCase lc in LoadCases)
            {
                //List all the Distributed Loads applied to the member that is under change
                mdls = lc.MemberDistrLoads.Where(el => el.Member == aMember);
                ml = aMember.Length;
                RemList = new List<MemberDistrLoad>();
                foreach (MemberDistrLoad amdl in mdls)
                {
                    if (!amdl.AreDistancesRelative)
                    {
                        if (TruncBeginning)
                        {
                            // The cut is PreviousMemberLength - ml. A load ending at or before the
                            // cut lies wholly in the removed part. Example: old 10, new 6, cut 4;
                            // a load at 1 with length 2 ends at 3 and is dropped.
                            if (ml <= PreviousMemberLength - amdl.SDist - amdl.Length)
                            {
                                RemList.Add(amdl);
                            }
                            else if (PreviousMemberLength - ml <= amdl.SDist)
                            {
                                amdl.SDist -= PreviousMemberLength - ml;
                            }
                            else
                            {
                                // The load straddles the cut. SValue is interpolated at the cut
                                // and the load is clipped to start at 0. Example: cut 4, SDist 2,
                                // Length 4, values 0 to 8 (slope 2). SValue becomes 4, SDist 0,
                                // and Length 4 + 2 + 6 - 10 = 2.
                                amdl.SValue = amdl.SValue + (amdl.EValue - amdl.SValue) / amdl.Length * (PreviousMemberLength - ml - amdl.SDist);
                                StDist = amdl.SDist;
                                amdl.SDist = 0;
                                amdl.Length += StDist + ml - PreviousMemberLength;
                            }
                        }
                        else
                        {
                            // The member was cut at its end to length ml. A load starting at or
                            // beyond ml is dropped. One crossing ml gets its end value
                            // interpolated and its length clipped. Example: ml 6, SDist 4, Length
                            // 4, values 0 to 8: EValue becomes 4 and Length 2. When the member
                            // grows, no absolute load changes.
                            if (ml <= amdl.SDist)
                            {
                                RemList.Add(amdl);
                            }
                            else if (ml < amdl.SDist + amdl.Length)
                            {
                                amdl.EValue = amdl.SValue + (amdl.EValue - amdl.SValue) / amdl.Length * (ml - amdl.SDist);
                                amdl.Length = ml - amdl.SDist;
                            }

                        }
                    }
                }
                // Removal happens after the loop because mdls is a lazy query over
                // lc.MemberDistrLoads. Removing while enumerating it would throw
                // InvalidOperationException.
                foreach (MemberDistrLoad aml in RemList)
                {
                    lc.MemberDistrLoads.Remove(aml);
                }

                //List all the Concentrated Loads applied to the member that is under change
                mcls = lc.MemberConcLoads.Where(el => el.Member == aMember);
                RemConcList = new List<MemberConcLoad>();
                foreach (MemberConcLoad amcl in mcls)
                {
                    if (TruncBeginning)
                    {
                        if (amcl.AreDistancesRelative)
                        {
                            // The old absolute position RelDist × old length is shifted by the
                            // cut. Example: old 10, new 6, RelDist 0.5 gives Dist (0.5 - 1) × 10 +
                            // 6 = 1. A load landing at or before the new start is dropped.
                            amcl.Dist = (amcl.RelDist - 1) * PreviousMemberLength + ml;
                            if (amcl.Dist <= 0)
                            {
                                RemConcList.Add(amcl);
                            }
                        }
                        else
                        {
                            amcl.Dist += ml - PreviousMemberLength;
                            if (amcl.Dist <= 0)
                            {
                                RemConcList.Add(amcl);
                            }
                        }
                    }
                    else
                    {
                        if (amcl.AreDistancesRelative)
                        {
                            // A relative load whose old absolute position lies beyond the new end
                            // is dropped. Otherwise RelDist is rescaled to keep the same absolute
                            // spot. Example: old 10, new 8, RelDist 0.5 sits at 5 and becomes
                            // 0.625.
                            if (ml < amcl.RelDist * PreviousMemberLength)
                            {
                                RemConcList.Add(amcl);
                            }
                            else
                            {
                                amcl.RelDist = amcl.RelDist * PreviousMemberLength / ml;
                            }
                        }
                        else
                        {
                            // A load exactly at the new end is kept, because the test is strict.
                            if (ml < amcl.Dist)
                            {
                                RemConcList.Add(amcl);
                            }
                        }
                    }
                }
                foreach (MemberConcLoad amcl in RemConcList)
                {
                    lc.MemberConcLoads.Remove(amcl);
                }
            }
        }
        
        //Copy all the member loads of a given member to another member (used in meshing commands)
        public void CloneMemberLoads(Member SourceMember, Member DestinationMember)
        {
            List<MemberDistrLoad> lst;
            IEnumerable<MemberDistrLoad> mdls;
            MemberDistrLoad amdl;
            List<MemberConcLoad> lmcl;
            IEnumerable<MemberConcLoad> mcls;
            MemberConcLoad amcl;

            foreach (LoadCase lc in LoadCases)
            {
                lst = new List<MemberDistrLoad>();
                mdls = lc.MemberDistrLoads.Where(el => el.Member == SourceMember);
                foreach (MemberDistrLoad mdl in mdls)
                {
                    amdl = new MemberDistrLoad(mdl);
                    amdl.Member = DestinationMember;
                    lst.Add(amdl);
                }
                foreach (MemberDistrLoad newLoad in lst)
                {
                    lc.MemberDistrLoads.Add(newLoad);
                }
                lmcl = new List<MemberConcLoad>();
                mcls = lc.MemberConcLoads.Where(el => el.Member == SourceMember);
                foreach (MemberConcLoad mcl in mcls)
                {
                    amcl = new MemberConcLoad(mcl);
                    amcl.Member = DestinationMember;
                    lmcl.Add(amcl);
                }
                foreach (MemberConcLoad newLoad in lmcl)
                {
                    lc.MemberConcLoads.Add(newLoad);
                }
                foreach (MemberThermalLoad mtl in lc.MemberThermalLoads.Where(el => el.Member == SourceMember).ToList())
                {
                    lc.MemberThermalLoads.Add(new MemberThermalLoad(DestinationMember, mtl.TopValue, mtl.BottomValue));
                }
            }
        }

        /// <summary>
        /// Copies loads onto a member running the opposite way. Distributed start and end values
        /// are swapped and multiplied by ReversedSign, and positions are mirrored using the
        /// destination length. Example: destination length 10, load at 2 with length 3 (spanning
        /// 2..5) gets SDist 10 - 3 - 2 = 5 (spanning 5..8). A relative load gets 1 - RelSDist -
        /// RelLength. Concentrated Dist becomes length minus Dist. Thermal top and bottom are
        /// swapped.
        /// </summary>
        public void CloneMemberLoadsBackward(Member SourceMember, Member DestinationMember)
        {
            List<MemberDistrLoad> lst;
            IEnumerable<MemberDistrLoad> mdls;
            MemberDistrLoad amdl;
            List<MemberConcLoad> lst2;
            IEnumerable<MemberConcLoad> mcls;
            MemberConcLoad amcl;

            foreach (LoadCase lc in LoadCases)
            {
                lst = new List<MemberDistrLoad>();
                mdls = lc.MemberDistrLoads.Where(el => el.Member == SourceMember);
                foreach (MemberDistrLoad mdl in mdls)
                {
                    amdl = new MemberDistrLoad(DestinationMember, mdl.Dir, mdl.IsGlobal, mdl.IsAForce, mdl.AreDistancesRelative, mdl.EValue * mdl.ReversedSign, mdl.SValue * mdl.ReversedSign, mdl.AreDistancesRelative ? 1 - mdl.RelSDist - mdl.RelLength : DestinationMember.Length - mdl.Length - mdl.SDist, mdl.AreDistancesRelative ? mdl.RelLength : mdl.Length);
                    lst.Add(amdl);
                }
                foreach (MemberDistrLoad newLoad in lst)
                {
                    lc.MemberDistrLoads.Add(newLoad);
                }
                lst2 = new List<MemberConcLoad>();
                mcls = lc.MemberConcLoads.Where(el => el.Member == SourceMember);
                foreach (MemberConcLoad mcl in mcls)
                {
                    amcl = new MemberConcLoad(DestinationMember, mcl.Dir, mcl.IsGlobal, mcl.IsAForce, mcl.AreDistancesRelative, mcl.Value * mcl.ReversedSign, mcl.AreDistancesRelative ? 1 - mcl.RelDist : DestinationMember.Length - mcl.Dist);
                    lst2.Add(amcl);
                }
                foreach (MemberConcLoad newLoad in lst2)
                {
                    lc.MemberConcLoads.Add(newLoad);
                }
                foreach (MemberThermalLoad mtl in lc.MemberThermalLoads.Where(el => el.Member == SourceMember).ToList())
                {
                    lc.MemberThermalLoads.Add(new MemberThermalLoad(DestinationMember, mtl.BottomValue, mtl.TopValue));
                }
            }
        }

        /// <summary>
        /// Copies node loads and prescribed nodal displacements to another node in every load case,
        /// leaving the source's own entries in place. DeleteOverlappedNodes calls it before
        /// deleting the duplicate node.
        /// </summary>
        public void CloneNodeLoads(Node SourceNode, Node DestinationNode)
        {
            List<NodeLoad> lst;
            IEnumerable<NodeLoad> nls;
            NodeLoad anl;
            List<NodalDisplacement> lst2;
            IEnumerable<NodalDisplacement> nds;
            NodalDisplacement anodd;

            foreach (LoadCase lc in LoadCases)
            {
                lst = new List<NodeLoad>();
                nls = lc.NodeLoads.Where(el => el.Node == SourceNode);
                foreach (NodeLoad nl in nls)
                {
                    anl = new NodeLoad(nl);
                    anl.Node = DestinationNode;
                    lst.Add(anl);
                }
                foreach (NodeLoad newLoad in lst)
                {
                    lc.NodeLoads.Add(newLoad);
                }
                lst2 = new List<NodalDisplacement>();
                nds = lc.NodalDisplacements.Where(el => el.Node == SourceNode);
                foreach (NodalDisplacement md in nds)
                {
                    anodd = new NodalDisplacement(md);
                    anodd.Node = DestinationNode;
                    lst2.Add(anodd);
                }
                foreach (NodalDisplacement newDispl in lst2)
                {
                    lc.NodalDisplacements.Add(newDispl);
                }
            }
        }

        /// <summary>
        /// Runs over the caller's list. DeleteNode hands it a copy of the node's member list, so
        /// the loop reads a list that the removals do not touch.
        /// </summary>
        public void DeleteMembers(List<Member> MembersToRemove)
        {
            foreach (Member amem in MembersToRemove)
            {
                DeleteMember(amem);
            }
        }

        /// <summary>
        /// Loads on the member are removed from every load case before the structure drops it.
        /// Combinations are not touched.
        /// </summary>
        public void DeleteMember(Member aMember)
        {
            List<MemberDistrLoad> RemMdlList;
            List<MemberConcLoad> RemMclList;
            foreach (LoadCase lc in LoadCases)
            {
                RemMdlList = new List<MemberDistrLoad>();
                foreach (MemberDistrLoad Mdl in lc.MemberDistrLoads)
                {
                    if (Mdl.Member == aMember)
                    {
                        RemMdlList.Add(Mdl);
                    }
                }
                foreach (MemberDistrLoad Mdl in RemMdlList)
                {
                    lc.MemberDistrLoads.Remove(Mdl);
                }

                RemMclList = new List<MemberConcLoad>();
                foreach (MemberConcLoad Mcl in lc.MemberConcLoads)
                {
                    if (Mcl.Member == aMember)
                    {
                        RemMclList.Add(Mcl);
                    }
                }
                foreach (MemberConcLoad Mcl in RemMclList)
                {
                    lc.MemberConcLoads.Remove(Mcl);
                }
                lc.MemberThermalLoads.RemoveAll(el => el.Member == aMember);
            }
            Struct.RemoveMember(aMember);
        }

        public void DeleteNodes(List<Node> NodesToRemove)
        {
            foreach (Node aNode in NodesToRemove)
            {
                DeleteNode(aNode);
            }
        }

        /// <summary>
        /// Removes the node's loads and displacements, then deletes every member attached to it,
        /// each with its own loads, and finally removes the node from the structure.
        /// </summary>
        public void DeleteNode(Node aNode)
        {
            List<NodeLoad> RemNlList;
            List<NodalDisplacement> RemNdList;

            foreach (LoadCase lc in LoadCases)
            {
                RemNlList = new List<NodeLoad>();
                foreach (NodeLoad nl in lc.NodeLoads)
                {
                    if (nl.Node == aNode)
                    {
                        RemNlList.Add(nl);
                    }
                }
                foreach (NodeLoad nl in RemNlList)
                {
                    lc.NodeLoads.Remove(nl);
                }

                RemNdList = new List<NodalDisplacement>();
                foreach (NodalDisplacement nd in lc.NodalDisplacements)
                {
                    if (nd.Node == aNode)
                    {
                        RemNdList.Add(nd);
                    }
                }
                foreach (NodalDisplacement nd in RemNdList)
                {
                    lc.NodalDisplacements.Remove(nd);
                }
            }
            DeleteMembers(  new   List<Member>(Struct.MembersAtNode[aNode]));
            Struct.RemoveNode(aNode);
        }

        /// <summary>
        /// A node with an empty member list counts as orphaned. The lookup expects every node in
        /// Struct.Nodes to have an entry in MembersAtNode.
        /// </summary>
        public List<Node> GetOrphanNodes()
        {
            List<Node> OrphanNodes = new List<Node>();
            foreach (Node anode in Struct.Nodes)
            {
                if (Struct.MembersAtNode[anode].Count == 0)
                {
                    OrphanNodes.Add(anode);
                }
            }
            return OrphanNodes;
        }

        public void DeleteOrphanNodes()
        {
            DeleteNodes(GetOrphanNodes());
        }

        //A "Shape" object has many ancestors and descendants, this function returns a list
        //of the dependant shapes contained in a given Canvas
        public static List<Shape> GetDependantShapes(Canvas aCanvas, Shape aShape)
        {
            List<Shape> shps = new List<Shape>();
            foreach (UIElement childUIEl in aCanvas.Children)
            {
                if (childUIEl is Shape && ((((Shape )childUIEl)).DataContext == aShape))
                {
                    shps.Add(childUIEl as Shape);
                }
            }
            return shps;
        }

        /// <summary>
        /// Splits the member at aPoint into aMember (start to point) and a new member (point to old
        /// end), each carrying the loads that fall on it. The point is used as given and is not
        /// projected onto the member. It returns null when the point coincides with either end
        /// node; in that case an existing node was found and nothing is changed.
        /// </summary>
        public Member BreakMemberAtPoint(Member aMember, Point aPoint)
        {
            Node curnd;
            Member newMem;
            float ml;
            curnd = _struct.NodeAt((float)aPoint.X, (float)aPoint.Y);
            if (curnd == null)
            {
                curnd = new Node((float)aPoint.X, (float)aPoint.Y);
                _struct.AddNode(curnd);
            }
            if (curnd == aMember.SNode || curnd == aMember.ENode)
            {
                return null;
            }
            newMem = new Member(aMember);
            ml = aMember.Length;
            CloneMemberLoads(aMember, newMem);
            // Both the original and the cloned loads are switched to absolute before any node
            // moves, so their distances still describe positions on the original length ml.
            List<MemberDistrLoad> relative = MakeDistrLoadsAbsolute(aMember, newMem);
            // Keeps the node-to-member lists consistent: aMember leaves its old end node's list
            // and joins the break node's list before its ENode is replaced.
            Struct.MembersAtNode[aMember.ENode].Remove(aMember);
            Struct.MembersAtNode[curnd].Add(aMember);
            aMember.ENode = curnd;
            newMem.SNode = curnd;
            Struct.AddMember(newMem);
            // Example: length 10 broken at 4, with a load spanning 3..7. On aMember (new length 4)
            // it is clipped to 3..4. On newMem (cut 4) it becomes 0..3.
            AdjustMemberLoads(aMember, false, ml);
            AdjustMemberLoads(newMem, true, ml);
            // The loads that were relative are switched back, now against each piece's new length.
            SetDistancesRelative(relative, true);
            return newMem;
        }

        //Break and Merge keep a relative distributed load where it stands, as an absolute one: it is absolute
        //while its member changes, then relative again to its new member (Move and Rotate stretch it instead)
        private List<MemberDistrLoad> MakeDistrLoadsAbsolute(params Member[] Members)
        {
            List<MemberDistrLoad> lst = LoadCases.SelectMany(lc => lc.MemberDistrLoads).Where(el => el.AreDistancesRelative && Members.Contains(el.Member)).ToList();
            SetDistancesRelative(lst, false);
            return lst;
        }

        /// <summary>
        /// Reads the current start and length, flips the flag, then assigns the same values back,
        /// so they are written under the new convention.
        /// </summary>
        private static void SetDistancesRelative(List<MemberDistrLoad> Loads, bool Relative)
        {
            foreach (MemberDistrLoad mdl in Loads)
            {
                float sDist = mdl.SDist, length = mdl.Length;
                mdl.AreDistancesRelative = Relative;
                mdl.SDist = sDist;
                mdl.Length = length;
            }
        }

        /// <summary>
        /// Each member's line is written as aa·x + bb·y + cc = 0, with (aa, bb) = (-DeltaY,
        /// DeltaX). The method solves for the crossing point, checks that it lies within both
        /// members, and breaks both there. It returns false for a zero-length member, parallel
        /// lines, or a crossing outside either member.
        /// </summary>
        public bool IntersectMembers(Member Member1, Member Member2)
        {
            if (Member1.Length == 0 | Member2.Length == 0)
            {
                return false;
            }
            float aa1 = (float)-Member1.DeltaY;
            float bb1 = (float)Member1.DeltaX;
            float cc1 = (float)(-Member1.SNode.X * aa1 - Member1.SNode.Y * bb1);
            float aa2 = (float)-Member2.DeltaY;
            float bb2 = (float)Member2.DeltaX;
            float cc2 = (float)(-Member2.SNode.X * aa2 - Member2.SNode.Y * bb2);
            float Y, X;
            // Member1 is horizontal, so Y is fixed and must lie within Member2's Y range. The sign
            // of aa2 tells which of Member2's nodes is higher. If both members are horizontal, aa2
            // is 0, neither test passes, and false is returned.
            if (aa1 == 0)
            {
                Y = Member1.SNode.Y;
                if ((aa2 < 0 & Y >= Member2.SNode.Y & Y <= Member2.ENode.Y) | (aa2 > 0 & Y >= Member2.ENode.Y & Y <= Member2.SNode.Y))
                {
                    X = (float)((-Y * bb2 - cc2) / aa2);
                }
                else
                {
                    return false;
                }
            }
            else if (aa2 == 0)
            {
                Y = Member2.SNode.Y;
                if ((aa1 < 0 & Y >= Member1.SNode.Y & Y <= Member1.ENode.Y) | (aa1 > 0 & Y >= Member1.ENode.Y & Y <= Member1.SNode.Y))
                {
                    X = (float)((-Y * bb1 - cc1) / aa1);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (aa1 * bb2 == aa2 * bb1)
                {
                    return false;
                }
                Y = (float)((cc2 / aa2 - cc1 / aa1) / (bb1 / aa1 - bb2 / aa2));
                X = (float)((-Y * bb1 - cc1) / aa1);
            }
            // Equals ((X - SX)·DeltaX + (Y - SY)·DeltaY) / Length, the distance of the crossing
            // from the start node along the member. It must lie in [0, Length].
            float nu1 = (float)((X * bb1 - Y * aa1 - Member1.SNode.X * bb1 + Member1.SNode.Y * aa1) / Member1.Length);
            if (nu1 < 0 | nu1 > Member1.Length)
            {
                return false;
            }
            float nu2 = (float)((X * bb2 - Y * aa2 - Member2.SNode.X * bb2 + Member2.SNode.Y * aa2) / Member2.Length);
            if (nu2 < 0 | nu2 > Member2.Length)
            {
                return false;
            }
            // Member2 is still the original object here. The second break can find the node the
            // first one created through NodeAt, so both members end up sharing it. True is
            // returned even when a break returns null because the point sits on an end node.
            this.BreakMemberAtPoint(Member1, new Point(X, Y));
            this.BreakMemberAtPoint(Member2, new Point(X, Y));
            return true;
        }

        /// <summary>
        /// Absorbs member_2 into member_1 when both of member_2's nodes lie within 0.0001 of
        /// member_1's line and member_2 overlaps or touches it along the axis. member_1's end, then
        /// its start, is moved to whichever member_2 node lies beyond it. Then member_2's loads are
        /// transferred, member_2 is removed, and orphaned nodes are deleted. Example: member_1 from
        /// 0 to 10 and member_2 from 8 to 15 on the x axis give x_ax1 = 8 and x_ax2 = 15. ENode
        /// moves to member_2's end and the length becomes 15.
        /// </summary>
        public bool MergeMembers(Member member_1, Member member_2)
        {
            float aLen = member_1.Length;
            float cosa = (float)-member_1.DeltaY / aLen;
            float sina = (float)member_1.DeltaX / aLen;
            // x_ax and y_ax are offsets that turn world coordinates into distance along member_1
            // from its start node and perpendicular distance from its line.
            float x_ax = (float)(-member_1.SNode.X * sina + member_1.SNode.Y * cosa);
            float y_ax = (float)(-member_1.SNode.X * cosa - member_1.SNode.Y * sina);
            if (Math.Abs(member_2.SNode.X * cosa + member_2.SNode.Y * sina + y_ax) > 0.0001 | Math.Abs(member_2.ENode.X * cosa + member_2.ENode.Y * sina + y_ax) > 0.0001)
            {
                return false;
            }
            float x_ax1 = (float)(member_2.SNode.X * sina - member_2.SNode.Y * cosa + x_ax);
            float x_ax2 = (float)(member_2.ENode.X * sina - member_2.ENode.Y * cosa + x_ax);
            // Rejects the pair when both of member_2's nodes lie past the same end of member_1,
            // beyond a 0.00001 tolerance.
            if ((x_ax1 > aLen + 0.00001 & x_ax2 > aLen + 0.00001) | (x_ax1 < -0.00001 & x_ax2 < -0.00001))
            {
                return false;
            }
            List<MemberDistrLoad> relative = MakeDistrLoadsAbsolute(member_1);
            if (x_ax1 > aLen + 0.00001)
            {
                Struct.MembersAtNode[member_1.ENode].Remove(member_1);
                member_1.ENode = member_2.SNode;
                Struct.MembersAtNode[member_1.ENode].Add(member_1);
                // The member grew at its end, so absolute distributed loads keep their positions.
                AdjustMemberLoads(member_1, false, aLen);
            }
            else if (x_ax2 > aLen + 0.00001)
            {
                Struct.MembersAtNode[member_1.ENode].Remove(member_1);
                member_1.ENode = member_2.ENode;
                Struct.MembersAtNode[member_1.ENode].Add(member_1);
                AdjustMemberLoads(member_1, false, aLen);
            }
            // Refreshed so a start extension is measured from the length after any end extension.
            aLen = member_1.Length;
            if (x_ax1 < -0.00001)
            {
                Struct.MembersAtNode[member_1.SNode].Remove(member_1);
                member_1.SNode = member_2.SNode;
                Struct.MembersAtNode[member_1.SNode].Add(member_1);
                // The member grew at its start. AdjustMemberLoads takes the negative cut and
                // shifts absolute loads outward by the extension, keeping them where they stood.
                AdjustMemberLoads(member_1, true, aLen);
            }
            else if (x_ax2 < -0.00001)
            {
                Struct.MembersAtNode[member_1.SNode].Remove(member_1);
                member_1.SNode = member_2.ENode;
                Struct.MembersAtNode[member_1.SNode].Add(member_1);
                AdjustMemberLoads(member_1, true, aLen);
            }
            // Runs after both ends are final, because TransferMemberLoads measures positions along
            // member_1's current geometry.
            TransferMemberLoads(member_2, member_1);
            SetDistancesRelative(relative, true);
            Struct.RemoveMember(member_2);
            DeleteNodes(GetOrphanNodes());
            return true;
        }

        //Move all the member loads of a given member to another member (used in MergeMembers)
        public void TransferMemberLoads(Member SourceMember, Member DestinationMember)
        {
            float cosa = (float)-DestinationMember.DeltaY / DestinationMember.Length;
            float sina = (float)DestinationMember.DeltaX / DestinationMember.Length;
            float x_ax = (float)(-DestinationMember.SNode.X * sina + DestinationMember.SNode.Y * cosa);

            float sourceStart = (float)(SourceMember.SNode.X * sina - SourceMember.SNode.Y * cosa + x_ax);
            float sourceSpan = (float)(SourceMember.ENode.X * sina - SourceMember.ENode.Y * cosa + x_ax - sourceStart);

            foreach (LoadCase lc in LoadCases)
            {
                foreach (MemberDistrLoad mdl in lc.MemberDistrLoads)
                {
                    if (mdl.Member == SourceMember)
                    {
                        float Len = mdl.Length;
                        float newDist;
                        // A zero span, with both source nodes at the same axial position, takes
                        // the mirrored branch.
                        if (sourceSpan > 0)
                        {
                            newDist = sourceStart + mdl.SDist;
                        }
                        else
                        {
                            float SwapValue = mdl.SValue;
                            mdl.SValue = mdl.EValue * mdl.ReversedSign;
                            mdl.EValue = SwapValue * mdl.ReversedSign;
                            newDist = sourceStart - mdl.SDist - Len;
                        }
                        mdl.Member = DestinationMember;
                        mdl.SDist = newDist;
                        mdl.Length = Len;
                    }
                }
                foreach (MemberConcLoad mcl in lc.MemberConcLoads)
                {
                    if (mcl.Member == SourceMember)
                    {
                        float newDist;
                        if (sourceSpan > 0)
                        {
                            newDist = sourceStart + mcl.Dist;
                        }
                        else
                        {
                            newDist = sourceStart - mcl.Dist;
                            // A reversed member flips the local direction of the load, so its
                            // value is multiplied by ReversedSign.
                            mcl.Value *= mcl.ReversedSign;
                        }
                        mcl.Member = DestinationMember;
                        mcl.Dist = newDist;
                    }
                }
                foreach (MemberThermalLoad mtl in lc.MemberThermalLoads.Where(el => el.Member == SourceMember).ToList())
                {
                    // a thermal load acts on the whole member: the destination keeps its own
                    if (lc.MemberThermalLoads.Any(el => el.Member == DestinationMember))
                    {
                        lc.MemberThermalLoads.Remove(mtl);
                        continue;
                    }
                    mtl.Member = DestinationMember;
                    // Top and bottom are taken relative to the member direction, so a reversed
                    // source swaps them.
                    if (sourceSpan <= 0)
                    {
                        float SwapValue = mtl.TopValue;
                        mtl.TopValue = mtl.BottomValue;
                        mtl.BottomValue = SwapValue;
                    }
                }
            }
        }

        //Merge the nodes that share the same position
        public void DeleteOverlappedNodes()
        {

            List<Node> ListOfOverlapped = new List<Node>();
            // The loop re-reads Count on each pass, because DeleteNode shrinks the node list as
            // duplicates go.
            for (int i = 0; i < Struct.Nodes.Count; i++)
            {
                var item = Struct.Nodes[i];
                var sel = (from el in Struct.Nodes where (Math.Abs(el.X - item.X) < 0.00001f & Math.Abs(el.Y - item.Y) < 0.00001f) select el);
                ListOfOverlapped.Clear();
                foreach (Node olap in sel)
                {
                    if (!ListOfOverlapped.Contains(olap) && olap != item)
                    {
                        ListOfOverlapped.Add(olap);
                    }
                }
                foreach (Node olap in ListOfOverlapped)
                {
                    CloneNodeLoads(olap, item);
                    while (Struct.MembersAtNode[olap].Count > 0)
                    {
                        Member mem = Struct.MembersAtNode[olap][0];
                        if (mem.SNode == olap)
                        {
                            mem.SNode = item;
                        }
                        else
                        {
                            mem.ENode = item;
                        }
                        Struct.MembersAtNode[olap].Remove(mem);
                        // A member already attached to the kept node, such as one joining it to
                        // the duplicate, is not listed twice.
                        if (!Struct.MembersAtNode[item].Contains(mem))
                        {
                            Struct.MembersAtNode[item].Add(mem);
                        }

                    }
                    DeleteNode(olap);
                }
                
            }
        }
 
        /// <summary>
        /// Finds members joining the same pair of nodes in either direction. Their loads are copied
        /// onto the kept member, straight or mirrored by direction, and the duplicates are deleted,
        /// so loads add up on the member that remains.
        /// </summary>
        public void DeleteOverlappedMembers() //Merge the members joining the same nodes
        {
            List<Member> ListOfOverlapped = new List<Member>();

            for (int i = 0; i < Struct.Members.Count; i++)
            {
                var item = Struct.Members[i];
                var sel = (from el in Struct.Members
                           where ((el.SNode == item.SNode & el.ENode == item.ENode) |
                           (el.SNode == item.ENode & el.ENode == item.SNode))
                           select el);
                ListOfOverlapped.Clear();
                foreach (Member olap in sel)
                {
                    if (!ListOfOverlapped.Contains(olap) && olap != item)
                    {
                        ListOfOverlapped.Add(olap);
                    }
                }

                while (ListOfOverlapped.Count > 0)
                {
                    Member olap = ListOfOverlapped[0];
                    // Matching start nodes means the same direction. Otherwise the duplicate runs
                    // backward and its loads are mirrored.
                    if (olap.SNode == item.SNode) this.CloneMemberLoads(olap, item); else this.CloneMemberLoadsBackward(olap, item);
                    DeleteMember(olap);
                    ListOfOverlapped.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Deletes members whose start and end are the same node object, not members that are
        /// merely geometrically short. The query is copied into a list first, so it is not
        /// enumerated while members are deleted.
        /// </summary>
        public void DeleteLength0Members()
        {
            IEnumerable<Member> els = Struct.Members.Where(el => el.SNode == el.ENode);
            List<Member> lst = new List<Member>();
            lst.AddRange(els);
            while (lst.Count > 0)
            {
                DeleteMember(lst[0]);
                lst.RemoveAt(0);
            }

        }

        /// <summary>
        /// The order matters: the structure and load cases convert first, and combinations
        /// recompute their results from the converted cases. LengthFactor must be read before
        /// InputUnits is replaced. The drawers' centres are multiplied and their scales divided by
        /// the factor, so the picture stays put. Example: factor 1000 turns a centre at 5 into 5000
        /// and a scale of 20 into 0.02.
        /// </summary>
        public void ConvertTo(ModelUnitsC NewUnits)
        {

            AngleConvFactor = Units.AngleUnits["rad"].FactorTo(NewUnits.AngleUnit.ShortName);
            _struct.ConvertTo(NewUnits);
            foreach (LoadCase lc in LoadCases)
            {
                lc.ConvertTo(NewUnits);
            }
            foreach (Combination cmb in Combinations)
            {
                cmb.GetResults();
            }
            // Receives the old and new units, so it has to run before InputUnits is reassigned.
            ModelDrawer.TransformScales(InputUnits, NewUnits);
            float LengthFactor = Units.LengthUnits[InputUnits.LengthUnit.ShortName].FactorTo(NewUnits.LengthUnit.ShortName);
            InputUnits = NewUnits;
            _struct.ResetLimits();
            _StructurePBDrawer.Scale /= LengthFactor;
            _StructurePBDrawer.CPX *= LengthFactor;
            _StructurePBDrawer.CPY *= LengthFactor;
            _LoadsPBDrawer.Scale /= LengthFactor;
            _LoadsPBDrawer.CPX *= LengthFactor;
            _LoadsPBDrawer.CPY *= LengthFactor;
            _DisplacementsPBDrawer.Scale /= LengthFactor;
            _DisplacementsPBDrawer.CPX *= LengthFactor;
            _DisplacementsPBDrawer.CPY *= LengthFactor;
            _AxialForcesPBDrawer.Scale /= LengthFactor;
            _AxialForcesPBDrawer.CPX *= LengthFactor;
            _AxialForcesPBDrawer.CPY *= LengthFactor;
            _ShearForcesPBDrawer.Scale /= LengthFactor;
            _ShearForcesPBDrawer.CPX *= LengthFactor;
            _ShearForcesPBDrawer.CPY *= LengthFactor;
            _MomentsPBDrawer.Scale /= LengthFactor;
            _MomentsPBDrawer.CPX *= LengthFactor;
            _MomentsPBDrawer.CPY *= LengthFactor;

        }

        /// <summary>
        /// Writes the name, input units, structure, load cases and combinations. Result targets and
        /// view state are not written; the XML constructor rebuilds the result targets from the
        /// load cases and combinations, with the combinations placed first.
        /// </summary>
        public XElement GetAsXML()
        {

            XElement XMLModel = new XElement("Model",
                       new XAttribute("name", _Name));
            XMLModel.Add(_InputUnits.GetAsXml());
            XMLModel.Add(_struct.GetAsXml());

            XElement XMLLCs = new XElement("LoadCases");
            foreach (LoadCase lc in _LoadCases)
            {
                XMLLCs.Add(lc.GetAsXml());
            }

            XMLModel.Add(XMLLCs);
            XElement XMLCombinations = new XElement("Combinations");
            foreach (Combination cmb in _Combinations)
            {
                XMLCombinations.Add(cmb.GetAsXml());
            }
            XMLModel.Add(XMLCombinations);

            return XMLModel;
        }



    }


}
