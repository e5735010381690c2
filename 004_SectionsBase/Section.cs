/*
 * Holds one cross-section's name, optional thumbnail image and geometric values (height, width,
 * area, shear areas, moments of inertia), and supports .NET custom serialization through
 * ISerializable. The thumbnail is not written as a BitmapSource: GetObjectData reads the private
 * ThumbnailBytes property, which JPEG-encodes it, and the serialization constructor assigns those
 * bytes back, which decodes them into a new Thumbnail. The key strings written in GetObjectData
 * must match the ones read in the serialization constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.IO;

namespace Sections
{
    [Serializable]
    public class Section: ISerializable
    {
        /// <summary>
        /// Takes the values in the order h, b, a, ax, ay, ix, iy; Thumbnail starts null, so an
        /// unchanged section serializes a null byte entry and deserializes back to no image.
        /// </summary>
        public Section(string aName, float h, float b, float a, float ax, float ay, float ix, float iy)
        {
            Thumbnail = null;
            Name = aName;
            H = h;
            B = b;
            A = a;
            Ax = ax;
            Ay = ay;
            Ix = ix;
            Iy = iy;
        }
        /// <summary>
        /// Numele sectiunii
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Ilustratia sectiunii
        /// </summary>
        public BitmapSource Thumbnail { get; set; }
        /// <summary>
        /// Exists only so serialization can store the image as bytes; setting it replaces
        /// Thumbnail.
        /// </summary>
        private byte[] ThumbnailBytes
        {
            get
            {
                if (Thumbnail == null) return null;
                MemoryStream stream = new MemoryStream();
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                // JPEG is lossy, so each serialize and deserialize round trip re-compresses the
                // image rather than keeping its exact pixels.
                encoder.Frames.Add(BitmapFrame.Create(Thumbnail));
                encoder.Save(stream);
                return stream.GetBuffer();
            }
            set
            {
                if (value == null)
                {
                    Thumbnail = null;
                    return;
                }
                MemoryStream stream = new MemoryStream(value);
                JpegBitmapDecoder decoder = new JpegBitmapDecoder(stream,
                    BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                // Only the first frame is read, matching the single frame the getter encodes.
                Thumbnail = decoder.Frames[0];
            }
        }
       /// <summary>
       /// Aria sectiunii transversale
       /// </summary>
        public float A { get; set; }

        /// <summary>
        /// Aria efectiva de forfecare pe axa locala y
        /// </summary>
        public float Ay { get; set; }

        /// <summary>
        ///  Aria efectiva de forfecare pe axa locala x
        /// </summary>
        public float Ax { get; set; }

        /// <summary>
        /// Momentul de inertie a sectiunii fata de axa x.
        /// </summary>
        public float Ix { get; set; }

        /// <summary>
        /// Momentul de inertie a sectiunii fata de axa y
        /// </summary>
        public float Iy { get; set; }

        /// <summary>
        /// Inaltimea sectiunii
        /// </summary>
        public float H { get; set; }

        /// <summary>
        /// Latimea sectiunii
        /// </summary>
        public float B { get; set; }

        /// <summary>
        /// Called by the formatter during deserialization; GetValue throws SerializationException
        /// if a key is missing.
        /// </summary>
        public Section(SerializationInfo info, StreamingContext ctxt)
        {
            Name = (string)info.GetValue("Name", typeof(string));
            // A null entry leaves Thumbnail null instead of decoding.
            ThumbnailBytes = (byte[])info.GetValue("ThumbnailBytes", typeof(byte[]));
            A = (float)info.GetValue("A", typeof(float));
            Ax = (float)info.GetValue("Ax", typeof(float));
            Ay = (float)info.GetValue("Ay", typeof(float));
            Ix = (float)info.GetValue("Ix", typeof(float));
            Iy = (float)info.GetValue("Iy", typeof(float));
            H = (float)info.GetValue("H", typeof(float));
            B = (float)info.GetValue("B", typeof(float));
        }
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Name", Name);
            info.AddValue("ThumbnailBytes", ThumbnailBytes);
            info.AddValue("A", A);
            info.AddValue("Ax", Ax);
            info.AddValue("Ay", Ay);
            info.AddValue("Ix", Ix);
            info.AddValue("Iy", Iy);
            info.AddValue("H", H);
            info.AddValue("B", B);
        }
    }
}
