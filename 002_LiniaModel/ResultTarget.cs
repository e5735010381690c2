/*
 * Abstract named base for result targets, letting callers get the object back as a LoadCase or
 * Combination, or null when it is the other kind.
 */
using System;

namespace LiniaModel
{
    [Serializable]
    public abstract class ResultTarget
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public LoadCase TargetLoadCase
        {
            // Yields null rather than throwing when this instance is not a LoadCase.
            get { return this is LoadCase ? this as LoadCase : null; }
        }
        public Combination TargetCombination
        {
            get { return this is Combination ? this as Combination : null; }
        }
        public abstract bool IsALoadCase { get; }
        public abstract bool IsACombination { get; }
        public override string ToString()
        {
            // Null if Name was never set.
            return _Name;
        }
    }
}
