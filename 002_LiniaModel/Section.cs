/*
 * Holds a cross-section's name, area, shear area, inertia, height and material, and supports
 * copying, XML and unit conversion. Renaming raises NameChanged with the old name. Default names
 * are made unique against the current structure's Sections using SectionNameEqualityComparer,
 * which compares by name only. The material is stored in XML as a one-based position in the
 * structure's Materials list.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace LiniaModel
{
    [Serializable]
    public class Section
    {
        string _Name;
        float _A;
        float _Ay;
        float _I;
        float _H;
        Material _Material;

        /// <summary>
        /// Tries Section1, Section2 and so on until no section in the structure has the same name;
        /// e.g. with Section1 and Section2 present it stops at Section3. The first material is
        /// taken when one exists; otherwise Material stays null.
        /// </summary>
        public Section()
        {
            int n = 1;
            do
            {
                _Name = "Section" + n.ToString();
                n++;
            } while (Model.CurModel.Struct.Sections.Contains<Section>(this, new SectionNameEqualityComparer()));

            // añade el primer material disponible
            if (Structure.CurStructure.Materials.Count > 0)
            {
                _Material = Structure.CurStructure.Materials[0];
            }
        }

        /// <summary>
        /// Copies the name and all values; subscribers to NameChanged are not carried over to the
        /// copy.
        /// </summary>
        public Section(Section aSection)
        {
            _Name = aSection.Name;
            _A = aSection.A;
            _I = aSection.I;
            _Ay = aSection.Ay;
            _H = aSection.H;
            _Material = aSection.Material;
        }

        public Section(XElement XSection)
        {
            _Name = XSection.Attribute("name").Value;
            _A = XmlNumber.Parse(XSection.Attribute("area").Value);
            _Ay = XmlNumber.Parse(XSection.Attribute("sheararea").Value);
            _I = XmlNumber.Parse(XSection.Attribute("inertia").Value);
            _H = XmlNumber.Parse(XSection.Attribute("height").Value);

            // The material is a one-based index, and 0 or less leaves the section without
            // material. This matches GetAsXml, which writes IndexOf + 1 and so writes 0 for a
            // material that is not in the list.
            int iMaterial = int.Parse(XSection.Attribute("material").Value);
            if (iMaterial > 0)
                _Material = Structure.CurStructure.Materials[iMaterial - 1];
        }

        public Section(string name, float a, float ay, float i,float h)
        {
            _Name = name; _A = a; _Ay = ay; _I = i; _H = h;
        }

        #region Campos publicos

        #region Property Name
        public string Name
        {
            get { return _Name; }
            set 
            {
                // The event fires only on a real change, after the new name is stored, with the
                // old name in its arguments.
                if (_Name != value)
                {
                    ObjectRenameEventArgs a = new ObjectRenameEventArgs(this._Name);
                    this._Name = value;
                    if (this._NameChanged != null) { this._NameChanged(this, a); } 
                }
            }
        }
        #region Event NameChanged
        /// <summary>
        /// The handler list is kept out of serialisation, so a deserialised section has no
        /// subscribers until they attach again.
        /// </summary>
        [field: NonSerialized()]
        private ObjectRenameEventHandler _NameChanged; 
        public event ObjectRenameEventHandler NameChanged
        {
            add
            {
                _NameChanged = (ObjectRenameEventHandler)Delegate.Combine(_NameChanged, value);
            }
            remove
            {
                _NameChanged = (ObjectRenameEventHandler)Delegate.Remove(_NameChanged, value);
            }
        }
        #endregion
        #endregion

        #region Property A
        public float A
        {
            get { return _A; }
            set
            {
                _A = value;
            }
        }
        #endregion

        #region Property Ay
        public float Ay
        {
            get { return _Ay; }
            set
            {
                _Ay = value;
            }
        }
        #endregion

        #region Property I
        public float I
        {
            get { return _I; }
            set
            {
                _I = value;
            }
        }
        #endregion

        #region Property H
        public float H
        {
            get { return _H; }
            set
            {
                _H = value;
            }
        }
        #endregion

        #region Property Material
        public Material Material
        {
            get { return _Material; }
            set 
            {
                _Material = value;
            }
        }
        #endregion
        #endregion

        #region Publicos
        public override string ToString()
        {
            return _Name;
        }
        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            // The two areas use the area factor, inertia its own factor and height the length
            // factor, all from the current InputUnits to NewUnits, so InputUnits must still
            // describe the old units.
            this.A *= Units.AreaUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            this.Ay *= Units.AreaUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            this.I *= Units.InertiaUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            this.H *= Model.CurModel.InputUnits.LengthUnit.FactorTo(NewUnits.LengthUnit.ShortName);

        }
        #endregion

        internal XElement GetAsXml()
        {
            XElement aSection = new XElement("Section");
            // The id is the one-based position in Sections, or -1 with no current structure.
            aSection.SetAttributeValue("id", Structure.CurStructure != null ?
                Structure.CurStructure.Sections.IndexOf(this) + 1 : -1);
            aSection.SetAttributeValue("name", this._Name);
            aSection.SetAttributeValue("area", this._A.ToString(CultureInfo.InvariantCulture));
            aSection.SetAttributeValue("sheararea", this._Ay.ToString(CultureInfo.InvariantCulture));
            aSection.SetAttributeValue("inertia", this._I.ToString(CultureInfo.InvariantCulture));
            aSection.SetAttributeValue("height", this._H.ToString(CultureInfo.InvariantCulture));
            aSection.SetAttributeValue("material", Structure.CurStructure != null ?
                Structure.CurStructure.Materials.IndexOf(_Material) + 1 : -1);

            return aSection;
        }
    }

    /// <summary>
    /// Two sections are equal when their names match. The hash follows the name, with 0 for null,
    /// so it stays consistent with Equals.
    /// </summary>
    class SectionNameEqualityComparer : IEqualityComparer<Section>
    {
        public bool Equals(Section m1, Section m2)
        {
            if (m1.Name == m2.Name) return true;
            else return false;
        }

        public int GetHashCode(Section bx)
        {
            return (bx == null || bx.Name == null) ? 0 : bx.Name.GetHashCode();
        }
    }
}
