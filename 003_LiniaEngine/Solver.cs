using System;
using System.Collections.Generic;
using System.Linq;
using LiniaModel;
using System.Windows;

namespace LiniaSolver
{
    /// <summary>
    /// Plane frame solver using the direct stiffness method. ComputeLoadVectors creates the
    /// per-case lists that every later step indexes, and ComputeSStiffnessMatrix must run before
    /// Triangulate and before the displacement and reaction steps. ComputeNodesDisplacements
    /// overwrites each load vector with displacements, which ComputeSupportForces relies on.
    /// </summary>
    [Serializable]
    public class Solver
    {
        /// <summary>
        /// This is static, so every Solver shares it and the last constructor run sets it for all.
        /// Index layouts such as 2 and 5 for end moments, the 3x3 rotation matrix and
        /// nodeDisp[0..5] assume 3.
        /// </summary>
        static byte NDF = 3;

        private Model _Model;

        //Variables globales de trabajo. Usa solo las que necesites

        private int NECU;  //Número de equaciones del sistema. Es igual a NN X NDF
        /// <summary>
        /// Half band width in equations. Row i of Rk holds K(i, i + d) at Rk[i][d] for d from 0 to
        /// NANCHO - 1.
        /// </summary>
        private int NANCHO;
        private List<double[]> LoadVectors;  //Una columna para cada caso de carga, en la que están los respectivos vectores de cargas Q en coordenadas globales
        private List<double[]> GlobalEquilibrium;  //Una columna para cada caso de carga, con la cual se comprueba el equilibrio general
        private bool[] IESM;   //Variables logicas de las NECU ecuaciones Verdadero significa ecuacion incluida en el sistema
        
        //La matriz de rigideces del sistema, en su forma reducida, se maneja en un array bidimensional
        //La primera columna corresponde a la diagonal principal
        //Cada columna siguiente corresponde a las secciones superiores de la diagonal no nula a la derecha de la diagonal principal
        //Las matriz del sistema Rk no almacena los grados restringidos por los apoyos
        private double[][] Rk;

        //MinAllowedInMainDiag es el menor valor permisible en la diagonal principal de la matriz triangulada Rk.
        //Si dicho valor es menor para alguno de sus elementos, el elemento de la diagonal corresponde a un gdl incluido en un mecanismo
        //Al decidir si la matriz tiene un mecanismo, ese grado de libertad será excluido
        private double MinAllowedInMainDiag;
        //La matriz general de rotacion para rotar la matriz de rigidez 6x6 de una barra o
        //los vectores de carga (nivel de barra) de la posicion local a la global
        private double[][] RotMatrix;

        //Lista de los FEM de cada caso de carga, para barras cargadas
        private List<List<LocalFEM>> AllLocalFEMs;
        /// <summary>
        /// For each excluded support degree, keyed by equation number, this holds the full row of
        /// the stiffness matrix taken before triangulation. The forced displacement and reaction
        /// steps read it.
        /// </summary>
        private Dictionary<int, DegreeCoeffs> SupportEquationsCoeffs;

        /// <summary>
        /// AsembleFEM and the other assemble methods index LoadVectors and AllLocalFEMs with this
        /// value, so it must be set to the current case before they are called.
        /// </summary>
        private int CurLoadCaseNumber;

        /// <summary>
        /// Input units with the angle replaced by radians, used to convert rotational spring
        /// stiffness into the units of the matrix.
        /// </summary>
        private ModelUnitsC WithRadiansUnits;

        public Solver(Model amodel)
        {
            _Model = amodel;

            //Calcular el valor de NSist
            NDF = _Model.Struct.NDF;
            // Degree i of the node with ordinal n is equation n * NDF + i. Example: 4 nodes with
            // NDF 3 give 12 equations, and the rotation of node 2 is equation 8.
            NECU = _Model.Struct.NN * NDF;
            NANCHO = _Model.Struct.NodalBandWidth * NDF;
            LoadVectors = new List<double[]>();
            GlobalEquilibrium = new List<double[]>();
            AllLocalFEMs = new List<List<LocalFEM>>();

            //Definir el tamaño inicial de la matriz rotacional RotMatrix  
            RotMatrix = new double[3][];
            for (int i = 0; i < 3; i++)
                RotMatrix[i] = new double[3];

            WithRadiansUnits = new ModelUnitsC(_Model.InputUnits.LengthUnit, _Model.InputUnits.ForceUnit, _Model.InputUnits.TempUnit,
                                                Units.Unit("rad"), _Model.InputUnits.TimeUnit);
        }

        /// <summary>
        /// RotMatrix maps local to global, global = R * local, and its transpose maps global to
        /// local. It is shared, so every caller must use it before another member's call overwrites
        /// it. Example: a member along +Y has C = 0 and S = 1, giving R[0][0] = 0, R[1][0] = 1,
        /// R[0][1] = -1 and R[1][1] = 0.
        /// </summary>
        private void GetRotMatrix(Member member)
        {
            //Calcular la submatriz rotacional RotMatrix
            //Recordar:
            //    C = Cos = dX / L
            //    S = Sen = dY / L
            //    -S atiempoC | 0 |
            //RM =   S atiempoC | 0 |
            //        0    | 1 |

            RotMatrix[0][0] = member.DeltaX / member.Length;
            RotMatrix[1][0] = member.DeltaY / member.Length;
            RotMatrix[0][1] = -RotMatrix[1][0];
            RotMatrix[1][1] = RotMatrix[0][0];
            // The rotation degree passes through unchanged. The mixed entries R[0][2], R[1][2],
            // R[2][0] and R[2][1] stay at the 0 they were allocated with.
            RotMatrix[2][2] = 1;

        }

        private void AsembleNodeLoads(LoadCase LC)
        {
            //Poner las cargas NodeLoad en el vector de cargas
            byte DegGl;
            for (int k = 0; k < LC.NodeLoads.Count(); k++)
            {
                NodeLoad myNodeLoad = LC.NodeLoads[k];

                // A node moment always goes to the rotation degree, whatever Dir holds. Only
                // forces use Dir as the degree index, which relies on DirX, DirY and DirZ being 0,
                // 1 and 2.
                if (myNodeLoad.IsAForce)
                    DegGl = (byte)myNodeLoad.Dir;
                else
                    DegGl = (byte)LoadDir.DirZ;

                // The case index is looked up with IndexOf rather than CurLoadCaseNumber. Both are
                // equal when this is called from ComputeLoadVectors.
                LoadVectors[_Model.LoadCasesToSolve.IndexOf(LC)][myNodeLoad.Node.OrdN * NDF + DegGl] += myNodeLoad.Value;
            }
        }

        /// <summary>
        /// Self weight per unit length, A * Dens, acts in a global direction and is returned in
        /// local axial and transverse components. Example: a vertical member with C = 0 and S = 1
        /// under YNeg gets SW = [-A*Dens, 0], a purely axial load.
        /// </summary>
        private void GetRotatedSelfWeight(SlfWDir selfWeight, Member member, double[] SW)
        {
            GetRotMatrix(member);
            for (int i = 0; i < 2; i++)
                SW[i] = 0.0;

            // The copy is taken after zeroing, so the unset global component starts at 0.
            double[] curSW = (double[])SW.Clone();

            // A section area or density below 1e-6 leaves SW at zero, so the member gets no self
            // weight.
            if (member.Sec.A < 0.000001 || member.Mat.Dens < 0.000001)
                return;

            double value = member.Sec.A * member.Mat.Dens;

            switch (selfWeight)
            {
                case SlfWDir.YNeg:
                    curSW[1] = -value;
                    break;
                case SlfWDir.XNeg:
                    curSW[0] = -value;
                    break;
                case SlfWDir.YPos:
                    curSW[1] = value;
                    break;
                case SlfWDir.XPos:
                    curSW[0] = value;
                    break;
            }

            // SW = R^T * curSW turns the global components into local ones.
            for (int i = 0; i < 2; i++)
                for (int r = 0; r < 2; r++)
                    SW[i] += RotMatrix[r][i] * curSW[r];

        }

        /// <summary>
        /// A single global component is turned into NDF local components. A moment stays a moment
        /// because R[2][2] is 1.
        /// </summary>
        private double[] GetRotatedLoadValues(double value, Member aMember, LoadDir loadDir)
        {
            double[] rotatedValues = new double[NDF];
            double[] _values = new double[NDF];

            GetRotMatrix(aMember);

            _values[(byte)loadDir] = value;

            for (int i = 0; i < NDF; i++)
                for (int r = 0; r < NDF; r++)
                    rotatedValues[i] += RotMatrix[r][i] * _values[r];

            return rotatedValues;
        }

        /// <summary>
        /// Self weight becomes a full-length local distributed load for each nonzero component. SW
        /// is reused across members because GetRotatedSelfWeight zeroes it first.
        /// </summary>
        private void AsembleSelfWeight(LoadCase CurLoadCase)
        {
            //Calcular las cargas de peso propio para todas las barras
            double[] SW = new double[2];

            for (int i = 0; i < _Model.Struct.NB; i++)
            {
                Member curMember = _Model.Struct.Members[i];
                GetRotatedSelfWeight(CurLoadCase.SelfWeight, curMember, SW);

                for (int j = 0; j < 2; j++)
                {

                    // Components below 1e-5 are skipped, so a horizontal member under vertical
                    // self weight produces only the transverse load.
                    if (Math.Abs(SW[j]) > 0.00001)
                    {
                        MemberDistrLoad curSW = new MemberDistrLoad(curMember, (LoadDir)j, false, true, true,
                                                                    (float)SW[j], (float)SW[j], 0.0F, 1.0F);
                        // The fixed-end vector is kept for the case, because ComputeEndsForces
                        // subtracts it from the member end forces after the solve.
                        double[] fem = GetDistrFixedEndsMoments(curSW);

                        if (fem != null)
                            AllLocalFEMs[CurLoadCaseNumber].Add(new LocalFEM(curMember.Ord, fem));

                        AsembleFEM(fem, curMember);

                    }

                }

            }
        }

        /// <summary>
        /// Each end's local fixed-end vector is rotated to global with R and added into that node's
        /// rows of the current case's load vector.
        /// </summary>
        private void AsembleFEM(double[] aFem, Member aMember)
        {
            int SNo = aMember.SNode.OrdN;
            int ENo = aMember.ENode.OrdN;
            double[] fEmLevGlob = new double[2 * NDF];

            GetRotMatrix(aMember);

            for (int i = 0; i < 2; i++)
                for (int j = 0; j < NDF; j++)
                    for (int r = 0; r < NDF; r++)
                        fEmLevGlob[i * NDF + j] += RotMatrix[j][r] * aFem[i * NDF + r];

            for (int j = 0; j < NDF; j++)
                LoadVectors[CurLoadCaseNumber][SNo * NDF + j] += fEmLevGlob[j];

            for (int j = 0; j < NDF; j++)
                LoadVectors[CurLoadCaseNumber][ENo * NDF + j] += fEmLevGlob[NDF + j];
        }

