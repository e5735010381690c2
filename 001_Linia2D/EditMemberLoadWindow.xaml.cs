/*
 * A WPF dialog that edits an existing member load or builds a new one, as either a concentrated
 * load or a distributed load along a member. The constructor keeps the passed load and its
 * member's length, and Window_Loaded fills the radio buttons and text boxes from it, or fills
 * defaults when there is no load. While editing, the values live in private float fields that
 * mirror the text boxes: the LostFocus handlers parse, clamp and reformat them, and the relative
 * check box converts distances between percent and length units. OkBtn_Click runs those handlers
 * again, creates the load if needed, writes back only the values that differ, and records in
 * LoadChanged whether anything was written.
 */
using System.Windows;
using LiniaModel;
using static LiniaModel.Units;

namespace Linia2D
{
    /// <summary>
    /// Interaction logic for EditMemberLoadWindow.xaml
    /// </summary>
    public partial class EditMemberLoadWindow : Window
    {
        /// <summary>
        /// Start value of a distributed load, or the single value of a concentrated load.
        /// </summary>
        private float _SValue;
        private float _EValue;
        /// <summary>
        /// Start distance, in percent of the member when RelCB is checked and in input length units
        /// otherwise.
        /// </summary>
        private float _SDist;
        /// <summary>
        /// Loaded length of a distributed load, in the same units as _SDist.
        /// </summary>
        private float _Length;
        /// <summary>
        /// Stays -1 when the dialog is opened with no load, because there is then no member to
        /// measure. The absolute-distance clamps in the LostFocus handlers test for a value above
        /// zero and are skipped in that case.
        /// </summary>
        private float _MemberLength = -1;
        private string LUnitStr;

        /// <summary>
        /// Exactly one of these two is set for an existing load. OkBtn_Click tests
        /// TheMemberConcLoad against null to choose which kind of load to write.
        /// </summary>
        public MemberConcLoad TheMemberConcLoad;
        public MemberDistrLoad TheMemberDistrLoad;
        public MemberLoad TheLoad;
        /// <summary>
        /// Set to true only in OkBtn_Click, when a new load is created or a value on the load
        /// actually differs from the dialog.
        /// </summary>
        public bool LoadChanged = false;

