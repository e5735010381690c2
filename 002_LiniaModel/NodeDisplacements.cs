/*
 * Stores the x and y displacements and the rotation of one node, with the rotation shown through
 * the model's angle factor.
 */
using System;

namespace LiniaModel
{
    [Serializable]
    public class NodeDisplacements
    {
        private Node _Node;
        private float[] _Values;//3by 1 matrix

        public NodeDisplacements(Node anode, float XDisplacement, float YDisplacement, float Rotation)
        {
            _Node = anode;
            _Values = new float[3] { XDisplacement, YDisplacement , Rotation };
        }

        public Node Node { get { return _Node; } set { _Node = value; } }
        public string NodeNumber { get { return Node.NodeNumber.ToString(); } }
        public float[] Values { get { return _Values; } set { _Values = value; } }
        public float XDisplacement { get { return Values[0]; } }
        public float YDisplacement { get { return Values[1]; } }
        /// <summary>
        /// The stored value is multiplied by AngleConvFactor on each read and is never changed by
        /// it.
        /// </summary>
        public float Rotation { get { return Values[2] * Model.CurModel.AngleConvFactor; } }

        /// <summary>
        /// Only the two translations are rescaled by the length factor; Values[2] is left as
        /// stored.
        /// </summary>
        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            Values[0] *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
            Values[1] *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
        }
    }
}