        /// <summary>
        /// Returns the distance from the member start to the resultant of a linear load over
        /// [sDist, sDist + length]. Values within 0.001 of each other count as uniform. Example:
        /// sValue 0, eValue 2, sDist 0, length 3 gives 2, which is two thirds along the loaded
        /// length.
        /// </summary>
        private float Dtrap(float sValue, float eValue, float sDist, float length)
        {
            //Distancia desde el nodo Inicial al centroide Derecho
            //Devuelve no el centro de la figura, sino el punto donde se aplica la resultante,
            //es decir en el centro diferencial

            if (Math.Abs(sValue - eValue) < 0.001)
                return sDist + length / 2;


            if (sValue > eValue)
                //sValue   eValue
                //
                // |      |    \
                // |      |      \            PorDtTr  = (.../2) * elValorMasPequeño(ret.Dx+L/2)+ ((sValue-eValue)/2)*(ret.Dx+L/3)/(sValue+eValue)
                // |      |        \          /2
                // |      |         \       -------RETORNA  = PorDtTr * 2/(sValue+eValue) --> esta formula se usa para normalizar
                // |      |          \        sValue & eValue
                // | e1   |    e2     \ e3
                // |      |           |
                // |      |           |
                // |      |           |
                //ret.Dx    + L/2
                return (eValue * (sDist + length / 2) + ((sValue - eValue) / 2) * (sDist + length / 3)) / (sValue + eValue) * 2;

            //sValue   eValue
            //
            //   /     |      |
            //  /      |      |
            // /       |      |       PorDtTr  = (.../2) * elValorMasPequeño(ret.Dx+L/2)+ ((eValue-sValue)/2)*(ret.Dx+2*L/3)
            // \       |      |       /2
            //  \      |      |      -------RETORNA  = PorDtTr * 2/(sValue+eValue) --> esta formula se usa para normalizar
            //   \     |      |          sValue & eValue
            // e1 \  e2|      | e3
            //    |    |      |
            //    |    |      |
            //    |    |      |
            // ret.Dx +L/2      |
            //                 centroide del trapecio

            return (sValue * (sDist + length / 2) + ((eValue - sValue) / 2) * (sDist + length / 1.5f)) / (sValue + eValue) * 2;


        }

        /// <summary>
        /// Returns the local fixed-end vector [Ni, Vi, Mi, Nj, Vj, Mj] for a distributed load.
        /// Axial force loads return from the first branch and never reach the shear and moment
        /// part.
        /// </summary>
        private double[] GetDistrFixedEndsMoments(MemberDistrLoad MDL)
        {
            double[] fix = new double[NDF * 2];
            float Length = MDL.Member.Length;
            int ni = 0, nj = 3; // Axial
            int mi = 2, mj = 5; // Cortante y Momento
            for (int i = 0; i < fix.Length; i++)
                fix[i] = 0.0f;

            // The total load is split by the lever rule about the resultant. Example: uniform 2
            // over the whole of L = 4 gives a total of 8 with the resultant at 2, so 4 goes to
            // each end.
            if (MDL.IsAForce && MDL.Dir == LoadDir.DirX)
            {
                // Carga Axial
                fix[ni] = (((MDL.SValue + MDL.EValue) / 2) * MDL.Length * (Length - Dtrap(MDL.SValue, MDL.EValue, MDL.SDist, MDL.Length))) / Length;
                fix[nj] = ((MDL.SValue + MDL.EValue) / 2) * MDL.Length - fix[ni];
                // An axial release at one end sends the whole axial share to the other end. If
                // both ends are released, the second block moves it all back to the start.
                if (MDL.Member.SReleases.HasFlag(DOF.Dx))
                {
                    //Viga biarticulada
                    fix[nj] += fix[ni];
                    fix[ni] = 0.0F;
                }

                if (MDL.Member.EReleases.HasFlag(DOF.Dx))
                {
                    //Viga biarticulada
                    fix[ni] += fix[nj];
                    fix[nj] = 0.0F;
                }
                return fix;
            }
            else
            {
                // Carga Variable Transversal y/o axial
                //Coeficientes para las cargas Variables

                //Término independiente que acompaña al factor P
                double D = MDL.SDist + MDL.Length;

                //D - Larg = Distancia desde el final de la carga hasta el nodo final
                double Dn = Length - MDL.SDist;

                //D - Dn = Largo total - Distancia al final de la carga
                double DnD = Length - D;
                // D is the distance from the start node to the load end, Dn = L - SDist and DnD =
                // L - D. Example: L = 6, SDist 1 and load length 3 give D = 4, Dn = 5 and DnD = 2.
                double EMenosS = MDL.EValue - MDL.SValue;

                double Dnc = Dn * Dn * Dn, Dnd = Dnc * Dn, Dnf = Dnd * Dn, DnDc = DnD * DnD * DnD, DnDd = DnDc * DnD, DnDf = DnDd * DnD;
                double LargC = Length * Length;

                double A = MDL.SDist, B = MDL.Length;

                // With both rotations released the member cannot hold end moments, so whatever the
                // load, Mi and Mj stay zero.
                if (MDL.Member.SReleases.HasFlag(DOF.Gz) && MDL.Member.EReleases.HasFlag(DOF.Gz))
                {
                    //Viga biarticulada
                    fix[mi] = 0.0F;
                    fix[mj] = 0.0F;
                }
                else
                {
                    if (MDL.IsAForce)
                    {
                        //Carga Axial variable
                        double Vij = ((-MDL.SValue) * MDL.Length * (D - (MDL.Length / 2)) - (EMenosS) * (D - (MDL.Length / 3)) * MDL.Length / 2) / Length;
                        double Vji = -Vij - (MDL.SValue * MDL.Length) - EMenosS * MDL.Length / 2;
                        //Mij
                        double Mij = -(Vji * LargC / 6 + MDL.SValue * Dnd / 24 / Length + EMenosS * Dnf / MDL.Length / 120 / Length - MDL.EValue * DnDd / 24 / Length - EMenosS * DnDf / MDL.Length / 120 / Length);
                        //Mji
                        double Mji = Mij + (Vji * LargC / 2 + MDL.SValue * Dnc / 6 + EMenosS * Dnd / MDL.Length / 24 - MDL.EValue * DnDc / 6 - EMenosS * DnDd / MDL.Length / 24);
                        // These moments feed the shear correction further down, so the order of
                        // the two stages matters.
                        fix[mi] = 2 / Length * (2 * Mij + Mji);
                        fix[mj] = 2 / Length * (2 * Mji + Mij);
                    }
                    else
                    {
                        //Momento distribuido: los del momento concentrado, integrados sobre la carga (Simpson es exacto, el integrando es cúbico)
                        Func<double, double> Gi = x => 1 - 4 * x / Length + 3 * x * x / LargC;
                        // Gi and Gj give the fixed-end moments of a unit concentrated moment at x,
                        // the same formulas GetConcFixedEndsForces uses. Example: x = 0 gives Gi =
                        // 1 and Gj = 0, and x = L gives Gi = 0 and Gj = 1.
                        Func<double, double> Gj = x => (3 * x - 2 * Length) * x / LargC;
                        //Mij
                        fix[mi] = B / 6 * (MDL.SValue * Gi(A) + 2 * (MDL.SValue + MDL.EValue) * Gi(A + B / 2) + MDL.EValue * Gi(A + B));
                        //Mji
                        fix[mj] = B / 6 * (MDL.SValue * Gj(A) + 2 * (MDL.SValue + MDL.EValue) * Gj(A + B / 2) + MDL.EValue * Gj(A + B));
                    }

                    // A rotation release at one end zeroes that moment and carries half of it,
                    // with opposite sign, to the other end, which is the carry-over of a prismatic
                    // member.
                    if (MDL.Member.SReleases.HasFlag(DOF.Gz))
                    {
                        fix[mj] -= 0.5 * fix[mi];
                        fix[mi] = 0.0;
                    }
                    else if (MDL.Member.EReleases.HasFlag(DOF.Gz))
                    {
                        fix[mi] -= 0.5 * fix[mj];
                        fix[mj] = 0.0;
                    }

                }

                // Carga Variable Transversal (Empotrada o simplemente vinculada a un lado)

                ni = 1; nj = 4;
                mi = 2; mj = 5;
                // Shears come after the moments because they include the correction (Mi + Mj) / L.
                // When the end moments are equal and opposite, as for a symmetric load on a fixed
                // beam, that correction is zero.
                if (MDL.IsAForce)
                {
                    // End j takes the moment of the load about the start divided by L, and the
                    // start takes the rest, as in a simply supported beam.
                    fix[nj] = ((MDL.SValue * MDL.Length * (MDL.SDist + MDL.Length / 2) + ((MDL.EValue - MDL.SValue) / 2) * MDL.Length * (MDL.SDist + 2 * MDL.Length / 3)) / Length);
                    fix[ni] = ((MDL.SValue + MDL.EValue) / 2) * MDL.Length - fix[nj];
                    fix[ni] = fix[ni] + (fix[mi] + fix[mj]) / Length;
                    fix[nj] = fix[nj] - (fix[mi] + fix[mj]) / Length;

                }
                else
                {
                    //Viy: el momento total de la carga y los de los extremos, como en el momento concentrado
                    fix[ni] = (-(MDL.SValue + MDL.EValue) / 2 * B + fix[mi] + fix[mj]) / Length;

                    //Vjy
                    fix[nj] = -fix[ni];

                }
                
                // A transverse release at the start moves the start shear to end j. Its moment V *
                // L is taken by whichever end keeps its rotation, or split in halves if neither
                // end is released.
                if (MDL.Member.SReleases.HasFlag(DOF.Dy))
                {
                    if (MDL.Member.SReleases.HasFlag(DOF.Gz))
                    {
                        fix[mj] = fix[mj] - fix[ni] * Length;
                    }
                    else if (MDL.Member.EReleases.HasFlag(DOF.Gz))
                    {
                        fix[mi] = fix[mi] - fix[ni] * Length;
                    }
                    else
                    {
                        //Viga biarticulada sin rotula
                        fix[mi] = fix[mi] - 0.5 * fix[ni] * Length;
                        fix[mj] = fix[mj] - 0.5 * fix[ni] * Length;
                    }

                    fix[nj] = fix[ni] + fix[nj];
                    fix[ni] = 0.0;
                }
                else if (MDL.Member.EReleases.HasFlag(DOF.Dy))
                {
                    // This mirrors the start-release case with the signs reversed, because the
                    // shear is moved from end j to the start.
                    if (MDL.Member.EReleases.HasFlag(DOF.Gz))
                    {
                        fix[mi] = fix[mi] + fix[nj] * Length;
                    }
                    else if (MDL.Member.SReleases.HasFlag(DOF.Gz))
                    {
                        fix[mj] = fix[mj] + fix[nj] * Length;
                    }
                    else
                    {
                        fix[mi] = fix[mi] + 0.5 * fix[nj] * Length;
                        fix[mj] = fix[mj] + 0.5 * fix[nj] * Length;
                    }

                    fix[ni] = fix[ni] + fix[nj];
                    fix[nj] = 0.0;
                }

                return fix;
            }

        }

