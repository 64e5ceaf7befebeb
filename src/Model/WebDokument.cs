/*
 * One document to print, in the form carried in XML: content, printer system name, copy count,
 * title and settings. The content travels only as Base64 text, and the Vsebina property converts
 * between that text and bytes when needed.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki;
using System.Runtime.CompilerServices;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model
{
    public class WebDokument
    {
        private byte[] _vsebina = new byte[0];
        private string _vsebinaTip;
        private string _vsebinaBase64;
        private string _vsebinaLink;
        private WebDokumentNastavitve _nastavitve = new WebDokumentNastavitve();
        private string _nazivDokumenta;
        private int _stKopij;
        private string _sistemskoImeTiskalnika;

        public string VsebinaTip
        {
            get { return _vsebinaTip; }
            set { _vsebinaTip = value; }
        }

        /// <summary>
        /// XmlSerializer skips this property; the bytes are rebuilt from VsebinaBase64 on a read
        /// while the cached array is empty, and the setter refreshes the Base64 text.
        /// </summary>
        [XmlIgnore]
        public byte[] Vsebina
        {
            get
            {
                // An empty Base64 string decodes to an empty array, so every read decodes again; a
                // null Base64 string makes Convert.FromBase64String throw ArgumentNullException.
                if (_vsebina == null || _vsebina.Length == 0)
                {
                    _vsebina = Convert.FromBase64String(_vsebinaBase64);
                }
                return _vsebina;
            }
            set
            {
                if (_vsebina != value)
                {
                    _vsebina = value;
                    _vsebinaBase64 = Convert.ToBase64String(_vsebina);
                }
            }
        }

        public string VsebinaLink
        {
            get { return _vsebinaLink; }
            set { _vsebinaLink = value; }
        }

        public string VsebinaBase64
        {
            get { return _vsebinaBase64; }
            set { _vsebinaBase64 = value; }
        }

        public WebDokumentNastavitve Nastavitve
        {
            get { return _nastavitve; }
            set { _nastavitve = value; }
        }

        public string NazivDokumenta
        {
            get { return _nazivDokumenta; }
            set { _nazivDokumenta = value; }
        }

        /// <summary>
        /// Tiskanje.Print sends the content at least once, even when this is zero or negative.
        /// </summary>
        public int StKopij
        {
            get { return _stKopij; }
            set { _stKopij = value; }
        }

        public string SistemskoImeTiskalnika
        {
            get { return _sistemskoImeTiskalnika; }
            set { _sistemskoImeTiskalnika = value; }
        }
    }
}
