using System;
namespace LiniaSolver
{
    [Serializable]
    public class DegreeCoeffs
    {
        private int _FirstCoeffDegree;

        public DegreeCoeffs(int equation, int necu, int nancho)
        {
            this.Eq = equation;
            // The stored span starts nancho-1 columns before equation and is clamped at column 0.
            if (equation < nancho)
            {
                this._FirstCoeffDegree = 0;
            }
            else
            {
                this._FirstCoeffDegree = (equation - nancho) + 1;
            }
            // The span ends before equation+nancho and is capped at necu. For example, equation 5,
            // nancho 3 and necu 10 give a first degree of 3 and a length of 5.
            this.Coeffs = new double[((equation + nancho) > necu ? necu : (equation + nancho)) - this._FirstCoeffDegree];
        }

        public int Eq { get; set; }

        public double[] Coeffs { get; set; }

        public int FirstCoeffDegree { get { return this._FirstCoeffDegree; } }
    }
}