        private void AsembleMemberDistrLoads(LoadCase LC)
        {
            //Poner las cargas sobre las barras del sistema
            //Las cargas deben ser convertidas a cargas sobre los nodos vecinos de acuerdo a la barra a la que pertenecen
            for (int j = 0; j < LC.MemberDistrLoads.Count; j++)
            {
                MemberDistrLoad myDistrLoad = LC.MemberDistrLoads[j];

                Member curMember = myDistrLoad.Member;

                if (myDistrLoad.IsGlobal)
                {
                    double[] rotatedValues = GetRotatedLoadValues(myDistrLoad.SValue, curMember, myDistrLoad.Dir);
                    double[] rotatedEValues = GetRotatedLoadValues(myDistrLoad.EValue, curMember, myDistrLoad.Dir);
                    for (int i = 0; i < NDF; i++)
                    {
                        if (Math.Abs(rotatedValues[i]) > 0.00001F || Math.Abs(rotatedEValues[i]) > 0.00001F)
                        {
                            MemberDistrLoad curDistrLoad = new MemberDistrLoad(myDistrLoad)
                            {
                                IsGlobal = false,
                                Dir = (LoadDir)i,
                                SValue = (float)rotatedValues[i],
                                EValue = (float)rotatedEValues[i]
                            };
                            double[] fem = GetDistrFixedEndsMoments(curDistrLoad);

                            if (fem != null)
                                AllLocalFEMs[CurLoadCaseNumber].Add(new LocalFEM(curMember.Ord, fem));

                            AsembleFEM(fem, curMember);

                        }

                    }

                }
                else
                {
                    double[] fem = GetDistrFixedEndsMoments(myDistrLoad);

                    if (fem != null)
                        AllLocalFEMs[CurLoadCaseNumber].Add(new LocalFEM(curMember.Ord, fem));

                    AsembleFEM(fem, curMember);
                }
            }
        }

        /// <summary>
        /// Same vector layout as the distributed case, for a point load at Dist from the start.
        /// Example of the axial lever rule: P = 10 at Dist 1 on L = 4 gives 7.5 at the start and
        /// 2.5 at the end.
        /// </summary>
        private double[] GetConcFixedEndsForces(MemberConcLoad MCL)
        {
            double[] fix = new double[NDF * 2];
            double Length = MCL.Member.Length;

            int ni = 0, nj = 3; //Axial
            int mi = 2, mj = 5; //Cortante y momento

            double DistSED = MCL.Dist;
            double DnD = Length - DistSED;

            if (MCL.IsAForce && MCL.Dir == LoadDir.DirX)
            {
                //Carga Axial
                fix[ni] = MCL.Value * DnD / Length;
                fix[nj] = MCL.Value * DistSED / Length;
                if (MCL.Member.SReleases.HasFlag(DOF.Dx))
                {
                    //Viga biarticulada
                    fix[nj] += fix[ni];
                    fix[ni] = 0;
                }

                if (MCL.Member.EReleases.HasFlag(DOF.Dx))
                {
                    //Viga biarticulada
                    fix[ni] += fix[nj];
                    fix[nj] = 0;
                }

            }
            else
            {
                //Carga concentrada transversal y/o axial
                if (MCL.Member.SReleases.HasFlag(DOF.Gz) && MCL.Member.EReleases.HasFlag(DOF.Gz))
                {
                    //Viga biarticulada
                    fix[mi] = 0.0;
                    fix[mj] = 0.0;
                }
                else
                {
                    if (MCL.IsAForce)
                    {
                        //Concentrada normal
                        fix[mi] = MCL.Value * DistSED * DnD * DnD / Length / Length;
                        // These are the fixed-fixed moments P a b^2 / L^2 and -P a^2 b / L^2.
                        // Example: P = 10, a = 1, b = 3 and L = 4 give 5.625 and -1.875.
                        fix[mj] = -MCL.Value * DistSED * DistSED * DnD / Length / Length;
                    }
                    else
                    {
                        //Concentrada transversal
                        fix[mi] = -MCL.Value / Length / Length * (4 * Length * DistSED - 3 * DistSED * DistSED - Length * Length);
                        // A concentrated moment M at a gives M * Gi(a) and M * Gj(a), the same
                        // functions the distributed moment integrates.
                        fix[mj] = -MCL.Value / Length / Length * (2 * Length * DistSED - 3 * DistSED * DistSED);
                    }

                    // Carry-over of half the released moment, as in the distributed case.
                    if (MCL.Member.SReleases.HasFlag(DOF.Gz))
                    {
                        fix[mj] = fix[mj] - 0.5 * fix[mi];
                        fix[mi] = 0.0;
                    }

                    else if (MCL.Member.EReleases.HasFlag(DOF.Gz))
                    {
                        fix[mi] = fix[mi] - 0.5 * fix[mj];
                        fix[mj] = 0.0;
                    }

                }

                ni = 1; nj = 4;
                mi = 2; mj = 5;
                if (MCL.IsAForce)
                {
                    // Simple beam shares first, then the end-moment correction at the next step.
                    // Example continued: 7.5 and 2.5 become 8.4375 and 1.5625, the fixed-fixed
                    // reactions P b^2 (3a + b) / L^3 and the rest.
                    fix[ni] = MCL.Value * (Length - DistSED) / Length;
                    fix[nj] = MCL.Value - fix[ni];
                }
                else
                {
                    // A concentrated moment alone gives the couple -M / L and M / L before the
                    // correction.
                    fix[ni] = -MCL.Value / Length;
                    fix[nj] = MCL.Value / Length;
                }

                // Unlike the distributed version, the correction here applies to both force and
                // moment loads.
                fix[ni] = fix[ni] + (fix[mi] + fix[mj]) / Length;
                fix[nj] = fix[nj] - (fix[mi] + fix[mj]) / Length;
                if (MCL.Member.SReleases.HasFlag(DOF.Dy))
                {
                    if (MCL.Member.SReleases.HasFlag(DOF.Gz))
                    {
                        fix[mj] = fix[mj] - fix[ni] * Length;
                    }
                    else if (MCL.Member.EReleases.HasFlag(DOF.Gz))
                    {
                        fix[mi] = fix[mi] - fix[ni] * Length;
                    }
                    else
                    {
                        //Viga biarticulada sin rotula
                        fix[mi] = fix[mi] - 0.5 * fix[ni] * Length;
                        fix[mj] = fix[mj] - 0.5 * fix[ni] * Length;
                    }

                    fix[nj] = fix[ni] + fix[nj];
                    fix[ni] = 0.0;
                }
                else if (MCL.Member.EReleases.HasFlag(DOF.Dy))
                {
                    if (MCL.Member.EReleases.HasFlag(DOF.Gz))
                    {
                        fix[mi] = fix[mi] + fix[nj] * Length;
                    }
                    else if (MCL.Member.SReleases.HasFlag(DOF.Gz))
                    {
                        fix[mj] = fix[mj] + fix[nj] * Length;
                    }
                    else
                    {
                        fix[mi] = fix[mi] + 0.5 * fix[nj] * Length;
                        fix[mj] = fix[mj] + 0.5 * fix[nj] * Length;
                    }

                    fix[ni] = fix[ni] + fix[nj];
                    fix[nj] = 0.0;
                }

            }

            return fix;
        }

        private void AsembleMemberConcLoads(LoadCase LC)
        {
            double[] rotatedValues;
            double[] fem;
            //Poner las cargas sobre las barras del sistema
            //Las cargas deben ser convertidas a cargas sobre los nodos vecinos de acuerdo a la barra a la que pertenecen
            for (int j = 0; j < LC.MemberConcLoads.Count; j++)
            {
                MemberConcLoad myConcLoad = LC.MemberConcLoads[j];

                Member curMember = myConcLoad.Member;

                if (myConcLoad.IsGlobal)
                {
                    rotatedValues = GetRotatedLoadValues(myConcLoad.Value, curMember, myConcLoad.Dir);
                    for (int i = 0; i < NDF; i++)
                    {
                        if (Math.Abs(rotatedValues[i]) > 0.00001F)
                        {
                            MemberConcLoad curConcLoad = new MemberConcLoad(myConcLoad)
                            {
                                IsGlobal = false,
                                Dir = (LoadDir)i,
                                Value = (float)rotatedValues[i]
                            };
                            fem = GetConcFixedEndsForces(curConcLoad);

                            if (fem != null)
                                AllLocalFEMs[CurLoadCaseNumber].Add(new LocalFEM(curMember.Ord, fem));

                            AsembleFEM(fem, curMember);

                        }

                    }

                }
                else
                {
                    fem = GetConcFixedEndsForces(myConcLoad);

                    if (fem != null)
                        AllLocalFEMs[CurLoadCaseNumber].Add(new LocalFEM(curMember.Ord, fem));

                    AsembleFEM(fem, curMember);
                }
            }
        }

