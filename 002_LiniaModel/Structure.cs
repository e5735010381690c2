/*
 * Keeps a frame model's materials, sections, nodes, supports, spring supports and members in
 * lists, and indexes members by their end nodes in MembersAtNode. Nodes must be registered through
 * AddNode before members that use them are passed to AddMember, and XML is read and written in
 * that same order: materials, sections, nodes, spring supports, members. AddMember, RemoveMember
 * and the section and member handlers raise SectionsInUseChanged whenever the set of sections used
 * by members may have changed. ReduceBandWidth renumbers nodes' OrdN component by component and
 * stores the resulting NodalBandWidth. Creating a structure makes it the static CurStructure,
 * which Material.GetAsXml reads for ids.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Controls;

namespace LiniaModel
{
    [Serializable]
    public class Structure
    {
        /// <summary>
        /// Degrees of freedom per node; NumbOfEq multiplies it by the node count, so 4 nodes give
        /// 12 equations.
        /// </summary>
        public byte NDF = 3;
        public const int MaxNodes = 10000;
        public const int MaxBeams = 20000;
        public const int MaxMats = 200;
        public const int MaxSects = 20000;
        public const int MaxElSupp = 1000;

        private string _Name;

        private List<Material> _Materials;
        private List<Section> _Sections;

        private List<Node> _Nodes;
        /// <summary>
        /// Nodes whose Restr was not DOF.None when they were passed to AddNode.
        /// </summary>
        private List<Node> _Supports;
        private List<SpringSupport> _SpringSupports;

        private List<Member> _Members;

        private int _DApoy;

        /// <summary>
        /// Set by ReduceBandWidth to the largest per-component bandwidth plus one.
        /// </summary>
        private int _NodalBandWidth;

        public static Structure CurStructure;

        [NonSerialized]
        public ModelDrawer _CurDrawer;

        /// <summary>
        /// AddNode gives every node an empty list, and AddMember appends the member to the lists of
        /// both its end nodes. Nodes or members put straight into the public lists bypass this
        /// index, and ReduceBandWidth then fails on the missing key.
        /// </summary>
        public Dictionary<Node, System.Collections.Generic.List<Member>> MembersAtNode;

        /// <summary>
        /// Bounding box of the nodes, recomputed by ResetLimits; it is not serialized.
        /// </summary>
        [NonSerialized]
        public System.Windows.Rect Limits;
        
        public Structure()
        {
            // The most recently constructed structure becomes the current one, which
            // Material.GetAsXml relies on.
            CurStructure = this;
            Limits = new System.Windows.Rect(0, 0, 0, 0);
            _Name = "New Structure";
            _Materials = new List<Material>();
            _Sections = new List<Section>();
            _Nodes = new List<Node>();
            _Supports = new List<Node>();
            _SpringSupports = new List<SpringSupport>();
            _Members = new List<Member>();
            MembersAtNode = new Dictionary<Node, System.Collections.Generic.List<Member>>();
        }

        /// <summary>
        /// Chaining to the default constructor creates the empty lists first. Sections and nodes go
        /// through AddSection and AddNode so that name-change handlers and MembersAtNode entries
        /// exist. Members are read last because AddMember looks up both end nodes in MembersAtNode.
        /// </summary>
        public Structure(XElement XStructure) : this()
        {
            IEnumerable<XElement> XCollection;
            if (XStructure.Attribute("name").Value != null) this._Name = XStructure.Attribute("name").Value;
            if (XStructure.Element("Materials") != null)
            {
                XCollection = from el in XStructure.Element("Materials").Elements("Material")
                              select el;
                foreach (XElement el in XCollection)
                    _Materials.Add(new Material(el));
            }
            if (XStructure.Element("Sections") != null)
            {
                XCollection = from el in XStructure.Element("Sections").Elements("Section")
                              select el;
                foreach (XElement el in XCollection)
                    AddSection(new Section(el));
            }
            if (XStructure.Element("Nodes") != null)
            {
                XCollection = from el in XStructure.Element("Nodes").Elements("Node")
                              select el;
                foreach (XElement el in XCollection)
                {
                    try
                    {
                        // A node that fails to load is reported in a message box and skipped, and
                        // loading continues with the next node.
                        AddNode(new Node(el));
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                    }
                }
            }
            if (XStructure.Element("SpringSupports") != null)
            {
                XCollection = from el in XStructure.Element("SpringSupports").Descendants("SpringSupport")
                              select el;
                foreach (XElement el in XCollection)
                    _SpringSupports.Add(new SpringSupport(el));
            }
            if (XStructure.Element("Members") != null)
            {
                XCollection = from el in XStructure.Element("Members").Descendants("Member")
                              select el;
                foreach (XElement el in XCollection)
                {
                    // AddMember's false result is ignored, so members rejected as duplicates or as
                    // zero-span members are silently dropped.
                    AddMember(new Member(el));
                }
            }
        }

        #region Propertys
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public List<Material> Materials
        {
            get
            {
                return _Materials;
            }
            set
            {
                this._Materials = value;
            }
        }
        public List<Section> Sections
        {
            get
            {
                return _Sections;
            }
            set
            {
                this._Sections = value;
            }
        }
        public List<Node> Nodes
        {
            get
            {
                return _Nodes;
            }
            set
            {
                this._Nodes = value;
            }
        }
        public List<Node> Supports
        {
            get
            {
                return _Supports;
            }
            set
            {
                this._Supports = value;
            }
        }
        public List<SpringSupport> SpringSupports
        {
            get
            {
                return _SpringSupports;
            }
            set
            {
                this._SpringSupports = value;
            }
        }
        public List<Member> Members
        {
            get
            {
                return _Members;
            }
            set
            {
                this._Members = value;
            }
        }
        /// <summary>
        /// This is a deferred LINQ query, so every enumeration re-checks which sections members
        /// currently use rather than returning a snapshot.
        /// </summary>
        public IEnumerable<Section> SectionsInUse
        {
            get
            {
                IEnumerable<Section> SectionList = from el in Sections
                                                   where IsSectionUsed(el)
                                                   select el;
                return SectionList;
            }
        }
        //Property to find the number of nodes in the structure
        public int NN
        {
            get
            {
                return Nodes.Count;
            }
        }
        //Property to find the number of Members in the structure
        public int NB
        {
            get
            {
                return this.Members.Count;
            }
        }
        //Property to find the number of Supports in the structure
        public int NR
        {
            get
            {
                return this.Supports.Count;
            }
        }
        //Property to find the number of materials in the structure
        public int NM
        {
            get
            {
                return this.Materials.Count;
            }
        }
        //Property to find the number of sections in the structure
        public int NS
        {
            get
            {
                return this.Sections.Count;
            }
        }
        //Property to find the number of springs in the structure
        public int NE
        {
            get
            {
                return SpringSupports.Count;
            }
        }
        //Property to find the size of the data array
        public int DApoy
        {
            get
            {
                return _DApoy;
            }
            set
            {
                this._DApoy = value;
            }
        }
        //Property to find the number of degrees of freedom in the structure
        public int NumbOfEq
        {
            get
            {
                return Nodes.Count * NDF;
            }
        }
        public int NodalBandWidth
        {
            get
            {
                return _NodalBandWidth;
            }
            set
            {
                _NodalBandWidth = value;
            }
        }
        #endregion
        /// <summary>
        /// Matches each coordinate within 1e-05 and returns the first such node in list order, or
        /// null when none matches.
        /// </summary>
        public Node NodeAt(float X, float Y)
        {
            IEnumerable<Node> NodeList;
            NodeList = from el in Nodes
                       where Math.Abs(el.X - X) < 1e-05 &&
                       Math.Abs(el.Y - Y) < 1e-05
                       select el;
            if (NodeList.Count()==0)
                return null;
            return NodeList.First();
        }

        public void AddSection(Section aSection)
        {
            // Subscribing here lets a renamed section that is in use refresh SectionsInUseChanged
            // listeners.
            aSection.NameChanged += this.Section_NameChanged;
            _Sections.Add(aSection);
        }

        public void AddNode(Node aNode)
        {
            _Nodes.Add(aNode);
            // A node counts as a support only if its restraints are already set when it is added.
            if (aNode.Restr != DOF.None)
            {
                _Supports.Add(aNode);
            }
            List<Member> aList = new List<Member>();
            // Dictionary.Add throws if the same node is added twice; by then the node has already
            // been appended to _Nodes.
            MembersAtNode.Add(aNode, aList);
        }

        public void RemoveNode(Node aNode)
        {
            MembersAtNode.Remove(aNode);
            // Clearing Restr leaves the node unrestrained.
            aNode.Restr = DOF.None;
            _Nodes.Remove(aNode);
        }

        /// <summary>
        /// Direction-sensitive: a member stored from ENode to SNode is not found by this lookup.
        /// </summary>
        public Member MemberAt(Node SNode, Node ENode)
        {
            IEnumerable<Member> MemberList;
            MemberList = from el in Members
                         where el.SNode == SNode &&
                               el.ENode == ENode
                         select el;
            if (MemberList.Count() == 0)
                return null;
            return MemberList.First();
        }

        /// <summary>
        /// Scans the whole Members list instead of reading MembersAtNode, so members added without
        /// AddMember are also found.
        /// </summary>
        public List<Member> MembersConnectedToNode(Node aNode)
        {
            List<Member> MemberList = new List<Member>();
            foreach (Member aMember in Members)
                if (aMember.SNode == aNode || aMember.ENode == aNode)
                    MemberList.Add(aMember);
            return MemberList;
        }

        public bool AddMember(Member aMember)
        {
            // A member whose two ends are the same node is rejected outright.
            if (aMember.SNode == aMember.ENode)
            {
                return false;
            }

            IEnumerable<Member> MList;

            // Compares end coordinates exactly in either direction, so with (0,0)-(5,0) already
            // present, a new (5,0)-(0,0) member is rejected as a duplicate.
            MList = from el in _Members
                    where (el.SNode.X == aMember.SNode.X) &&
                          (el.SNode.Y == aMember.SNode.Y) &&
                          (el.ENode.X == aMember.ENode.X) &&
                          (el.ENode.Y == aMember.ENode.Y) ||
                          (el.ENode.X == aMember.SNode.X) &&
                          (el.ENode.Y == aMember.SNode.Y) &&
                          (el.SNode.X == aMember.ENode.X) &&
                          (el.SNode.Y == aMember.ENode.Y)
                    select el;
            if (MList.Count() == 0)
            {
                // Checked before the member is added, because afterwards its section would always
                // count as used.
                bool IsNew = !IsSectionUsed(aMember.Sec);

                aMember.SectionChanged += this.Member_SectionChanged;
                _Members.Add(aMember);

                // The event fires only when this member brings a section into use for the first
                // time.
                if (IsNew && SectionsInUseChanged!=null)
                    SectionsInUseChanged(this, new SectionsEventArgs(SectionsInUse));

                MembersAtNode[aMember.SNode].Add(aMember);
                MembersAtNode[aMember.ENode].Add(aMember);
                return true;
            }
            return false;
        }

        public void RemoveMember(Member aMember)
        {
            // Both end nodes must still be keys in MembersAtNode, or the indexer throws.
            MembersAtNode[aMember.SNode].Remove(aMember);
            MembersAtNode[aMember.ENode].Remove(aMember);
            _Members.Remove(aMember);

            // Fires when the removed member was the last user of its section.
            if (!IsSectionUsed(aMember.Sec) && SectionsInUseChanged != null)
            {
                SectionsInUseChanged(this, new SectionsEventArgs(SectionsInUse));
            }
        }

        public void Draw(Canvas aCanvas)
        {
            // The axes are drawn with the current model's drawer, not with this structure's own
            // _CurDrawer.
            if (ModelDrawer.ShowOriginAxes)
                Model.CurModel.Struct._CurDrawer.DrawOriginAxes(aCanvas);

            // Members are drawn first, then spring supports, then nodes.
            foreach (Member aMember in Members)
                aMember.Draw(aCanvas);
            foreach (SpringSupport aSpringSupport in SpringSupports)
                aSpringSupport.Draw(aCanvas);
            foreach (Node aNode in Nodes)
                aNode.Draw(aCanvas);
        }

        /// <summary>
        /// Renumbers OrdN for each connected group of nodes to shrink the node-number gap across
        /// links. It then sets NodalBandWidth to the largest group result plus one and returns
        /// true. It returns false if the user stops at the warning about independent structures, or
        /// if an exception occurs; an exception is shown in a message box and may leave OrdN partly
        /// renumbered.
        /// </summary>
        public bool ReduceBandWidth()
        {
            Dictionary<Node, List<Node>> Links = new Dictionary<Node, List<Node>>();
            // Starting from list positions lets MinimumLength measure the current bandwidth before
            // any renumbering.
            for (int i = 0; i < Nodes.Count; i++)
                Nodes[i].OrdN = i;
            try
            {
                //Starting list
                int NBandwidth = 0;
                int MaxBandwidth = 0;
                int NBw;
                int MinimumLength = 0;
                int LengthN;
                bool Warning = true;
                List<Node> Nds = new List<Node>(Nodes);
                // Builds each node's neighbour list from MembersAtNode. MinimumLength becomes the
                // largest OrdN gap over all links, which is the bandwidth any trial must beat.
                foreach (Node aNode in Nds)
                {
                    Links.Add(aNode, new List<Node>());
                    foreach (Member aMember in MembersAtNode[aNode])
                    {
                        if (aMember.SNode == aNode)
                            Links[aNode].Add(aMember.ENode);
                        else
                            Links[aNode].Add(aMember.SNode);
                        LengthN = Math.Abs(aNode.OrdN - Links[aNode].Last().OrdN);
                        if (LengthN > MinimumLength)
                            MinimumLength = LengthN;
                    }
                }
                //Pour l'enchainement
                List<Node> EnsembleFinal = new List<Node>();
                List<Node> EnsembleTemp = new List<Node>();
                int ncount=0;

                // Each pass handles the connected group that contains the first remaining node,
                // then removes that group from Nds.
                while (Nds.Count > 0)
                {
                    EnsembleFinal.Clear();
                    EnsembleTemp.Clear();
                    NBandwidth = MinimumLength;
                    EnsembleTemp.Add(Nds[0]);
                    // When i is 0, the breadth-first walk from the seed also fills EnsembleTemp
                    // with the whole group. Each later i repeats the walk rooted at that group
                    // member, so every node of the group is tried as the starting point.
                    for (int i = 0; i < EnsembleTemp.Count; i++)
                    {
                        EnsembleFinal.Clear();
                        EnsembleFinal.Add(EnsembleTemp[i]);
                        NBw = 0;
                        for (int k = 0; k < EnsembleFinal.Count; k++)
                            foreach (Node aNode in Links[EnsembleFinal[k]])
                                if (!EnsembleFinal.Contains(aNode))
                                {
                                    EnsembleFinal.Add(aNode);
                                    if (i == 0)
                                        EnsembleTemp.Add(aNode);
                                    // NBw tracks the largest gap between the position of a node
                                    // and the position at which one of its neighbours is first
                                    // added.
                                    LengthN = Math.Abs(k - EnsembleFinal.IndexOf(aNode));
                                    if (LengthN > NBw)
                                        NBw = LengthN;
                                }
                        // among independent parts, a part's first trial always renumbers it, so that each part has its own block of numbers
                        if (NBw < NBandwidth || (i == 0 && EnsembleTemp.Count < Nodes.Count))
                        {
                            // A trial that wins assigns numbers in reverse walk order, offset by
                            // ncount. Example: nodes listed A, C, B with links A-B and B-C start
                            // with OrdN 0, 1, 2, so MinimumLength is 2. The walk from A gives A,
                            // B, C with NBw 1, so OrdN becomes A=2, B=1, C=0. The walks from B (2)
                            // and C (1) do not beat 1, and NodalBandWidth ends at 2.
                            for (int k = 0; k < EnsembleFinal.Count; k++)
                                EnsembleFinal[k].OrdN = ncount + EnsembleFinal.Count - k-1;
                            NBandwidth = NBw;
                        }
                    }
                    // EnsembleFinal holds the last trial's walk, but every trial covers the same
                    // group, so its count and members still identify that group. A group smaller
                    // than the remaining nodes means there is more than one independent structure;
                    // the user is asked only once.
                    if (EnsembleFinal.Count < Nds.Count)
                    {
                        if (Warning && MessageBox.Show("Independent Structures have been detected. Proceed anyway?", "Warning",
                            MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                            return false;
                        Warning = false;
                    }
                    if (NBandwidth > MaxBandwidth)
                        MaxBandwidth = NBandwidth;
                    // Advancing ncount by the group's size gives the next group the numbers
                    // directly after it.
                    ncount += EnsembleFinal.Count;
                    foreach(Node aNode in EnsembleFinal)                       
                        Nds.Remove(aNode);
                }

                NodalBandWidth = MaxBandwidth + 1;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Returns (subject, message) pairs; an empty list means none of these checks failed.
        /// </summary>
        public List<Tuple<string, string>> Validate()
        {
            List<Tuple<string, string>> problems = new List<Tuple<string, string>>();

            foreach (Material aMat in Materials)
            {
                if (aMat.E <= 0)
                    problems.Add(new Tuple<string, string>("-Material " + aMat.Name, " with non positive Elasticity modulus."));
                if (aMat.G <= 0)
                    problems.Add(new Tuple<string, string>("-Material " + aMat.Name, " with non positive Shear modulus."));
            }
            foreach (Section aSec in Sections)
            {
                if (aSec.Material == null)
                    problems.Add(new Tuple<string,string>("-Section "+aSec.Name," with undefined Material."));
                if (aSec.A <= 0)
                    problems.Add(new Tuple<string, string>("-Section " + aSec.Name, " with non positive Area."));
                if (aSec.Ay < 0)
                    problems.Add(new Tuple<string, string>("-Section " + aSec.Name, " with negative Shear Area."));
                if (aSec.I <= 0)
                    problems.Add(new Tuple<string, string>("-Section " + aSec.Name, " with non positive Inertia."));
            }
            foreach (Member aMem in Members)
            {
                if (aMem.Sec == null)
                    problems.Add(new Tuple<string, string>("-Member " + aMem.MemberNumber, " with undefined Section."));
                if (aMem.SNode == null || aMem.ENode == null)
                    problems.Add(new Tuple<string, string>("-Member " + aMem.MemberNumber, " with undefined end Node."));
                if (aMem.SNode == aMem.ENode)
                    problems.Add(new Tuple<string, string>("-Member " + aMem.MemberNumber, " begins and ends in the same Node."));
                if (aMem.Length <= 0)
                    problems.Add(new Tuple<string, string>("-Member " + aMem.MemberNumber, " with Length 0."));
                // Flags the member when both Dx flags are set, or both Dy flags, or either end's
                // Dy flag together with both Gz flags.
                if ((aMem.SDx && aMem.EDx || (aMem.SDy && aMem.EDy || (aMem.SDy && aMem.SGz && aMem.EGz || aMem.EDy && aMem.SGz && aMem.EGz))))
                    problems.Add(new Tuple<string, string>("-Member " + aMem.MemberNumber, " is a mechanism."));
            }
            return problems;
        }

        /// <summary>
        /// Returns the first spring at the node whose RestrDir contains all the bits of Dir, or
        /// null when there is none.
        /// </summary>
        public SpringSupport SpringSupportAtNode(Node aNode, DOF Dir)
        {           
            for (int i = 0; i < SpringSupports.Count; i++)
            {
                SpringSupport aSpring = SpringSupports[i];
                if (aSpring.Node == aNode && aSpring.RestrDir.HasFlag(Dir))
                    return aSpring;
            }
            return null;
        }
        
        public List<SpringSupport> GetSpringSupportsAtNode(Node aNode)
        {
            List<SpringSupport> SpringList = new List<SpringSupport>();
            foreach (SpringSupport spr in SpringSupports)
                if (spr.Node == aNode)
                    SpringList.Add(spr);
            return SpringList;
        }
        #region auxMethods
        /// <summary>
        /// Relies on the OrdN values from ReduceBandWidth; First throws InvalidOperationException
        /// when no node has that number.
        /// </summary>
        public Node GetNodeAtOrdN(int aOrdN)
        {
            IEnumerable<Node> NodeList;
            NodeList = from el in Nodes
                       where el.OrdN == aOrdN
                       select el;
            return NodeList.First();
        }

        public void ResetLimits()
        {
            // With no nodes the box sits at the origin, and with one node it sits at that node;
            // either way it defaults to 10 by 6 input length units.
            if (Nodes.Count < 2)
            {
                if (Nodes.Count == 1)
                {
                    Limits.X = Nodes[0].X;
                    Limits.Y = Nodes[0].Y;
                }
                else
                {
                    Limits.X = 0;
                    Limits.Y = 0;
                }
                Limits.Width = 10 * Model.CurModel.InputUnits.LengthUnit.ConversionFactor;
                Limits.Height = 6 * Model.CurModel.InputUnits.LengthUnit.ConversionFactor;
                return;
            }
            Limits.X = Nodes[0].X;
            Limits.Y = Nodes[0].Y;
            // The small starting size keeps the box from having zero size even when every node
            // shares one point; each later node is merged in as a zero-size rectangle.
            Limits.Width = 0.0001f;
            Limits.Height = 0.0001f;
            for (int i = 1;i<Nodes.Count;i++)
            {
                Limits = Rect.Union(Limits, new Rect(Nodes[i].X, Nodes[i].Y, 0, 0));
            }
        }
        #endregion

        /// <summary>
        /// Relies on each item's ConvertTo using the model's current InputUnits, so it must run
        /// before those units change. Members are not converted here.
        /// </summary>
        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            foreach (Material aMat in _Materials)
                aMat.ConvertTo(NewUnits);
            foreach (Section aSec in _Sections)
                aSec.ConvertTo(NewUnits);
            foreach (Node aNode in _Nodes)
                aNode.ConvertTo(NewUnits);
            foreach (SpringSupport aSpr in _SpringSupports)
                aSpr.ConvertTo(NewUnits);
        }
        #region SectionChanged

        /// <summary>
        /// Marked NonSerialized so that subscribers are not serialized together with the structure.
        /// </summary>
        [field: NonSerialized]
        public event SectionsEventHandler SectionsInUseChanged;
        private bool IsSectionUsed(Section aSection)
        {
            IEnumerable<Member> MemberList = Members.Where(el => el.Sec == aSection);
            return MemberList.Count() > 0;
        }

        /// <summary>
        /// Raised on any member section change, whether or not the set of sections in use actually
        /// changed.
        /// </summary>
        public void Member_SectionChanged(object sender, SectionEventArgs e)
        {
            if (SectionsInUseChanged != null)
                SectionsInUseChanged(this, new SectionsEventArgs(SectionsInUse));
        }

        /// <summary>
        /// A rename is reported only for a section that some member uses.
        /// </summary>
        public void Section_NameChanged(object sender, ObjectRenameEventArgs e)
        {
            if (IsSectionUsed(sender as Section) && SectionsInUseChanged != null)
                SectionsInUseChanged(this, new SectionsEventArgs(SectionsInUse));
        }
        #endregion

        /// <summary>
        /// Writes the collections in the order the XML constructor reads them, so nodes are present
        /// again before members are re-added. Empty collections still produce their empty container
        /// elements.
        /// </summary>
        internal XElement GetAsXml()
        {
            XElement XStructure = new XElement("Structure", new XAttribute("name", _Name));

            XElement XMaterials = new XElement("Materials");
            foreach (Material Mat in _Materials)
                XMaterials.Add(Mat.GetAsXml());
            XStructure.Add(XMaterials);

            XElement XSections = new XElement("Sections");
            foreach (Section Sec in _Sections)
                XSections.Add(Sec.GetAsXml());
            XStructure.Add(XSections);

            XElement XNodes = new XElement("Nodes");
            foreach (Node aNode in _Nodes)
                XNodes.Add(aNode.GetAsXml());
            XStructure.Add(XNodes);

            XElement XSprings = new XElement("SpringSupports");
            foreach (SpringSupport Spr in _SpringSupports)
                XSprings.Add(Spr.GetAsXml());
            XStructure.Add(XSprings);

            XElement XMembers = new XElement("Members");
            foreach (Member mem in _Members)
                XMembers.Add(mem.GetAsXml());
            XStructure.Add(XMembers);

            return XStructure;

        }
    }

    public class SectionEventArgs : System.EventArgs
    {
        private Section _section;

        public SectionEventArgs(Section Section)
        {
            this._section = Section;
        }

        public Section Section
        {
            get
            {
                return this._section;
            }
        }
    }

    /// <summary>
    /// Stores whatever enumerable it is given; when that is SectionsInUse, the deferred query is
    /// evaluated only when a handler enumerates Sections.
    /// </summary>
    public class SectionsEventArgs : System.EventArgs
    {
        private IEnumerable<Section> _sections;

        public SectionsEventArgs(IEnumerable<Section> EventSections)
        {
            _sections = EventSections;
        }

        public IEnumerable<Section> Sections
        {
            get { return _sections; }
        }
    }
}
