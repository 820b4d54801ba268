/*
 * Zasoby starszej wersji programu (Properties/Resources.resx): logo w prawym panelu okna Wizrad.
 */
namespace zensatia.Properties
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("zensatia.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap zenrilor_true_png
        {
            get
            {
                object obj = ResourceManager.GetObject("zenrilor_true_png");
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
