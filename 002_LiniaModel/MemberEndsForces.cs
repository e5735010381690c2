/*
 * Holds the six end forces of one member, laid out as [N, SH, M] at one end followed by [N, SH, M]
 * at the other, and rescales them to new units.
 */
using System;

namespace LiniaModel
{
    [Serializable]
    public class MemberEndsForces
    {
        private Member _Member;
        private float[] _Values;//6by 1 matrix. Format:[N SH M, N SH M]

        public MemberEndsForces(Member aMember)
        {
            _Member = aMember;
            _Values = new float[6] { 0, 0, 0, 0, 0, 0 };
        }
        public MemberEndsForces(Member aMember, float[] values)
            : this(aMember)
        {
            // The given array replaces the zero array and is kept by reference, not copied.
            _Values = values;
        }

        public Member Member { get { return _Member; } set { _Member = value; } }
        public float[] Values { get { return _Values; } set { _Values = value; } }

        /// <summary>
        /// Indices 0, 1, 3 and 4 are forces and use the force factor; 2 and 5 are moments and use
        /// the moment factor. Both factors run from the model's current InputUnits.
        /// </summary>
        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            Values[0] *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            Values[1] *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            Values[2] *= Units.MomentUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);

            Values[3] *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            Values[4] *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            Values[5] *= Units.MomentUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
        }
    }
}
