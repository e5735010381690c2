/*
 * A WPF dialog that edits one structural member: its section, start and end nodes, and the release
 * flags at each end. The constructor makes a working copy of the member. Window_Loaded fills the
 * controls from that copy, and the node text boxes, node pickers, release check boxes and
 * new-section button all change only the copy. OkBtn_Click validates the copy and writes each
 * property that differs back to the original member, setting MemberChanged when it does so.
 * NodesChanged records that a node picker reported changes to the nodes themselves. No handler
 * here sets one end to the node already held by the other end.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using LiniaModel;
using Section = LiniaModel.Section;

namespace Linia2D {
  /// <summary>
  /// Defines a dialog for editing member data for a member</summary>
  public partial class EditMemberWindow : Window {
    //  Attributes
    //  ==========
    /// <summary>
    /// Defines the original member</summary>
    public Member OriginalMember;

    //  updatable
    /// <summary>
    /// Defines the member to be edited</summary>
    private Member _Member;

    /// <summary>
    /// Defines the member number (index+1)</summary>
    private int _MemberNumber;
    /// <summary>
    /// Indicates if the member was changed</summary>
    public bool MemberChanged;
    /// <summary>
    /// Indicates if nodes were changed while selecting a node</summary>
    public bool NodesChanged;

    //  Constructors
    //  ============
    /// <summary>
    /// Constructor by copy of an existing member</summary>
    /// <param name="aMember">Original member</param>
    public EditMemberWindow(Member aMember) {
      InitializeComponent();
      OriginalMember = aMember;
      // The dialog edits _Member, and this code writes to the original only in OkBtn_Click, so
      // cancelling leaves OriginalMember as this window received it.
      _Member = new Member(aMember);
      _MemberNumber = aMember.MemberNumber;
      // Appends the model's input length unit to the coordinate labels, since the X and Y boxes
      // show node coordinates in those units.
      labelXNode.Content += " (" + Model.CurModel.InputUnits.LengthUnit.ShortName + ")";
      labelYNode.Content += " (" + Model.CurModel.InputUnits.LengthUnit.ShortName + ")";
    }
    // functions
    // =========
    
    /// <summary>
    /// Sets visual controls (texts) for the current settings of the parameters</summary>
    private void Window_Loaded(object sender, RoutedEventArgs e) {
      MemberNumberTB.Text = _MemberNumber.ToString();
      SetSNode(_Member.SNode);
      SDxCB.IsChecked = _Member.SDx;
      SDyCB.IsChecked = _Member.SDy;
      SGzCB.IsChecked = _Member.SGz;
      SetENode(_Member.ENode);
      EDxCB.IsChecked = _Member.EDx;
      EDyCB.IsChecked = _Member.EDy;
      EGzCB.IsChecked = _Member.EGz;
      // With no sections, the combo box is disabled and left unbound; NewSectionButton_Click binds
      // it when the first section is added.
      if (Model.CurModel.Struct.Sections.Count() == 0) {
        SectionCB.IsEnabled = false;
      }
      else {
        Binding SectionComboContentBind = new Binding();
        SectionComboContentBind.Source = Model.CurModel.Struct.Sections;
        SectionCB.SetBinding(ComboBox.ItemsSourceProperty, SectionComboContentBind);
        if (_Member.Sec != null) {
          // If the member's section is not in the model's list, IndexOf gives -1 and the combo
          // shows no selection, so OK will reject the member.
          SectionCB.SelectedIndex = Model.CurModel.Struct.Sections.IndexOf(_Member.Sec);
        }
        else {
          SectionCB.SelectedIndex = 0;
        }
      }
    }
    
    /// <summary>
    /// Puts the node data in the edition controls for the Start node</summary>
    private void SetSNode(Node aNode) {
      // A null node clears all four boxes so the dialog never shows another node's values;
      // coordinates use three decimals, so 2.5 shows as "2.500".
      if (aNode != null) {
        SNodeNumberTB.Text = aNode.NodeNumber.ToString();
        SNodeXTB.Text = aNode.X.ToString("F3");
        SNodeYTB.Text = aNode.Y.ToString("F3");
        SNodeRestrTB.Text = aNode.Restr.ToString();
      }
      else {
        SNodeNumberTB.Text = "";
        SNodeXTB.Text = "";
        SNodeYTB.Text = "";
        SNodeRestrTB.Text = "";
      }
    }

    /// <summary>
    /// Puts the node data in the edition controls for the End node</summary>
    private void SetENode(Node aNode) {
      if (aNode != null) {
        ENodeNumberTB.Text = aNode.NodeNumber.ToString();
        ENodeXTB.Text = aNode.X.ToString("F3");
        ENodeYTB.Text = aNode.Y.ToString("F3");
        ENodeRestrTB.Text = aNode.Restr.ToString();
      }
      else {
        ENodeNumberTB.Text = "";
        ENodeXTB.Text = "";
        ENodeYTB.Text = "";
        ENodeRestrTB.Text = "";
      }
    }
  #region events
    private void OkBtn_Click(object sender, RoutedEventArgs e) {
      // Applies any node number still typed in the boxes before validating, even if its LostFocus
      // event has not fired.
      SNodeNumberTB_LostFocus(sender, e);
      ENodeNumberTB_LostFocus(sender, e);
      // Returning without setting DialogResult keeps the dialog open so the user can supply the
      // missing data.
      if (SectionCB.SelectedItem == null || _Member.SNode == null || 
          _Member.ENode == null) {
        MessageBox.Show("Section, Start Node and End Node must be defined\r\n" +
          "for the new Member creation", "Error creating Member",MessageBoxButton.OK, MessageBoxImage.Hand);
        return;
      }
      // Each property is copied back only when it differs, so MemberChanged stays false if the
      // user confirmed without changing anything.
      if (OriginalMember.Sec != (SectionCB.SelectedItem as Section)) {
        OriginalMember.Sec = SectionCB.SelectedItem as Section;
        MemberChanged = true;
      }
      if (OriginalMember.SNode != _Member.SNode) {
        OriginalMember.SNode = _Member.SNode;
        MemberChanged = true;
      }
      if (OriginalMember.ENode != _Member.ENode) {
        OriginalMember.ENode = _Member.ENode;
        MemberChanged = true;
      }
      if (OriginalMember.SReleases != _Member.SReleases) {
        OriginalMember.SReleases = _Member.SReleases;
        MemberChanged = true;
      }
      if (OriginalMember.EReleases != _Member.EReleases) {
        OriginalMember.EReleases = _Member.EReleases;
        MemberChanged = true;
      }
      // Setting DialogResult closes the window and makes ShowDialog return true to the caller.
      DialogResult = true;
    }

    private void CancelBtn_Click(object sender, RoutedEventArgs e) {
      DialogResult = false;
    }

    private void SelectSNodeBtn_Click(object sender, RoutedEventArgs e) {
      // The picker opens on the current start node; if it returns the end node, the choice is
      // dropped without a message.
      NodeSelectInGridWindow NodeSelectWindow = new NodeSelectInGridWindow(_Member.SNode, true);
      NodeSelectWindow.Owner = this;
      if (NodeSelectWindow.ShowDialog() == true) {
        if (NodeSelectWindow.NodeSelected != _Member.ENode) {
          _Member.SNode = NodeSelectWindow.NodeSelected;
          SetSNode(_Member.SNode);
        }
      }
      // Checked whatever the picker returned, because its node edits stand even when no node was
      // chosen.
      if (NodeSelectWindow.NodesChanged) {
        NodesChanged = true;
      }
    }

    private void SelectENodeBtn_Click(object sender, RoutedEventArgs e) {
      // Mirrors SelectSNodeBtn_Click: a pick equal to the start node is ignored.
      NodeSelectInGridWindow NodeSelectWindow = new NodeSelectInGridWindow(_Member.ENode, true);
      NodeSelectWindow.Owner = this;
      if (NodeSelectWindow.ShowDialog() == true) {
        if (NodeSelectWindow.NodeSelected != _Member.SNode) {
          _Member.ENode = NodeSelectWindow.NodeSelected;
          SetENode(_Member.ENode);
        }
      }
      if (NodeSelectWindow.NodesChanged) {
        NodesChanged = true;
      }
    }

    private void NewSectionButton_Click(object sender, RoutedEventArgs e) {
      EditSectionWindow SectionWindow;
      // The section is added to the model as soon as its dialog is confirmed, so it stays there
      // even if this member dialog is later cancelled.
      SectionWindow = new EditSectionWindow(new Section());
      SectionWindow.Owner = this;
      if (SectionWindow.ShowDialog() == true) {
        Model.CurModel.Struct.AddSection(SectionWindow.OriginalSection);
        _Member.Sec = SectionWindow.OriginalSection;
        // A count of one means this was the first section, so the combo box is still disabled and
        // unbound from Window_Loaded and must be set up here.
        if (Model.CurModel.Struct.Sections.Count() == 1) {
          SectionCB.IsEnabled = true;
          Binding SectionComboContentBind = new Binding();
          SectionComboContentBind.Source = Model.CurModel.Struct.Sections;
          SectionCB.SetBinding(ComboBox.ItemsSourceProperty, SectionComboContentBind);
        }
        SectionCB.SelectedIndex = Model.CurModel.Struct.Sections.IndexOf(_Member.Sec);
      }
    }
  #endregion
  #region events Nodes
    private void SNodeNumberTB_LostFocus(object sender, RoutedEventArgs e) {
      int nodeNumber;
      // The text is a one-based node number; with NN = 4, "4" selects Nodes[3], while "0", "5",
      // non-numeric text or the end node leave the start node unchanged.
      if (int.TryParse(SNodeNumberTB.Text, out nodeNumber)) {
        if (Model.CurModel.Struct.NN > 0 && nodeNumber > 0 && nodeNumber <= Model.CurModel.Struct.NN) {
          Node aNode = Model.CurModel.Struct.Nodes[nodeNumber-1];
          if (aNode != _Member.ENode)
            _Member.SNode = aNode;
        }
      }
      // Rewrites the boxes from the current start node, so invalid text reverts to the last valid
      // node, or blanks if there is none.
      SetSNode(_Member.SNode);
    }

    private void ENodeNumberTB_LostFocus(object sender, RoutedEventArgs e) {
      int nodeNumber;
      // Same rule as for the start node: numbers 1 to NN only, and never the node already used as
      // the start node.
      if (int.TryParse(ENodeNumberTB.Text, out nodeNumber)) {
        if (Model.CurModel.Struct.NN > 0 && nodeNumber > 0 && nodeNumber <= Model.CurModel.Struct.NN) {
          Node aNode = Model.CurModel.Struct.Nodes[nodeNumber - 1];
          if (aNode != _Member.SNode)
            _Member.ENode = aNode;
        }
      }
      SetENode(_Member.ENode);
    }
  #endregion
  #region release Check Events
    private void SDxCB_Click(object sender, RoutedEventArgs e) {
      // Each release check box writes its state straight into the working copy as soon as it is
      // clicked.
      _Member.SDx = SDxCB.IsChecked.Value;
    }

    private void SDyCB_Click(object sender, RoutedEventArgs e) {
      _Member.SDy = SDyCB.IsChecked.Value;
    }

    private void SGzCB_Click(object sender, RoutedEventArgs e) {
      _Member.SGz = SGzCB.IsChecked.Value;
    }

    private void EDxCB_Click(object sender, RoutedEventArgs e) {
      _Member.EDx = EDxCB.IsChecked.Value;
    }

    private void EDyCB_Click(object sender, RoutedEventArgs e) {
      _Member.EDy = EDyCB.IsChecked.Value;
    }

    private void EGzCB_Click(object sender, RoutedEventArgs e) {
      _Member.EGz = EGzCB.IsChecked.Value;
    }

  #endregion
  }
}
