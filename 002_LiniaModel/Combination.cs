/*
 * Combines already solved load cases into one result set for the structure held by Model.CurModel,
 * and draws those combined results. A combination is either categorized, with one factor per load
 * case type that ResetWeightedLoadCases expands into a weighted list, or weighted, with that list
 * set directly. GetResults requires every listed load case to have results. It then scales and
 * sums node displacements, support reactions and member internal forces into the collections that
 * HaveResults checks and the Draw methods read. GetAsXml and the XElement constructor write and
 * read the same attributes, including 1-based load case positions.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace LiniaModel
{        
    /// <summary>
    /// Represents a ready to use structure load combination.
    /// </summary>
    [Serializable()]
    public class Combination : ResultTarget
    {                
        /// <summary>
        /// Indicates if the load combination is categorized or if it uses weighted load cases.
        /// </summary>
        public bool _IsCategorized;

        /// <summary>
        /// Safety factor for generic loads.
        /// </summary>
        public float _GenericFactor; /// <value>Gets or sets the safety factor for generic loads.</value>

        /// <summary>
        /// Safety factor for DEAD type loads in the structure.
        /// </summary>
        public float _DeadFactor; /// <value>Gets or sets the safety factor applied to all the DEAD type load cases in the structure when the LoadCombination is Categorized.</value>

        /// <summary>
        /// Safety factor for LIVE type loads in the structure.
        /// </summary>
        public float _LiveFactor; /// <value>Gets or sets the safety factor applied to all the LIVE type load cases in the structure when the LoadCombination is Categorized.</value>

        /// <summary>
        /// Safety factor for WIND type loads in the structure.
        /// </summary>
        public float _WindFactor; /// <value>Gets or sets the safety factor applied to all the WIND type load cases in the structure when the LoadCombination is Categorized.</value>

        /// <summary>
        /// Safety factor for SEISM type loads in the structure.
        /// </summary>
        public float _SeismFactor; /// <value>Gets or sets the safety factor applied to all the SEISM type load cases in the structure when the LoadCombination is Categorized.</value>

        /// <summary>
        /// Safety factor for EARTH PRESSURE type loads in the structure.
        /// </summary>
        public float _EarthPressureFactor; /// <value>Gets or sets the safety factor applied to all the EARTH PRESSURE type load cases in the structure when the LoadCombination is Categorized.</value>

        /// <summary>
        /// Safety factor for LIQUID PRESSURE type loads in the structure.
        /// </summary>
        public float _LiquidPressureFactor; /// <value>Gets or sets the safety factor applied to all the LIQUID PRESSURE type load cases in the structure when the LoadCombination is Categorized.</value>

        /// <summary>
        /// Safety factor for SETTLEMENT type loads in the structure.
        /// </summary>
        public float _SettlementFactor; /// <value>Gets or sets the safety factor applied to all the SETTLEMENT type load cases in the structure when the LoadCombination is Categorized.</value>

        /// <summary>
        /// Safety factor for TEMPERATURE type loads in the structure.
        /// </summary>
        public float _TemperatureFactor; /// <value>Gets or sets the safety factor applied to all the TEMPERATURE type load cases in the structure when the LoadCombination is Categorized.</value>

        /// <summary>
        /// Load cases and their corresponding load factors conforming the load combination.
        /// </summary>
        public List<WeightedLoadCase> _WeightedLoadCases;
        /// <summary>
        /// Labeled tip displacements at the nodes.
        /// </summary>
        public List<NodeDisplacements> _NodesDisplacements;
        /// <summary>
        /// Reactions at the supports.
        /// </summary>
        public List<SupportForce> _SupportForces;
        /// <summary>
        /// List of significant points of member internal forces at each member in the structure.
        /// </summary>
        public Dictionary<Member, List<float>> _MembersSignificantPoints;
        /// <summary>
        /// Computed internal forces at the structure members.
        /// </summary>
        public Dictionary<Member, List<MemberPointResults>> _MembersResults;

        #region Constructors

        /// <summary>
        /// Initializes a new Combination instance with default field values. 
        /// </summary>
        public Combination()
        {            
            // Picks the first name "Load Combination n", counting n up from 1, that no combination
            // in Model.CurModel.Combinations already has under CombinationNameEqualityComparer.
            // Model.CurModel must therefore be set before any Combination is built. Example: with
            // "Load Combination 1" and "Load Combination 2" taken, the loop tries 1, then 2, and
            // settles on 3. i++ is a post-increment, so each pass uses the current i and the next
            // pass tests i + 1.
            int i = 1;
            do { Name = "Load Combination " + i++.ToString(); }
            while (Model.CurModel.Combinations.Contains<Combination>(this, new CombinationNameEqualityComparer()));

            // A new combination starts in weighted mode with every model load case listed at
            // factor 0, so it involves no load case until a factor is set. The type factors keep
            // the float default of 0.
            IsCategorized = false;
            WeightedLoadCases = new List<WeightedLoadCase>();
            foreach (LoadCase lCase in Model.CurModel.LoadCases)
            {
                WeightedLoadCases.Add(new WeightedLoadCase(lCase, 0));
            }
            // The result collections start empty rather than null, so HaveResults reports false
            // and ClearResults and GetResults can use them without null checks.
            NodesDisplacements = new List<NodeDisplacements>();
            SupportForces = new List<SupportForce>();
            MembersSignificantPoints = new Dictionary<Member, List<float>>();
            MembersResults = new Dictionary<Member, List<MemberPointResults>>();
        }

        /// <summary>
        /// Initializes a new Combination instance with the same values as a given one.
        /// </summary>
        /// <param name="aCombination">Load combination which has the desired field values.</param>
        public Combination(Combination aCombination)
            : this()
        {
            // this() has already generated a fresh unique name and a zero-factor list. Both are
            // overwritten here, so the copy carries the same Name as the source.
            Name = aCombination.Name;
            IsCategorized = aCombination.IsCategorized;
            GenericFactor = aCombination.GenericFactor;
            DeadFactor = aCombination.DeadFactor;
            LiveFactor = aCombination.LiveFactor;
            WindFactor = aCombination.WindFactor;
            SeismFactor = aCombination.SeismFactor;
            EarthPressureFactor = aCombination.EarthPressureFactor;
            LiquidPressureFactor = aCombination.LiquidPressureFactor;
            SettlementFactor = aCombination.SettlementFactor;
            TemperatureFactor = aCombination.TemperatureFactor;

            // The zero-factor list from this() is replaced by a new list with one new
            // WeightedLoadCase per source entry, built with its copy constructor. Adding or
            // removing entries on either combination therefore leaves the other's list as it is.
            // Results are not copied: the copy starts with the empty result collections made by
            // this().
            WeightedLoadCases = new List<WeightedLoadCase>();
            foreach (WeightedLoadCase wLCase in aCombination.WeightedLoadCases)
            {
                WeightedLoadCases.Add(new WeightedLoadCase(wLCase));
            }
        }

        /// <summary>
        /// Initializes a new instance of the Combination class with field values from the specified XML element.
        /// </summary>
        /// <param name="XCombination">XML element that contains the data necessary to create the Combination object.</param>
        /// <returns>A Combination object with the field values specified in XCombination.</returns>
        public Combination(XElement XCombination)
            : this()
        {
            // The name attribute is read without a null check, so it must be present. Its value
            // replaces the name generated by this().
            Name = XCombination.Attribute("name").Value;

            // Without an iscategorized attribute the combination keeps the defaults from this():
            // weighted mode with every load case at factor 0.
            if (XCombination.Attribute("iscategorized") != null)
            {
                IsCategorized = bool.Parse(XCombination.Attribute("iscategorized").Value);
                // In categorized mode only the factors present in the element are set, and a
                // missing attribute leaves its factor at 0. This matches GetAsXml, which writes
                // only nonzero factors. The weighted list stays as this() built it until
                // ResetWeightedLoadCases rebuilds it from these factors.
                if (IsCategorized)
                {
                    if (XCombination.Attribute("genericfactor") != null)
                        GenericFactor = XmlNumber.Parse(XCombination.Attribute("genericfactor").Value);
                    if (XCombination.Attribute("deadfactor") != null)
                        DeadFactor = XmlNumber.Parse(XCombination.Attribute("deadfactor").Value);

                    if (XCombination.Attribute("livefactor") != null)
                        LiveFactor = XmlNumber.Parse(XCombination.Attribute("livefactor").Value);

                    if (XCombination.Attribute("windfactor") != null)
                        WindFactor = XmlNumber.Parse(XCombination.Attribute("windfactor").Value);

                    if (XCombination.Attribute("seismfactor") != null)
                        SeismFactor = XmlNumber.Parse(XCombination.Attribute("seismfactor").Value);

                    // The earth pressure and liquid pressure attribute names use a capital P, the
                    // same spelling GetAsXml writes, so any change must be made in both places.
                    if (XCombination.Attribute("earthPressurefactor") != null)
                        EarthPressureFactor = XmlNumber.Parse(XCombination.Attribute("earthPressurefactor").Value);

                    if (XCombination.Attribute("liquidPressurefactor") != null)
                        LiquidPressureFactor = XmlNumber.Parse(XCombination.Attribute("liquidPressurefactor").Value);

                    if (XCombination.Attribute("settlementfactor") != null)
                        SettlementFactor = XmlNumber.Parse(XCombination.Attribute("settlementfactor").Value);

                    if (XCombination.Attribute("temperaturefactor") != null)
                        TemperatureFactor = XmlNumber.Parse(XCombination.Attribute("temperaturefactor").Value);
                }
                else if (XCombination.Attribute("loadcases") != null && XCombination.Attribute("loadcasesfactors") != null)
                {
                    // Weighted mode needs both attributes. They are parallel semicolon-separated
                    // lists: position k of one pairs with position k of the other.
                    string sValues = XCombination.Attribute("loadcases").Value;
                    string sFactors = XCombination.Attribute("loadcasesfactors").Value;

                    string[] valuesArray = sValues.Split(new char[] { ';' });
                    string[] factorsArray = sFactors.Split(new char[] { ';' });

                    // When the two lists differ in length, no load cases are read and the
                    // zero-factor list from this() is kept. Only when the lengths are equal is
                    // that list cleared and refilled.
                    if (valuesArray.Count<string>()==factorsArray.Count<string>())
                    {                        
                        WeightedLoadCases.Clear();
                        int iCase;
                        float fFactor;

                        for (int i = 0; i < valuesArray.Count<string>(); i++)
                        {
                            // Load case numbers are 1-based positions in Model.CurModel.LoadCases,
                            // as GetAsXml writes them, so 1 is subtracted. Example: loadcases
                            // "1;3" with loadcasesfactors "1.2;1.6" yields the first model load
                            // case at 1.2 and the third at 1.6.
                            iCase = int.Parse(valuesArray[i])-1;
                            fFactor = XmlNumber.Parse(factorsArray[i]);

                            // The refilled list holds only the listed cases, in element order. A
                            // number outside 1..LoadCases.Count makes the list indexer throw.
                            WeightedLoadCases.Add(new WeightedLoadCase(Model.CurModel.LoadCases[iCase], fFactor));
                        }
                    }
                }
            }
        }

        #endregion
        
        #region Properties        

        /// <summary>
        /// Each property below reads and writes its public backing field directly, with no
        /// validation or change notification. Setting the field or the property therefore has the
        /// same effect.
        /// </summary>
        public bool IsCategorized { get { return _IsCategorized; } set { _IsCategorized = value; } }

        public float GenericFactor { get { return _GenericFactor; } set { _GenericFactor = value; } }        
        public float DeadFactor { get { return _DeadFactor; } set { _DeadFactor = value; } }        
        public float LiveFactor { get { return _LiveFactor; } set { _LiveFactor = value; } }        
        public float WindFactor { get { return _WindFactor; } set { _WindFactor = value; } }
        public float SeismFactor { get { return _SeismFactor; } set { _SeismFactor = value; } }
        public float EarthPressureFactor { get { return _EarthPressureFactor; } set { _EarthPressureFactor = value; } }
        public float LiquidPressureFactor { get { return _LiquidPressureFactor; } set { _LiquidPressureFactor = value; } }
        public float SettlementFactor { get { return _SettlementFactor; } set { _SettlementFactor = value; } }
        public float TemperatureFactor { get { return _TemperatureFactor; } set { _TemperatureFactor = value; } }

        /// <summary>
        /// The result collections can be replaced through these setters, including with null.
        /// HaveResults tolerates null, but ClearResults and GetResults call methods on them
        /// directly.
        /// </summary>
        public List<WeightedLoadCase> WeightedLoadCases { get { return _WeightedLoadCases; } set { _WeightedLoadCases = value; } }
        public List<NodeDisplacements> NodesDisplacements { get { return _NodesDisplacements; } set { _NodesDisplacements = value; } }
        public List<SupportForce> SupportForces { get { return _SupportForces; } set { _SupportForces = value; } }
        public Dictionary<Member,List<float>> MembersSignificantPoints { get { return _MembersSignificantPoints; } set { _MembersSignificantPoints = value; } }
        public Dictionary<Member, List<MemberPointResults>> MembersResults { get { return _MembersResults; } set { _MembersResults = value; } }

        /// <summary>
        /// Gets whether the Combination object has up to date results.
        /// </summary>
        public bool HaveResults
        {
            get
            {
                // True only when node displacements, support forces and member results are all
                // non-null and non-empty; MembersSignificantPoints is not checked. A structure
                // whose load cases report no support forces leaves SupportForces empty, so it
                // reads as having no results.
                return (NodesDisplacements!=null && NodesDisplacements.Count<NodeDisplacements>()>0 &&
                        SupportForces!=null && SupportForces.Count<SupportForce>()>0 &&
                        MembersResults!=null && MembersResults.Count<KeyValuePair<Member, List<MemberPointResults>>>()>0);
            }
        }

        #endregion

        #region Functionality

        /// <summary>
        /// Determines whether this LoadCombination involves a given LoadCase.
        /// </summary>
        /// <param name="aLoadcase">Load case to look for.</param>
        public bool InvolvesLoadCase(LoadCase aLoadcase)
        {
            // In categorized mode the answer depends only on the load case's type: the case is
            // involved when the factor for that type is nonzero, whatever WeightedLoadCases
            // contains. Example: with DeadFactor 1.2 and WindFactor 0, any Dead case returns true
            // and any Wind case returns false.
            if (IsCategorized)
            {
                switch (aLoadcase.Type)
                {
                    case LoadCaseType.Generic:
                        if (GenericFactor != 0)
                            return true;
                        break;
                    case LoadCaseType.Dead:
                        if (DeadFactor != 0)
                            return true;
                        break;
                    case LoadCaseType.Live:
                        if (LiveFactor != 0)
                            return true;
                        break;
                    case LoadCaseType.Wind:
                        if (WindFactor != 0)
                            return true;
                        break;
                    case LoadCaseType.Seism:
                        if (SeismFactor != 0)
                            return true;
                        break;
                    case LoadCaseType.EarthPressure:
                        if (EarthPressureFactor != 0)
                            return true;
                        break;
                    case LoadCaseType.LiquidPressure:
                        if (LiquidPressureFactor != 0)
                            return true;
                        break;
                    case LoadCaseType.Settlement:
                        if (SettlementFactor != 0)
                            return true;
                        break;
                    case LoadCaseType.Temperature:
                        if (TemperatureFactor != 0)
                            return true;
                        break;
                    // A type not listed in the switch reaches the final return false.
                    default:
                        break;
                }
            }
            else
            {
                // In weighted mode a load case is involved only when an entry refers to it,
                // compared with ==, and that entry has a nonzero factor. Zero-factor entries, like
                // those made by the default constructor, do not count.
                foreach (WeightedLoadCase wLCase in WeightedLoadCases)
                {
                    if (wLCase.LoadCase == aLoadcase && wLCase.Factor != 0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reset the weighted load cases list from the load combination factors.
        /// </summary>
        public void ResetWeightedLoadCases()
        {
            // Does nothing in weighted mode, leaving a directly set list untouched. In categorized
            // mode the list is cleared and rebuilt from the model load cases in model order, each
            // paired with the factor for its type.
            if (IsCategorized)
            {
                float fFactor = 0;
                WeightedLoadCases.Clear();
                foreach (LoadCase aLCase in Model.CurModel.LoadCases)
                {
                    switch (aLCase.Type)
                    {
                        case LoadCaseType.Generic:
                            fFactor = GenericFactor;
                            break;
                        case LoadCaseType.Dead:
                            fFactor = DeadFactor;
                            break;
                        case LoadCaseType.Live:
                            fFactor = LiveFactor;
                            break;
                        case LoadCaseType.Wind:
                            fFactor = WindFactor;
                            break;
                        case LoadCaseType.Seism:
                            fFactor = SeismFactor;
                            break;
                        case LoadCaseType.EarthPressure:
                            fFactor = EarthPressureFactor;
                            break;
                        case LoadCaseType.LiquidPressure:
                            fFactor = LiquidPressureFactor;
                            break;
                        case LoadCaseType.Settlement:
                            fFactor = SettlementFactor;
                            break;
                        case LoadCaseType.Temperature:
                            fFactor = TemperatureFactor;
                            break;
                        default:
                            break;
                    }
                    // Cases whose factor is 0 are left out, so the rebuilt list holds only
                    // involved cases. Example: DeadFactor 1.2, LiveFactor 1.6 and WindFactor 0,
                    // with model cases D (Dead), L (Live) and W (Wind), give [D × 1.2, L × 1.6].
                    if (fFactor != 0)
                        WeightedLoadCases.Add(new WeightedLoadCase(aLCase, fFactor));
                }
            }
        }

        /// <summary>
        /// Clears all the computed results.
        /// </summary>
        public void ClearResults()
        {
            // Empties the existing collections instead of replacing them, so any code holding
            // references to them sees them empty. HaveResults turns false afterwards.
            SupportForces.Clear();
            NodesDisplacements.Clear();
            MembersSignificantPoints.Clear();
            MembersResults.Clear();
        }

        /// <summary>
        /// Computes the load combination results.
        /// </summary>
        /// <returns>Indicates wether the computation was succesful.</returns>
        public bool GetResults()
        {
            // Categorized combinations first rebuild their list from the type factors, so factor
            // edits made since the last call take effect here.
            if (IsCategorized)
                ResetWeightedLoadCases();

            // With no weighted cases there is nothing to combine, for example a categorized
            // combination whose factors are all 0. The method then returns false and leaves
            // earlier results in place, because ClearResults has not run yet.
            if (WeightedLoadCases.Count == 0)
                return false;

            // Every case in the list, including zero-factor ones, must already have results. One
            // unsolved case returns false before anything is cleared.
            foreach (WeightedLoadCase wlc in WeightedLoadCases)
            {
                if (!wlc.LoadCase.HaveResults)
                {
                    return false;
                }
            }

            // Old results are cleared only after all checks pass, so a call that returns false
            // keeps the previous result set.
            ClearResults();

                    // Calculos de los desplazamientos en los Nodos
            for (int i = 0; i < Model.CurModel.Struct.Nodes.Count<Node>(); i++)
            {
                // Node displacements are combined by position: entry i of each load case's
                // NodesDisplacements is taken to belong to Struct.Nodes[i]. All load case results
                // must therefore follow the structure's node order. DrawDisplacements later reads
                // this list by aNode.Ord.
                NodeDisplacements aND = new NodeDisplacements(Model.CurModel.Struct.Nodes[i], 0, 0, 0);
                foreach (WeightedLoadCase wLCase in WeightedLoadCases)
                {
                    // Each of the NDF components is the factored sum over the cases. Example: a
                    // component of 0.002 in a case with factor 1.2 and -0.001 in a case with
                    // factor 1.6 combines to 0.0024 - 0.0016 = 0.0008.
                    for (int j = 0; j < NDF; j++)
                        aND.Values[j] += wLCase.LoadCase.NodesDisplacements[i].Values[j] * wLCase.Factor;
                }
                NodesDisplacements.Add(aND);
            }

            // Calculo de las reacciones en los apoyos
            for (int i = 0; i < WeightedLoadCases[0].LoadCase.SupportForces.Count<SupportForce>(); i++)
            {
                // The count of reactions, and each reaction's node and direction, come from the
                // first weighted case. Reaction i of every other case is added as if it were the
                // same reaction, so all cases must list their reactions in the same order and
                // number.
                SupportForce aSF = new SupportForce(WeightedLoadCases[0].LoadCase.SupportForces[i].Node, WeightedLoadCases[0].LoadCase.SupportForces[i].Dir, 0);
                foreach (WeightedLoadCase wLCase in WeightedLoadCases)
                {
                    aSF.Value += wLCase.LoadCase.SupportForces[i].Value * wLCase.Factor;
                }
                SupportForces.Add(aSF);
            }

            // Calculo de los esfuerzos en los miembros
            foreach (Member aMember in Model.CurModel.Struct.Members)
            {
                // Dictionary.Add throws on a key already present. ClearResults has just emptied
                // both dictionaries, so this call starts from no entries.
                MembersSignificantPoints.Add(aMember, new List<float>());
                MembersResults.Add(aMember, new List<MemberPointResults>());
                List<float> sPs = MembersSignificantPoints[aMember];
                
                // Union de los puntos singulares en los diagramas  para cada combinacion en el caso
                foreach (WeightedLoadCase wLCase in WeightedLoadCases)
                {                    
                    // The combination's significant points are the union of those of every
                    // weighted case for this member. Each load case needs an entry for every
                    // member, or the dictionary lookup throws.
                    List<float> lcSPs = wLCase.LoadCase.MembersSignificantPoints[aMember];

                    sPs.AddRange(lcSPs);                    
                }

                // Eliminacion de repetidos de la lista
                sPs.Sort();
                // After sorting, equal neighbours are removed so each distance remains once. The
                // while loop keeps deleting j+1 until the next value differs, so 0, 2, 2, 2, 5
                // becomes 0, 2, 5. Comparison is exact float equality, so values that differ only
                // by rounding both stay.
                for (int j = 0; j < sPs.Count<float>() - 1; j++)
                {
                    while (j < sPs.Count<float>() - 1 && sPs[j] == sPs[j + 1])
                    {
                        sPs.RemoveAt(j + 1);
                    }
                }

                // Puntos adicionales de calculo de los esfuerzos en el miembro
                List<float> mPoints = new List<float>();
                // The calculation points are the significant points plus nine interior points at
                // tenths of the length, sorted and deduplicated the same way. sPs, stored in
                // MembersSignificantPoints, keeps no tenth points. Example: length 5 with
                // significant points 0, 2.5, 5 gives 0, 0.5, 1.0, … 4.5, 5, eleven points, with
                // 2.5 kept once.
                mPoints.AddRange(sPs);

                // Seccionando el miembro en puntos de calculo
                for (int i = 1; i < 10; i++)
                {
                    mPoints.Add(i * aMember.Length / 10f);
                }

                mPoints.Sort();
                for (int j = 0; j < mPoints.Count<float>() - 1; j++)
                {
                    while (j < mPoints.Count<float>() - 1 && mPoints[j] == mPoints[j + 1])
                    {
                        mPoints.RemoveAt(j + 1);
                    }
                }

                // Each calculation point gets two accumulators, both starting from new
                // MemberPointResults at this distance. Every weighted case is then added into both
                // with its factor.
                foreach (float aDist in mPoints)
                {
                    // Calculando los esfuerzos internos en el punto
                    MemberPointResults[] mpRArray = new MemberPointResults[]{new MemberPointResults(aMember, aDist)
                                                                            ,new MemberPointResults(aMember, aDist)};
                    
                    //Aplicando las combinaciones de las cargas
                    foreach (WeightedLoadCase wLCase in WeightedLoadCases)
                    {
                        // ResultsAtMemberPoint is called once per case per point. Index 0 sums the
                        // first entry of the returned array and index 1 sums its last entry, for
                        // all six quantities. When a case returns a single entry, it feeds both
                        // accumulators alike.
                        MemberPointResults[] lCaseResultsArray = wLCase.LoadCase.ResultsAtMemberPoint(aMember, aDist);
                        mpRArray[0].AxialForce += lCaseResultsArray[0].AxialForce * wLCase.Factor;
                        mpRArray[0].ShearForce += lCaseResultsArray[0].ShearForce * wLCase.Factor;
                        mpRArray[0].Moment += lCaseResultsArray[0].Moment * wLCase.Factor;
                        mpRArray[0].DeltaX += lCaseResultsArray[0].DeltaX * wLCase.Factor;
                        mpRArray[0].DeltaY += lCaseResultsArray[0].DeltaY * wLCase.Factor;
                        mpRArray[0].Slope += lCaseResultsArray[0].Slope * wLCase.Factor;

                        mpRArray[1].AxialForce += lCaseResultsArray[lCaseResultsArray.Count<MemberPointResults>() - 1].AxialForce * wLCase.Factor;
                        mpRArray[1].ShearForce += lCaseResultsArray[lCaseResultsArray.Count<MemberPointResults>() - 1].ShearForce * wLCase.Factor;
                        mpRArray[1].Moment += lCaseResultsArray[lCaseResultsArray.Count<MemberPointResults>() - 1].Moment * wLCase.Factor;
                        mpRArray[1].DeltaX += lCaseResultsArray[lCaseResultsArray.Count<MemberPointResults>() - 1].DeltaX * wLCase.Factor;
                        mpRArray[1].DeltaY += lCaseResultsArray[lCaseResultsArray.Count<MemberPointResults>() - 1].DeltaY * wLCase.Factor;
                        mpRArray[1].Slope += lCaseResultsArray[lCaseResultsArray.Count<MemberPointResults>() - 1].Slope * wLCase.Factor;
                    }

                    MembersResults[aMember].Add(mpRArray[0]);
                    // The second result is stored only when Equals says it differs from the first,
                    // so each point yields one or two entries. Entries stay in ascending Dist
                    // order, which the label matching in the Draw methods relies on.
                    if (!mpRArray[1].Equals(mpRArray[0]))
                        MembersResults[aMember].Add(mpRArray[1]);
                }
            }
            
            // True means the result collections were rebuilt from the current weighted cases.
            return true;
        }

        #endregion

        #region Interfaces Implementation
        
        #region ILabeled

        /// <summary>
        /// Gets a string containing the load combination Name property.
        /// </summary>
        /// <returns>The string containing the load combination Name property.</returns>
        public override string ToString()
        {
            // Name serves as the display text wherever the combination is converted to a string.
            return Name;
        }

        #endregion

        #region IPaintable
        
        /// <summary>
        /// Draws the the displacements diagram of the load combination on the specified canvas.
        /// </summary>
        /// <param name="aCanvas">Canvas Control where the displacements diagram will be drawn.</param>
        internal void DrawDisplacements(Canvas aCanvas)
        {
            // Nothing is drawn until GetResults has filled MembersResults. Every structure member
            // needs an entry or the lookup throws, and GetResults adds one for each member.
            if (MembersResults != null && MembersResults.Count > 0)
            {
                // Each member draws its own displaced shape from the combined point results,
                // scaled by the displacements drawer's DisplacementsScale.
                foreach (Member aMember in Model.CurModel.Struct.Members)
                    aMember.DrawDisplaced(aCanvas, MembersResults[aMember], Model.CurModel._DisplacementsPBDrawer.DisplacementsScale);

                #region Nodos
                // Node value labels are drawn only when the global ShowGraphicsValuesLabels switch
                // is on; the displaced member shapes are drawn either way.
                if (ModelDrawer.ShowGraphicsValuesLabels)
                {
                    // Unit suffixes come from the model's input units. The rotation is multiplied
                    // by AngleConvFactor before display, while the two translations are shown as
                    // stored.
                    string sLenFactorLabel = "(" + Model.CurModel.InputUnits.LengthUnit.ShortName + ")";
                    string sAngleFactorLabel = "(" + Model.CurModel.InputUnits.AngleUnit.ShortName + ")";
                    foreach (Node aNode in Model.CurModel.Struct.Nodes)
                    {
                        {
                            // Three labels per node, at offsets 0, 15 and 30 from the same anchor,
                            // show ΔX, ΔY and rotation to four decimals. They come from Values[0],
                            // [1] and [2] of the entry at aNode.Ord. After each draw, the canvas's
                            // last child is taken as the new label and gets the node as
                            // DataContext.
                            Model.CurModel._DisplacementsPBDrawer.DrawShuffledLabel(aCanvas, "∆X " + NodesDisplacements[aNode.Ord].Values[0].ToString("F4") + sLenFactorLabel, ModelDrawer.Colors.LabelsPen, aNode.X, aNode.Y, 5, 0);
                            (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = aNode;
                        }
                        {
                            Model.CurModel._DisplacementsPBDrawer.DrawShuffledLabel(aCanvas, "∆Y " + NodesDisplacements[aNode.Ord].Values[1].ToString("F4") + sLenFactorLabel, ModelDrawer.Colors.LabelsPen, aNode.X, aNode.Y, 5, 15);
                            (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = aNode;
                        }
                        {
                            float convValue = NodesDisplacements[aNode.Ord].Values[2] * Model.CurModel.AngleConvFactor;
                            Model.CurModel._DisplacementsPBDrawer.DrawShuffledLabel(aCanvas, "Ѳ " + convValue.ToString("F4") + sAngleFactorLabel, ModelDrawer.Colors.LabelsPen, aNode.X, aNode.Y, 5, 30);
                            (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = aNode;
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Draws the axial forces diagram of the load combination on the specified canvas.
        /// </summary>
        /// <param name="aCanvas">Canvas Control where the axial forces diagram will be drawn.</param>
        internal void DrawAxialForces(Canvas aCanvas)
        {
            if (MembersResults != null && MembersResults.Count > 0)
            {
                #region Miembros
                foreach (Member aMember in Model.CurModel.Struct.Members)
                {
                    // angleRot is 270 degrees minus the member's direction angle, which puts the
                    // diagram offset perpendicular to the member. Example: a horizontal member
                    // from (0,0) to (10,0) has direction 0 and angleRot 270. With cos 270 = 0 and
                    // sin 270 = -1, a scaled value v is drawn at (x, y + v).
                    float angleRot = 270 - (float)(Math.Atan2(aMember.ENode.Y - aMember.SNode.Y, aMember.ENode.X - aMember.SNode.X) * 180 / Math.PI);

                    // prevXPointToLine and prevYPointToLine hold the offset tip of the previous
                    // point, so consecutive tips join into the diagram outline.
                    float prevXPointToLine = 0, prevYPointToLine = 0, xOrig, yOrig, scaledValue;

                    #region Diagrama
                    // KSP walks MembersSignificantPoints[aMember] alongside the results. Both are
                    // sorted by distance, so it only moves forward.
                    int KSP = 0;
                    for (int i = 0; i < MembersResults[aMember].Count; i++)
                    {
                        // The point's position is found by linear interpolation: Dist / Length of
                        // the way from the start node to the end node. Example: Dist 2.5 on a
                        // member of length 10 from (0,0) to (10,0) gives (2.5, 0).
                        xOrig = aMember.SNode.X + (aMember.ENode.X - aMember.SNode.X) * MembersResults[aMember][i].Dist / aMember.Length;
                        yOrig = aMember.SNode.Y + (aMember.ENode.Y - aMember.SNode.Y) * MembersResults[aMember][i].Dist / aMember.Length;
                        // The axial force times AxialsScale gives the drawn offset length.
                        scaledValue = MembersResults[aMember][i].AxialForce * Model.CurModel._AxialForcesPBDrawer.AxialsScale;

                        // The first point only sets the starting tip. From the second point on, a
                        // line joins the previous tip to the current one, and the current tip then
                        // becomes the previous.
                        if (i == 0)
                        {
                            prevXPointToLine = (float)(xOrig + scaledValue * Math.Cos((double)angleRot / 180 * Math.PI));
                            prevYPointToLine = (float)(yOrig - scaledValue * Math.Sin((double)angleRot / 180 * Math.PI));
                        }
                        else
                        {
                            float auxPrevX = (float)(xOrig + scaledValue * Math.Cos((double)angleRot / 180 * Math.PI));
                            float auxPrevY = (float)(yOrig - scaledValue * Math.Sin((double)angleRot / 180 * Math.PI));

                            // Outline segments use the first internal forces pen and width, while
                            // the lines from the axis use the second, so the two can be styled
                            // apart.
                            Model.CurModel._AxialForcesPBDrawer.Line(aCanvas
                                                                    , ModelDrawer.Colors.MemberInternalForces1Pen
                                                                    , Model.CurModel._AxialForcesPBDrawer.MemberInternalForces1StrokeWidth
                                                                    , prevXPointToLine
                                                                    , prevYPointToLine
                                                                    , auxPrevX
                                                                    , auxPrevY);
                            (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = aMember;

                            prevXPointToLine = auxPrevX;
                            prevYPointToLine = auxPrevY;
                        }

                        // Each point also gets a line from the member axis out along angleRot with
                        // length scaledValue, tagged with the member as DataContext.
                        Model.CurModel._AxialForcesPBDrawer.LineRel(aCanvas
                                                                    , ModelDrawer.Colors.MemberInternalForces2Pen
                                                                    , Model.CurModel._AxialForcesPBDrawer.MemberInternalForces2StrokeWidth
                                                                    , xOrig
                                                                    , yOrig
                                                                    , scaledValue
                                                                    , angleRot);
                        (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = aMember;

                        if (ModelDrawer.ShowGraphicsValuesLabels)
                        {
                            // A label is drawn only when the point's distance exactly equals a
                            // significant point, so tenth points get none. At a distance stored
                            // twice, both entries match the same significant point and both values
                            // are labelled.
                            while (MembersSignificantPoints[aMember][KSP] < MembersResults[aMember][i].Dist)
                            {
                                KSP++;
                            }
                            if (MembersSignificantPoints[aMember][KSP] == MembersResults[aMember][i].Dist)
                            {
                                // At this moment prevXPointToLine and prevYPointToLine hold the
                                // current point's tip, so the two-decimal label sits at the end of
                                // its offset line.
                                Model.CurModel._AxialForcesPBDrawer.DrawLabel(aCanvas
                                                                            , MembersResults[aMember][i].AxialForce.ToString("F2")
                                                                            , ModelDrawer.Colors.LabelsPen
                                                                            , prevXPointToLine
                                                                            , prevYPointToLine);
                                (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = aMember;
                            }
                        }
                    }
                    #endregion
                }
                #endregion
            }
        }

        /// <summary>
        /// Draws the shear forces diagram of the load combination on the specified canvas.
        /// </summary>
        /// <param name="aCanvas">Canvas Control where the shear forces diagram will be drawn.</param>
        internal void DrawShearForces(Canvas aCanvas)
        {
            if (MembersResults != null && MembersResults.Count > 0)
            {
                #region Miembros
                foreach (Member aMember in Model.CurModel.Struct.Members)
                {
                    // Same offset direction as the axial diagram. The same horizontal member gets
                    // angleRot 270, so a scaled shear v is drawn at (x, y + v).
                    float angleRot = 270 - (float)(Math.Atan2(aMember.ENode.Y - aMember.SNode.Y, aMember.ENode.X - aMember.SNode.X) * 180 / Math.PI);

                    float prevXPointToLine = 0, prevYPointToLine = 0, xOrig, yOrig, scaledValue;

                    #region Diagrama
                    int KSP = 0;
                    for (int i = 0; i < MembersResults[aMember].Count; i++)
                    {
                        xOrig = aMember.SNode.X + (aMember.ENode.X - aMember.SNode.X) * MembersResults[aMember][i].Dist / aMember.Length;
                        yOrig = aMember.SNode.Y + (aMember.ENode.Y - aMember.SNode.Y) * MembersResults[aMember][i].Dist / aMember.Length;
                        // The shear force times ShearsScale gives the drawn offset length.
                        scaledValue = MembersResults[aMember][i].ShearForce * Model.CurModel._ShearForcesPBDrawer.ShearsScale;

                        // As in the axial diagram, the first point only seeds the outline and
                        // later points each add one segment from the previous tip.
                        if (i == 0)
                        {
                            prevXPointToLine = (float)(xOrig + scaledValue * Math.Cos((double)angleRot / 180 * Math.PI));
                            prevYPointToLine = (float)(yOrig - scaledValue * Math.Sin((double)angleRot / 180 * Math.PI));
                        }
                        else
                        {
                            float auxPrevX = (float)(xOrig + scaledValue * Math.Cos((double)angleRot / 180 * Math.PI));
                            float auxPrevY = (float)(yOrig - scaledValue * Math.Sin((double)angleRot / 180 * Math.PI));

                            Model.CurModel._ShearForcesPBDrawer.Line(aCanvas
                                                                    , ModelDrawer.Colors.MemberInternalForces1Pen
                                                                    , Model.CurModel._AxialForcesPBDrawer.MemberInternalForces1StrokeWidth
                                                                    , prevXPointToLine
                                                                    , prevYPointToLine
                                                                    , auxPrevX
                                                                    , auxPrevY);
                            (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = aMember;

                            prevXPointToLine = auxPrevX;
                            prevYPointToLine = auxPrevY;
                        }
                        Model.CurModel._ShearForcesPBDrawer.LineRel(aCanvas
                                                                    , ModelDrawer.Colors.MemberInternalForces2Pen
                                                                    , Model.CurModel._AxialForcesPBDrawer.MemberInternalForces2StrokeWidth
                                                                    , xOrig
                                                                    , yOrig
                                                                    , scaledValue
                                                                    , angleRot);
                        (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = aMember;

                        if (ModelDrawer.ShowGraphicsValuesLabels)
                        {
                            // Labels are matched against the significant points in the same
                            // forward walk as the axial diagram.
                            while (MembersSignificantPoints[aMember][KSP] < MembersResults[aMember][i].Dist)
                            {
                                KSP++;
                            }
                            if (MembersSignificantPoints[aMember][KSP] == MembersResults[aMember][i].Dist)
                            {
                                Model.CurModel._ShearForcesPBDrawer.DrawLabel(aCanvas
                                                                            , MembersResults[aMember][i].ShearForce.ToString("F2")
                                                                            , ModelDrawer.Colors.LabelsPen
                                                                            , prevXPointToLine
                                                                            , prevYPointToLine);
                                (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = aMember;
                            }
                        }
                    }
                    #endregion
                }
                #endregion
            }
        }

        /// <summary>
        /// Draws the moments diagram of the load combination on the specified canvas.
        /// </summary>
        /// <param name="aCanvas">Canvas Control where the moments diagram will be drawn.</param>
        internal void DrawMoments(Canvas aCanvas)
        {
            if (MembersResults != null && MembersResults.Count > 0)
            {
                #region Miembros
                foreach (Member aMember in Model.CurModel.Struct.Members)
                {
                    // Moments use 90 degrees minus the direction angle, so their offset points to
                    // the side opposite the axial and shear diagrams. Example: for the horizontal
                    // member from (0,0) to (10,0), angleRot is 90. With cos 90 = 0 and sin 90 = 1,
                    // a scaled moment v is drawn at (x, y - v).
                    float angleRot = 90 - (float)(Math.Atan2(aMember.ENode.Y - aMember.SNode.Y, aMember.ENode.X - aMember.SNode.X) * 180 / Math.PI);

                    float prevXPointToLine = 0, prevYPointToLine = 0, xOrig, yOrig, scaledValue;

                    #region Diagrama
                    int KSP = 0;
                    for (int i = 0; i < MembersResults[aMember].Count; i++)
                    {
                        xOrig = aMember.SNode.X + (aMember.ENode.X - aMember.SNode.X) * MembersResults[aMember][i].Dist / aMember.Length;
                        yOrig = aMember.SNode.Y + (aMember.ENode.Y - aMember.SNode.Y) * MembersResults[aMember][i].Dist / aMember.Length;
                        // The moment times MomentsScale gives the drawn offset length.
                        scaledValue = MembersResults[aMember][i].Moment * Model.CurModel._MomentsPBDrawer.MomentsScale;

                        if (i == 0)
                        {
                            prevXPointToLine = (float)(xOrig + scaledValue * Math.Cos((double)angleRot / 180 * Math.PI));
                            prevYPointToLine = (float)(yOrig - scaledValue * Math.Sin((double)angleRot / 180 * Math.PI));
                        }
                        else
                        {
                            float auxPrevX = (float)(xOrig + scaledValue * Math.Cos((double)angleRot / 180 * Math.PI));
                            float auxPrevY = (float)(yOrig - scaledValue * Math.Sin((double)angleRot / 180 * Math.PI));

                            Model.CurModel._MomentsPBDrawer.Line(aCanvas
                                                                , ModelDrawer.Colors.MemberInternalForces1Pen
                                                                , Model.CurModel._AxialForcesPBDrawer.MemberInternalForces1StrokeWidth
                                                                , prevXPointToLine
                                                                , prevYPointToLine
                                                                , auxPrevX
                                                                , auxPrevY);
                            (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = aMember;

                            prevXPointToLine = auxPrevX;
                            prevYPointToLine = auxPrevY;
                        }
                        Model.CurModel._MomentsPBDrawer.LineRel(aCanvas
                                                                , ModelDrawer.Colors.MemberInternalForces2Pen
                                                                , Model.CurModel._AxialForcesPBDrawer.MemberInternalForces2StrokeWidth
                                                                , xOrig
                                                                , yOrig
                                                                , scaledValue
                                                                , angleRot);
                        (aCanvas.Children[aCanvas.Children.Count - 1] as Line).DataContext = aMember;

                        if (ModelDrawer.ShowGraphicsValuesLabels)
                        {
                            // The same forward walk over significant points labels moments only at
                            // those exact distances.
                            while (MembersSignificantPoints[aMember][KSP] < MembersResults[aMember][i].Dist)
                            {
                                KSP++;
                            }
                            if (MembersSignificantPoints[aMember][KSP] == MembersResults[aMember][i].Dist)
                            {
                                Model.CurModel._MomentsPBDrawer.DrawLabel(aCanvas
                                                                        , MembersResults[aMember][i].Moment.ToString("F2")
                                                                        , ModelDrawer.Colors.LabelsPen
                                                                        , prevXPointToLine
                                                                        , prevYPointToLine);
                                (aCanvas.Children[aCanvas.Children.Count - 1] as FrameworkElement).DataContext = aMember;
                            }
                        }
                    }
                    #endregion
                }
                #endregion
            }
        }

        #endregion

        #region IResultTarget

        /// <summary>
        /// Gets a value indicating whether the underlying object is a LoadCase.
        /// </summary>
        public override bool IsALoadCase
        {
            // Lets code holding a ResultTarget tell a combination from a load case without a type
            // check.
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the underlying object is a LoadCombination.
        /// </summary>
        public override bool IsACombination
        {
            get { return true; }
        }        

        #endregion

        #region IXmlWritable

        /// <summary>
        /// Returns the Combination object as an XML element.
        /// </summary>
        /// <returns>An XElement containing the Combination object data.</returns>
        internal XElement GetAsXml()
        {
            // Builds the element that the XElement constructor reads back.
            XElement XCombination = new XElement("Combination");

            XCombination.SetAttributeValue("name", Name);
            // iscategorized is always written, so reading an element produced here always takes
            // one of that constructor's two branches.
            XCombination.SetAttributeValue("iscategorized", IsCategorized);                       

            // Only nonzero factors are written, formatted with the invariant culture so the
            // decimal separator does not depend on the user's locale. Omitted factors read back as
            // 0.
            if (IsCategorized)
            {
                if (GenericFactor != 0)
                    XCombination.SetAttributeValue("genericfactor", GenericFactor.ToString(CultureInfo.InvariantCulture));                
                if (DeadFactor != 0)
                    XCombination.SetAttributeValue("deadfactor", DeadFactor.ToString(CultureInfo.InvariantCulture));
                if (LiveFactor != 0)
                    XCombination.SetAttributeValue("livefactor", LiveFactor.ToString(CultureInfo.InvariantCulture));
                if (WindFactor != 0)
                    XCombination.SetAttributeValue("windfactor", WindFactor.ToString(CultureInfo.InvariantCulture));
                if (SeismFactor != 0)
                    XCombination.SetAttributeValue("seismfactor", SeismFactor.ToString(CultureInfo.InvariantCulture));
                if (EarthPressureFactor != 0)
                    XCombination.SetAttributeValue("earthPressurefactor", EarthPressureFactor.ToString(CultureInfo.InvariantCulture));
                if (LiquidPressureFactor != 0)
                    XCombination.SetAttributeValue("liquidPressurefactor", LiquidPressureFactor.ToString(CultureInfo.InvariantCulture));
                if (SettlementFactor != 0)
                    XCombination.SetAttributeValue("settlementfactor", SettlementFactor.ToString(CultureInfo.InvariantCulture));
                if (TemperatureFactor != 0)
                    XCombination.SetAttributeValue("temperaturefactor", TemperatureFactor.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                // The two parallel attributes are written only when a model exists and the list is
                // non-empty. Otherwise they are omitted, and reading back keeps the zero-factor
                // list of the default constructor.
                if (Model.CurModel != null && WeightedLoadCases.Count > 0)
                {
                    // Positions are written 1-based, matching the subtraction on reading. Example:
                    // [model case 1 × 1.2, model case 3 × 1.6] writes loadcases "1;3" and
                    // loadcasesfactors "1.2;1.6". Zero-factor entries are written too.
                    string sValues = (Model.CurModel.LoadCases.IndexOf(WeightedLoadCases[0].LoadCase) + 1).ToString();
                    string sFactors = (WeightedLoadCases[0].Factor).ToString(CultureInfo.InvariantCulture);

                    for (int i = 1; i < WeightedLoadCases.Count; i++)
                    {
                        sValues += ";" + (Model.CurModel.LoadCases.IndexOf(WeightedLoadCases[i].LoadCase) + 1).ToString();
                        sFactors += ";" + (WeightedLoadCases[i].Factor).ToString(CultureInfo.InvariantCulture);
                    }

                    XCombination.SetAttributeValue("loadcases", sValues);
                    XCombination.SetAttributeValue("loadcasesfactors", sFactors);
                }
            }

            return XCombination;
        }

        #endregion

        #endregion

        /// <summary>
        /// Number of displacement components per node that GetResults combines. DrawDisplacements
        /// reads the same three as ΔX, ΔY and rotation.
        /// </summary>
        private static byte NDF = 3;
        
    }
}