        public EditMemberLoadWindow(MemberLoad memberLoad)
        {
            InitializeComponent();

            if (memberLoad != null)
            {
                TheLoad = memberLoad;

                // Any load that is not a MemberConcLoad goes to the distributed branch.
                if (memberLoad as MemberConcLoad != null)
                {
                    TheMemberConcLoad = memberLoad as MemberConcLoad;
                    _MemberLength = TheMemberConcLoad.Member.Length;
                }
                else
                {
                    TheMemberDistrLoad = memberLoad as MemberDistrLoad;
                    _MemberLength = TheMemberDistrLoad.Member.Length;
                }
            }

            // Read once here from the current model's input units. It is used as the distance and
            // length label whenever distances are absolute.
            LUnitStr = Model.CurModel.InputUnits.LengthUnit.ShortName;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (TheLoad != null)
            {
                if (TheLoad.IsAForce)
                {
                    ForceRB.IsChecked = true;

                    // Force loads are shown as either X or Y; any other direction falls to the Y
                    // button.
                    if (TheLoad.Dir == LoadDir.DirX)
                    {
                        DirXRB.IsChecked = true;
                    }
                    else
                    {
                        DirYRB.IsChecked = true;
                    }
                }
                else
                {
                    MomentRB.IsChecked = true;
                }

                if (TheLoad.IsGlobal)
                {
                    GlobalRB.IsChecked = true;
                }
                else
                {
                    LocalRB.IsChecked = true;
                }

                RelCB.IsChecked = TheLoad.AreDistancesRelative;

                if (TheMemberConcLoad != null)
                {
                    // The other load kind is hidden, so an existing load cannot be switched
                    // between concentrated and distributed.
                    ConcRB.IsChecked = true;
                    DistrRB.Visibility = Visibility.Hidden;

                    _SValue = TheMemberConcLoad.Value;
                    // A zero value is shown as an empty box rather than 0.000, and
                    // SValueTB_LostFocus keeps an empty box empty while the value stays zero.
                    SValueTB.Text = _SValue == 0 ? "" : _SValue.ToString("F3");

                    if (TheLoad.AreDistancesRelative)
                    {
                        // Relative distances are stored on the load as a fraction of the member
                        // and shown as a percent, so 0.25 becomes 25.000.
                        _SDist = TheMemberConcLoad.RelDist * 100;
                        labelSDistUnit.Content = "%";
                    }
                    else
                    {
                        _SDist = TheMemberConcLoad.Dist;
                        labelSDistUnit.Content = LUnitStr;
                    }	
                    SDistTB.Text = _SDist.ToString("F3");
                }
                else
                {
                    // The radio button is checked before the values are read, so the loaded values
                    // replace any reset that DistrRB_Checked makes to _EValue or _Length.
                    DistrRB.IsChecked = true;
                    ConcRB.Visibility = Visibility.Hidden;

                    _SValue = TheMemberDistrLoad.SValue;
                    _EValue = TheMemberDistrLoad.EValue;
                    // Both boxes are left empty only when both values are zero. One nonzero end
                    // shows both numbers.
                    if (_SValue == 0 && _EValue == 0)
                    {
                        SValueTB.Text = "";
                        EValueTB.Text = "";
                    }
                    else
                    {
                        SValueTB.Text = _SValue.ToString("F3");
                        EValueTB.Text = _EValue.ToString("F3");
                    }

                    if (TheLoad.AreDistancesRelative)
                    {
                        _SDist = TheMemberDistrLoad.RelSDist * 100;
                        labelSDistUnit.Content = "%";
                        _Length = TheMemberDistrLoad.RelLength * 100;
                        labelLengthUnit.Content = "%";
                    }
                    else
                    {
                        _SDist = TheMemberDistrLoad.SDist;
                        labelSDistUnit.Content = LUnitStr;
                        _Length = TheMemberDistrLoad.Length;
                        labelLengthUnit.Content = LUnitStr;
                    }
                    SDistTB.Text = _SDist.ToString("F3");
                    LengthTB.Text = _Length.ToString("F3");
                }
            }
            else
            {
                // Defaults for a new load: a distributed force in Y over the whole member, from 0
                // percent for a length of 100 percent.
                DistrRB.IsChecked = true;
                ForceRB.IsChecked = true;
                // Checked after ForceRB, so Y ends up selected even if ForceRB_Checked selects X.
                DirYRB.IsChecked = true;

                _SValue = 0;
                SValueTB.Text = "";

                _EValue = 0;
                EValueTB.Text = "";

                _SDist = 0;
                SDistTB.Text = _SDist.ToString("F3");

                _Length = 100;
                LengthTB.Text = _Length.ToString("F3");

                RelCB.IsChecked = true;
            }
        }

        private void DistrRB_Checked(object sender, RoutedEventArgs e)
        {
            // The IsLoaded test keeps this handler from resetting labels and fields while the
            // window is still being built.
            if (this.IsLoaded)
            {
                if (ForceRB.IsChecked == true)
                {
                    // A distributed force uses the distributed force unit. A distributed moment is
                    // moment per length, which is why the force unit is used in the other branch.
                    labelSValueUnit.Content = DistributedForceUnit.ShortName(Model.CurModel.InputUnits);
                    labelEValueUnit.Content = DistributedForceUnit.ShortName(Model.CurModel.InputUnits);
                }
                else
                {
                    labelSValueUnit.Content = Model.CurModel.InputUnits.ForceUnit.ShortName;
                    labelEValueUnit.Content = Model.CurModel.InputUnits.ForceUnit.ShortName;
                }

                labelEValue.Visibility = Visibility.Visible;
                // Copying the start value gives a uniform load by default, for example a start of
                // 2.000 also gives an end of 2.000.
                _EValue = _SValue;
                EValueTB.Text = _EValue == 0 ? "" : _EValue.ToString("F3");
                EValueTB.Visibility = Visibility.Visible;
                labelEValueUnit.Visibility = Visibility.Visible;

                labelLength.Visibility = Visibility.Visible;
                // The length is reset to zero, so the user must enter a length when switching to a
                // distributed load.
                _Length = 0;
                LengthTB.Text = _Length.ToString("F3");
                LengthTB.Visibility = Visibility.Visible;
                if (RelCB.IsChecked == true)
                {
                    labelLengthUnit.Content = "%";
                }
                else
                {
                    labelLengthUnit.Content = LUnitStr;
                }
                labelLengthUnit.Visibility = Visibility.Visible;

                labelSValue.Content = "Start Value";
                labelSDist.Content = "Start Distance";
            }
        }

