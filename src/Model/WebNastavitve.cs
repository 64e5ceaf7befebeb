/*
 * Holds the peripheral devices of a computer, looks one up by device type and builds a default
 * set. VrniPrivzete creates a thermal printer, a regular printer and a scale, each with zero ids
 * and a settings string serialized from a fresh default settings object. Callers then find the
 * device they need through VrniZaTipPeriferneNaprave.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tehtnice;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model
{
    [Serializable]
    public class WebNastavitve
    {
        List<PerifernaNaprava> _periferneNaprave = new List<PerifernaNaprava>();

        public WebNastavitve()
        {
        }


        public List<PerifernaNaprava> PeriferneNaprave
        {
            get
            {
                return _periferneNaprave;
            }
            set
            {
                if (_periferneNaprave != value)
                {
                    _periferneNaprave = value;
                }
            }
        }

        /// <summary>
        /// Linear scan that returns the first device of the given type in list order, so later
        /// duplicates of a type are never found; returns null when no device matches.
        /// </summary>
        public PerifernaNaprava VrniZaTipPeriferneNaprave(TipPeriferije aTipPeriferije)
        {
            foreach (PerifernaNaprava item in _periferneNaprave)
            {
                if (item.TipPeriferije == aTipPeriferije)
                    return item;
            }
            return null;
        }

        public static WebNastavitve VrniPrivzete()
        {
            WebNastavitve aktivnaWebNast = new WebNastavitve();

            PerifernaNaprava termalniTiskalnik = new PerifernaNaprava();
            // Every default device and its computer get id zero.
            termalniTiskalnik.PeriferijaId = 0;
            termalniTiskalnik.RacunalnikId = 0;
            termalniTiskalnik.TipPeriferije = TipPeriferije.TermalniTiskalnik;
            termalniTiskalnik.Nastavitve = SerializerHelper.Serialize(new TiskalnikSettings());
            aktivnaWebNast.PeriferneNaprave.Add(termalniTiskalnik);

            PerifernaNaprava tiskalnik = new PerifernaNaprava();
            tiskalnik.PeriferijaId = 0;
            tiskalnik.RacunalnikId = 0;
            tiskalnik.TipPeriferije = TipPeriferije.Tiskalnik;
            // Both printers share the TiskalnikSettings defaults, each serialized separately into
            // its own string.
            tiskalnik.Nastavitve = SerializerHelper.Serialize(new TiskalnikSettings());
            aktivnaWebNast.PeriferneNaprave.Add(tiskalnik);

            PerifernaNaprava tehtnica = new PerifernaNaprava();
            tehtnica.PeriferijaId = 0;
            tehtnica.RacunalnikId = 0;
            tehtnica.TipPeriferije = TipPeriferije.Tehtnica;
            // The scale gets MettlerToledoSettings defaults.
            tehtnica.Nastavitve = SerializerHelper.Serialize(new MettlerToledoSettings());
            aktivnaWebNast.PeriferneNaprave.Add(tehtnica);
            
            return aktivnaWebNast;
        }

    }
}
