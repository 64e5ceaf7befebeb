/*
 * Serializable carrier that pairs a class-name string with XML content held as raw bytes; both
 * properties store whatever they are given, null included.
 */
using System;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Dokumenti
{
    [Serializable]
    public class PSWebRDVsebina
    {
        #region Fields

        private string _imeRazreda;
        private byte[] _xmlVsebina;

        #endregion

        #region Properties

        public string ImeRazreda
        {
            get { return _imeRazreda; }
            set { _imeRazreda = value; }
        }

        public byte[] XmlVsebina
        {
            get { return _xmlVsebina; }
            set { _xmlVsebina = value; }
        }


        #endregion

    }
}
