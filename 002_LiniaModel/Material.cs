/*
 * Holds one material's elastic modulus, shear modulus, density and thermal expansion coefficient.
 * A material can be built from an XML element, from explicit values, as a copy, or with an
 * automatically chosen name that no other material in the current model uses. It can rescale its
 * values to another unit system and write itself back to XML. MaterialNameEqualityComparer treats
 * materials as equal by name alone, and the default constructor relies on it to avoid name
 * clashes.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace LiniaModel
{
    [Serializable]
    public class Material
    {
        private string _Name;
        private float _E;
        private float _G;
        private float _Dens;
        private float _ThermCoeff;
        /// <summary>
        /// Tries "Material1", "Material2", and so on until no material in
        /// Model.CurModel.Struct.Materials has that name. For example, with Material1 and Material2
        /// present the loop settles on Material3. A current model with a structure must exist when
        /// this runs.
        /// </summary>
        public Material()
        {
            int i = 1;
            do
            {
                _Name = "Material" + i.ToString();
                i += 1;
            } while (Model.CurModel.Struct.Materials.Contains(this, new MaterialNameEqualityComparer()));
        }
        /// <summary>
        /// All five attributes must be present: a missing one makes Attribute return null, and the
        /// .Value access then throws.
        /// </summary>
        public Material(XElement XMaterial)
        {
            _Name = XMaterial.Attribute("name").Value;
            _E = XmlNumber.Parse(XMaterial.Attribute("elasticitymodulus").Value);
            _G = XmlNumber.Parse(XMaterial.Attribute("shearmodulus").Value);
            _Dens = XmlNumber.Parse(XMaterial.Attribute("density").Value);
            _ThermCoeff = XmlNumber.Parse(XMaterial.Attribute("thermalexpcoeff").Value);
        }
        public Material(string name, float e, float g, float dens, float thermCoeff)
        {
            _Name = name;
            _E = e;
            _G = g;
            _Dens = dens;
            _ThermCoeff = thermCoeff;
        }
        /// <summary>
        /// Copies every value including the name, so the copy and the source count as equal under
        /// MaterialNameEqualityComparer.
        /// </summary>
        public Material(Material aMaterial)
        {
            _Name = aMaterial.Name;
            _E = aMaterial.E;
            _G = aMaterial.G;
            _Dens = aMaterial.Dens;
            _ThermCoeff = aMaterial.ThermCoeff;
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public float E
        {
            get
            {
                return _E;
            }
            set
            {
                _E = value;
            }
        }
        public float G
        {
            get
            {
                return _G;
            }
            set
            {
                _G = value;
            }
        }
        public float Dens
        {
            get
            {
                return _Dens;
            }
            set
            {
                _Dens = value;
            }
        }
        public float ThermCoeff
        {
            get
            {
                return _ThermCoeff;
            }
            set
            {
                _ThermCoeff = value;
            }
        }
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Each value is multiplied by the factor from the model's current InputUnits to NewUnits,
        /// so this must run before the model switches its InputUnits; running it twice applies the
        /// factor twice.
        /// </summary>
        public void ConvertTo(ModelUnitsC NewUnits)
        {
            E *= Units.StressUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            G *= Units.StressUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            Dens *= Units.DensityUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
            ThermCoeff *= Units.ThermalStrainUnit.ConversionFactor(Model.CurModel.InputUnits, NewUnits);
        }

        internal XElement GetAsXml()
        {
            XElement XMaterial = new XElement("Material");
            // The id is the 1-based position in the current structure's list, so the third
            // material gets 3. With no current structure it is -1, and a material missing from the
            // list gets 0 because IndexOf returns -1.
            XMaterial.SetAttributeValue("id", Structure.CurStructure != null ? Structure.CurStructure.Materials.IndexOf(this) + 1 : -1);
            XMaterial.SetAttributeValue("name", _Name);
            // The invariant culture keeps "." as the decimal separator whatever the user's locale
            // is.
            XMaterial.SetAttributeValue("elasticitymodulus", _E.ToString(CultureInfo.InvariantCulture));
            XMaterial.SetAttributeValue("shearmodulus", _G.ToString(CultureInfo.InvariantCulture));
            XMaterial.SetAttributeValue("density", _Dens.ToString(CultureInfo.InvariantCulture));
            XMaterial.SetAttributeValue("thermalexpcoeff", _ThermCoeff.ToString(CultureInfo.InvariantCulture));
            return XMaterial;
        }
    }

    /// <summary>
    /// Compares names only and ignores the numeric values; GetHashCode hashes the same name,
    /// returning 0 for a null material or name, so it agrees with Equals.
    /// </summary>
    class MaterialNameEqualityComparer : IEqualityComparer<Material>
    {
        public bool Equals(Material m1, Material m2)
        {
            if (m1.Name == m2.Name)
                return true;
            return false;
        }
        public int GetHashCode(Material bx)
        {
            return bx == null || bx.Name == null ? 0 : bx.Name.GetHashCode();
        }
    }
}
