/*
 * Marks public fields that Localization fills from XML attributes of the same name.
 */
using System.Xml.Serialization;

public class ParseAttribute : XmlElementAttribute {

}