        /// <summary>
        /// The mean temperature gives an axial fixed force of -alpha * dT * E * A at the start and
        /// the opposite at the end. The gradient gives alpha * (Ttop - Tbottom) / H * E * I.
        /// Example: alpha 1e-5, mean change 20, E 2e8 and A 0.01 give -400 and 400.
        /// </summary>
        private double[] GetThermalEndsMoments(MemberThermalLoad MTL)
        {
            double[] fix = new double[NDF * 2];
            double Length = MTL.Member.Length;
            Material Mat = MTL.Member.Mat;
            Section Sec = MTL.Member.Sec;
            int ni = 0, nj = 3; // Axial
            for (int i = 0; i < fix.Length; i++)
                fix[i] = 0.0;

            fix[ni] = -Mat.ThermCoeff * (MTL.TopValue + MTL.BottomValue) / 2 * Mat.E * Sec.A;
            fix[nj] = -fix[ni];
            if (MTL.Member.SReleases.HasFlag(DOF.Dx))
            {
                //Viga biarticulada
                fix[nj] += fix[ni];
                fix[ni] = 0.0F;
            }

            if (MTL.Member.EReleases.HasFlag(DOF.Dx))
            {
                //Viga biarticulada
                fix[ni] += fix[nj];
                fix[nj] = 0.0F;
            }

            int mi = 2, mj = 5; // Cortante y Momento

            if (MTL.Member.SReleases.HasFlag(DOF.Gz) && MTL.Member.EReleases.HasFlag(DOF.Gz))
            {
                //Viga biarticulada
                fix[mi] = 0.0F;
                fix[mj] = 0.0F;
            }
            else
            {
                // A section with H <= 0 gets no gradient moment.
                fix[mi] = Sec.H > 0 ? Mat.ThermCoeff * (MTL.TopValue - MTL.BottomValue) / Sec.H * Mat.E * Sec.I : 0.0;
                fix[mj] = -fix[mi];

                if (MTL.Member.SReleases.HasFlag(DOF.Gz))
                {
                    fix[mj] = fix[mj] - 0.5 * fix[mi];
                    fix[mi] = 0.0;
                }

                else if (MTL.Member.EReleases.HasFlag(DOF.Gz))
                {
                    fix[mi] = fix[mi] - 0.5 * fix[mj];
                    fix[mj] = 0.0;
                }

            }

            ni = 1; nj = 4;
            mi = 2; mj = 5;
            // signY = -1 and signYphi = +1 give the same signs as the explicit minus and plus used
            // in the distributed and concentrated versions.
            float signY = -1.0F, signYphi = 1.0F;
            // With no rotation release Mj = -Mi, so these shears are 0. They only appear once a
            // rotation release has changed the moments.
            fix[ni] = (fix[mi] + fix[mj]) / Length;
            fix[nj] = -fix[ni];

            if (MTL.Member.SReleases.HasFlag(DOF.Dy))
            {
                if (MTL.Member.SReleases.HasFlag(DOF.Gz))
                {
                    fix[mj] += signY * fix[ni] * Length;
                }
                else if (MTL.Member.EReleases.HasFlag(DOF.Gz))
                {
                    fix[mi] += signY * fix[ni] * Length;
                }
                else
                {
                    //Viga biarticulada sin rotula
                    fix[mi] += signY * 0.5F * fix[ni] * Length;
                    fix[mj] += signY * 0.5F * fix[ni] * Length;
                }

                fix[nj] = fix[ni] + fix[nj];
                fix[ni] = 0.0;
            }
            else if (MTL.Member.EReleases.HasFlag(DOF.Dy))
            {
                if (MTL.Member.EReleases.HasFlag(DOF.Gz))
                {
                    fix[mi] += signYphi * fix[nj] * Length;
                }
                else if (MTL.Member.SReleases.HasFlag(DOF.Gz))
                {
                    fix[mj] += signYphi * fix[nj] * Length;
                }
                else
                {
                    fix[mi] += signYphi * 0.5F * fix[nj] * Length;
                    fix[mj] += signYphi * 0.5F * fix[nj] * Length;
                }

                fix[ni] = fix[ni] + fix[nj];
                fix[nj] = 0.0;
            }

            return fix;
        }

        private void AsembleMemberThermalLoads(LoadCase LC)
        {
            //Poner las cargas sobre las barras del sistema
            //Las cargas deben ser convertidas a cargas sobre los nodos vecinos de acuerdo a la barra a la que pertenecen
            for (int j = 0; j < LC.MemberThermalLoads.Count; j++)
            {
                MemberThermalLoad myThermalLoad = LC.MemberThermalLoads[j];

                Member curMember = myThermalLoad.Member;

                // Thermal end forces are stored and assembled like mechanical fixed-end forces, so
                // they are subtracted again in ComputeEndsForces.
                double[] fem = GetThermalEndsMoments(myThermalLoad);

                if (fem != null)
                    AllLocalFEMs[CurLoadCaseNumber].Add(new LocalFEM(curMember.Ord, fem));

                AsembleFEM(fem, curMember);

            }
        }

        /// <summary>
        /// The lists are appended to and never cleared here, so list index k matches load case k
        /// only when this runs once per Solver.
        /// </summary>
        public bool ComputeLoadVectors()
        {
            for (int k = 0; k < _Model.LoadCasesToSolve.Count(); k++)
            {
                LoadVectors.Add(new double[_Model.Struct.NumbOfEq]);
                GlobalEquilibrium.Add(new double[NDF]);
                AllLocalFEMs.Add(new List<LocalFEM>());

                LoadCase curLoadCase = _Model.LoadCasesToSolve[k];
                // This must be set before the assemble calls, which index the per-case lists with
                // it.
                CurLoadCaseNumber = _Model.LoadCasesToSolve.IndexOf(curLoadCase);

                AsembleNodeLoads(curLoadCase);
                if (curLoadCase.SelfWeight != SlfWDir.None)
                    AsembleSelfWeight(curLoadCase);
                AsembleMemberDistrLoads(curLoadCase);
                AsembleMemberConcLoads(curLoadCase);
                AsembleMemberThermalLoads(curLoadCase);

                // The sums are taken after every load is assembled, including equivalent fixed-end
                // loads, and before the solve overwrites the vector with displacements.
                InitializeEquilibrium(CurLoadCaseNumber);

            }

            return true;
        }

        /// <summary>
        /// Sums Fx, Fy and the total moment about the origin, where a force adds -Fx * y + Fy * x.
        /// Example: Fy = 10 at x = 2 adds 20 to the moment.
        /// </summary>
        private void InitializeEquilibrium(int LCN)
        {
            foreach (Node aNode in _Model.Struct.Nodes)
            {
                for (int i = 0; i < NDF; i++)
                {
                    GlobalEquilibrium[LCN][i] += LoadVectors[LCN][aNode.OrdN * NDF + i];
                }
                GlobalEquilibrium[LCN][NDF - 1] += -LoadVectors[LCN][aNode.OrdN * NDF] * aNode.Y + LoadVectors[LCN][aNode.OrdN * NDF + 1] * aNode.X;
            }
        }

        /// <summary>
        /// Assembly must come first because a zero diagonal marks a degree for exclusion. The
        /// support rows must be copied before Triangulate overwrites Rk in place.
        /// </summary>
        public bool ComputeSStiffnessMatrix()
        {
            //Inicializar la matriz de rigideces del sistema Rk
            IESM = new bool[NECU];
            Rk = new double[NECU][];

            for (int i = 0; i < NECU; i++)
            {
                Rk[i] = new double[NANCHO];
                // Every equation starts included. Supports and zero diagonals exclude equations
                // below, and Triangulate may exclude more.
                IESM[i] = true;
            }

            //Montage de la matriz de rigidez K del sistema, aplicando la compatibilidad de deformaciones
            //El nuevo algoritmo puede calcular estructuras en las que la secuencia de los elementos presenta saltos

            AsembleMembersStiffnessMatrices();

            //Aplicar las restricciones de apoyos (desacoplandolas o poniendo ceros en los renglones y 1 en la diagonal)

            ApplySupportsRestrictions();

            //Obtener los coeficientes de las restricciones empotradas
            GetRestrictedDegreeCoeffs();

            //La informacion de las restricciones de desplazamiento diferentes de cero no están almacenadas
            //en ninguna parte, pero se van a necesitar despues para calcular las reacciones, y la matriz de una vez
            //se va destruyendo. Hay que guardar la informacion antes de que se destruya.

            return true;
        }

        /// <summary>
        /// The row of an excluded support degree is rebuilt from band storage. Entries left of the
        /// diagonal are read by symmetry from earlier rows, and entries on and right of it from its
        /// own row.
        /// </summary>
        private void GetRestrictedDegreeCoeffs()
        {
            SupportEquationsCoeffs = new Dictionary<int, DegreeCoeffs>();

            foreach (var support in _Model.Struct.Supports)
            {
                for (int i = 0; i < NDF; i++)
                {
                    int curEq = support.OrdN * NDF + i;
                    // Only excluded degrees get a row. Spring supports stay included and are
                    // skipped.
                    if (IESM[curEq])
                        continue;
                    DegreeCoeffs curDegCoeffs = new DegreeCoeffs(support.OrdN * NDF + i, NECU, NANCHO);
                    for (int j = curDegCoeffs.FirstCoeffDegree; j < curEq; j++)
                        curDegCoeffs.Coeffs[j - curDegCoeffs.FirstCoeffDegree] = Rk[j][curEq - j];
                    for (int j = curEq; j < (curEq + NANCHO > NECU ? NECU : curEq + NANCHO); j++)
                        curDegCoeffs.Coeffs[j - curDegCoeffs.FirstCoeffDegree] = Rk[curEq][j - curEq];

                    // Dictionary.Add throws ArgumentException if the same equation comes twice,
                    // for example when a node appears twice in Supports.
                    SupportEquationsCoeffs.Add(curDegCoeffs.Eq, curDegCoeffs);
                }
            }


        }

        private void ApplySupportsRestrictions()
        {
            // Spring stiffness for rotation is given per input angle unit, and this factor
            // converts it to the radian-based units of the matrix.
            float ToRadians = Units.RotationalStiffness.ConversionFactor(_Model.InputUnits, WithRadiansUnits);

            foreach (Node aNode in _Model.Struct.Nodes)
            {
                for (int i = 0; i < NDF; i++)
                {
                    int curEq = aNode.OrdN * NDF + i;
                    // Degree i maps to flag bit 2^i, so i = 0, 1 and 2 give flags 1, 2 and 4.
                    SpringSupport custSup = _Model.Struct.SpringSupportAtNode(aNode, (DOF)(byte)Math.Pow(2, i));
                    if (custSup != null)
                    {
                        // A spring adds its stiffness to the diagonal and keeps the degree in the
                        // system. Because of the else-if, a spring takes precedence over a
                        // restraint flag on the same degree.
                        Rk[curEq][0] += (i == NDF - 1) ? custSup.Stiffness * ToRadians : custSup.Stiffness;
                    }
                    else if (((byte)Math.Pow(2, i) & (byte)aNode.Restr) != 0 || Rk[curEq][0] == 0)
                    {
                        //Desacoplo la línea i del nodo aNode
                        IESM[curEq] = false;
                    }
                }
            }

        }
        
        /// <summary>
        /// Every member is assembled into Rk, and then MinAllowedInMainDiag is reset to negative
        /// infinity so that Triangulate can take the largest diagonal as its starting point.
        /// </summary>
        private void AsembleMembersStiffnessMatrices()
        {
            for (int i = 0; i < _Model.Struct.Members.Count; i++)
            {
                Member curMember = _Model.Struct.Members[i];
                AsembleMemberMatrix(curMember.SNode.OrdN, curMember.ENode.OrdN, GetGlobalStiffMatrix(curMember));
            }
            //Inicializar el valor máximo de MinAllowedInMainDiag.  
            MinAllowedInMainDiag = double.NegativeInfinity;
        }

