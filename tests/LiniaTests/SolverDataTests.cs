using LiniaModel;
using LiniaSolver;
using Xunit;

namespace LiniaTests
{
    // The internal-force and displacement data that the Solver leaves on each member, worked by hand.
    public class SubMemberTests
    {
        // A simply supported span L = 4 under w = 2 downwards, as the Solver sets it up: start shear wL/2 and q = -w.
        [Fact]
        public void UniformLoadGivesTheParabolicMoment()
        {
            // SShear = wL/2 = 2·4/2 = 4.
            SubMember sm = new SubMember(0, 4) { SShear = 4, q1 = -2, q2 = -2 };

            Assert.Equal(4f, sm.MomentAtDist(2), 4);      // wL²/8
            Assert.Equal(0f, sm.ShearAtDist(2), 4);
            // At the far end, V = 4 - 2·4 = -4, the opposite reaction.
            Assert.Equal(-4f, sm.ShearAtDist(4), 4);
            Assert.Equal(3f, sm.MomentAtDist(1), 4);      // 4·1 - 2·1²/2
        }

        // A cantilever of 4 m, free end, 10° on top and 30° below: it grows by αT·L and bends by κ = α(Tb-Tt)/h,
        // and the thermal load itself adds no internal force.
        [Fact]
        public void ThermalLoadAddsTheFreeThermalDeformation()
        {
            Section sec = new Section("S", 0.01f, 0.005f, 1e-4f, 0.5f);
            sec.Material = new Material("Steel", 2e8f, 8e7f, 78.5f, 1e-5f);
            Member mb = new Member(null, null, sec, DOF.None, DOF.None);
            SubMember sm = new SubMember(0, 4);

            sm.InsertThermalLoad(new MemberThermalLoad(mb, 10, 30));

            // The elongation uses the mean temperature (10+30)/2 = 20.
            Assert.Equal(8e-4, sm.DeltaXAtDist(4, 2e8f, 0.01f), 7);                       // 1e-5·20·4
            // The section depth h is 0.5, so κ = 1e-5·20/0.5 = 4e-4, and κ·4 = 1.6e-3.
            Assert.Equal(1.6e-3, sm.SlopeAtDist(4, 2e8f, 8e7f, 1e-4f, 0.005f), 7);        // κL, κ = 1e-5·20/0.5
            Assert.Equal(3.2e-3, sm.DeltaYAtDist(4, 2e8f, 8e7f, 1e-4f, 0.01f, 0.005f), 7); // κL²/2
            Assert.Equal(0f, sm.AxialAtDist(4));
            Assert.Equal(0f, sm.MomentAtDist(4));
        }

        // A span of 2 m whose distributed moment m = 1 is carried by end shears of 1: no bending, so no slope or deflection either.
        [Fact]
        public void DistributedMomentBalancedByTheShearsBendsNothing()
        {
            SubMember sm = new SubMember(0, 2) { SShear = 1, m1 = 1, m2 = 1 };

            // The shear moment 1·2 is cancelled by the distributed moment 1·2.
            Assert.Equal(0f, sm.MomentAtDist(2), 4);
            Assert.Equal(0f, sm.SlopeAtDist(2, 1, 0, 1, 0), 4);
            Assert.Equal(0f, sm.DeltaYAtDist(2, 1, 0, 1, 1, 0), 4);
        }

        // An axial load growing from 0 to 3 along 3 m, with EA = 1: N = x²/2, so δ = x³/6 at the end.
        [Fact]
        public void LinearAxialLoadGivesTheCubicElongation()
        {
            SubMember sm = new SubMember(0, 3) { n1 = 0, n2 = 3 };

            // N(3) = 3²/2 = 4.5, and with EA = 1, δ(3) = 3³/6 = 4.5 as well.
            Assert.Equal(4.5f, sm.AxialAtDist(3), 4);
            Assert.Equal(4.5f, sm.DeltaXAtDist(3, 1, 1), 4);
        }
    }

    public class DegreeCoeffsTests
    {
        [Fact]
        public void BandStartsBehindTheEquationInsideTheBand()
        {
            // Degree 10 with band 6 reaches 5 either side: degrees 5 to 15, 11 coefficients.
            DegreeCoeffs inside = new DegreeCoeffs(10, 30, 6);
            Assert.Equal(5, inside.FirstCoeffDegree);
            Assert.Equal(11, inside.Coeffs.Length);
        }

        [Fact]
        public void BandIsCutAtTheEdgesOfTheSystem()
        {
            // Near the start the band is clipped at degree 0: degrees 0 to 7, 8 coefficients.
            DegreeCoeffs first = new DegreeCoeffs(2, 30, 6);
            Assert.Equal(0, first.FirstCoeffDegree);
            Assert.Equal(8, first.Coeffs.Length);

            // Near the end it is clipped at degree 29, the last of 30: degrees 23 to 29, 7
            // coefficients.
            DegreeCoeffs last = new DegreeCoeffs(28, 30, 6);
            Assert.Equal(23, last.FirstCoeffDegree);
            Assert.Equal(7, last.Coeffs.Length);
        }
    }
}
