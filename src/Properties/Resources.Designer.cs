namespace RMP_8.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("RMP_8.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap RMP_D8_GUI_RND
        {
            get
            {
                return (System.Drawing.Bitmap)ResourceManager.GetObject("RMP_D8_GUI_RND");
            }
        }
    }
}
