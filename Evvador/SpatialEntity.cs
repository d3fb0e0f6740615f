using Evvador.Interfaces;
using Evvador.Nullables;

namespace Evvador
{
    public class SpatialEntity : ISpatialEntity
    {
        private string m_name = string.Empty;
        private ICoordinateShape m_shape = NullCoordinateShape.Instance;

        public SpatialEntity()
        {
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public ICoordinateShape Shape
        {
            get { return m_shape; }
            set { m_shape = value; }
        }
    }
}
