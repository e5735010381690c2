/*
 * Treats two combinations as equal when their Names match, so hashed collections keep one per
 * name.
 */
using System.Collections.Generic;

namespace LiniaModel
{
    internal class CombinationNameEqualityComparer : IEqualityComparer<Combination>
    {
        public bool Equals(Combination C1, Combination C2)
        {
            if (C1.Name == C2.Name)
                return true;
            else
                return false;
        }
        public int GetHashCode(Combination bx)
        {
            // Null names hash to 0, as Equals treats two null names as equal.
            if (bx == null || bx.Name == null)
                return 0;
            return bx.Name.GetHashCode();
        }
    }
}