        /// <summary>
        /// K(p, q) with q &gt;= p is stored at Rk[p][q - p]. Diagonal blocks add only their upper
        /// triangle, and the coupling block always goes into the rows of the lower-numbered node.
        /// </summary>
        private void AsembleMemberMatrix(int sNode, int eNode, double[][] aMatrix)
        {
            //Asemblar la matriz aMatrix en la matriz de rigidez del sistema Rk
            //Convertir la matriz que entra ya rotada, aMatriz, de coordenadas locales a globales como una matriz dispersa
            //aMatrix[i][j], va en Rk[sNode][j-i]  if(i<=j) ó Rk[eNode][j-i] if(i>j)

            int[] endNodes = new int[2];
            int MayorNodo, MenorNodo;

            if (sNode < eNode)
            {
                MenorNodo = sNode;
                MayorNodo = eNode;
            }
            else
            {
                MenorNodo = eNode;
                MayorNodo = sNode;
            }

            endNodes[0] = sNode;
            endNodes[1] = eNode;

            //Secciones en la diagonal de rigideces del sistema
            for (int k = 0; k < 2; k++)
                for (int i = 0; i < NDF; i++)
                    for (int j = i; j < NDF; j++)
                        Rk[endNodes[k] * NDF + i][j - i] += aMatrix[k * NDF + i][k * NDF + j];

            // When the start node is the higher one, the transposed block aMatrix[NDF + i][j] is
            // used. Example: nodes 1 and 3 with NDF 3 reach column offset 8, so NANCHO must be at
            // least 9, which means NodalBandWidth must be at least the node difference plus one.
            for (int i = 0; i < NDF; i++)
                for (int j = 0; j < NDF; j++)
                    Rk[MenorNodo * NDF + i][MayorNodo * NDF +j - MenorNodo * NDF - i] += ((sNode < eNode) ? aMatrix[i][NDF + j] : aMatrix[NDF + i][j]);

        }


