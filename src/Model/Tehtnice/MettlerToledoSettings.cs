/*
 * Holds one scale's serial-port settings and converts them to and from an XmlDocument with
 * XmlSerializer. The fields default to COM1, 9600 baud, 8 data bits, no parity, one stop bit and
 * XOn/XOff handshaking, so a new instance is already a complete configuration. The display
 * attributes feed a property grid. PortName is written as an attribute of the root element, and
 * the other settings become child elements.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tehtnice
{
    [Serializable]
    public class MettlerToledoSettings: ISettings
    {
        /// <summary>
        /// XmlSerializer only overwrites members it finds in the XML, so any element missing on
        /// Deserialize keeps these defaults.
        /// </summary>
        int _baudRate = 9600;
        int _dataBits = 8;
        Handshake _handshake = Handshake.XOnXOff;
        Parity _parity = Parity.None;
        string _port = "COM1";
        StopBits _stopBits = StopBits.One;

        /// <summary>
        /// This property has no Category, so a property grid shows it outside the serial-interface
        /// group.
        /// </summary>
        [DisplayName("COM Vrata")]
        [Description("")]
        [XmlAttribute]
        public string PortName
        {
            get { return _port; }
            set { _port = value; }
        }

        [Description("")]
        [DisplayName("Hitrost vrat")]
        [Category("Nastavitve serijskega vmesnika")]
        public int BaudRate
        {
            get { return _baudRate; }
            set { _baudRate = value; }
        }

        [Description("")]
        [DisplayName("Paritetni bit")]
        [Category("Nastavitve serijskega vmesnika")]
        public Parity Parity
        {
            get { return _parity; }
            set { _parity = value; }
        }

        [Category("Nastavitve serijskega vmesnika")]
        [DisplayName("Podatkovni bit")]
        [Description("")]
        public int DataBits
        {
            get { return _dataBits; }
            set { _dataBits = value; }
        }

        [Category("Nastavitve serijskega vmesnika")]
        [Description("")]
        [DisplayName("Zaustavitveni bit")]
        public StopBits StopBits
        {
            get { return _stopBits; }
            set { _stopBits = value; }
        }

        [Category("Nastavitve serijskega vmesnika")]
        [DisplayName("Rokovanje")]
        [Description("")]
        public Handshake Handshake
        {
            get { return _handshake; }
            set { _handshake = value; }
        }

        #region ISettings Members

        /// <summary>
        /// Serializes whatever object is passed, by its runtime type rather than by this class. It
        /// then reparses the text so the caller gets a DOM.
        /// </summary>
        public XmlDocument Serialize(object aObject)
        {
            XmlSerializer lXsSubmit = new XmlSerializer(aObject.GetType());

            var lSb = new System.Text.StringBuilder();
            var lSw = new StringWriter(lSb);
            lXsSubmit.Serialize(lSw, aObject);

            var lXd = new XmlDocument();

            lXd.LoadXml(lSb.ToString());

            return lXd;

        }

        /// <summary>
        /// Returns a new object built from the XML and leaves this instance untouched; the instance
        /// created first only supplies the type.
        /// </summary>
        public object Deserialize(XmlDocument aNastavitve)
        {
            MettlerToledoSettings lSettings = new MettlerToledoSettings();

            // A null document yields null rather than a default settings object.
            if (aNastavitve != null)
            {
                XmlNodeReader lNr = new XmlNodeReader(aNastavitve.DocumentElement);

                XmlSerializer lXs = new XmlSerializer(lSettings.GetType());

                return lXs.Deserialize(lNr);
            }
            else
                return null;
        }

        #endregion
    }
}
