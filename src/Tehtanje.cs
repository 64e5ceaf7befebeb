/*
 * Reads one weight from a serial scale and exposes it to COM clients through a dual interface.
 * Settings arrive either as a Base64 blob through PodajNastavitve or through the Nastavitve
 * property. ZacniTehtaj ties the steps together: it closes any open port, lets Inicializiraj pick
 * the scale and build the port, opens it, waits, lets Tehtaj read and parse the buffered text by
 * scale name, and closes the port again. The port is static and shared by every instance, while
 * the parsed weight and status stay in instance fields. The class also answers IObjectSafety
 * queries for the dispatch and persistence interfaces.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using System.Text.RegularExpressions;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model;
using System.IO;
using System.Xml.Serialization;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tehtnice;
using System.Runtime.InteropServices;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki;

namespace ZENRIVAN.WebPostnoOkence.ActiveX
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("12B53966-5622-4f3e-98DA-89A604C5729A")]
    [ProgId("PS.WebPostnoOkence.ActiveX.Tehtanje")]
    public class Tehtanje : Model.IObjectSafety
    {
        private const string COMMAND_TERMINATOR = "\n";
        private const string WeightResponse = "Weight=";                //Response from scale 

        // COM safety

        // If the class supports IObjectSafety, you should define constants for every com interface GUID that it can support
        // Guids below match scripting.idl
        private const string _IID_IDispatch = "{00020400-0000-0000-c000-000000000046}";
        private const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
        private const string _IID_IPersistStorage = "{0000010a-0000-0000-c000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-c000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37d84f60-42cb-11ce-8135-00aa004bb851}";

        // Implements IObjectSafety This is the bit in IObjectSafety that is used to determine if client-side script can call functions in the object, 
        // even when those functions aren't marked “safe for scripting”. 
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;

        // This is the bit used to determine if the client-side script can pass initialization data in to the object 
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;

        // error codes from winerror.h
        private const int S_OK = 0;
        /// <summary>
        /// The unchecked cast is needed because 0x80004005 is above int.MaxValue, so the HRESULT
        /// keeps its bit pattern as a negative int; the same holds for E_NOINTERFACE below.
        /// </summary>
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        // end COM Safety

        #region Class variables
        // Text which is displayed in a bubble next the scale
        private string _Vrednost;

        // Property that tells weather the weight is reliable
        private bool _TehtanjeOk;

        // The error message that is displayed if the scale didn't receive any data
        private string _Napaka;
        //rocni vnos teze ce ni priklopljene tehtnice
        private bool _rocnoTehtanje;
        private bool _prekinjenoTehtanje = false;
        private Model.WebNastavitve _nastavitve;
        /// <summary>
        /// These two flags decide which bits GetInterfaceSafetyOptions reports as enabled and
        /// whether SetInterfaceSafetyOptions succeeds; nothing in this class changes them after
        /// construction.
        /// </summary>
        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;

        #endregion

        #region Properties

        /// <summary>
        /// Holds the last parsed weight text. Tehtaj returns it unchanged when there is no port,
        /// when the scale name matches no case, or when a LibelaELSI read is empty.
        /// </summary>
        public string Vrednost
        {
            get { return _Vrednost; }
            set { _Vrednost = value; }
        }

        /// <summary>
        /// Set only when a status token is found in the scale text; if none appears, the value from
        /// an earlier reading remains.
        /// </summary>
        public bool TehtanjeOk
        {
            get { return _TehtanjeOk; }
            set { _TehtanjeOk = value; }
        }

        public bool PrekinjenoTehtanje
        {
            get { return _prekinjenoTehtanje; }
            set { _prekinjenoTehtanje = value; }
        }

        /// <summary>
        /// Returned in place of a weight when the parser gets empty input. Through Tehtaj only the
        /// MettlerToledo path can reach that, because the LibelaELSI path skips parsing on empty
        /// input.
        /// </summary>
        public string Napaka
        {
            get { return _Napaka; }
            set { _Napaka = value; }
        }

        /// <summary>
        /// Inicializiraj sets this to true when no scale settings string is found, and to false
        /// when it creates a port.
        /// </summary>
        public bool RocnoTehtanje
        {
            get { return _rocnoTehtanje; }
            set { _rocnoTehtanje = value; }
        }

        /// <summary>
        /// Setting this has the same effect as PodajNastavitve; it is read on the next
        /// Inicializiraj.
        /// </summary>
        public WebNastavitve Nastavitve
        {
            get { return _nastavitve; }
            set { _nastavitve = value; }
        }

        private MettlerToledoSettings _settings;


        public MettlerToledoSettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        private MettlerToledoViperSW3Setting _settingsMettlerToledoViperSW3;


        public MettlerToledoViperSW3Setting SettingsMettlerToledoViperSW3
        {
            get { return _settingsMettlerToledoViperSW3; }
            set { _settingsMettlerToledoViperSW3 = value; }
        }

        private LibelaELSISettings _settingsLibelaELSI;

        public LibelaELSISettings SettingsLibelaELSI
        {
            get { return _settingsLibelaELSI; }
            set { _settingsLibelaELSI = value; }
        }

        private string _tehtnicaNaziv;

        /// <summary>
        /// Chooses both the settings type in Inicializiraj and the parser in Tehtaj; Inicializiraj
        /// overwrites it from the first scale peripheral it finds.
        /// </summary>
        public string TehtnicaNaziv
        {
            get { return _tehtnicaNaziv; }
            set { _tehtnicaNaziv = value; }
        }

        #endregion       

        /// <summary>
        /// Static, so one instance's KoncajTehtanje closes the port any other instance is using.
        /// Inicializiraj assigns it only when it finds settings with a port name; otherwise an
        /// earlier port stays in place.
        /// </summary>
        public static SerialPort _SerialPort;

        public Tehtanje()
        {
        }


        private string _buffer;
        /// <summary>
        /// ReadExisting returns whatever is already in the receive buffer without waiting and needs
        /// an open port, so ZacniTehtaj opens the port and pauses before calling this. The result
        /// is also kept in Vrednost.
        /// </summary>
        public string Tehtaj()
        {
            if (_SerialPort == null)
            {
                return _Vrednost;
            }

            switch (_tehtnicaNaziv)
            {

                case "LibelaELSI":
                    _buffer = _SerialPort.ReadExisting();
                    // An empty read leaves the previous weight and status untouched for this
                    // scale.
                    if (_buffer != String.Empty)
                    {
                        _Vrednost = PrikaziVrednostLibela(_buffer);
                        _buffer = "";
                    }
                    break;
                case "MettlerToledo":
                    _buffer = _SerialPort.ReadExisting();
                    // Unlike the LibelaELSI case, empty input is parsed too, which yields Napaka
                    // and sets TehtanjeOk to false.
                    _Vrednost = PrikaziVrednost(_buffer);
                    _buffer = "";
                    break;

                case "MettlerToledoViperSW3":
                    _buffer = _SerialPort.ReadExisting();
                    // Empty input here produces an empty weight string; TehtanjeOk keeps its old
                    // value.
                    _Vrednost = PrikaziVrednostViperSW3(_buffer);
                    _buffer = "";
                    
                    break;
            }

            return _Vrednost;
        }

        /// <summary>
        /// Create the tehtnica object. 
        /// This object makes it possible to send command to the scale.
        /// </summary>
        public void Inicializiraj()
        {
            string strSettings = string.Empty;

            // preverimo, ali so bile podane nastavitve s strani strani
            if (_nastavitve != null)
            {
                // Only the first peripheral of type Tehtnica is used, because the loop breaks
                // there; later scale entries are ignored.
                for (int i = 0; i < _nastavitve.PeriferneNaprave.Count; i++)
                {
                    if (_nastavitve.PeriferneNaprave[i].TipPeriferije == TipPeriferije.Tehtnica)
                    {
                        strSettings = _nastavitve.PeriferneNaprave[i].Nastavitve;
                        _tehtnicaNaziv = _nastavitve.PeriferneNaprave[i].SistemskoIme;
                        break;
                    }
                }
            }

            // When the settings string is non-empty but the name matches none of the three scales,
            // nothing is built and RocnoTehtanje keeps its earlier value.
            if (!string.IsNullOrEmpty(strSettings))
            {
                if (_tehtnicaNaziv != null)
                {
                    if (_tehtnicaNaziv == "LibelaELSI")
                    {
                        _settingsLibelaELSI = new LibelaELSISettings();
                        XmlSerializer xmlSerializer = new XmlSerializer(_settingsLibelaELSI.GetType());
                        StringReader stringReader = new StringReader(strSettings);
                        // XmlSerializer throws InvalidOperationException on malformed XML, and
                        // that exception propagates to the caller of ZacniTehtaj.
                        _settingsLibelaELSI = (LibelaELSISettings)xmlSerializer.Deserialize(stringReader);
                    }
                }

                if (_tehtnicaNaziv == "LibelaELSI" && _settingsLibelaELSI != null)
                {
                    // If the port name is empty, no port is built and the earlier static port, if
                    // any, is still used.
                    if (_settingsLibelaELSI.PortName != string.Empty)
                    {
                        _SerialPort = new SerialPort(_settingsLibelaELSI.PortName, _settingsLibelaELSI.BaudRate, _settingsLibelaELSI.Parity, _settingsLibelaELSI.DataBits, _settingsLibelaELSI.StopBits);
                        // ReadTimeout applies only to blocking reads; ReadExisting, which Tehtaj
                        // uses, does not wait.
                        _SerialPort.ReadTimeout = 100;
                        _rocnoTehtanje = false;
                    }
                }
                else if (_tehtnicaNaziv != null && _tehtnicaNaziv == "MettlerToledo")
                {
                    _settings = new MettlerToledoSettings();
                    XmlSerializer xmlSerializer = new XmlSerializer(_settings.GetType());
                    StringReader stringReader = new StringReader(strSettings);
                    _settings = (MettlerToledoSettings)xmlSerializer.Deserialize(stringReader);
                    if (_settings.PortName != string.Empty)
                    {
                        _SerialPort = new SerialPort(_settings.PortName, _settings.BaudRate, _settings.Parity, _settings.DataBits, _settings.StopBits);
                        _SerialPort.ReadTimeout = 100;
                        _rocnoTehtanje = false;
                    }
                }
                else if (_tehtnicaNaziv != null && _tehtnicaNaziv == "MettlerToledoViperSW3")
                {
                    _settingsMettlerToledoViperSW3 = new MettlerToledoViperSW3Setting();
                    XmlSerializer xmlSerializer = new XmlSerializer(_settingsMettlerToledoViperSW3.GetType());
                    StringReader stringReader = new StringReader(strSettings);
                    // Only deserialization happens here; the port for this scale is built in the
                    // separate block that follows.
                    _settingsMettlerToledoViperSW3 = (MettlerToledoViperSW3Setting)xmlSerializer.Deserialize(stringReader);
                }


                if (_tehtnicaNaziv == "MettlerToledoViperSW3" && _settingsMettlerToledoViperSW3 != null)
                {
                    if (_settingsMettlerToledoViperSW3.PortName != string.Empty)
                    {
                        _SerialPort = new SerialPort(_settingsMettlerToledoViperSW3.PortName, _settingsMettlerToledoViperSW3.BaudRate, _settingsMettlerToledoViperSW3.Parity, _settingsMettlerToledoViperSW3.DataBits, _settingsMettlerToledoViperSW3.StopBits);
                        _SerialPort.ReadTimeout = 100;
                        _rocnoTehtanje = false;
                    }
                }                
            }
            else
            {
                _rocnoTehtanje = true;
            }
        }

        /// <summary>
        /// The order matters: closing first lets Inicializiraj replace the port, and the 200 ms
        /// sleep gives the scale time to fill the receive buffer before the single non-blocking
        /// read. Nothing is returned, so callers read Vrednost and TehtanjeOk afterwards.
        /// Exceptions from Open or from deserialization propagate to the caller.
        /// </summary>
        public void ZacniTehtaj()
        {
            KoncajTehtanje();
            Inicializiraj();

            if (_SerialPort != null)
            {
                if (!_SerialPort.IsOpen)
                {
                    _SerialPort.Open();
                }
            }

            Thread.Sleep(200);

            Tehtaj();

            KoncajTehtanje();
        }

        /// <summary>
        /// Can be called repeatedly; it does nothing when there is no port or the port is already
        /// closed.
        /// </summary>
        public void KoncajTehtanje()
        {            
            if (_SerialPort != null)
            {
                if (_SerialPort.IsOpen)
                {
                    _SerialPort.Close();
                }
            }
        }       

        public void PreveriTezaOkViperSW3(string aVrednost)
        {
        
            // Splitting on digits, dots, CR and LF leaves only the text between numbers, which is
            // then compared with the two status tokens. For example, "?S AAAA?0012.50\r\n" leaves
            // "?S AAAA?" as the first piece and sets TehtanjeOk to true. If both tokens appear,
            // the last one wins.
            string[] vrstaTehtanja = aVrednost.Split(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '.', '\r', '\n' });

            foreach (string del in vrstaTehtanja)
            {
                string trim = del.Trim();

                switch (trim)
                {
                    case "?S @AAA?":
                        _TehtanjeOk = false;
                        break;
                    case "?S AAAA?":
                        _TehtanjeOk = true;
                        break;
                }
            }  
        }

        private string PrikaziVrednostViperSW3(string aVrednost)
        {
            PreveriTezaOkViperSW3(aVrednost);

            // Splitting on runs of anything other than digits and dots leaves the numeric pieces,
            // and the loop keeps the last non-empty one. For example, "?S AAAA? 12.50 kg\r\n"
            // gives "", "12.50", "", and the result is "12,50", because this scale's value uses a
            // comma as the decimal separator. With no digits the result is empty.
            string[] teza = Regex.Split(aVrednost, "[^0-9\\.]+");

            string value = string.Empty;
            foreach (string del in teza)
            {
                if (!string.IsNullOrEmpty(del))
                {
                    value = del.Replace('.', ',');
                }
            }

            _Vrednost = value;
            return value;
        }

        private string PrikaziVrednostLibela(string aVrednost)
        {

            if (aVrednost != string.Empty)
            {
                // The same token check as for ViperSW3, but splitting on digits and 'g'. For
                // example, "S S     125g\r\n" leaves "S S     ", which trims to "S S" and sets
                // TehtanjeOk to true.
                string[] vrstaTehtanja = aVrednost.Split(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'g' });

                foreach (string del in vrstaTehtanja)
                {
                    string trim = del.Trim();

                    switch (trim)
                    {
                        case "S D":
                            _TehtanjeOk = false;
                            break;
                        case "S S":
                            _TehtanjeOk = true;
                            break;
                    }
                }             

                // For example, "S S     125.5 g\r\n" splits into "", "125.5" and "", so the value
                // is "125.5" with the dot kept. Input with no digits yields an empty string.
                string[] teza = Regex.Split(aVrednost, "[^0-9\\.]+");

                string value = string.Empty;                
                foreach (string del in teza)
                {
                    if (!string.IsNullOrEmpty(del))
                    {
                        value = del;                       
                    }
                }

                _Vrednost = value;
                return value;
            }
            else
            {
                TehtanjeOk = false;
                return Napaka;
            }
        }

        private string PrikaziVrednost(string aVrednost)
        {
            if (aVrednost != string.Empty)
            {
                // Token detection works exactly as in PrikaziVrednostLibela.
                string[] vrstaTehtanja = aVrednost.Split(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'g' });

                foreach (string del in vrstaTehtanja)
                {
                    string trim = del.Trim();

                    switch (trim)
                    {
                        case "S D":
                            _TehtanjeOk = false;
                            break;
                        case "S S":
                            _TehtanjeOk = true;
                            break;
                    }
                }

                string[] teza = Regex.Split(aVrednost, "[^0-9\\.]+");

                // The result is written back into the parameter. When no numeric piece exists, for
                // example "S D\r\n", which splits into "" and "", the raw input is returned and
                // stored unchanged.
                foreach (string del in teza)
                {
                    if (del != "")
                    {
                        aVrednost = del.Trim();
                    }
                }
                _Vrednost = aVrednost;
                return aVrednost;
            }
            else
            {
                TehtanjeOk = false;
                return Napaka;
            }
        }

        /// <summary>
        /// The new settings take effect only on the next Inicializiraj, which ZacniTehtaj calls.
        /// </summary>
        public void PodajNastavitve(string aBase64)
        {
            _nastavitve = SerializerHelper.DeserializeBase64<WebNastavitve>(aBase64);
        }

        #region COM Safety
        /// <summary>
        /// Both option bits are always reported as supported. The enabled bits depend on whether
        /// the interface belongs to the dispatch group or the persistence group. For an unknown
        /// interface, E_NOINTERFACE is returned and pdwEnabledOptions is not written.
        /// </summary>
        public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            int rez = E_FAIL;
            // The "B" format gives lowercase hex in braces, so the IID constants must keep that
            // exact form for the string cases to match.
            string strGUID = riid.ToString("B");
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            switch (strGUID)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    rez = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForScripting)
                        pdwEnabledOptions |= INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    rez = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForInitializing)
                        pdwEnabledOptions |= INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    break;
                default:
                    rez = E_NOINTERFACE;
                    break;
            }
            return rez;
        }

        /// <summary>
        /// Sets the interface safety.
        /// </summary>
        /// <param name="riid">The riid.</param>
        /// <param name="dwOptionSetMask">The dw option set mask.</param>
        /// <param name="dwEnabledOptions">The dw enabled options.</param>
        /// <returns>The HRESULT of the operation.</returns>
        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            int rez = E_FAIL;
            string strGUID = riid.ToString("B");
            switch (strGUID)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    // Succeeds only when the masked request equals exactly the one bit for that
                    // group. For example, mask 3 with enabled 1 gives 1 and returns S_OK, while
                    // mask 3 with enabled 3 gives 3 and returns E_FAIL. Nothing is stored either
                    // way.
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER) && _fSafeForScripting)
                        rez = S_OK;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA) && _fSafeForInitializing)
                        rez = S_OK;
                    break;
                default:
                    rez = E_NOINTERFACE;
                    break;
            }
            return rez;
        }
        #endregion


    }
}