        /// <summary>
        /// Unlike DistrRB_Checked, this handler has no IsLoaded test, so it also runs while the
        /// window is being set up.
        /// </summary>
        private void ConcRB_Checked(object sender, RoutedEventArgs e)
        {
            if (ForceRB.IsChecked == true)
            {
                labelSValueUnit.Content = Model.CurModel.InputUnits.ForceUnit.ShortName;
            }
            else
            {
                labelSValueUnit.Content = MomentUnit.ShortName(Model.CurModel.InputUnits);
            }

            labelEValue.Visibility = Visibility.Hidden;
            EValueTB.Visibility = Visibility.Hidden;
            labelEValueUnit.Visibility = Visibility.Hidden;

            labelLength.Visibility = Visibility.Hidden;
            LengthTB.Visibility = Visibility.Hidden;
            labelLengthUnit.Visibility = Visibility.Hidden;

            // Leading spaces in the label text are part of the shown text.
            labelSValue.Content = "      Value";
            labelSDist.Content = "      Distance";
        }

        private void MomentRB_Checked(object sender, RoutedEventArgs e)
        {
            // A moment has no X or Y choice. Both buttons are cleared, and OkBtn_Click stores the
            // direction as DirZ.
            DirXRB.IsEnabled = false;
            DirXRB.IsChecked = false;
            DirYRB.IsEnabled = false;
            DirYRB.IsChecked = false;

            if (ConcRB.IsChecked == true)
            {
                labelSValueUnit.Content = MomentUnit.ShortName(Model.CurModel.InputUnits);
            }
            else
            {
                labelSValueUnit.Content = Model.CurModel.InputUnits.ForceUnit.ShortName;
                labelEValueUnit.Content = Model.CurModel.InputUnits.ForceUnit.ShortName;
            }
        }

        private void ForceRB_Checked(object sender, RoutedEventArgs e)
        {
            // When a force is selected again, the direction buttons are re-enabled and X is
            // selected.
            if (this.IsLoaded)
            {
                DirXRB.IsEnabled = true;
                DirXRB.IsChecked = true;
                DirYRB.IsEnabled = true;

                if (ConcRB.IsChecked == true)
                {
                    labelSValueUnit.Content = Model.CurModel.InputUnits.ForceUnit.ShortName;
                }
                else
                {
                    labelSValueUnit.Content = DistributedForceUnit.ShortName(Model.CurModel.InputUnits);
                    labelEValueUnit.Content = DistributedForceUnit.ShortName(Model.CurModel.InputUnits);
                }
            }
        }

        private void RelCB_Checked(object sender, RoutedEventArgs e)
        {
            if (this.IsLoaded)
            {
                // For an existing load, the distances are converted from length units to percent
                // of the member. For example, a start of 1.000 on a member of length 4 becomes
                // 25.000.
                if (TheLoad != null)
                {
                    _SDist = (_SDist * 100) / _MemberLength;
                    SDistTB.Text = _SDist.ToString("F3");
                    if (DistrRB.IsChecked == true)
                    {
                        _Length = (_Length * 100) / _MemberLength;
                        LengthTB.Text = _Length.ToString("F3");
                    }
                }
                else
                {
                    // A new load has no member length to convert with, so the numbers are kept and
                    // only clamped into 0 to 100. A start above 100 becomes 0.
                    if (_SDist > 100 && RelCB.IsChecked == true)
                    {
                        _SDist = 0;
                        SDistTB.Text = _SDist.ToString("F3");
                    }

                    // If the load would run past the member end, its length is trimmed. For
                    // example, a start of 30 and a length of 90 give a length of 70.
                    if (DistrRB.IsChecked == true && (_SDist+_Length) > 100)
                    {
                        if (RelCB.IsChecked == true)
                        {
                            _Length = 100 - _SDist;
                            LengthTB.Text = _Length.ToString("F3");
                        }
                    }
                }

                labelLengthUnit.Content = "%";
                labelSDistUnit.Content = "%";
            }
        }

