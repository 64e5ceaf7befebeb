/*
 * A contract for turning a device settings object into an XmlDocument and back.
 */
using System.Xml;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tehtnice
{
    public interface ISettings
    {
        XmlDocument Serialize(object aObject);

        object Deserialize(XmlDocument aNastavitve);
    }
}
