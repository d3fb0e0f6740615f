using System.Drawing;
using System.IO;
using System.Reflection;

namespace Evvador.Resources.Interfaces
{
    public enum IconNames
    {
        WatchPerson
    }

    public enum ImageNames
    {
        LOADING
    }
}

namespace Evvador.Resources
{
    using Evvador.Resources.Interfaces;

    /// <summary>
    /// Icons and images embedded in the library, one file per name (WatchPerson.ico, LOADING.png).
    /// </summary>
    public class IconManager
    {
        private static readonly IconManager m_instance = new IconManager();

        public static IconManager Instance
        {
            get { return m_instance; }
        }

        private IconManager()
        {
        }

        public Icon GetIcon(IconNames name)
        {
            return new Icon(ResourceManager.GetStream(name + ".ico"));
        }

        public Image GetImage(ImageNames name)
        {
            return new Bitmap(ResourceManager.GetStream(name + ".png"));
        }
    }

    /// <summary>
    /// The texts embedded in the library (About.txt, Terms.txt).
    /// </summary>
    public class ResourceManager
    {
        private static readonly ResourceManager m_instance = new ResourceManager();

        public static ResourceManager Instance
        {
            get { return m_instance; }
        }

        private ResourceManager()
        {
        }

        public string About
        {
            get { return GetText("About.txt"); }
        }

        public string Terms
        {
            get { return GetText("Terms.txt"); }
        }

        private static string GetText(string fileName)
        {
            using (StreamReader reader = new StreamReader(GetStream(fileName)))
            {
                return reader.ReadToEnd();
            }
        }

        internal static Stream GetStream(string fileName)
        {
            Assembly assembly = typeof(ResourceManager).Assembly;
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (name.EndsWith("." + fileName))
                    return assembly.GetManifestResourceStream(name);
            }
            throw new FileNotFoundException("Resource not found", fileName);
        }
    }
}
