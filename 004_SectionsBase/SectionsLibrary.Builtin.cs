using System;
using System.Collections.Generic;
using LiniaModel;

namespace Sections
{
    /// <summary>
    /// Biblioteca noua, cu cele trei standarde incorporate (Australia, UK, USA), needitabile.
    /// </summary>
    [Serializable]
    public partial class SectionsLibrary
    {
        /// <summary>
        /// A library made through this constructor starts with exactly these three standards, in
        /// this order.
        /// </summary>
        public SectionsLibrary()
        {
            // The list is created here, before the first Add needs it.
            SectionsStandards = new List<SectionsStandard>();
            // AS/NZS 3679.1 universal beams: mm, mm², 10^6 mm⁴
            SectionsStandards.Add(BuiltinStandard("Australian (AS/NZS 3679)", "Australia", "mm", 6, "Universal Beams", new Section[] {
                new Section("150UB14.0", 150f, 75f, 1780f, 875f, 750f, 6.66f, 0.495f),
                new Section("200UB18.2", 198f, 99f, 2320f, 1155f, 891f, 15.8f, 1.14f),
                new Section("250UB25.7", 248f, 124f, 3270f, 1653f, 1240f, 35.4f, 2.55f),
                new Section("310UB32.0", 298f, 149f, 4080f, 1987f, 1639f, 63.2f, 4.42f) }));
            // BS 4-1 universal beams: cm, cm², cm⁴
            SectionsStandards.Add(BuiltinStandard("British (BS 4-1)", "UK", "cm", 0, "Universal Beams (UB)", new Section[] {
                new Section("203x133x25", 20.32f, 13.32f, 32.0f, 17.3f, 11.6f, 2340f, 308f),
                new Section("254x146x31", 25.14f, 14.61f, 39.7f, 20.9f, 15.1f, 4410f, 448f),
                new Section("305x165x40", 30.34f, 16.50f, 51.3f, 28.1f, 18.2f, 8500f, 764f),
                new Section("356x171x45", 35.14f, 17.11f, 57.3f, 27.7f, 24.6f, 12100f, 811f) }));
            // AISC W shapes: in, in², in⁴
            SectionsStandards.Add(BuiltinStandard("American (AISC)", "USA", "in", 0, "W Shapes", new Section[] {
                new Section("W8x31", 8.00f, 8.00f, 9.13f, 5.80f, 2.28f, 110f, 37.1f),
                new Section("W10x33", 9.73f, 7.96f, 9.71f, 5.77f, 2.82f, 171f, 36.6f),
                new Section("W12x26", 12.2f, 6.49f, 7.65f, 4.11f, 2.81f, 204f, 17.3f),
                new Section("W14x30", 13.8f, 6.73f, 8.85f, 4.32f, 3.73f, 291f, 19.6f) }));
        }

        // Un standard incorporat cu o singura categorie de profile I (Ax: talpile, Ay: inima)
        private static SectionsStandard BuiltinStandard(string name, string flag, string lengthUnit, int iFactorExp, string categoryName, Section[] sections)
        {
            SectionsCategory category = new SectionsCategory();
            category.Name = categoryName;
            category.Thumbnail = ResourceResolver.getBitmapSourceResource("IShape");
            // The sections keep the array's order, four per standard here.
            category.Sections.AddRange(sections);

            SectionsStandard standard = new SectionsStandard();
            standard.Name = name;
            // The flag text is also the resource name of the standard's thumbnail.
            standard.Thumbnail = ResourceResolver.getBitmapSourceResource(flag);
            // The short name has to be a key of Units.LengthUnits (mm, cm or in here), and the
            // standard keeps the unit object found under it.
            standard.LengthUnit = Units.LengthUnits[lengthUnit];
            // The Australian table passes 6 to match its 10^6 mm⁴ inertias, while the British and
            // American tables give plain cm⁴ and in⁴, hence 0.
            standard.IFactorExp = iFactorExp;
            standard.SectionsCategories.Add(category);
            // The finished standard holds only the one category added above.
            return standard;
        }
    }
}
