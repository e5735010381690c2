using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.IO;
using LiniaModel;

namespace Sections
{
    /// <summary>
    /// Un standard de sectiuni. SectionsSandard se descarca sau se instaleaza in ansamblu.
    /// </summary>
    [Serializable]
    public class SectionsStandard: ISerializable
    {
        /// <summary>
        /// Takes its length unit from the current model's input units, so Model.CurModel must be
        /// set before calling this constructor. Loading from a stream does not go through it.
        /// </summary>
        public SectionsStandard()
        {
            SectionsCategories = new List<SectionsCategory>();
            Thumbnail = ResourceResolver.getBitmapSourceResource("User");
            LengthUnit = Model.CurModel.InputUnits.LengthUnit;
            // An exponent of 0 means a factor of 10^0 = 1, that is, no scaling. An exponent of 3
            // would mean a factor of 1000.
            LFactorExp = 0;
            AFactorExp = 0;
            IFactorExp = 0;        
        }
        /// <summary>
        /// Numele standardului
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Unitatile de masura in care sunt exprimate dimensiunile in acest standard de sectiuni
        /// </summary>
        public BasicUnit LengthUnit { get; set; }

        /// <summary>
        /// Factorul de scalare pentru sectiune exprimat ca putere intreaga a lui 10
        /// </summary>
        public int LFactorExp { get; set; }

        /// <summary>
        /// Factorul de scalare pentru sectiune exprimat ca putere intreaga a lui 10
        /// </summary>
        public int AFactorExp { get; set; }

        /// <summary>
        /// Factorul de scalare pentru sectiune exprimat ca putere intreaga a lui 10
        /// </summary>
        public int IFactorExp { get; set; }

        /// <summary>
        /// Imaginea ce simbolizeaza standardul. Va fi incarcata in galeria de standarde de sectiuni.
        /// </summary>
        public BitmapSource Thumbnail { get; set; }

        /// <summary>
        /// Thumbnail must not be null when saving, because there is no null check here as there is
        /// in Section. The default constructor assigns one from resources.
        /// </summary>
        private byte[] ThumbnailBytes
        {
            get
            {
                MemoryStream stream = new MemoryStream();
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(Thumbnail));
                encoder.Save(stream);
                return stream.GetBuffer();
            }
            set
            {
                MemoryStream stream = new MemoryStream(value);
                JpegBitmapDecoder decoder = new JpegBitmapDecoder(stream,
                    BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                Thumbnail = decoder.Frames[0];
            }
        }

        /// <summary>
        /// Lista cu categoriile de sectiuni
        /// </summary>
        public List<SectionsCategory> SectionsCategories { get; set; }

        /// <summary>
        /// LengthUnit is read back as stored rather than taken from the current model, so a loaded
        /// standard keeps the units it was saved with.
        /// </summary>
        public SectionsStandard(SerializationInfo info, StreamingContext ctxt)
        {
            Name = (string)info.GetValue("Name", typeof(string));
            ThumbnailBytes = (byte[])info.GetValue("ThumbnailBytes", typeof(byte[]));
            LengthUnit = (BasicUnit)info.GetValue("LengthUnit", typeof(BasicUnit));
            LFactorExp = (int)info.GetValue("LFactorExp", typeof(int));
            AFactorExp = (int)info.GetValue("AFactorExp", typeof(int));
            IFactorExp = (int)info.GetValue("IFactorExp", typeof(int));
            SectionsCategories = (List<SectionsCategory>)info.GetValue("SectionsCategories", typeof(List<SectionsCategory>));
        }
        /// <summary>
        /// Key names must match those read in the deserialization constructor. LengthUnit must
        /// itself be serializable for this call to succeed.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Name", Name);
            info.AddValue("ThumbnailBytes", ThumbnailBytes);
            info.AddValue("LengthUnit", LengthUnit);
            info.AddValue("LFactorExp", LFactorExp);
            info.AddValue("AFactorExp", AFactorExp);
            info.AddValue("IFactorExp", IFactorExp);
            info.AddValue("SectionsCategories", SectionsCategories);
        }
    }
}
