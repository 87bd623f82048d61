using System.Xml.Serialization;

namespace CalleFen.Platform.Xml.Schemas
{
    /// <summary>
    /// Card definition: a card with its sections
    /// </summary>
    [XmlRoot("CardDefinition")]
    public class CardDefinition
    {
        [XmlAttribute]
        public string ID;

        [XmlAttribute]
        public string Alias;

        [XmlArray("Sections")]
        [XmlArrayItem("Section")]
        public SectionType[] Sections;
    }

    /// <summary>
    /// Card section: its fields and nested sections
    /// </summary>
    public class SectionType
    {
        [XmlAttribute]
        public string ID;

        [XmlAttribute]
        public string Alias;

        [XmlElement("Section")]
        public SectionType[] Section;

        [XmlElement("Field")]
        public FieldType[] Field;
    }

    /// <summary>
    /// Section field
    /// </summary>
    public class FieldType
    {
        [XmlAttribute]
        public string Alias;

        [XmlArray("RefFields")]
        [XmlArrayItem("RefField")]
        public FieldTypeRefField[] RefFields;
    }

    /// <summary>
    /// Field of a referenced card, named by its Alias or by its text
    /// </summary>
    public class FieldTypeRefField
    {
        [XmlAttribute]
        public string Alias;

        [XmlText]
        public string Value;
    }
}
