/*
 * Holds one structural model in the main WPF window and keeps the editor, the selectors, the undo
 * history and the six view canvases in step with it, driving the file, units, print and analysis
 * commands. A model arrives through NewModel or from an XML file, and ModelLoaded then resets the
 * drawing scales, the title, the undo manager, the current load case and result target, the
 * selectors and the editor. Edits that can change results pass through ModelEdited, which prunes
 * the selection, clears results, pushes a binary snapshot as an undo step and redraws. Undo and
 * redo swap in another model, and ModelRestored gives it the old drawers and current items. The
 * Refreshing flag keeps the selection handlers quiet while RefreshSelectors sets the combo boxes.
 * Analysis validates the structure, then runs the solver steps in order and clears all results if
 * any step fails or is cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Win32;
using LiniaModel;
using LiniaSolver;

namespace Linia2D
{
    /// <summary>
    /// The main window: the one place where the program's parts are joined.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The handlers read the model through this field each time, so new, open, undo and redo
        /// switch models just by replacing it.
        /// </summary>
        private Model TheModel;
        /// <summary>
        /// Path the model was read from or last saved to; it is null for a new model, which makes
        /// Save act as Save As.
        /// </summary>
        private string FileName;
        /// <summary>
        /// Rebuilt in ModelLoaded for every new or opened model, so one history never spans two
        /// models.
        /// </summary>
        private UndoManager Undo;
        /// <summary>
        /// Filled once at startup; it stays empty, or holds only the entries read before an error,
        /// if the data file cannot be fully read.
        /// </summary>
        private List<ReadymadeCombination> ReadymadeCombinations = new List<ReadymadeCombination>();
        /// <summary>
        /// True while RefreshSelectors sets the combo boxes, so the selection-changed handlers
        /// ignore changes made by code instead of taking them as user choices or edits.
        /// </summary>
        private bool Refreshing;

        /// <summary>
        /// The order matters: the combo box sources and the editor are set up before NewModel,
        /// whose ModelLoaded refreshes the selectors and resets the editor. The view menu checks
        /// copy the drawer's static options, so the menu starts in step with them.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            LoadCaseTypeCB.ItemsSource = Enum.GetValues(typeof(LoadCaseType));
            SelfWeightCB.ItemsSource = Enum.GetValues(typeof(SlfWDir));
            InitEditor();
            FillUnitsMenu();
            ShowOriginAxesMI.IsChecked = ModelDrawer.ShowOriginAxes;
            ShowNodesLabelsMI.IsChecked = ModelDrawer.ShowNodesLabels;
            ShowMembersLabelsMI.IsChecked = ModelDrawer.ShowMembersLabels;
            ShowSecLabelsMI.IsChecked = ModelDrawer.ShowSecLabels;
            ShowMatLabelsMI.IsChecked = ModelDrawer.ShowMatLabels;
            ShowGraphicsValuesLabelsMI.IsChecked = ModelDrawer.ShowGraphicsValuesLabels;
            LoadReadymadeCombinations();
            NewModel();
        }

        // The readymade combinations ship with the program; ReadymadeCombination reads their numbers invariantly.
        private void LoadReadymadeCombinations()
        {
            try
            {
                // Looked for under the program's base directory rather than the working directory,
                // so it is found whatever folder the program was started from.
                XElement XCombinations = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "ReadymadeCombinations.xml"));
                // Only direct children named ReadymadeCombination are read, and each is added as
                // it is read.
                foreach (XElement XCombination in XCombinations.Elements("ReadymadeCombination"))
                    ReadymadeCombinations.Add(new ReadymadeCombination(XCombination));
            }
            catch (Exception ex)
            {
                MessageBox.Show("The readymade combinations could not be read: " + ex.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Each tab of ViewsTC is taken to hold a Canvas as its content; the casts throw if a tab
        /// holds anything else.
        /// </summary>
        private Canvas CurCanvas
        {
            get { return (Canvas)((TabItem)ViewsTC.SelectedItem).Content; }
        }

        private void NewModel()
        {
            // The model gets all six canvases, one per tab, which are the same canvases Redraw
            // tests to choose what to draw.
            TheModel = new Model(StructurePB, LoadsPB, DisplacementsPB, AxialForcesPB, ShearForcesPB, MomentsPB);
            FileName = null;
            ModelLoaded();
        }

        private void ModelLoaded()
        {
            foreach (TabItem ti in ViewsTC.Items)
                ((Canvas)ti.Content).Background = ModelDrawer.Colors.CanvasBackgroundPen;
            // the loads' and diagrams' scales are set for the default units
            ModelDrawer.ResetScales();
            // Scales are converted from the default units to the model's units; ResetScales first
            // keeps the scales of the previous model from being converted a second time.
            ModelDrawer.TransformScales(new ModelUnitsC(), TheModel.InputUnits);
            Title = "Linia2D - " + (FileName == null ? "Untitled" : Path.GetFileName(FileName));
            // The callbacks keep the Undo and Redo items in step with later changes, and the two
            // assignments after them set the items at once for the fresh manager.
            Undo = new UndoManager(TheModel);
            Undo.UndoEnabled_Changed = enabled => UndoMI.IsEnabled = enabled;
            Undo.RedoEnabled_Changed = enabled => RedoMI.IsEnabled = enabled;
            UndoMI.IsEnabled = Undo.UndoEnabled;
            RedoMI.IsEnabled = Undo.RedoEnabled;
            // With no load cases, CurLoadCase stays null and RefreshSelectors empties the type and
            // self weight boxes.
            if (TheModel.CurLoadCase == null && TheModel.LoadCases.Count > 0)
                TheModel.CurLoadCase = TheModel.LoadCases[0];
            if (TheModel.CurResultTarget == null && TheModel.ResultTargets.Count > 0)
                TheModel.CurResultTarget = TheModel.ResultTargets[0];
            RefreshSelectors();
            ResetEditor();
            // Before the window is loaded the canvases have no size, so fitting waits for
            // Window_Loaded.
            if (IsLoaded)
                FitView();
        }

        // Puts the load case and result selectors in step with the model.
        private void RefreshSelectors()
        {
            Refreshing = true;
            LoadCasesCB.ItemsSource = TheModel.LoadCases;
            // The sources are plain lists that send no change notices, and setting ItemsSource to
            // the same list changes nothing, so Items.Refresh is what makes added cases and
            // combinations appear.
            LoadCasesCB.Items.Refresh();
            LoadCasesCB.SelectedItem = TheModel.CurLoadCase;
            // Cast to object so that both branches of the conditional share a type with null.
            LoadCaseTypeCB.SelectedItem = TheModel.CurLoadCase == null ? null : (object)TheModel.CurLoadCase.Type;
            SelfWeightCB.SelectedItem = TheModel.CurLoadCase == null ? null : (object)TheModel.CurLoadCase.SelfWeight;
            ResultTargetsCB.ItemsSource = TheModel.ResultTargets;
            ResultTargetsCB.Items.Refresh();
            ResultTargetsCB.SelectedItem = TheModel.CurResultTarget;
            Refreshing = false;
        }

        // Draws the tab shown, keeping its view.
        private void Redraw()
        {
            Canvas aCanvas = CurCanvas;
            // Cleared before drawing so that no item under the cursor is kept over from the
            // drawing being replaced.
            TheModel.NodeAtCursor = null;
            TheModel.MemberAtCursor = null;
            TheModel.LoadAtCursor = null;
            if (aCanvas == StructurePB) TheModel.DrawStructure(aCanvas);
            else if (aCanvas == LoadsPB) TheModel.DrawLoads(aCanvas);
            else if (aCanvas == DisplacementsPB)
            {
                TheModel.DrawDisplacements(aCanvas);
                DrawReactions();
            }
            else if (aCanvas == AxialForcesPB) TheModel.DrawAxialForces(aCanvas);
            else if (aCanvas == ShearForcesPB) TheModel.DrawShearForces(aCanvas);
            else TheModel.DrawMoments(aCanvas);
            // Done after drawing so the selection marks lie over the fresh drawing.
            MarkSelection();
        }

        // The reactions at the supports, under each node's displacement labels on the Displacements tab:
        // a SupportForce holds the force of the structure on the support, the reaction is its opposite.
        private void DrawReactions()
        {
            // Reactions are taken from the load case or from the combination, as the result
            // target's IsALoadCase says; nothing is drawn when labels are switched off.
            ResultTarget rt = TheModel.CurResultTarget;
            if (rt == null || !ModelDrawer.ShowGraphicsValuesLabels)
                return;
            List<SupportForce> reactions = rt.IsALoadCase ? rt.TargetLoadCase.SupportForces : rt.TargetCombination.SupportForces;
            // Counts the labels already placed at each node, so that several reactions at one node
            // stack instead of overlapping.
            Dictionary<Node, int> shown = new Dictionary<Node, int>();
            foreach (SupportForce sf in reactions)
            {
                int k;
                // For a node not yet seen, TryGetValue leaves k at 0. Example: a fixed node with
                // Rx, Ry and Mz gets labels 45, 60 and 75 units below its canvas point.
                shown.TryGetValue(sf.Node, out k);
                shown[sf.Node] = k + 1;
                // Any direction other than X and Y is labelled as a moment, and only DirZ takes
                // the moment unit.
                string name = sf.Dir == LoadDir.DirX ? "Rx " : sf.Dir == LoadDir.DirY ? "Ry " : "Mz ";
                string unit = sf.Dir == LoadDir.DirZ ? Units.MomentUnit.ShortName(TheModel.InputUnits) : TheModel.InputUnits.ForceUnit.ShortName;
                // Node coordinates go through the Displacements drawer, so the labels follow its
                // current zoom and pan.
                Point p = TheModel._DisplacementsPBDrawer.WorldToCanvas(sf.Node.X, sf.Node.Y);
                // The value is negated: a support force of 12.5 is shown as -12.500 with its unit.
                DisplacementsPB.Children.Add(new TextHost(name + (-sf.Value).ToString("F3") + "(" + unit + ")", ModelDrawer.Colors.LabelsPen, new Point(p.X + 5, p.Y + 45 + 15 * k)));
            }
        }

        // Every edit that can change the results ends here: the results of the former model go,
        // the edited model becomes an undo step, and the tab is drawn again.
        private void ModelEdited(string edit)
        {
            // what the edit took out of the model goes out of the editor too
            SelectedNodes.RemoveAll(nd => !TheModel.Struct.Nodes.Contains(nd));
            SelectedMembers.RemoveAll(mb => !TheModel.Struct.Members.Contains(mb));
            // A null FirstNode is never in the list and is set to null again, so no separate null
            // check is needed.
            if (!TheModel.Struct.Nodes.Contains(FirstNode)) FirstNode = null;
            if (!TheModel.Struct.Members.Contains(FirstMember)) FirstMember = null;
            // Results are cleared before the snapshot, so the undo step stores the model without
            // the former results.
            ClearResults();
            PushUndoStep(edit);
            Redraw();
        }

        /// <summary>
        /// The whole model graph goes into an in-memory stream as one Operation of kind Undefined;
        /// BinaryFormatter throws if any object reached from the model is not serializable.
        /// </summary>
        private void PushUndoStep(string edit)
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, TheModel);
            Undo.Push(new UndoStep(edit, new List<Operation>() { new Operation(OperationKind.Undefined, stream) }));
        }

        private void UndoMI_Click(object sender, RoutedEventArgs e)
        {
            // The old reference lets ModelRestored tell whether Undo replaced the model, and
            // supplies the drawers and current items to carry over.
            Model old = TheModel;
            Undo.Undo(ref TheModel);
            ModelRestored(old);
        }

        private void RedoMI_Click(object sender, RoutedEventArgs e)
        {
            Model old = TheModel;
            Undo.Redo(ref TheModel);
            ModelRestored(old);
        }

        // A restored model has no drawers, current load case or result target: they are not serialised.
        private void ModelRestored(Model old)
        {
            // Same object means nothing was undone or redone, so nothing is rewired or redrawn.
            if (TheModel == old)
                return;
            TheModel._StructurePBDrawer = old._StructurePBDrawer;
            TheModel._LoadsPBDrawer = old._LoadsPBDrawer;
            TheModel._DisplacementsPBDrawer = old._DisplacementsPBDrawer;
            TheModel._AxialForcesPBDrawer = old._AxialForcesPBDrawer;
            TheModel._ShearForcesPBDrawer = old._ShearForcesPBDrawer;
            TheModel._MomentsPBDrawer = old._MomentsPBDrawer;
            // The current items are carried over by position. Example: if the second load case was
            // current, the restored model's second becomes current; if the index is out of range
            // or was -1, the first is used, or null when there are none.
            int i = old.LoadCases.IndexOf(old.CurLoadCase);
            TheModel.CurLoadCase = i >= 0 && i < TheModel.LoadCases.Count ? TheModel.LoadCases[i] : TheModel.LoadCases.FirstOrDefault();
            i = old.ResultTargets.IndexOf(old.CurResultTarget);
            TheModel.CurResultTarget = i >= 0 && i < TheModel.ResultTargets.Count ? TheModel.ResultTargets[i] : TheModel.ResultTargets.FirstOrDefault();
            TheModel.Struct.ResetLimits();
            RefreshSelectors();
            ResetEditor();
            // the drawing scales follow the restored model's units
            ModelDrawer.TransformScales(old.InputUnits, TheModel.InputUnits);
            // A different length unit changes the numbers of all coordinates, so the view is
            // fitted again; otherwise the present view is kept and only redrawn. Units are
            // compared by short name.
            if (old.InputUnits.LengthUnit.ShortName != TheModel.InputUnits.LengthUnit.ShortName)
                FitView();
            else
                Redraw();
        }

        private void ClearResults()
        {
            foreach (LoadCase lc in TheModel.LoadCases)
                lc.ClearResults();
            foreach (Combination cmb in TheModel.Combinations)
                cmb.ClearResults();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FitView();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsLoaded)
            {
                // The layout is brought up to date first, so the canvases already have their new
                // size when the view is fitted.
                UpdateLayout();
                FitView();
            }
        }

        private void ViewsTC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles up from combo boxes inside the tabs, so only the tab
            // control's own changes refit. Fitting is queued at Loaded priority so the newly shown
            // canvas is laid out first.
            if (e.Source == ViewsTC && IsLoaded)
                Dispatcher.BeginInvoke(new Action(FitView), DispatcherPriority.Loaded);
        }

        private void NewMI_Click(object sender, RoutedEventArgs e)
        {
            NewModel();
        }

        private void OpenMI_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Linia2D models (*.xml)|*.xml|All files (*.*)|*.*";
            // ShowDialog returns a nullable bool, so a cancel and a null result both end here.
            if (dlg.ShowDialog(this) != true)
                return;
            try
            {
                XElement XMLModel = XElement.Load(dlg.FileName);
                // FileName is set only once the model has been built, so a failed read keeps the
                // former name.
                TheModel = new Model(XMLModel, StructurePB, LoadsPB, DisplacementsPB, AxialForcesPB, ShearForcesPB, MomentsPB);
                FileName = dlg.FileName;
            }
            catch (Exception ex)
            {
                // the half-read model set the statics: the model shown stays the current one
                Model.CurModel = TheModel;
                Structure.CurStructure = TheModel.Struct;
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Reached only on success, since the catch returns.
            ModelLoaded();
        }

        private void SaveMI_Click(object sender, RoutedEventArgs e)
        {
            if (FileName == null)
                SaveAsMI_Click(sender, e);
            else
                SaveModel();
        }

        /// <summary>
        /// Returns false after reporting the error, so SaveAsMI_Click can restore the former file
        /// name.
        /// </summary>
        private bool SaveModel()
        {
            try
            {
                TheModel.GetAsXML().Save(FileName);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Save", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private void SaveAsMI_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Linia2D models (*.xml)|*.xml";
            dlg.DefaultExt = ".xml";
            if (dlg.ShowDialog(this) != true)
                return;
            // Kept so that a failed save leaves Save pointing at the file the model was last tied
            // to.
            string formerFileName = FileName;
            FileName = dlg.FileName;
            if (!SaveModel())
            {
                FileName = formerFileName;
                return;
            }
            // The title changes only after a successful save.
            Title = "Linia2D - " + Path.GetFileName(FileName);
        }

        private void ExitMI_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void PrintMI_Click(object sender, RoutedEventArgs e)
        {
            Canvas aCanvas = CurCanvas;
            try
            {
                // the canvas drawn through a brush, so that its place in the window does not shift the bitmap
                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                    dc.DrawRectangle(new VisualBrush(aCanvas), null, new Rect(0, 0, aCanvas.ActualWidth, aCanvas.ActualHeight));
                // At 96 dpi one bitmap pixel matches one device-independent unit; the canvas size
                // is truncated to whole pixels.
                RenderTargetBitmap bmp = new RenderTargetBitmap((int)aCanvas.ActualWidth, (int)aCanvas.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                bmp.Render(dv);
                // Printing happens only when the preview is accepted, using the printer and ticket
                // chosen in the preview and printing its PrinterViewPort rather than the bitmap
                // itself.
                ViewPrintWindow vpw = new ViewPrintWindow(bmp);
                vpw.Owner = this;
                if (vpw.ShowDialog() != true)
                    return;
                PrintDialog pd = new PrintDialog();
                pd.PrintQueue = vpw.CurrentPrinter;
                pd.PrintTicket = vpw.CurrentPrinter.UserPrintTicket;
                pd.PrintVisual(vpw.PrinterViewPort, Title);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Print", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // The Units menu lists the units of Units' dictionaries; choosing one converts the model.
        private void FillUnitsMenu()
        {
            // The array index becomes each kind item's Tag (0 length, 1 force, 2 temperature, 3
            // angle), and UnitMI_Click relies on these numbers to know which unit to replace.
            var kinds = new[] {
                Tuple.Create("_Length", Units.LengthUnits), Tuple.Create("_Force", Units.ForceUnits),
                Tuple.Create("_Temperature", Units.TempUnits), Tuple.Create("_Angle", Units.AngleUnits) };
            for (int k = 0; k < kinds.Length; k++)
            {
                MenuItem kindMI = new MenuItem() { Header = kinds[k].Item1, Tag = k };
                foreach (BasicUnit unit in kinds[k].Item2.Values)
                {
                    MenuItem unitMI = new MenuItem() { Header = unit.LongName + " (" + unit.ShortName + ")", Tag = unit };
                    unitMI.Click += UnitMI_Click;
                    kindMI.Items.Add(unitMI);
                }
                UnitsMI.Items.Add(kindMI);
            }
        }

        private void UnitsMI_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            ModelUnitsC cur = TheModel.InputUnits;
            foreach (MenuItem kindMI in UnitsMI.Items)
                foreach (MenuItem unitMI in kindMI.Items)
                {
                    BasicUnit unit = (BasicUnit)unitMI.Tag;
                    // A unit is checked when its short name matches any of the model's four
                    // current units, not only the one of its own kind.
                    unitMI.IsChecked = new[] { cur.LengthUnit, cur.ForceUnit, cur.TempUnit, cur.AngleUnit }.Any(u => u.ShortName == unit.ShortName);
                }
        }

        private void UnitMI_Click(object sender, RoutedEventArgs e)
        {
            BasicUnit unit = (BasicUnit)((MenuItem)sender).Tag;
            ModelUnitsC cur = TheModel.InputUnits;
            // Example: a force unit's parent has Tag 1, so the new units keep the current length,
            // temperature, angle and time units and take the chosen force unit.
            int kind = (int)((MenuItem)((MenuItem)sender).Parent).Tag;
            TheModel.ConvertTo(new ModelUnitsC(kind == 0 ? unit : cur.LengthUnit, kind == 1 ? unit : cur.ForceUnit,
                kind == 2 ? unit : cur.TempUnit, kind == 3 ? unit : cur.AngleUnit, cur.TimeUnit));
            // The undo step is pushed directly rather than through ModelEdited, so results and the
            // selection are kept.
            PushUndoStep("Units");
            Redraw();
        }

        private void ViewOptionMI_Click(object sender, RoutedEventArgs e)
        {
            // Every option is read back from its menu item, so one handler can serve all six
            // items.
            ModelDrawer.ShowOriginAxes = ShowOriginAxesMI.IsChecked;
            ModelDrawer.ShowNodesLabels = ShowNodesLabelsMI.IsChecked;
            ModelDrawer.ShowMembersLabels = ShowMembersLabelsMI.IsChecked;
            ModelDrawer.ShowSecLabels = ShowSecLabelsMI.IsChecked;
            ModelDrawer.ShowMatLabels = ShowMatLabelsMI.IsChecked;
            ModelDrawer.ShowGraphicsValuesLabels = ShowGraphicsValuesLabelsMI.IsChecked;
            Redraw();
        }

        private void NodesMI_Click(object sender, RoutedEventArgs e)
        {
            NodeSelectInGridWindow nsw = new NodeSelectInGridWindow(null, true);
            nsw.Owner = this;
            nsw.ShowDialog();
            // An undo step is added only when the window reports a change.
            if (nsw.NodesChanged)
                ModelEdited("Nodes");
        }

        private void SectionsMI_Click(object sender, RoutedEventArgs e)
        {
            SectionSelectInGridWindow ssw = new SectionSelectInGridWindow(false);
            ssw.Owner = this;
            ssw.ShowDialog();
            // Sections are refreshed whether or not the window reports a change.
            RefreshSections();
            if (ssw.SectionsChanged)
                ModelEdited("Sections");
        }

        private void MaterialsMI_Click(object sender, RoutedEventArgs e)
        {
            MaterialSelectInGridWindow msw = new MaterialSelectInGridWindow(false);
            msw.Owner = this;
            msw.ShowDialog();
            if (msw.MaterialsChanged)
                ModelEdited("Materials");
        }

        private void SectionsLibraryMI_Click(object sender, RoutedEventArgs e)
        {
            SectionsLibraryWindow slw = new SectionsLibraryWindow(false);
            slw.Owner = this;
            slw.ShowDialog();
        }

        private void LoadCasesCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem becomes null while the item lists are reset, and that is not a choice.
            if (Refreshing || LoadCasesCB.SelectedItem == null)
                return;
            TheModel.CurLoadCase = (LoadCase)LoadCasesCB.SelectedItem;
            // Refreshed so the type and self weight boxes show the newly chosen case; choosing a
            // case is not an edit, so it adds no undo step.
            RefreshSelectors();
            Redraw();
        }

        private void LoadCaseTypeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Refreshing || TheModel.CurLoadCase == null || LoadCaseTypeCB.SelectedItem == null)
                return;
            // Changing the type or self weight is an edit: results are cleared and an undo step is
            // pushed.
            TheModel.CurLoadCase.Type = (LoadCaseType)LoadCaseTypeCB.SelectedItem;
            ModelEdited("Load case type");
        }

        private void SelfWeightCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Refreshing || TheModel.CurLoadCase == null || SelfWeightCB.SelectedItem == null)
                return;
            TheModel.CurLoadCase.SelfWeight = (SlfWDir)SelfWeightCB.SelectedItem;
            ModelEdited("Self weight");
        }

        private void ResultTargetsCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Refreshing || ResultTargetsCB.SelectedItem == null)
                return;
            TheModel.CurResultTarget = (ResultTarget)ResultTargetsCB.SelectedItem;
            Redraw();
        }

        private void NewLoadCaseMI_Click(object sender, RoutedEventArgs e)
        {
            // The case goes into both lists so that its results can be chosen for display as well
            // as its loads edited.
            LoadCase lc = new LoadCase();
            TheModel.LoadCases.Add(lc);
            TheModel.ResultTargets.Add(lc);
            TheModel.CurLoadCase = lc;
            // Selectors are refreshed here because ModelEdited does not refresh them.
            RefreshSelectors();
            ModelEdited("New load case");
        }

        private void NewCombinationMI_Click(object sender, RoutedEventArgs e)
        {
            SelectReadymadeCombinationWindow srcw = new SelectReadymadeCombinationWindow(ReadymadeCombinations);
            srcw.Owner = this;
            if (srcw.ShowDialog() != true || srcw.SelectedReadymadeCombination == null)
                return;
            ReadymadeCombination rc = srcw.SelectedReadymadeCombination;
            Combination cmb = new Combination();
            cmb.Name = rc.Name;
            cmb.IsCategorized = true;
            cmb.GenericFactor = rc.GenericFactor;
            cmb.DeadFactor = rc.DeadFactor;
            cmb.LiveFactor = rc.LiveFactor;
            cmb.WindFactor = rc.WindFactor;
            cmb.SeismFactor = rc.SeismFactor;
            cmb.EarthPressureFactor = rc.EarthPressureFactor;
            cmb.LiquidPressureFactor = rc.LiquidPressureFactor;
            cmb.SettlementFactor = rc.SettlementFactor;
            cmb.TemperatureFactor = rc.TemperatureFactor;
            cmb.ResetWeightedLoadCases();
            TheModel.Combinations.Add(cmb);
            // The combination is inserted before the first load case, so combinations stay ahead
            // of load cases. Example: [C1, LC1, LC2] becomes [C1, C2, LC1, LC2]; with no load case
            // it is appended.
            int i = TheModel.ResultTargets.FindIndex(rt => rt.IsALoadCase);
            TheModel.ResultTargets.Insert(i < 0 ? TheModel.ResultTargets.Count : i, cmb);
            RefreshSelectors();
            ModelEdited("New combination");
        }

        private void AnalyseMI_Click(object sender, RoutedEventArgs e)
        {
            // Any validation error stops the analysis before the existing results are touched.
            List<Tuple<string, string>> errors = TheModel.Struct.Validate();
            if (errors.Count > 0)
            {
                ValidationErrorsWindow vew = new ValidationErrorsWindow(errors);
                vew.Owner = this;
                vew.ShowDialog();
                return;
            }
            // A false result from ReduceBandWidth also stops the analysis with the results
            // untouched.
            if (!TheModel.Struct.ReduceBandWidth())
                return;
            ClearResults();

            AnalysisProgressWindow apw = new AnalysisProgressWindow();
            apw.Owner = this;
            // Set by the Cancel button or by closing the progress window, and checked before each
            // step, so a step already running is not stopped.
            bool cancelled = false;
            apw.CancelBtn.Click += (s, a) => cancelled = true;
            apw.Closing += (s, a) => cancelled = true;
            apw.Show();
            // The main window is disabled because the Dispatcher.Invoke in the loop processes
            // pending input while the steps run.
            IsEnabled = false;
            try
            {
                Solver solver = new Solver(TheModel);
                // The steps run in list order and the first that returns false ends the analysis;
                // the progress bar counts one unit per step.
                List<Func<bool>> steps = new List<Func<bool>> {
                    solver.ComputeLoadVectors, solver.ComputeSStiffnessMatrix, solver.Triangulate, solver.SetForcedNodalDisplacements,
                    solver.ComputeNodesDisplacements, solver.ComputeSupportForces, solver.ComputeEndsForces, solver.ComputeInternalForcesData };
                apw.AnalysisProgressBar.Maximum = steps.Count;
                foreach (Func<bool> step in steps)
                {
                    // lets the window draw its progress and take a click on Cancel
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                    // A cancelled or failed step clears all results, so no partial results are
                    // shown; a step returning false brings no message.
                    if (cancelled || !step())
                    {
                        ClearResults();
                        break;
                    }
                    apw.AnalysisProgressBar.Value++;
                }
            }
            catch (Exception ex)
            {
                ClearResults();
                MessageBox.Show(ex.Message, "Analysis error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on success, failure and exception alike, so the window is always enabled
                // again and the progress window closed.
                IsEnabled = true;
                apw.Close();
            }
            // A result target is picked if none was current, so new results can be shown at once.
            if (TheModel.CurResultTarget == null && TheModel.ResultTargets.Count > 0)
                TheModel.CurResultTarget = TheModel.ResultTargets[0];
            RefreshSelectors();
            Redraw();
        }
    }
}