        /// <summary>
        /// This is the inverse of RelCB_Checked: 25 percent of a member of length 4 becomes 1.000.
        /// For a new load, only the unit labels change.
        /// </summary>
        private void RelCB_Unchecked(object sender, RoutedEventArgs e)
        {
            if (TheLoad != null)
            {
                _SDist = (_SDist * _MemberLength) / 100;
                SDistTB.Text = _SDist.ToString("F3");
                if (DistrRB.IsChecked == true)
                {
                    _Length = (_Length * _MemberLength) / 100;
                    LengthTB.Text = _Length.ToString("F3");
                }
            }
            labelLengthUnit.Content = LUnitStr;
            labelSDistUnit.Content = LUnitStr;
        }

        private void SValueTB_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box means zero. It is reformatted to 0.000 only when the stored value was
            // not already zero, so an untouched empty box stays empty.
            if (SValueTB.Text == "")
            {
                if (_SValue != 0)
                {
                   _SValue = 0;
                    SValueTB.Text = _SValue.ToString("F3");
                }
            }
            else
            {
                float NewVal;
                // Text that does not parse leaves the previous value, and the box is rewritten
                // with it.
                if (float.TryParse(SValueTB.Text, out NewVal))
                    _SValue = NewVal;

                SValueTB.Text = _SValue.ToString("F3");
                // Only the text of the end box is copied here. _EValue picks it up when
                // EValueTB_LostFocus parses that box, which OkBtn_Click does right after this
                // handler.
                if (DistrRB.IsChecked == true && EValueTB.Text == "")
                    EValueTB.Text = SValueTB.Text;
            }
        }

        private void EValueTB_LostFocus(object sender, RoutedEventArgs e)
        {
            // This mirrors SValueTB_LostFocus, with the start and end boxes swapped.
            if (EValueTB.Text == "")
            {
                if (_EValue != 0)
                {
                    _EValue = 0;
                    EValueTB.Text = _EValue.ToString("F3");
                }
            }
            else
            {
                float NewVal;
                if (float.TryParse(EValueTB.Text, out NewVal))
                    _EValue = NewVal;

                EValueTB.Text = _EValue.ToString("F3");
                if (DistrRB.IsChecked == true && SValueTB.Text == "")
                    SValueTB.Text = EValueTB.Text;
            }
        }

        private void SDistTB_LostFocus(object sender, RoutedEventArgs e)
        {
            float NewVal;
            if (float.TryParse(SDistTB.Text, out NewVal))
            {
                // In percent mode, a start above 100 is reset to 0. The length is then trimmed so
                // the load ends by 100 percent. For example, a start of 60 with a length of 50
                // gives a length of 40.
                if (RelCB.IsChecked == true)
                {
                    if (NewVal > 100)
                    {
                        NewVal = 0;
                    }
                    if ((NewVal + _Length) > 100)
                    {
                        _Length = 100 - NewVal;
                        LengthTB.Text = _Length.ToString("F3");
                    }
                }
                else if (_MemberLength > 0 && TheLoad != null)
                {
                    if (NewVal > _MemberLength)
                    {
                        NewVal = 0;
                    }
                    if ((NewVal + _Length) > _MemberLength)
                    {
                        _Length = _MemberLength - NewVal;
                        LengthTB.Text = _Length.ToString("F3");
                    }
                }
                // The field changes only when the text parses. Otherwise the next line puts the
                // previous value back into the box.
                _SDist = NewVal;
            }

            SDistTB.Text = _SDist.ToString("F3");
        }

