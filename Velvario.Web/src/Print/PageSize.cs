using System;
using System.Drawing;

namespace Velvario.Web.Print
{
    /// <summary>A paper size by name, in pixels at PrintManager.DPI (portrait).</summary>
    public class PageSize
    {
        public string Name;
        public Size SizePixels;

        public PageSize(string name, float widthPixels, float heightPixels)
        {
            Name = name;
            SizePixels = new Size((int)Math.Round(widthPixels), (int)Math.Round(heightPixels));
        }
    }
}
