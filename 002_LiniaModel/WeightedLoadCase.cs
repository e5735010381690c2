/*
 * Pairs a load case with a float factor; the copy constructor builds a new pair from the same two
 * values.
 */
namespace LiniaModel
{
    [System.Serializable()]
    public class WeightedLoadCase
    {
        private LoadCase _LoadCase;
        private float _Factor;

        public WeightedLoadCase(LoadCase aLoadCase, float aFactor)
        {
            LoadCase = aLoadCase;
            Factor = aFactor;
        }

        public WeightedLoadCase(WeightedLoadCase aWeightedLoadCase)
            : this(aWeightedLoadCase.LoadCase, aWeightedLoadCase.Factor)
        {
        }

        public LoadCase LoadCase
        {
            get { return _LoadCase; }
            set { _LoadCase = value; }
        }

        public float Factor
        {
            get { return _Factor; }
            set { _Factor = value; }
        }

        /// <summary>
        /// Read from LoadCase on every access, so it throws if LoadCase is null.
        /// </summary>
        public string LoadCaseStr
        {
            get { return LoadCase.Name; }
        }
    }
}
