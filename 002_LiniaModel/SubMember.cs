/*
 * A stretch of a member between SDist and EDist. It carries the axial force, shear, moment and
 * displacements at its start, plus distributed axial (n), shear (q) and moment (m) intensities
 * that vary linearly from start to end. The Insert methods split segments at load boundaries
 * inside the load case's per-member SubMember list, inserting each new start into
 * SignificantPoints at the same index so the two lists stay in step. The AtDist methods then
 * integrate from the start values to any distance inside the segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
//Both members and submembers are RIGID. Members only behave as rigid in their subclass.
//Submembers are not subclasses to avoid zillions of new objects and increase of calculation time.
namespace LiniaModel
{
    [Serializable]
    public class SubMember
    {
        private float _SDist;
        private float _EDist;

        private float _SAxial;
        private float _SShear;
        private float _SMoment;

        private double _SDeltaX;
        private double _SDeltaY;
        private double _SSlope;

        /// <summary>
        /// Each pair gives the intensity at SDist and at EDist; values in between come from linear
        /// interpolation.
        /// </summary>
        private float _n1;
        private float _n2;
        private float _q1;
        private float _q2;
        private float _m1;
        private float _m2;

        //Free thermal deformation (not forces): axial strain and curvature
        private float _ThermStrain;
        /// <summary>
        /// Added by InsertThermalLoad and integrated in the displacement methods; neither enters
        /// the force results.
        /// </summary>
        private float _ThermCurv;

        public SubMember(float sDist, float eDist)
        {
            _SDist = sDist;
            _EDist = eDist;
        }

        //Properties

        //Distances
        public float SDist { get { return _SDist; } set { _SDist = value; } }
        public float EDist { get { return _EDist; } set { _EDist = value; } }

        //Reactions
        //(Positive) axial, shear, moment at Start point;
        //Axial compression < 0.
        public float SAxial { get { return _SAxial; } set { _SAxial = value; } }
        public float SShear { get { return _SShear; } set { _SShear = value; } }
        public float SMoment { get { return _SMoment; } set { _SMoment = value; } }

        //Displacements
        //(Positive) deltaX, deltaY, slope from undeformed position;
        //(Positive) deltaX to right, (positive) deltaY up, (positive)r CCW.
        public double SDeltaX { get { return _SDeltaX; } set { _SDeltaX = value; } }
        public double SDeltaY { get { return _SDeltaY; } set { _SDeltaY = value; } }
        public double SSlope { get { return _SSlope; } set { _SSlope = value; } }

        //Loads
        //(Positive) axial at start and end; //(Positive) shear at start and end; //(Positive) moment at start and end;
        //Axial compression < 0; //(Positive) shear up; //(Positive) moment according member going from start to end.
        public float n1 { get { return _n1; } set { _n1 = value; } }
        public float n2 { get { return _n2; } set { _n2 = value; } }
        public float q1 { get { return _q1; } set { _q1 = value; } }
        public float q2 { get { return _q2; } set { _q2 = value; } }
        public float m1 { get { return _m1; } set { _m1 = value; } }
        public float m2 { get { return _m2; } set { _m2 = value; } }

        /// <summary>
        /// A load exactly at SDist goes into the start forces: a moment is subtracted from SMoment,
        /// an X force from SAxial, and any other force is added to SShear. Otherwise this segment
        /// is cut at the load and the call repeats on the new part, whose SDist equals aLoad.Dist,
        /// so the exact comparison ends there. The load is expected to lie between SDist and EDist.
        /// </summary>
        public void InsertConcLoad(MemberConcLoad aLoad)
        {
            List<SubMember> SubMemberList = Model.CurModel.LoadCaseInProcess.MembersInternalForcesData[aLoad.Member];
            List<float> SignificantPoints = Model.CurModel.LoadCaseInProcess.MembersSignificantPoints[aLoad.Member];

            //Split member, adjusting forces and distributed loads
            if (aLoad.Dist == this.SDist)
            {
                if (!aLoad.IsAForce)//This is a moment
                    this.SMoment += -aLoad.Value;
                else
                {
                    if (aLoad.Dir == LoadDir.DirX)
                        this.SAxial += -aLoad.Value;
                    else
                        this.SShear += aLoad.Value;
                }
                return;
            }

            SubMember newSubMember = new SubMember(aLoad.Dist, this.EDist);
            float memberLength = this.EDist - this.SDist;
            // Interpolates each intensity at the cut. Example: n1 2, n2 6 on 0..4 with the load at
            // 1 gives 3 for the end of this part and the start of the new one.
            float n_for_snewSubMember = this.n1 + (this.n2 - this.n1) * (aLoad.Dist - this.SDist) / memberLength;
            float q_for_snewSubMember = this.q1 + (this.q2 - this.q1) * (aLoad.Dist - this.SDist) / memberLength;
            float m_for_snewSubMember = this.m1 + (this.m2 - this.m1) * (aLoad.Dist - this.SDist) / memberLength;
            newSubMember.n1 = n_for_snewSubMember;
            newSubMember.n2 = this.n2;
            this.n2 = n_for_snewSubMember;
            newSubMember.q1 = q_for_snewSubMember;
            newSubMember.q2 = this.q2;
            this.q2 = q_for_snewSubMember;
            newSubMember.m1 = m_for_snewSubMember;
            newSubMember.m2 = this.m2;
            this.m2 = m_for_snewSubMember;
            this.EDist = aLoad.Dist;
            SubMemberList.Insert(SubMemberList.IndexOf(this) + 1, newSubMember);
            // IndexOf(this) is unchanged by the insert just after it, so both lists receive the
            // new start at the same position.
            SignificantPoints.Insert(SubMemberList.IndexOf(this) + 1, newSubMember.SDist);
            newSubMember.InsertConcLoad(aLoad);
        }

        /// <summary>
        /// Splits segments until a segment matches the load's extent exactly, then adds the load's
        /// intensities to it. Four cases: the load runs past this segment, starts inside it, ends
        /// inside it, or coincides with it.
        /// </summary>
        public void InsertDistrLoad(MemberDistrLoad aLoad)
        {
            List<SubMember> SubMemberList = Model.CurModel.LoadCaseInProcess.MembersInternalForcesData[aLoad.Member];
            List<float> SignificantPoints = Model.CurModel.LoadCaseInProcess.MembersSignificantPoints[aLoad.Member];
            float memberLength = this.EDist - this.SDist;
            // Example: a member of length 10 gives a tolerance of 0.0001.
            float tolerance = 0.00001f * aLoad.Member.Length; //distances that differ by no more are the same point: float rounding grows with them
            // The load is split in two. The part up to EDist, with its end value interpolated,
            // goes into this segment; the rest goes into the first segment that ends beyond its
            // start.
            if (aLoad.SDist + aLoad.Length - this.EDist > tolerance) //aLoad starts in this and ends after this
            {
                MemberDistrLoad NewLoad = new MemberDistrLoad(aLoad);
                NewLoad.Length = this.EDist - aLoad.SDist;
                // Example: SValue 0, EValue 10, load length 4, part length 1 gives 2.5.
                float VAtEDistForLoad = aLoad.SValue + (aLoad.EValue - aLoad.SValue) * NewLoad.Length / aLoad.Length;
                NewLoad.EValue = VAtEDistForLoad;
                float eDist = this.EDist; //this may be split where the load starts
                this.InsertDistrLoad(NewLoad);
                NewLoad.SDist = eDist;
                NewLoad.Length = aLoad.Length - NewLoad.Length;
                NewLoad.SValue = VAtEDistForLoad;
                NewLoad.EValue = aLoad.EValue;
                IEnumerable<SubMember> Mems;
                // The whole list is searched because the recursive call above may have split this
                // segment.
                Mems = from SubMember el in SubMemberList where NewLoad.SDist < el.EDist - tolerance select el;
                SubMember anotherSubMem = Mems.First();
                anotherSubMem.InsertDistrLoad(NewLoad);
            }
            else if (aLoad.SDist - this.SDist > tolerance)  //aLoad starts after this
            {
                SubMember newSubMember = new SubMember(aLoad.SDist, this.EDist);
                //n for newSubMember
                float n_for_snewSubMember = this.n1 + (this.n2 - this.n1) * (aLoad.SDist - this.SDist) / memberLength;
                float q_for_snewSubMember = this.q1 + (this.q2 - this.q1) * (aLoad.SDist - this.SDist) / memberLength;
                float m_for_snewSubMember = this.m1 + (this.m2 - this.m1) * (aLoad.SDist - this.SDist) / memberLength;
                newSubMember.n1 = n_for_snewSubMember;
                newSubMember.n2 = this.n2;
                this.n2 = n_for_snewSubMember;
                newSubMember.q1 = q_for_snewSubMember;
                newSubMember.q2 = this.q2;
                this.q2 = q_for_snewSubMember;
                newSubMember.m1 = m_for_snewSubMember;
                newSubMember.m2 = this.m2;
                this.m2 = m_for_snewSubMember;
                this.EDist = aLoad.SDist;
                int target = SubMemberList.IndexOf(this) + 1;
                SubMemberList.Insert(target, newSubMember);
                SignificantPoints.Insert(target, newSubMember.SDist);
                // The element at target is the segment just inserted.
                SubMemberList[target].InsertDistrLoad(aLoad);
            }
            else if (memberLength - aLoad.Length > tolerance)  //aLoad ends before this
            {
                SubMember newSubMember = new SubMember(aLoad.SDist + aLoad.Length, this.EDist);
                float n_for_snewSubMember = this.n1 + (this.n2 - this.n1) * aLoad.Length / memberLength;
                float q_for_snewSubMember = this.q1 + (this.q2 - this.q1) * aLoad.Length / memberLength;
                float m_for_snewSubMember = this.m1 + (this.m2 - this.m1) * aLoad.Length / memberLength;
                newSubMember.n1 = n_for_snewSubMember;
                newSubMember.n2 = this.n2;
                this.n2 = n_for_snewSubMember;
                newSubMember.q1 = q_for_snewSubMember;
                newSubMember.q2 = this.q2;
                this.q2 = q_for_snewSubMember;
                newSubMember.m1 = m_for_snewSubMember;
                newSubMember.m2 = this.m2;
                this.m2 = m_for_snewSubMember;
                this.EDist = aLoad.SDist + aLoad.Length;
                int target = SubMemberList.IndexOf(this) + 1;
                SubMemberList.Insert(target, newSubMember);
                SignificantPoints.Insert(target, newSubMember.SDist);
                this.InsertDistrLoad(aLoad);
            }
            else //aLoad is in this (SDists and EDists are the same);
            {
                if (!aLoad.IsAForce)
                {
                    this.m1 += aLoad.SValue;
                    this.m2 += aLoad.EValue;
                }
                else
                    if (aLoad.Dir == LoadDir.DirX)
                    {
                        this.n1 -= aLoad.SValue; //Axial compression is negative
                        this.n2 -= aLoad.EValue; //Axial compression is negative
                    }
                    else
                    {
                        this.q1 += aLoad.SValue;
                        this.q2 += aLoad.EValue;
                    }
            }
        }

        /// <summary>
        /// Strain is the coefficient times the mean temperature; curvature is the coefficient times
        /// (bottom - top) / H. Example: coefficient 1e-5, top 10, bottom 30, H 0.5 gives strain
        /// 2e-4 and curvature 4e-4. A section with H &lt;= 0 gets no curvature.
        /// </summary>
        public void InsertThermalLoad(MemberThermalLoad aLoad)
        {
            //The restraint forces are already in the member end forces (SAxial, SShear, SMoment);
            //only the free thermal deformation is added, so n, q and m stay as they are.
            Material mat = aLoad.Member.Mat;
            Section sec = aLoad.Member.Sec;
            _ThermStrain += mat.ThermCoeff * (aLoad.TopValue + aLoad.BottomValue) / 2;
            if (sec.H > 0)
                _ThermCurv += mat.ThermCoeff * (aLoad.BottomValue - aLoad.TopValue) / sec.H;
        }



        /// <summary>
        /// SAxial plus the area under n from SDist to dist. Example: n1 2, n2 4 on 0..2 with dist 1
        /// gives n 3 and 0 + 1*(2+3)/2 = 2.5.
        /// </summary>
        public float AxialAtDist(float dist) //compression is negative
        {
            float n_for_dist = this.n1 + (this.n2 - this.n1) * (dist - this.SDist) / (this.EDist - this.SDist);
            return this.SAxial + (dist - this.SDist) * (this.n1 + n_for_dist) / 2; //Area of trapeze
        }

        /// <summary>
        /// Same trapezoid integration as AxialAtDist, applied to q and SShear.
        /// </summary>
        public float ShearAtDist(float dist) //Upwards positive
        {
            float q_for_dist = this.q1 + (this.q2 - this.q1) * (dist - this.SDist) / (this.EDist - this.SDist);
            return this.SShear + (dist - this.SDist) * (this.q1 + q_for_dist) / 2; //Area of trapeze
        }

        /// <summary>
        /// The q term equals q1*x^2/2 + (q2-q1)/L*x^3/6, the moment of a linearly varying shear
        /// load. The mean distributed moment times x is subtracted.
        /// </summary>
        public float MomentAtDist(float dist) //(Positive) moment
        {
            float memberLength = this.EDist - this.SDist;
            float x = dist - this.SDist;
            float q_for_dist = this.q1 + (this.q2 - this.q1) * x / memberLength;
            float m_for_dist = this.m1 + (this.m2 - this.m1) * x / memberLength;
            return this.SMoment
                + x * (this.SShear - (this.m1 + m_for_dist) / 2)
                + x * x * (2 * this.q1 + q_for_dist) / 6;
        }

        /// <summary>
        /// Integrates the axial force over E*A, adds the start displacement and the thermal strain
        /// times x. E and A are divisors.
        /// </summary>
        public float DeltaXAtDist(float dist, float E, float A)
        {
            float x = dist - this.SDist;
            float x2 = x * x;
            float n_in_dist = this.n1 + (this.n2 - this.n1) * x / (this.EDist - this.SDist);
            return ((float)this.SAxial * x + (2 * this.n1 + n_in_dist) * x2 / 6) / E / A + (float)this.SDeltaX + _ThermStrain * x;
        }

        /// <summary>
        /// Integrates the bending terms twice over E*I, then adds start slope times x, start
        /// deflection and thermal curvature times x^2/2. Shear deformation over G*Ay is subtracted
        /// only when both are positive.
        /// </summary>
        public float DeltaYAtDist(float dist, float E, float G, float I, float A, float Ay)
        {
            float memberLength = this.EDist - this.SDist;
            float x = dist - this.SDist;
            float x2 = x * x;
            float x3 = x2 * x;
            float x4 = x3 * x;
            float x5 = x4 * x;
            float deltaY = (this.SMoment / 2 * x2 + this.SShear / 6 * x3 + this.q1 / 24 * x4 + (this.q2 - this.q1) / 120 / memberLength * x5 - this.m1 / 6 * x3 - (this.m2 - this.m1) / 24 / memberLength * x4) / E / I + (float)this.SSlope * x + (float)this.SDeltaY + _ThermCurv * x2 / 2;
            //Deformation produced by shear:
            if (G > 0 && Ay > 0)
                deltaY -= (this.SShear * x + this.q1 / 2 * x2 + (this.q2 - this.q1) / 6 / memberLength * x3) / G / Ay;
            return deltaY;
        }

        /// <summary>
        /// Single integral of the same bending terms as DeltaYAtDist plus thermal curvature times
        /// x, with the same guarded shear term.
        /// </summary>
        public float SlopeAtDist(float dist, float E, float G, float I, float Ay)
        {
            float memberLength = this.EDist - this.SDist;
            float x = dist - this.SDist;
            float x2 = x * x;
            float x3 = x2 * x;
            float x4 = x3 * x;
            float slope = (float)this.SSlope + (this.SMoment * x + this.SShear / 2 * x2 + this.q1 / 6 * x3 + (this.q2 - this.q1) / 24 / memberLength * x4 - this.m1 / 2 * x2 - (this.m2 - this.m1) / 6 / memberLength * x3) / E / I + _ThermCurv * x;
            //Deformation produced by shear:
            if (G > 0 && Ay > 0)
                slope -= (this.SShear + this.q1 * x + (this.q2 - this.q1) / 2 / memberLength * x2) / G / Ay;
            return slope;
        }

        /// <summary>
        /// Lengths, forces, moments and distributed forces use their own factors. m1 and m2 are
        /// moment per length, so they take the force factor. Curvature is per length, so it is
        /// divided by the length factor; thermal strain has no unit and is left alone.
        /// </summary>
        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            SDist *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
            EDist *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
            SAxial *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            SShear *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            SMoment *= Units.MomentUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            SDeltaX *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
            SDeltaY *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
            n1 *= Units.DistributedForceUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            n2 *= Units.DistributedForceUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            q1 *= Units.DistributedForceUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            q2 *= Units.DistributedForceUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            m1 *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            m2 *= Model.CurModel.InputUnits.ForceUnit.FactorTo(NewUnits.ForceUnit.ShortName);
            _ThermCurv /= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);
        }
    }
}
