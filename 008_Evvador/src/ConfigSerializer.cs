using System;
using System.Xml;
using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// Reads the settings file into an IConfig.
    /// </summary>
    public class ConfigDeserializer : IDeserializer<XmlTextReader, IConfig>
    {
        public IConfig Deserialize(XmlTextReader input)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Writes an IConfig's values back into the settings file, keeping the rest of it.
    /// </summary>
    public class ConfigSerializer
    {
        public void Serialize(IConfig config, XmlTextReader current, XmlTextWriter output)
        {
            throw new NotImplementedException();
        }
    }
}
