/*
 * Converts a bitmap stored in the project resources into a WPF BitmapSource by passing it through
 * an unmanaged GDI bitmap handle.
 */
using System;
using System.Runtime.InteropServices;

using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;


namespace Sections
{
    public class ResourceResolver
    {

        // Load a named bitmap resource as a BitmapSource; the bitmap and its GDI handle are released once copied
        public static BitmapSource getBitmapSourceResource(string name)
        {
            using (System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)(Properties.Resources.ResourceManager.GetObject(name, Properties.Resources.Culture)))
            {
                // GetHbitmap creates a new GDI object that the garbage collector does not track,
                // so it must be freed explicitly.
                IntPtr hBitmap = bitmap.GetHbitmap();
                try
                {
                    // With no palette and an empty rectangle, the whole bitmap is copied.
                    return Imaging.CreateBitmapSourceFromHBitmap(
                       hBitmap,
                       IntPtr.Zero,
                       Int32Rect.Empty,
                       BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    // This runs even if the conversion throws.
                    DeleteObject(hBitmap);
                }
            }
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);


    }
}
