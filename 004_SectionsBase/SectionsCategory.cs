using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.IO;

namespace Sections
{
    /// <summary>
    /// O categorie de sectiuni. De exemplu: "Profile I Europene" sau "Profile C Japoneze", or
    /// "Pipes KMS Global", etc.
    /// </summary>
    [Serializable]
    public class SectionsCategory: ISerializable
    {
        /// <summary>
        /// Starts with an empty section list and a default image from resources, so ThumbnailBytes
        /// has an image to encode before Thumbnail is assigned.
        /// </summary>
        public SectionsCategory()
        {
            Sections = new List<Section>();
            Thumbnail = ResourceResolver.getBitmapSourceResource("GenShape");
        }
        /// <summary>
        /// Numele categoriei
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Imaginea ce simbolizeaza categoria. Ea va fi incarcata in galeria de sectiuni
        /// la rubrica corespunzatoare standardului pentru a permite browsingul.
        /// </summary>
        public BitmapSource Thumbnail { get; set; }
        /// <summary>
        /// Unlike Section, there is no null check here. Saving with Thumbnail set to null throws,
        /// and a null byte array cannot be loaded back.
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
        /// Lista cu toate sectiunile continute in categorie
        /// </summary>
        public List<Section> Sections { get; set; }

        public SectionsCategory(SerializationInfo info, StreamingContext ctxt)
        {
            Name = (string)info.GetValue("Name", typeof(string));
            ThumbnailBytes = (byte[])info.GetValue("ThumbnailBytes", typeof(byte[]));
            Sections = (List<Section>)info.GetValue("Sections", typeof(List<Section>));
        }
        /// <summary>
        /// Sections is written as one list. Each Section in it serializes through its own
        /// GetObjectData.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Name", Name);
            info.AddValue("ThumbnailBytes", ThumbnailBytes);
            info.AddValue("Sections", Sections);
        }
    }
}
