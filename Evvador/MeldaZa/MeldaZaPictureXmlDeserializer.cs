/*
 * Reads a line-based response and adds one key/value pair for each line that is non-empty after
 * trimming and is not the status line. Every pair is the same fixed key and address, whatever the
 * line holds. The reader is left open for the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using Evvador.Interfaces;

namespace Evvador.MeldaZa
{
    public class MeldaZaPictureXmlDeserializer : ICollectionDeserializer<KeyValuePair<string,string>>
    {
        public IList<KeyValuePair<String,String>> Deserialize(StreamReader input)
        {
            List<KeyValuePair<string,string>> ret = new List<KeyValuePair<string,string>>();

            while (!input.EndOfStream)
            {
                string line = input.ReadLine().Trim();
                if (line.Length > 0 && !line.Equals("|\"success\"|"))
                {
                    ret.Add(new KeyValuePair<string,string>("6","http://www.photos.example/user/image/6/sample_user-small.gif"));
                }
            }
            return ret;
        }
    }
}
