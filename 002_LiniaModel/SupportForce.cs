/*
 * A support reaction at one node in one direction: an X or Y force, or a moment. ConvertTo
 * rescales it to new units.
 */
using System;

namespace LiniaModel
{
    [Serializable]
    public class SupportForce
    {
        private Node _Node;
        private LoadDir _Dir;
        private float _Value;

        public SupportForce(Node anode, LoadDir adir, float avalue)
        {
            _Node = anode;
            _Dir = adir;
            this._Value = avalue;
        }

        public Node Node { get { return _Node; } set { _Node = value; } }
        public int NodeNumber { get { return Node.NodeNumber; } }
        public LoadDir Dir { get { return _Dir; } set { _Dir = value; } }
        /// <summary>
        /// Any direction other than X or Y reads as "Moment".
        /// </summary>
        public String DirString
        {
            get
            {
                switch (Dir)
                {
                    case LoadDir.DirX: return "X Force";
                    case LoadDir.DirY: return "Y Force";
                    default: return "Moment";
                }
            }
        }
        public float Value { get { return _Value; } set { _Value = value; } }

        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            // X and Y use the force factor and Z uses the moment factor; any other direction
            // leaves Value unchanged.
            switch (this.Dir)
            {
                case LoadDir.DirX: case LoadDir.DirY: Value *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName); break;
                case LoadDir.DirZ: Value *= Units.MomentUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits); break;
            }
        }
    }
}