        private void LengthTB_LostFocus(object sender, RoutedEventArgs e)
        {
            float NewVal;
            if (float.TryParse(LengthTB.Text, out NewVal))
            {
                if (RelCB.IsChecked == true)
                {
                    // Only the far end is limited, and it is trimmed to fit. For example, a start
                    // of 2 on a member of length 5 with an entered length of 4 gives 3.
                    if ((NewVal + _SDist) > 100)
                    {
                        NewVal = 100 - _SDist;
                    }
                }
                else if (_MemberLength > 0 && TheLoad != null)
                {
                    if ((NewVal + _SDist) > _MemberLength)
                    {
                        NewVal = _MemberLength - _SDist;
                    }
                }
                _Length = NewVal;
            }

            LengthTB.Text = _Length.ToString("F3");
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // The kind of load created follows the checked radio button. A new load always counts
            // as changed.
            if (TheLoad == null)
            {
                if (ConcRB.IsChecked == true)
                {
                    TheMemberConcLoad = new MemberConcLoad();
                    TheLoad = TheMemberConcLoad;
                }
                else
                {
                    TheMemberDistrLoad = new MemberDistrLoad();
                    TheLoad = TheMemberDistrLoad;
                }
                LoadChanged = true;
            }


            if (LoadChanged == false)
            {
                // This is compared before IsAForce is overwritten below, so a switch between force
                // and moment is still noticed.
                if (TheLoad.IsAForce != (ForceRB.IsChecked == true)) LoadChanged = true;
            }

            if (ForceRB.IsChecked == true)
            {
                TheLoad.IsAForce = true;

                if (DirXRB.IsChecked == true)
                {
                    if (TheLoad.Dir != LoadDir.DirX)
                    {
                        TheLoad.Dir = LoadDir.DirX;
                        LoadChanged = true;
                    }
                }
                else
                {
                    if (TheLoad.Dir != LoadDir.DirY)
                    {
                        TheLoad.Dir = LoadDir.DirY;
                        LoadChanged = true;
                    }
                }
            }
            else
            {
                TheLoad.IsAForce = false;

                // Moments are always given direction DirZ.
                if (TheLoad.Dir != LoadDir.DirZ)
                {
                    TheLoad.Dir = LoadDir.DirZ;
                    LoadChanged = true;
                }
            }

            if (TheLoad.IsGlobal != (GlobalRB.IsChecked == true))
            {
                LoadChanged = true;
                TheLoad.IsGlobal = (GlobalRB.IsChecked == true);
            }

            if (TheLoad.AreDistancesRelative != (RelCB.IsChecked == true))
            {
                LoadChanged = true;
                TheLoad.AreDistancesRelative = (RelCB.IsChecked == true);
            }

            if (TheMemberConcLoad != null)
            {
                // The LostFocus handlers are run again so that text still being typed, with focus
                // in a box, is parsed and clamped before it is compared. The start distance is
                // handled after the values so its clamps use the settled fields.
                SValueTB_LostFocus(sender, e);
                SDistTB_LostFocus(sender, e);

                if (RelCB.IsChecked == true)
                {
                    // The percent in the dialog is stored back as a fraction, so 25.000 is written
                    // as 0.25.
                    if (TheMemberConcLoad.RelDist != _SDist / 100.0f)
                    {
                        LoadChanged = true;
                        TheMemberConcLoad.RelDist = _SDist / 100.0f;
                    }
                }
                else
                {
                    if (TheMemberConcLoad.Dist != _SDist)
                    {
                        LoadChanged = true;
                        TheMemberConcLoad.Dist = _SDist;
                    }
                }

                if (TheMemberConcLoad.Value != _SValue)
                {
                    LoadChanged = true;
                    TheMemberConcLoad.Value = _SValue;
                }
            }
            else
            {
                // The order matters here. The start value runs before the end value so a copied
                // start text is parsed into _EValue, and the start distance runs before the length
                // so LengthTB_LostFocus clamps against the final _SDist.
                SValueTB_LostFocus(sender, e);
                EValueTB_LostFocus(sender, e);
                SDistTB_LostFocus(sender, e);
                LengthTB_LostFocus(sender, e);

                if (RelCB.IsChecked == true)
                {
                    if (TheMemberDistrLoad.RelSDist != _SDist / 100.0f)
                    {
                        LoadChanged = true;
                        TheMemberDistrLoad.RelSDist = _SDist / 100.0f;
                    }
                    if (TheMemberDistrLoad.RelLength != _Length / 100.0f)
                    {
                        LoadChanged = true;
                        TheMemberDistrLoad.RelLength = _Length / 100.0f;
                    }
                }
                else
                {
                    if (TheMemberDistrLoad.SDist != _SDist)
                    {
                        LoadChanged = true;
                        TheMemberDistrLoad.SDist = _SDist;
                    }
                    if (TheMemberDistrLoad.Length != _Length)
                    {
                        LoadChanged = true;
                        TheMemberDistrLoad.Length = _Length;
                    }
                }

                if (TheMemberDistrLoad.SValue != _SValue)
                {
                    LoadChanged = true;
                    TheMemberDistrLoad.SValue = _SValue;
                }
                if (TheMemberDistrLoad.EValue != _EValue)
                {
                    LoadChanged = true;
                    TheMemberDistrLoad.EValue = _EValue;
                }
            }

            // Setting DialogResult closes a window shown with ShowDialog and returns true.
            DialogResult = true;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // The load is written only in OkBtn_Click, so cancelling leaves its properties as they
            // were.
            DialogResult = false;
        }
    }
}
