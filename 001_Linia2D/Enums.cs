namespace Linia2D
{
   /// <summary>
   /// Members take implicit integer values from 0 in declaration order, so inserting or reordering
   /// one renumbers every later member.
   /// </summary>
   public enum EditorActions
   {
      None,
      Select,
      Delete,

      NewNode,
      EditNode,
      FixedRestraint,
      PinnedRestraint,
      XRestraint,
      YRestraint,
      SpringRestraint,
      NoRestraint,
      
      RigidJoint,
      PinnedJoint,

      NewMember,
      EditMember,
      AssignSection,
      RigidEnds,
      PinnedEnds,
      SubdivideMember,
      IntersectMembers,
      MergeMembers,

      Move,
      Rotate,
      Mirror,
      Copy,
      
      NewNodeLoad,
      NewNodalDisplacement,
      NewMemberLoad,
      NewThermalLoad,
      EditLoad
   }

   public enum GraphicActions
   {
      None, // no graphic action
      Editing, // editing drawing
      Zooming // zooming drawing using tools
   }

   public enum ZoomKind
   {
      None, // no zooming takes place
      Pan,  // panning/zooming using pan tool
      Window, // zooming within a window
      Dynamic  // zooming using the mouse wheel
   }

   /// <summary>
   /// These share names with EditorActions but not numbers (Move is 0 here, 21 there) and list Copy
   /// before Rotate, so convert by name, not by cast.
   /// </summary>
   public enum TransfType
   {
      Move, Copy, Rotate, Mirror
   }

   public enum SnapKind
   {
      None, Origin, Point, EndPoint, MidPoint, Perpendicular, Nearest
   }
}
