/*
 * Holds the internal forces (axial, shear, moment) and the displacements (x, y, slope) computed at
 * one distance along a member. A distance comparer allows sorting, equality compares the stored
 * values, and ConvertTo rescales every quantity from the model's current input units.
 */
using System;

namespace LiniaModel
{
    [Serializable]
    public class MemberPointResults
    {
        private Member _Member;
        private float _Dist;
        private float _AxialForce;
        private float _ShearForce;
        private float _Moment;
        private float _DeltaX;
        private float _DeltaY;
        private float _Slope;

        public MemberPointResults(Member aMember, float dist)
        {
            _Member = aMember;
            _Dist = dist;
        }

        public Member Member { get { return _Member; } set { _Member = value; } }
        public string MemberNumber { get { return Member.MemberNumber.ToString(); } }
        public float Dist { get { return _Dist; } set { _Dist = value; } }
        public float AxialForce { get { return _AxialForce; } set { _AxialForce = value; } }
        public float ShearForce { get { return _ShearForce; } set { _ShearForce = value; } }
        public float Moment { get { return _Moment; } set { _Moment = value; } }
        public float DeltaX { get { return _DeltaX; } set { _DeltaX = value; } }
        public float DeltaY { get { return _DeltaY; } set { _DeltaY = value; } }
        public float Slope { get { return _Slope; } set { _Slope = value; } }

        /// <summary>
        /// Comparison delegate for List.Sort, giving ascending order by Dist. Equal distances
        /// return 0, so their order after sorting is not fixed.
        /// </summary>
        public static int CompareMemberPointResultByDist(MemberPointResults x, MemberPointResults y)
        {
            if (x.Dist != y.Dist) return ((x.Dist > y.Dist) ? 1 : -1);
            return 0;
        }

        /// <summary>
        /// Member is not compared, so equal values at the same distance on different members count
        /// as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            MemberPointResults other = obj as MemberPointResults;
            return (other != null && Dist == other.Dist && AxialForce == other.AxialForce && ShearForce == other.ShearForce && Moment == other.Moment && DeltaX == other.DeltaX && DeltaY == other.DeltaY && Slope == other.Slope);
        }

        /// <summary>
        /// Dist, DeltaX and DeltaY use the length factor, the two forces use the force factor,
        /// Moment uses the moment factor and Slope uses the angle factor, each from the current
        /// InputUnits to NewUnits.
        /// </summary>
        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            Dist *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
            AxialForce *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            ShearForce *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            Moment *= Units.MomentUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            DeltaX *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
            DeltaY *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
            Slope *= Model.CurModel.InputUnits.AngleUnit.FactorTo(NewUnits.AngleUnit.ShortName);
        }
    }
}
