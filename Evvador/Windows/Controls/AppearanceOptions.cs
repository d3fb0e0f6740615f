using System.Windows.Forms;

namespace Evvador.Windows.Controls
{
    /// <summary>
    /// Spacing shared by the owner-drawn controls.
    /// </summary>
    public class AppearanceOptions
    {
        private static readonly AppearanceOptions m_instance = new AppearanceOptions();

        public static AppearanceOptions Instance
        {
            get { return m_instance; }
        }

        private Padding m_textPadding = new Padding(4, 2, 4, 2);

        private AppearanceOptions()
        {
        }

        public Padding TextPadding
        {
            get { return m_textPadding; }
        }
    }
}
