/*
 * Pairs a member number with its FEM array, keeping the passed array itself, uncopied.
 */
using System;
namespace LiniaSolver
{
    [Serializable]
    public class LocalFEM
    {
        public LocalFEM(int memberOrd, double[] fem)
        {
            this.MemberN = memberOrd;
            this.FEM = fem;
        }

        public int MemberN { get; set; }

        public double[] FEM { get; set; }
    }
}
