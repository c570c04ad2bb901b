using System.IO;
using System.Xml;

namespace ABPMDataConverter
{
    internal static class SettingMerger
    {
        /// <summary>
        /// Sets every appSettings key of the source .exe.Config file in the destination, adding
        /// keys it lacks. Keys only the destination holds stay. The destination is saved in place.
        /// </summary>
        internal static void Merge(string srcPath, string dstPath)
        {
            XmlDocument src = Load(srcPath);
            XmlDocument dst = Load(dstPath);

            XmlNode dstSettings = dst.SelectSingleNode("configuration/appSettings");
            foreach (XmlElement srcAdd in src.SelectNodes("configuration/appSettings/add"))
            {
                XmlElement dstAdd = FindAdd(dstSettings, srcAdd.GetAttribute("key"));
                if (dstAdd == null)
                {
                    dstAdd = (XmlElement)dstSettings.AppendChild(dst.CreateElement("add"));
                    dstAdd.SetAttribute("key", srcAdd.GetAttribute("key"));
                }
                dstAdd.SetAttribute("value", srcAdd.GetAttribute("value"));
            }
            dst.Save(dstPath);
        }

        /// <summary>
        /// Loads through a stream, because Load(string) reads a relative path such as the base
        /// folder's as a URI.
        /// </summary>
        private static XmlDocument Load(string path)
        {
            XmlDocument document = new XmlDocument();
            using (FileStream stream = File.OpenRead(path))
            {
                document.Load(stream);
            }
            return document;
        }

        private static XmlElement FindAdd(XmlNode settings, string key)
        {
            foreach (XmlElement add in settings.SelectNodes("add"))
            {
                if (add.GetAttribute("key") == key)
                {
                    return add;
                }
            }
            return null;
        }
    }
}
