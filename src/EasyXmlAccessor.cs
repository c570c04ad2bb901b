using System.Xml;

namespace ABPMDataConverter
{
    /// <summary>
    /// Plain XML of sections and keys: a root element, an element per section and an element per
    /// key that holds the value as text. Values are read and written in the current Section.
    /// </summary>
    internal class EasyXmlAccessor
    {
        private XmlDocument m_document;

        internal string Section { get; set; }

        internal EasyXmlAccessor()
        {
            m_document = new XmlDocument();
            m_document.AppendChild(m_document.CreateElement("Root"));
        }

        internal void SetValue(string key, string value)
        {
            XmlElement section = m_document.DocumentElement[Section];
            if (section == null)
            {
                section = (XmlElement)m_document.DocumentElement.AppendChild(m_document.CreateElement(Section));
            }
            XmlElement element = section[key];
            if (element == null)
            {
                element = (XmlElement)section.AppendChild(m_document.CreateElement(key));
            }
            element.InnerText = value;
        }

        internal void SetValue(string key, int value)
        {
            SetValue(key, value.ToString());
        }

        internal void Write(string path)
        {
            m_document.Save(path);
        }

        internal void Read(string path)
        {
            m_document.Load(path);
        }

        /// <summary>
        /// The default is returned when the section or the key is missing.
        /// </summary>
        internal string GetValue(string key, string defaultValue)
        {
            XmlElement section = m_document.DocumentElement[Section];
            if (section == null || section[key] == null)
            {
                return defaultValue;
            }
            return section[key].InnerText;
        }

        internal int GetInt(string key, int defaultValue)
        {
            int value;
            if (!int.TryParse(GetValue(key, ""), out value))
            {
                return defaultValue;
            }
            return value;
        }
    }
}
