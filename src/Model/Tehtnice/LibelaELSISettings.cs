/*
 * Holds serial-port settings and converts such objects to and from XML through XmlSerializer. Each
 * setting starts with a default: COM1, 9600 baud, no parity, 8 data bits, one stop bit and
 * XON/XOFF handshaking. The System.ComponentModel attributes give the properties Slovene display
 * names and a category for property-grid style editors. Serialize and Deserialize do not depend on
 * each other's state.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.IO.Ports;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tehtnice
{
    [Serializable()]
    public class LibelaELSISettings:  ISettings
    {
        #region SerijskiVmesnik Members
        private string _port = "COM1";

        /// <summary>
        /// XmlAttribute makes PortName an attribute on the root element. The other public
        /// properties use XmlSerializer's default and become child elements.
        /// </summary>
        [XmlAttribute]
        [Description("")]
        [DisplayName("COM Vrata")]
        public string PortName
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
        }

        int _baudRate = 9600;
        [Category("Nastavitve serijskega vmesnika")]
        [DisplayName("Hitrost vrat")]
        [Description("")]
        public int BaudRate
        {
            get
            {
                return _baudRate;
            }
            set
            {
                _baudRate = value;
            }
        }

        Parity _parity = Parity.None;
        [Description("")]
        [Category("Nastavitve serijskega vmesnika")]
        [DisplayName("Paritetni bit")]
        public Parity Parity
        {
            get
            {
                return _parity;
            }
            set
            {
                _parity = value;
            }
        }

        int _dataBits = 8;
        [Description("")]
        [Category("Nastavitve serijskega vmesnika")]
        [DisplayName("Podatkovni bit")]
        public int DataBits
        {
            get
            {
                return _dataBits;
            }
            set
            {
                _dataBits = value;
            }
        }

        StopBits _stopBits = StopBits.One;
        [DisplayName("Zaustavitveni bit")]
        [Description("")]
        [Category("Nastavitve serijskega vmesnika")]
        public StopBits StopBits
        {
            get
            {
                return _stopBits;
            }
            set
            {
                _stopBits = value;
            }
        }

        Handshake _handshake = Handshake.XOnXOff;
        [Category("Nastavitve serijskega vmesnika")]
        [DisplayName("Rokovanje")]
        [Description("")]
        public Handshake Handshake
        {
            get
            {
                return _handshake;
            }
            set
            {
                _handshake = value;
            }
        }
        #endregion

        #region ISettings

        /// <summary>
        /// Serializes whatever object is passed, using its runtime type rather than this class. The
        /// argument alone decides the output. The text is written through a StringWriter into the
        /// StringBuilder and then parsed again into a new XmlDocument.
        /// </summary>
        public XmlDocument Serialize(object aObject)
        {
            XmlSerializer xs = new XmlSerializer(aObject.GetType());
            StringBuilder sb = new StringBuilder();
            System.IO.StringWriter stringWriter = new System.IO.StringWriter(sb);

            xs.Serialize(stringWriter, aObject);

            XmlDocument nastavitve = new XmlDocument();
            nastavitve.LoadXml(sb.ToString());

            return nastavitve;
        }

        /// <summary>
        /// The new instance is used only to get the type. The result is a separate object built
        /// from the document's root element, so this instance is not changed. A null document
        /// returns null rather than an object with default values.
        /// </summary>
        public object Deserialize(XmlDocument aNastavitve)
        {
            LibelaELSISettings nastavitve = new LibelaELSISettings();
            if (aNastavitve != null)
            {
                XmlNodeReader nreader = new XmlNodeReader(aNastavitve.DocumentElement);
                XmlSerializer xs = new XmlSerializer(nastavitve.GetType());

                return xs.Deserialize(nreader);
            }
            else
                return null;
        }


        #endregion
    }
}
