using System;

using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;


namespace Sections
{
    public class ResourceResolver
    {

        // Load a named bitmap resource as a BitmapSource
        public static BitmapSource getBitmapSourceResource(string name)
        {

            BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(
               ((System.Drawing.Bitmap)(Properties.Resources.ResourceManager.GetObject(name, Properties.Resources.Culture))).GetHbitmap(),
               IntPtr.Zero,
               Int32Rect.Empty,
               BitmapSizeOptions.FromEmptyOptions());

            return source;


        }


    }
}
