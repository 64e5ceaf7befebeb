/*
 * A serializable batch of WebDokument items that Tiskanje.Tiskaj receives as base64 XML.
 */
using System;
using System.Collections.Generic;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model
{
    [Serializable]
    public class WebDokumentIzpisi
    {
        /// <summary>
        /// Starts as an empty list, so documents can be added without assigning the property first.
        /// </summary>
        private List<WebDokument> _dokumenti = new List<WebDokument>();

        public List<WebDokument> Dokumenti
        {
            get { return _dokumenti; }
            set { _dokumenti = value; }
        }
    }
}
