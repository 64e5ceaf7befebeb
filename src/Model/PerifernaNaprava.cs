/*
 * Plain data holder for one peripheral device: its id, the id of its computer, the device type, a
 * system name, a settings string and an enabled flag, each exposed as an unguarded get/set pair.
 */
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model
{
    public class PerifernaNaprava
    {

        private string _nastavitve = string.Empty;
        private bool _omogocena = false;
        private int _periferijaId;
        private int _racunalnikId;
        private TipPeriferije _tipPeriferije;
        private string _sistemskoIme = string.Empty;

        public int PeriferijaId
        {
            get { return _periferijaId; }
            set { _periferijaId = value; }
        }
        public int RacunalnikId
        {
            get { return _racunalnikId; }
            set { _racunalnikId = value; }
        }
        public TipPeriferije TipPeriferije
        {
            get { return _tipPeriferije; }
            set { _tipPeriferije = value; }
        }
        public string SistemskoIme
        {
            get { return _sistemskoIme; }
            set { _sistemskoIme = value; }
        }

        /// <summary>
        /// Holds the settings as text; WebNastavitve.VrniPrivzete fills it with
        /// SerializerHelper.Serialize output for a default settings object of the matching device
        /// type.
        /// </summary>
        public string Nastavitve
        {
            get { return _nastavitve; }
            set { _nastavitve = value; }
        }

        /// <summary>
        /// Starts false, so a new device counts as disabled until this is set.
        /// </summary>
        public bool Omogocena
        {
            get { return _omogocena; }
            set { _omogocena = value; }
        }
    }
}