        private double[][] GetGlobalStiffMatrix(Member MemberN)
        {
            //Calcular la matriz de rigidez de la barra 'nBarra'
            //Paso 1. Calcular matriz de la barra en los ejes locales
            //Paso 2. Rotar la matriz a los ejes globales

            try
            {
                double[][] matrix = GetLocalStiffMatrix(MemberN);

                // RotateMatrix uses the shared RotMatrix, so it has to be filled for this member
                // right here. Any exception yields null.
                GetRotMatrix(MemberN);
                RotateMatrix(matrix);

                return matrix;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Each of the four NDF x NDF blocks becomes R * K_block * R^T. The K * R^T product is kept
        /// in tempMatrix so the block can be cleared and rewritten in place.
        /// </summary>
        private void RotateMatrix(double[][] matrix)
        {
            /*
             * Multiplica la matriz cuadrada 'matrix' por las matrices de rotacion RotMatrix indicadas
             * y almacena el resultado en la matriz recibida
             * matrix <= [RotMatrix] * matrix * [RotMatrix]' 
             *   [RotMatrix]' es la matriz transpuesta de [RotMatrix]
             * el orden de la matriz cuadrada es 2*NDF (Numero de dimensiones por barra por dos extremos por barra)
            */
            double[][] tempMatrix = new double[2 * NDF][];
            for (int i = 0; i < 2 * NDF; i++)
                tempMatrix[i] = new double[2 * NDF];

            //Efectuar la multiplicación [RotMatrix] * matrix * [RotMatrix]'
            for (int i = 0; i < 2; i++)
                for (int j = 0; j < 2; j++)
                {   //Multiplico cada submatriz * [RotMatrix]'
                    for (int r = 0; r < NDF; r++)
                        for (int k = 0; k < NDF; k++)
                            for (int c = 0; c < NDF; c++)
                                tempMatrix[i * NDF + r][j * NDF + k] += matrix[i * NDF + r][j * NDF + c] * RotMatrix[k][c];

                    //Limpio la submatriz de la matriz original antes de llenarla con el resultado
                    for (int r = 0; r < NDF; r++)
                        for (int k = 0; k < NDF; k++)
                            matrix[i * NDF + r][j * NDF + k] = 0.0;

                    for (int r = 0; r < NDF; r++)
                        for (int k = 0; k < NDF; k++)
                            for (int t = 0; t < NDF; t++)
                                matrix[i * NDF + r][j * NDF + k] += RotMatrix[r][t] * tempMatrix[i * NDF + t][j * NDF + k];
                }
        }

        private double[][] GetLocalStiffMatrix(Member Member)
        {
            try
            {
                /*Calcula la matriz de rigideces de la barra Member en ejes locales*/

                double[][] rigMatrixLoc = new double[2 * NDF][];

                for (int i = 0; i < 2 * NDF; i++)
                    rigMatrixLoc[i] = new double[2 * NDF];

                double L = Member.Length;
                double Phi = 0.0;
                double E = Member.Mat.E;
                double EI = E * Member.Sec.I;
                double A = Member.Sec.A;
                double Ay = Member.Sec.Ay;
                double G = Member.Mat.G;

                // Phi adds shear deformation. Ay <= 0 leaves Phi at 0, which gives plain bending
                // stiffness.
                if (Ay > 0)
                    Phi = 12 * EI / (Math.Pow(L, 2) * G * Ay);

                rigMatrixLoc[0][0] = E * A / L;
                rigMatrixLoc[0][3] = -rigMatrixLoc[0][0];
                //
                rigMatrixLoc[3][0] = rigMatrixLoc[0][3];
                rigMatrixLoc[3][3] = rigMatrixLoc[0][0];
                //
                rigMatrixLoc[1][1] = 12 * EI / (Math.Pow(L, 2) * L) * (1 / (1 + Phi));
                rigMatrixLoc[1][2] = 6 * EI / Math.Pow(L, 2) * (1 / (1 + Phi));
                rigMatrixLoc[1][4] = -rigMatrixLoc[1][1];
                rigMatrixLoc[1][5] = rigMatrixLoc[1][2];
                //
                rigMatrixLoc[2][1] = rigMatrixLoc[1][2];
                // With Phi = 0 this term is 4EI/L and the coupling term below is 2EI/L. Per end
                // the degree order is axial, transverse, rotation.
                rigMatrixLoc[2][2] = (4 * EI / L) * (1 / (1 + Phi)) * (1 + Phi / 4);
                rigMatrixLoc[2][4] = -rigMatrixLoc[1][2];
                rigMatrixLoc[2][5] = (2 * EI / L) * (1 / (1 + Phi)) * (1 - Phi / 2);
                //
                rigMatrixLoc[4][1] = rigMatrixLoc[1][4];
                rigMatrixLoc[4][2] = rigMatrixLoc[2][4];
                rigMatrixLoc[4][4] = rigMatrixLoc[1][1];
                rigMatrixLoc[4][5] = -rigMatrixLoc[1][2];
                //
                rigMatrixLoc[5][1] = rigMatrixLoc[1][5];
                rigMatrixLoc[5][2] = rigMatrixLoc[2][5];
                rigMatrixLoc[5][4] = rigMatrixLoc[4][5];
                rigMatrixLoc[5][5] = rigMatrixLoc[2][2];

                //Muy complicado: Acondicionar la matriz por rotulas, reduciendo la matriz por liberacion
                DOF[] releases = { Member.SReleases, Member.EReleases };
                //
               for (int r = 0; r < 2; r++)
                {
                    // Released degrees are condensed out in the order Dx, Dy, Gz, first at the
                    // start and then at the end.
                    if (releases[r] != DOF.None)
                    {
                        if (releases[r].HasFlag(DOF.Dx))
                        {
                            ReleaseDOF(rigMatrixLoc, r * NDF);
                        }
                        if (releases[r].HasFlag(DOF.Dy))
                        {
                            ReleaseDOF(rigMatrixLoc, r * NDF + 1);
                        }
                        if (releases[r].HasFlag(DOF.Gz))
                        {
                            ReleaseDOF(rigMatrixLoc, r * NDF + 2);
                        }
                       
                    }
                }

                return rigMatrixLoc;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Static condensation removes degree deg by one Gauss step and then zeroes its row and
        /// column. Example: releasing the end rotation of a beam without shear deformation turns
        /// 4EI/L at the other end into 4EI/L - (2EI/L)^2 / (4EI/L) = 3EI/L.
        /// </summary>
        private void ReleaseDOF(double[][] rigMatrix, int deg)
        {
            // A pivot of zero or less, such as one already released, leaves the matrix unchanged.
            if (rigMatrix[deg][deg] <= 0)
                return;

            double factor;
            for (int i = 0; i < 2 * NDF; i++)
            {
                // Row deg is read but not changed inside this loop, so every factor uses the
                // original pivot row.
                factor = rigMatrix[i][deg] / rigMatrix[deg][deg];
                if (i != deg)
                    for (int j = 0; j < 2 * NDF; j++)
                    {
                        if (j == deg)
                            rigMatrix[i][j] = 0.0;
                        else rigMatrix[i][j] -= factor * rigMatrix[deg][j];
                    }
            }
            for (int i = 0; i < 2 * NDF; i++)
                rigMatrix[deg][i] = 0.0;
        }

        /// <summary>
        /// In-place Cholesky on the band, K = U^T U, with U stored in Rk. A pivot below the largest
        /// diagonal divided by 1e9 excludes that equation as part of a mechanism. Example: a
        /// largest diagonal of 2e6 gives a threshold of 2e-3.
        /// </summary>
        public bool Triangulate()
        {
            for (int i = 0; i < NECU; i++)
            {
                if (Rk[i][0] > MinAllowedInMainDiag)
                    MinAllowedInMainDiag = Rk[i][0];
            }

            MinAllowedInMainDiag /= 1e9;

            double sumaAux;
            int k, l; //limites variación acumulador
            bool alreadyReported = false;
            for (int n = 0; n < NECU; n++)
            {

                if (IESM[n])
                {
                    // CALCULA VALOR MAIN DIAG
                    sumaAux = 0.0;
                    // Rows more than NANCHO - 1 above n have no entry in column n.
                    k = (n < NANCHO) ? 0 : (n - NANCHO + 1);
                    for (int j = k; j < n; j++) 
                    {

                        if (IESM[j] && Rk[j][n - j] != 0)
                            sumaAux = sumaAux + (Rk[j][n - j] * Rk[j][n - j]);

                    }

                    // This is the pivot left after subtracting the squares of the column above. A
                    // positive definite system keeps it above the threshold.
                    sumaAux = Rk[n][0] - sumaAux;

                    if (sumaAux >= MinAllowedInMainDiag)
                    {

                        //Tenepos main diag suficientemente grande

                        Rk[n][0] = Math.Sqrt(sumaAux);

                        // CALCULA VALORES DIAGUAL SUPERIOR
                        l = ((n + NANCHO) > NECU) ? NECU : (n + NANCHO); //Limite superior de la variación

                        for (int i = n + 1; i < l; i++)
                        {
                            if (IESM[i])
                            {
                                sumaAux = 0.0;
                                // Rows contributing to column i must lie within its band, so j >=
                                // i - NANCHO + 1.
                                k = ((i - NANCHO + 1) < 0) ? 0 : (i - NANCHO + 1);

                                for (int j = k; j < n; j++) 
                                {
                                    if (IESM[j])
                                        sumaAux = sumaAux + (Rk[j][n - j] * Rk[j][i - j]);

                                }

                                Rk[n][i - n] = (Rk[n][i - n] - sumaAux) / Rk[n][0];

                            }

                        }

                    }
                    else
                    {
                        //Tenepos mecanismo
                        if (!alreadyReported)
                        {
                            // The user is asked once per triangulation. Answering No returns false
                            // with Rk partly factored.
                            MessageBoxResult choice = MessageBox.Show(
                                                        "Possible mechanism detected. Excessive disproportion between rigidities in " +
                                                        " the model.\r\n\r\nIf continue is chosen, equilibrium must be checked for each Load Case to guarantee the" +
                                                        "\r\nreliability of results.\r\n\r\nContinue anyway",
                                                        "Mechanism warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                            if (choice == MessageBoxResult.No)
                                return false;

                            alreadyReported = true;
                        }

                        // An excluded equation is skipped by the solve and its displacement
                        // reported as 0.
                        IESM[n] = false;

                    }
                }
            }
            return true;
        }

        /// <summary>
        /// For a prescribed displacement d on degree e, -K(j, e) * d moves to the right-hand side
        /// of every free equation j. Rotations are converted to radians first.
        /// </summary>
        public bool SetForcedNodalDisplacements()
        {
            int curEq;
            float toRadians = _Model.InputUnits.AngleUnit.FactorTo("rad");
            for (int i = 0; i < _Model.LoadCasesToSolve.Count; i++)
            {
                LoadCase myLoadCase = _Model.LoadCasesToSolve[i];
                int curLoadCaseNum = _Model.LoadCasesToSolve.IndexOf(myLoadCase);

                foreach (NodalDisplacement myDispl in _Model.LoadCasesToSolve[i].NodalDisplacements)
                {
                    curEq = myDispl.Node.OrdN * NDF + (byte)myDispl.Dir;

                    // The degree must be an excluded support degree saved in
                    // SupportEquationsCoeffs. Otherwise the Dictionary indexer throws
                    // KeyNotFoundException.
                    DegreeCoeffs curDegCoeffs = SupportEquationsCoeffs[curEq];

                    for (int j = curDegCoeffs.FirstCoeffDegree; j < curDegCoeffs.FirstCoeffDegree + curDegCoeffs.Coeffs.Count(); j++)
                        if (IESM[j])
                        {
                            if (myDispl.Dir == LoadDir.DirZ)
                                LoadVectors[curLoadCaseNum][j] += -curDegCoeffs.Coeffs[j - curDegCoeffs.FirstCoeffDegree] * myDispl.Value * toRadians;
                            else
                                LoadVectors[curLoadCaseNum][j] += -curDegCoeffs.Coeffs[j - curDegCoeffs.FirstCoeffDegree] * myDispl.Value ;
                        }
                }
            }

            return true;
        }

        /// <summary>
        /// This runs after SetForcedNodalDisplacements and Triangulate, because it solves the
        /// factored system against the already corrected loads.
        /// </summary>
        public bool ComputeNodesDisplacements()
        {
            //Calcula los desplazamientos nodales primero resolviendo el sistema ByU, luego eliminando los acoplamientos
            //de los nodos con desplazamientos impuestos, y finalmente insertando dichos desplazamientos
            //Los grados de libertad excluidos porque pertenecientes a mecanismos tienen valor de cero en esta etapa
            //
            //Resolver el sistema de ecuaciones Rk * U = Q por medio de sustituciones, para cada vector de cargas
            //
            for (int i = 0; i < _Model.LoadCasesToSolve.Count; i++)
            {
                LoadCase curLoadCase = _Model.LoadCasesToSolve[i];
                int curLoadCaseNum = _Model.LoadCasesToSolve.IndexOf(curLoadCase);

                // LP is the same array as the load vector, so the solve overwrites loads with
                // displacements in place. Entries of excluded equations keep their load values.
                double[] LP = LoadVectors[curLoadCaseNum];
                //Baja
                for (int j = 0; j < NECU; j++)
                    if (IESM[j])
                    {
                        double sumaAux = 0.0;
                        // This is the forward pass, U^T y = Q, limited to the band above row j.
                        int sMin = ((j - NANCHO + 1) < 0) ? 0 : (j - NANCHO + 1);
                        for (int k = j - 1; k >= sMin; k--)
                        {
                            if (IESM[k])
                                sumaAux += Rk[k][j - k] * LP[k];
                        }
                        LP[j] = (LP[j] - sumaAux) / Rk[j][0];
                    }

                //Sube
                for (int j = NECU - 1; j >= 0; j--)
                    if (IESM[j])
                    {
                        double sumaAux = 0.0;
                        // This is the back pass, U x = y, limited to the band right of row j.
                        int sMax = ((j + NANCHO) > NECU) ? NECU : (j + NANCHO);
                        for (int k = j + 1; k < sMax; k++)
                        {
                            if (IESM[k])
                                sumaAux += Rk[j][k - j] * LP[k];
                        }
                        LP[j] = (LP[j] - sumaAux) / Rk[j][0];
                    }

                // ComputeEndsForces later indexes this list by Node.Ord, so Nodes must enumerate
                // in Ord order.
                foreach (Node theNode in _Model.Struct.Nodes)
                {
                    NodeDisplacements curDisp = new NodeDisplacements(theNode, (float)LP[theNode.OrdN * NDF], (float)LP[theNode.OrdN * NDF + 1], (float)LP[theNode.OrdN * NDF + 2]);
                    // Excluded degrees are reported as 0 rather than the load value still left in
                    // LP.
                    for (int j = 0; j < NDF; j++)
                        if (!IESM[theNode.OrdN * NDF + j])
                            curDisp.Values[j] = 0.0F;
                    curLoadCase.NodesDisplacements.Add(curDisp);
                }
                //Ahora corregir los desplazamientos nodales para los nodos a los que se les impusieron desplazamientos
                float toRadians = _Model.InputUnits.AngleUnit.FactorTo("rad");
                // The prescribed value is added on top of the 0 of its excluded degree, with
                // rotations converted to radians.
                foreach (NodalDisplacement ND in (_Model.LoadCasesToSolve[i].NodalDisplacements))
                {
                    var disp = from displacements in curLoadCase.NodesDisplacements
                               where displacements.Node == ND.Node
                               select displacements;
                    if (ND.Dir == LoadDir.DirZ)
                        disp.First().Values[(int)ND.Dir] += ND.Value * toRadians;
                    else
                        disp.First().Values[(int)ND.Dir] += ND.Value;
                }

            }

            return true;
        }

        /// <summary>
        /// At this point free entries of each load vector hold displacements and excluded entries
        /// hold loads. The reaction is Q_e minus K(e, k) * u_k over the free k, with the
        /// prescribed-displacement terms taken off Q_e first.
        /// </summary>
        public bool ComputeSupportForces()
        {
            for (int i = 0; i < _Model.LoadCasesToSolve.Count; i++)
            {
                float toRadians = _Model.InputUnits.AngleUnit.FactorTo("rad");
                LoadCase myLoadCase = _Model.LoadCasesToSolve[i];
                int curLoadCaseNum = _Model.LoadCasesToSolve.IndexOf(myLoadCase);

                //Quitar de los vectores de carga las fuerzas impuestas por los nodos con desplazamientos definidos
                foreach (NodalDisplacement ND in _Model.LoadCasesToSolve[i].NodalDisplacements)
                {
                    int curEq = ND.Node.OrdN * NDF + (byte)ND.Dir;
                    DegreeCoeffs curDegCoeffs = SupportEquationsCoeffs[curEq];

                    // The subtraction covers excluded equations only, including the prescribed
                    // degree itself through K(e, e) * d.
                    for (int j = curDegCoeffs.FirstCoeffDegree; j < curDegCoeffs.FirstCoeffDegree + curDegCoeffs.Coeffs.Count(); j++)
                        if (!IESM[j])
                        {
                            if (ND.Dir == LoadDir.DirZ)
                                LoadVectors[curLoadCaseNum][j] -= curDegCoeffs.Coeffs[j - curDegCoeffs.FirstCoeffDegree] * ND.Value * toRadians;
                            else
                                LoadVectors[curLoadCaseNum][j] -= curDegCoeffs.Coeffs[j - curDegCoeffs.FirstCoeffDegree] * ND.Value;
                        }
                }

                //Calcular los valores de las fuerzas de reacción
                double ReactionForce;
                for (int j = 0; j < NECU; j++)
                {
                    // Only saved support rows give reactions. Degrees excluded for a zero diagonal
                    // or a mechanism report none.
                    if (!IESM[j] && SupportEquationsCoeffs.ContainsKey(j))
                    {
                        //Calcular FR[i]  
                        ReactionForce = LoadVectors[curLoadCaseNum][j];
                        DegreeCoeffs curDegCoeffs = SupportEquationsCoeffs[j];
                        int fIn = curDegCoeffs.FirstCoeffDegree;
                        for (int k = fIn; k < fIn + curDegCoeffs.Coeffs.Count(); k++)
                            if (IESM[k]) ReactionForce -= LoadVectors[curLoadCaseNum][k] * curDegCoeffs.Coeffs[k - fIn];
                        // Example: j = 7 with NDF 3 is node ordinal 2 in direction DirY.
                        myLoadCase.SupportForces.Add(new SupportForce(_Model.Struct.GetNodeAtOrdN(j / NDF), (LoadDir)(j % NDF), (float)ReactionForce));
                    }
                }

                // The same stiffness conversion is used as at assembly, so a rotation in radians
                // times the stiffness gives the moment in input units.
                toRadians = Units.RotationalStiffness.ConversionFactor(_Model.InputUnits, WithRadiansUnits);
                //Calcular los valores de las fuerzas y reacciones en los apoyos con rigidez
                foreach (SpringSupport aSupport in _Model.Struct.SpringSupports)
                {
                    LoadDir aDir = LoadDir.DirX;
                    // A spring reaction is the stiffness times the solved displacement. A RestrDir
                    // other than Dy or Gz is treated as DirX.
                    switch (aSupport.RestrDir)
                    {
                        case DOF.Dy:
                            aDir = LoadDir.DirY;
                            break;
                        case DOF.Gz:
                            aDir = LoadDir.DirZ;
                            break;
                    }

                    //El valor del desplazamiento en el nodo
                    ReactionForce = LoadVectors[curLoadCaseNum][aSupport.Node.OrdN * NDF + (byte)aDir] * aSupport.Stiffness * (aDir == LoadDir.DirZ ? toRadians : 1.0F);
                    myLoadCase.SupportForces.Add(new SupportForce(aSupport.Node, aDir, (float)ReactionForce));
                }

                // This runs after all reactions of the case are added, because it walks the whole
                // SupportForces list.
                ComputeGlobalEquilibrium(curLoadCaseNum);
            }
            return true;
        }

        private void ComputeGlobalEquilibrium(int LoadCaseIndex)
        {
            foreach (var reaction in _Model.LoadCasesToSolve[LoadCaseIndex].SupportForces)
            {
                // Reactions are subtracted from the load sums, so values near 0 mean the case is
                // in equilibrium.
                GlobalEquilibrium[LoadCaseIndex][(int)reaction.Dir] -= reaction.Value;
                switch (reaction.Dir)
                {
                    // InitializeEquilibrium counts an Fx at y as -Fx * y, so subtracting a
                    // reaction adds R * y, and likewise -R * x for DirY.
                    case LoadDir.DirX:
                        GlobalEquilibrium[LoadCaseIndex][NDF - 1] += reaction.Value * reaction.Node.Y;
                        break;
                    case LoadDir.DirY:
                        GlobalEquilibrium[LoadCaseIndex][NDF - 1] -= reaction.Value * reaction.Node.X;
                        break;
                }
            }
        }

        //Calcula los esfuerzos internos de MXY en cada barra, para cada caso de carga / combinación
        public bool ComputeEndsForces()
        {
            // Local end forces are k_local * u_local minus the stored fixed-end vectors.
            // MembersEndsForces is appended in Members order while LFEM.MemberN is the member's
            // Ord, so Ord must equal each member's position.
            for (int i = 0; i < _Model.LoadCasesToSolve.Count(); i++)
            {

                LoadCase myLoadCase = _Model.LoadCasesToSolve[i];
                CurLoadCaseNumber = _Model.LoadCasesToSolve.IndexOf(myLoadCase);

                foreach (Member aMember in _Model.Struct.Members)
                {

                    double[] nodeDisp = new double[2 * NDF];//Desplazamientos de los nodos en Posición Global
                    double[] membDisp = new double[2 * NDF];//Desplazamientos de los nodos en Posición Local

                    //PASO 1 Halla los desplazamientos de la barra en posicion local en base a los desplazamientos en posición global
                    for (int j = 0; j < NDF; j++)
                    {
                        nodeDisp[j] = myLoadCase.NodesDisplacements[aMember.SNode.Ord].Values[j];
                        nodeDisp[j + NDF] = myLoadCase.NodesDisplacements[aMember.ENode.Ord].Values[j];
                    }

                    // The displacement rotation below uses this member's RotMatrix.
                    // GetLocalStiffMatrix does not touch it.
                    GetRotMatrix(aMember);
                    // The local matrix includes release condensation, so released degrees come out
                    // with no end force.
                    double[][] locRigMatrix = GetLocalStiffMatrix(aMember);
                    //Paso 1.1 Primero halla desplazamientos en posición local. En funcion de desplazamiento globales
                    // Desplaz. Local = RotMat * Desplaz Sintético

                    for (int i1 = 0; i1 < 2; i1++)
                        for (int j = 0; j < NDF; j++)
                            for (int r = 0; r < NDF; r++)
                                membDisp[i1 * NDF + j] += RotMatrix[r][j] * nodeDisp[i1 * NDF + r];

                    //Paso 2. Calculo los esfuerzos internos de la barra
                    //Esfuersos locales = Rotmat * matRigLoc* desplazLocal
                    float[] bProp = new float[2 * NDF]; //Fuerzas y Reacciones en Locales

                    for (int j = 0; j < 2 * NDF; j++)
                    {

                        bProp[j] = 0.0F;
                        for (int i1 = 0; i1 < 2 * NDF; i1++)
                        {
                            bProp[j] += (float)(locRigMatrix[j][i1] * membDisp[i1]);
                        }

                    }

                    // Fixed-end vectors are subtracted only after every member of the case has its
                    // entry, because they index the list by member.
                    myLoadCase.MembersEndsForces.Add(new MemberEndsForces(aMember, bProp));

                }

                //Paso 3 Suma las Fuerzas enparejadas por efecto de las cargas en barras
                foreach (var LFEM in AllLocalFEMs[CurLoadCaseNumber])
                    for (int j = 0; j < NDF * 2; j++)
                        myLoadCase.MembersEndsForces[LFEM.MemberN].Values[j] -= (float)LFEM.FEM[j];
            }
            return true;
        }

        //Calcula los valores de los diagramas de esfuerzos internos
        //en cada barra para cada caso de carga
        public bool ComputeInternalForcesData()
        {

            // Each member of each case is split into sub-members at its loads, and forces and
            // deflections are then carried from one sub-member to the next.
            double[] SW;

            float toRadians = _Model.InputUnits.AngleUnit.FactorTo("rad");
            for (int indexCaso = 0; indexCaso < _Model.LoadCasesToSolve.Count(); indexCaso++)
            {
                _Model.LoadCaseInProcess = _Model.LoadCasesToSolve[indexCaso];
                LoadCase curLoadCase = _Model.LoadCaseInProcess;
                CurLoadCaseNumber = _Model.LoadCasesToSolve.IndexOf(curLoadCase);
               
                //Limpia los resultados previos de las combinaciones que incluyan a curLoadCase
                foreach (var Comb in _Model.Combinations)
                {
                    // Combinations that use this case are cleared here and recomputed at the end.
                    // Combinations that do not use it keep their results.
                    if (Comb.InvolvesLoadCase(curLoadCase))
                    {
                        Comb.ClearResults();
                    }
                }

                foreach (Member aMember in _Model.Struct.Members)
                {
                    // Dictionary.Add throws if a case is processed a second time without its
                    // results being cleared.
                    curLoadCase.MembersInternalForcesData.Add(aMember, new List<SubMember>());
                    curLoadCase.MembersSignificantPoints.Add(aMember, new List<float>());
                    // Each member starts as one sub-member over its full length, carrying self
                    // weight as uniform loads. The axial part is negated and the transverse part
                    // kept.
                    SubMember fSection = new SubMember(0, aMember.Length);

                    //Paso 1 Calcula los diagramas desde esfuerzos Iniciales de la barra
                    //Analiza si la barra tiene SelfWeight
                    if (curLoadCase.SelfWeight != SlfWDir.None)
                    {
                        //La barra tiene SelfWeight => Halla la rotacion y los desplazamientos
                        SW = new double[2];
                        GetRotatedSelfWeight(curLoadCase.SelfWeight, aMember, SW);
                        fSection.n1 = (float)(-SW[0]);
                        fSection.n2 = (float)(-SW[0]);
                        fSection.q1 = (float)SW[1];
                        fSection.q2 = (float)SW[1];
                    }

                    curLoadCase.MembersInternalForcesData[aMember].Add(fSection);
                    curLoadCase.MembersSignificantPoints[aMember].Add(0.0F);
                    curLoadCase.MembersSignificantPoints[aMember].Add(aMember.Length);
                }

                //Paso 2 Analiza si la barra tiene cargas
                //PRIMERO CARGAS DISTRIBUIDAS

                foreach (MemberDistrLoad aLoad in curLoadCase.MemberDistrLoads)
                {
                    List<SubMember> memberIF = curLoadCase.MembersInternalForcesData[aLoad.Member];
                    var fromLoadStart = from el in memberIF
                                        where aLoad.SDist < el.EDist
                                        select el;
                    // Loads are inserted into the first sub-member ending after their start, and
                    // insertion splits it.
                    SubMember subMember = fromLoadStart.First();
                    if (aLoad.IsGlobal)
                    {
                        //Si es global obtengo los valores rotados y aplico esos
                        double[] rotatedValues = GetRotatedLoadValues(aLoad.SValue, aLoad.Member, aLoad.Dir);
                        double[] rotatedEValues = GetRotatedLoadValues(aLoad.EValue, aLoad.Member, aLoad.Dir);
                        for (int i = 0; i < NDF; i++)
                        {
                            if (Math.Abs(rotatedValues[i]) > 0.00001F || Math.Abs(rotatedEValues[i]) > 0.00001F)
                            {
                                MemberDistrLoad curDistrLoad = new MemberDistrLoad(aLoad)
                                {
                                    IsGlobal = false,
                                    Dir = (LoadDir)i,
                                    SValue = (float)rotatedValues[i],
                                    EValue = (float)rotatedEValues[i]
                                };

                                subMember = fromLoadStart.First(); //la consulta se evalúa de nuevo sobre las sub-barras ya divididas

                                subMember.InsertDistrLoad(curDistrLoad);
                            }
                        }
                    }
                    else
                    {
                        subMember.InsertDistrLoad(aLoad);
                    }
                }

                //SEGUNDO CARGAS CONCENTRADAS
                foreach (MemberConcLoad aLoad in curLoadCase.MemberConcLoads)
                {
                    List<SubMember> memberIF = curLoadCase.MembersInternalForcesData[aLoad.Member];
                    var fromLoadStart = from sm in memberIF
                                        where aLoad.Dist < sm.EDist
                                        select sm;
                    // A concentrated load at or past the member end finds no sub-member and is
                    // skipped.
                    if (fromLoadStart != null && fromLoadStart.Count() != 0)
                    {
                        SubMember subMember = fromLoadStart.First();
                        if (aLoad.IsGlobal)
                        {
                            //Si es global obtengo los valores rotados y aplico esos
                            double[] rotatedValues = GetRotatedLoadValues(aLoad.Value, aLoad.Member, aLoad.Dir);
                            bool afterFirst = false;
                            for (int i = 0; i < NDF; i++)
                            {
                                if (Math.Abs(rotatedValues[i]) > 0.00001F)
                                {
                                    MemberConcLoad curConcLoad = new MemberConcLoad(aLoad)
                                    {
                                        IsGlobal = false,
                                        Dir = (LoadDir)i,
                                        Value = (float)rotatedValues[i],
                                    };

                                    // The first nonzero component uses the sub-member already
                                    // found. Later components query again because the insertion
                                    // split it.
                                    if (afterFirst)
                                    {
                                        subMember = fromLoadStart.First(); //la consulta se evalúa de nuevo sobre las sub-barras ya divididas
                                    }
                                    subMember.InsertConcLoad(curConcLoad);
                                    afterFirst = true;
                                }
                            }

                        }
                        else
                        {
                            subMember.InsertConcLoad(aLoad);
                        }
                    }
                }

                //TERCERO VARIACIONES TERMICAS
                foreach (MemberThermalLoad aLoad in curLoadCase.MemberThermalLoads)
                {
                    List<SubMember> memberIF = curLoadCase.MembersInternalForcesData[aLoad.Member];
                    // A thermal load acts on every sub-member, since it spans the whole member.
                    foreach (SubMember theSubMember in memberIF)
                    {
                        theSubMember.InsertThermalLoad(aLoad);
                    }
                }

                //CUARTO CALCULA DIAGRAMAS DE FUERZAS INTERNAS ANALIZANDO CADA BARRA
                foreach (Member aMember in _Model.Struct.Members)
                {


                    List<SubMember> subMembers = curLoadCase.MembersInternalForcesData[aMember];
                    GetRotMatrix(aMember);
                    double[] membDisp = new double[2 * NDF];
                    double[] nodeDisp = new double[2 * NDF];

                    nodeDisp[0] = curLoadCase.NodesDisplacements[aMember.SNode.Ord].Values[0];
                    nodeDisp[1] = curLoadCase.NodesDisplacements[aMember.SNode.Ord].Values[1];
                    nodeDisp[2] = curLoadCase.NodesDisplacements[aMember.SNode.Ord].Values[2];
                    nodeDisp[3] = curLoadCase.NodesDisplacements[aMember.ENode.Ord].Values[0];
                    nodeDisp[4] = curLoadCase.NodesDisplacements[aMember.ENode.Ord].Values[1];
                    nodeDisp[5] = curLoadCase.NodesDisplacements[aMember.ENode.Ord].Values[2];

                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < NDF; j++)
                        {
                            for (int r = 0; r < NDF; r++)
                            {
                                membDisp[i * NDF + j] += RotMatrix[r][j] * nodeDisp[i * NDF + r];
                            }
                        }
                    }

                    int NoBarra = _Model.Struct.Members.IndexOf(aMember);
                    //Suma Fuerzas Nodales [-(Fuerza Nodal)] [Efectos sobre la porcion que inicia]

                    subMembers[0].SAxial += -curLoadCase.MembersEndsForces[NoBarra].Values[0];  //Axial
                    // The first sub-member starts from the member's start end forces, with axial
                    // and moment negated and shear kept.
                    subMembers[0].SShear += curLoadCase.MembersEndsForces[NoBarra].Values[1];  //Portante
                    subMembers[0].SMoment += -curLoadCase.MembersEndsForces[NoBarra].Values[2];  //Momento

                    //Cálculo las deformaciones de la Sección

                    if (!aMember.SReleases.HasFlag(DOF.Dx))
                        subMembers[0].SDeltaX = membDisp[0];

                    // A released start degree stays unset here and is matched to the end node
                    // further down.
                    if (!aMember.SReleases.HasFlag(DOF.Dy))
                        subMembers[0].SDeltaY = membDisp[1];

                    if (!aMember.SReleases.HasFlag(DOF.Gz))
                        subMembers[0].SSlope = membDisp[2];


                    //Suma para las otras subsecciones los esfuerzos hasta la porcion que esta analizando
                    for (int i = 1; i < subMembers.Count; i++)
                    {
                        SubMember prevSubMember = subMembers[i - 1];
                        subMembers[i].SAxial += prevSubMember.AxialAtDist(prevSubMember.EDist);
                        subMembers[i].SShear += prevSubMember.ShearAtDist(prevSubMember.EDist);
                        subMembers[i].SMoment += prevSubMember.MomentAtDist(prevSubMember.EDist);

                        // Each sub-member starts from the deflection and slope reached at the end
                        // of the previous one.
                        subMembers[i].SDeltaX = prevSubMember.DeltaXAtDist(prevSubMember.EDist, aMember.Mat.E, aMember.Sec.A);
                        subMembers[i].SDeltaY = prevSubMember.DeltaYAtDist(prevSubMember.EDist, aMember.Mat.E, aMember.Mat.G, aMember.Sec.I, aMember.Sec.A, aMember.Sec.Ay);
                        subMembers[i].SSlope = prevSubMember.SlopeAtDist(prevSubMember.EDist, aMember.Mat.E, 0, aMember.Sec.I, aMember.Sec.Ay); //el giro de la sección, sin la distorsión por cortante (G = 0)
                    }

                    //Desplazamientos de los extremos incluyendo nconds
                    //Controla dezplazamientos lineales y angulares
                    if (aMember.SReleases.HasFlag(DOF.Gz) && aMember.EReleases.HasFlag(DOF.Gz))
                    {
                        //Viga biarticulada
                        membDisp[2] = ( membDisp[4]  - subMembers.Last().DeltaYAtDist(aMember.Length,aMember.Mat.E,aMember.Mat.G,aMember.Sec.I,aMember.Sec.A,aMember.Sec.Ay))
                                        / aMember.Length;

                        // With both rotations released, a rigid rotation is added so that the
                        // deflection at L matches the end node. Example: end displacement 0.01,
                        // computed deflection 0.004 and L = 3 give a rotation of 0.002.
                        for (int i = 0; i < subMembers.Count; i++)
                        {
                            subMembers[i].SSlope += membDisp[2];
                            subMembers[i].SDeltaY += membDisp[2] * subMembers[i].SDist;
                        }
                    }
                    else
                    {
                        if (aMember.SReleases.HasFlag(DOF.Gz))
                        {
                            // Start rotation released: the start slope is chosen so that the slope
                            // at L equals the end node rotation.
                            membDisp[2] = membDisp[5] - subMembers.Last().SlopeAtDist(aMember.Length,aMember.Mat.E,0,aMember.Sec.I,aMember.Sec.Ay); //giro de la sección, sin cortante
                            for (int i = 0; i < subMembers.Count; i++)
                            {
                                subMembers[i].SSlope += membDisp[2];
                                subMembers[i].SDeltaY += membDisp[2] * subMembers[i].SDist;
                            }
                        }

                        // A start transverse release adds the translation that brings the
                        // deflection at L to the end node.
                        if (aMember.SReleases.HasFlag(DOF.Dy))
                        {
                            membDisp[1] = membDisp[4] - subMembers.Last().DeltaYAtDist(aMember.Length,aMember.Mat.E,aMember.Mat.G,aMember.Sec.I,aMember.Sec.A,aMember.Sec.Ay);
                            for (int i = 0; i < subMembers.Count; i++)
                                subMembers[i].SDeltaY += membDisp[1];
                        }
                    }

                    if (aMember.SReleases.HasFlag(DOF.Dx))
                    {

                        // An axial release at the start lets the member slide so that its end
                        // matches the end node.
                        membDisp[0] = membDisp[3] - subMembers.Last().DeltaXAtDist(aMember.Length,aMember.Mat.E,aMember.Sec.A);

                        //Desliza en el inicio: la barra sigue al nodo final
                        for (int i = 0; i < subMembers.Count; i++)
                            subMembers[i].SDeltaX += membDisp[0];
                    }

                    //Suma para cada sub-barra su Desplazamiento Lineal y Angular
                    curLoadCase.MembersResults.Add(aMember, new List<MemberPointResults>());
                    // Results are sampled at tenths of the member length plus every sub-member's
                    // start and end. The counter runs across sub-members.
                    var PasT = aMember.Length / 10;
                    //Saco los significativos de barra
                    int ContSigni = 1;

                    foreach (SubMember sm in subMembers)
                    {

                        float ls = sm.SDist, Lf = sm.EDist; //Extremos de la sub-barra

                        MemberPointResults a_MPR = new MemberPointResults(aMember, ls);
                        a_MPR.AxialForce = sm.AxialAtDist(ls);
                        a_MPR.ShearForce = sm.ShearAtDist(ls);
                        a_MPR.Moment = sm.MomentAtDist(ls);
                        a_MPR.DeltaX = sm.DeltaXAtDist(ls, aMember.Mat.E, aMember.Sec.A);
                        a_MPR.DeltaY = sm.DeltaYAtDist(ls, aMember.Mat.E, aMember.Mat.G, aMember.Sec.I, aMember.Sec.A, aMember.Sec.Ay);
                        a_MPR.Slope = sm.SlopeAtDist(ls, aMember.Mat.E, aMember.Mat.G, aMember.Sec.I, aMember.Sec.Ay);

                        curLoadCase.MembersResults[aMember].Add(a_MPR);

                        while(PasT < Lf) //Saco todos los valores hasta llegar al extremo final de la sub-barra
                        {
                            a_MPR = new MemberPointResults(aMember, PasT);
                            a_MPR.AxialForce = sm.AxialAtDist(PasT);
                            a_MPR.ShearForce = sm.ShearAtDist(PasT);
                            a_MPR.Moment = sm.MomentAtDist(PasT);
                            a_MPR.DeltaX = sm.DeltaXAtDist(PasT, aMember.Mat.E, aMember.Sec.A);
                            a_MPR.DeltaY = sm.DeltaYAtDist(PasT, aMember.Mat.E, aMember.Mat.G, aMember.Sec.I, aMember.Sec.A, aMember.Sec.Ay);
                            a_MPR.Slope = sm.SlopeAtDist(PasT, aMember.Mat.E, aMember.Mat.G, aMember.Sec.I, aMember.Sec.Ay);

                            curLoadCase.MembersResults[aMember].Add(a_MPR);

                            ContSigni++;
                            PasT = ContSigni * aMember.Length / 10;
                        }                       
                        
                        // A tenth that coincides with a sub-member end is skipped here, because
                        // the end point below already records it.
                        if (PasT == Lf)
                        {
                            ContSigni++;
                            PasT = ContSigni * aMember.Length / 10;
                        }

                        a_MPR = new MemberPointResults(aMember, Lf);
                        a_MPR.AxialForce = sm.AxialAtDist(Lf);
                        a_MPR.ShearForce = sm.ShearAtDist(Lf);
                        a_MPR.Moment = sm.MomentAtDist(Lf);
                        a_MPR.DeltaX = sm.DeltaXAtDist(Lf, aMember.Mat.E, aMember.Sec.A);
                        a_MPR.DeltaY = sm.DeltaYAtDist(Lf, aMember.Mat.E, aMember.Mat.G, aMember.Sec.I, aMember.Sec.A, aMember.Sec.Ay);
                        a_MPR.Slope = sm.SlopeAtDist(Lf, aMember.Mat.E, aMember.Mat.G, aMember.Sec.I, aMember.Sec.Ay);

                        curLoadCase.MembersResults[aMember].Add(a_MPR);
                    }// Fin de la iteración de las sub-barras en la barra
                    // Elimina valores duplicados
                    for (int i = 0; i < curLoadCase.MembersResults[aMember].Count - 1; i++)
                    {
                        // Adjacent points that compare equal, such as a sub-member end and the
                        // next start with no jump, are reduced to one.
                        if (curLoadCase.MembersResults[aMember][i].Equals(curLoadCase.MembersResults[aMember][i + 1]))
                        {
                            curLoadCase.MembersResults[aMember].RemoveAt(i + 1);
                        }
                    }

                    // Slopes are converted from radians back to input angle units. Example: with
                    // degrees, 0.01 rad becomes about 0.573.
                    for (int i = 0; i < curLoadCase.MembersResults[aMember].Count; i++)
                        curLoadCase.MembersResults[aMember][i].Slope /= toRadians;


                } // Fin de la iteración de todas las barras en la estructura
            }

            // Only combinations cleared above, or still without results, are recomputed.
            foreach (var Comb in _Model.Combinations)
            {
                if (!Comb.HaveResults)
                {
                    Comb.ResetWeightedLoadCases();
                    Comb.GetResults();
                }
            }

            return true;
        }
    }

}
