/*
 * A COM-visible object that loads recipient addresses from a semicolon-separated CSV file and
 * returns them to the script host as an XML string. Each line is split into eleven columns. A row
 * counts as valid only when its name, country and country ISO code are all present; other rows go
 * to a second set, which is shown in a form. VrniIzbraneNaslovnike lets the user choose the file
 * and returns DataSet.WriteXml output. VrniNaslovnike reads a fixed file in the current user's
 * Documents folder and returns XmlSerializer output instead. The IObjectSafety members report the
 * object as safe for scripting and initialization for the IIDs they recognize.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Security.Principal;

using ZENRIVAN.WebPostnoOkence.ActiveX.Model;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Datamax;
using ZENRIVAN.WebPostnoOkence.ActiveX.UI;
using System.Runtime.InteropServices;

namespace ZENRIVAN.WebPostnoOkence.ActiveX
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("ZENRIVAN.WebPostnoOkence.ActiveX.Naslovniki"), Guid("3EC9BC36-61DF-4fda-A9A8-785FA4D71394")]
    public class Naslovniki : Model.IObjectSafety
    {
        /// <summary>
        /// Valid recipients; replaced on every load and by both public methods.
        /// </summary>
        NaslovnikDS _naslovnikiDS = new NaslovnikDS();
        /// <summary>
        /// Rows missing name, country or country ISO; rebuilt on every load and only shown to the
        /// user, never returned.
        /// </summary>
        NaslovnikDS _naslovnikiDSNepravilni = new NaslovnikDS();

        /// <summary>
        /// Never changed in this class, so both IObjectSafety methods always see them as true.
        /// </summary>
        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;

        /// <summary>
        /// Lowercase and in braces so they match riid.ToString("B") exactly in the switch
        /// statements.
        /// </summary>
        private const string _IID_IDispatch = "{00020400-0000-0000-c000-000000000046}";
        private const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
        private const string _IID_IPersistStorage = "{0000010a-0000-0000-c000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-c000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37d84f60-42cb-11ce-8135-00aa004bb851}";
        /// <summary>
        /// Bit flags: 1 for scripting by untrusted callers, 2 for initialization from untrusted
        /// data.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        /// <summary>
        /// Returns null when the user cancels the dialog; the using block disposes the dialog
        /// either way.
        /// </summary>
        private NaslovnikDS PreberiDatoteko()
        {
            using (OpenFileDialog openFileDialog1 = new OpenFileDialog())
            {
                openFileDialog1.Filter = "CSV datoteke|*.csv";

                if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    return NaloziNaslovnik(openFileDialog1.FileName);
                }
                return null;
            }
        }

        /// <summary>
        /// Decodes a byte array as UTF-8; SerializeObject uses it to turn the memory stream into a
        /// string.
        /// </summary>
        string UTF8ByteArrayToString(Byte[] characters)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetString(characters);
        }

        /// <summary>
        /// Rebuilds both DataSets from the file each time, so earlier results are discarded.
        /// </summary>
        private NaslovnikDS NaloziNaslovnik(string aFilename)
        {
            string vrstica;
            // Windows-1250 is used unless the file starts with a byte order mark; the true
            // argument lets the BOM choose the encoding.
            StreamReader sr = new StreamReader(aFilename, Encoding.GetEncoding("Windows-1250"), true);
            _naslovnikiDS = new NaslovnikDS();
            _naslovnikiDSNepravilni = new NaslovnikDS();
            // Adds a NaslovnikDT table only when the new DataSet has none, so Tables[0] exists
            // before rows are added.
            if (_naslovnikiDS.Tables.Count < 1)
            {
                NaslovnikDS.NaslovnikDTDataTable lNaslovnik = new NaslovnikDS.NaslovnikDTDataTable();
                _naslovnikiDS.Tables.Add(lNaslovnik);
            }
            if (_naslovnikiDSNepravilni.Tables.Count < 1)
            {
                NaslovnikDS.NaslovnikDTDataTable lNaslovniknOP = new NaslovnikDS.NaslovnikDTDataTable();
                _naslovnikiDS.Tables.Add(lNaslovniknOP);
            }
            while ((vrstica = sr.ReadLine()) != null)
            {
                string[] NizString = vrstica.Split(';');
                // Resizing to 11 pads short lines with nulls and drops columns past the eleventh.
                // For example, "Name;Street" gives indices 2 to 10 as null, and these become empty
                // strings below.
                Array.Resize(ref NizString, 11);
                // Blank lines are skipped and produce no row in either set.
                if (vrstica.Length > 0)
                {
                    string lTelefonskaSt = string.Empty;
                    string lEmail = string.Empty;
                    string lDrugiIdent = string.Empty;
                    string lImePriimek = string.Empty;
                    string lUlica = string.Empty;
                    string lHisnaSt = string.Empty;
                    string lPredalSt = string.Empty;
                    string lPostaSt = string.Empty;
                    string lPosta = string.Empty;
                    string lDrzava = string.Empty;
                    string lDrzavaISO = string.Empty;

                    // Column order: 0 name, 1 street, 2 house number, 3 PO box, 4 postal code, 5
                    // post office, 6 country, 7 country ISO, 8 other identifier, 9 phone, 10
                    // email. Null or empty values become string.Empty.
                    lImePriimek = !string.IsNullOrEmpty(NizString[0]) ? NizString[0] : string.Empty;
                    lUlica = !string.IsNullOrEmpty(NizString[1]) ? NizString[1] : string.Empty;
                    lHisnaSt = !string.IsNullOrEmpty(NizString[2]) ? NizString[2] : string.Empty;
                    lPredalSt = !string.IsNullOrEmpty(NizString[3]) ? NizString[3] : string.Empty;
                    lPostaSt = !string.IsNullOrEmpty(NizString[4]) ? NizString[4] : string.Empty;
                    lPosta = !string.IsNullOrEmpty(NizString[5]) ? NizString[5] : string.Empty;
                    lDrzava = !string.IsNullOrEmpty(NizString[6]) ? NizString[6] : string.Empty;
                    lDrzavaISO = !string.IsNullOrEmpty(NizString[7]) ? NizString[7] : string.Empty;
                    lDrugiIdent = !string.IsNullOrEmpty(NizString[8]) ? NizString[8] : string.Empty;
                    lTelefonskaSt = !string.IsNullOrEmpty(NizString[9]) ? NizString[9] : string.Empty;
                    lEmail = !string.IsNullOrEmpty(NizString[10]) ? NizString[10] : string.Empty;

                    // Every row needs a name, a country and a country ISO code. The other eight
                    // fields may be blank, and a failing row goes to the invalid set.
                    if (!string.IsNullOrEmpty(lDrzava) && (!string.IsNullOrEmpty(lImePriimek)) && (!string.IsNullOrEmpty(lDrzavaISO)))
                    {
                        DataRow drNaslovnik = _naslovnikiDS.Tables[0].NewRow();
                        drNaslovnik["ImePriimek"] = lImePriimek;
                        drNaslovnik["Ulica"] = lUlica;
                        drNaslovnik["HisnaSt"] = lHisnaSt;
                        drNaslovnik["PredalSt"] = lPredalSt;
                        drNaslovnik["PostaSt"] = lPostaSt;
                        drNaslovnik["Posta"] = lPosta;
                        drNaslovnik["Drzava"] = lDrzava;
                        drNaslovnik["DrzavaISO"] = lDrzavaISO;
                        drNaslovnik["IdentSt"] = lDrugiIdent;
                        drNaslovnik["TelefonSt"] = lTelefonskaSt;
                        drNaslovnik["email"] = lEmail;
                        _naslovnikiDS.Tables[0].Rows.Add(drNaslovnik);
                    }
                    else
                    {
                        DataRow drNaslovnik = _naslovnikiDSNepravilni.Tables[0].NewRow();
                        drNaslovnik["ImePriimek"] = lImePriimek;
                        drNaslovnik["Ulica"] = lUlica;
                        drNaslovnik["HisnaSt"] = lHisnaSt;
                        drNaslovnik["PredalSt"] = lPredalSt;
                        drNaslovnik["PostaSt"] = lPostaSt;
                        drNaslovnik["Posta"] = lPosta;
                        drNaslovnik["Drzava"] = lDrzava;
                        drNaslovnik["DrzavaISO"] = lDrzavaISO;
                        drNaslovnik["IdentSt"] = lDrugiIdent;
                        drNaslovnik["TelefonSt"] = lTelefonskaSt;
                        drNaslovnik["email"] = lEmail;
                        _naslovnikiDSNepravilni.Tables[0].Rows.Add(drNaslovnik);
                    }
                    
                }
            }
            // Marks all loaded rows as Unchanged, so neither set reports pending additions.
            _naslovnikiDS.Tables[0].AcceptChanges();
            _naslovnikiDSNepravilni.Tables[0].AcceptChanges();
            // A read error before this point leaves the reader open, because it is not in a using
            // block.
            sr.Close();

            // The form is shown non-modally with Show(), so the method returns the valid rows
            // while the form stays open. Any exception from the form is swallowed, and the valid
            // rows are still returned.
            try
            {
                if (_naslovnikiDSNepravilni.Tables[0].Rows.Count > 0)
                {
                    frmNapacniNaslovniki lfrmNapacniNaslovniki = new frmNapacniNaslovniki(_naslovnikiDSNepravilni);
                    lfrmNapacniNaslovniki.Show();
                    return _naslovnikiDS;
                    
                }
            }
            catch
            {
            }

            return _naslovnikiDS;
        }

        private string OdstraniDomeno(string aUporabnik)
        {
            string[] deli = aUporabnik.Split('\\');
            foreach (string del in deli)
            {
                aUporabnik = del.Trim();
            }
            return aUporabnik;
        }

        /// <summary>
        /// The dialog is never shown; it only carries a path built from the current Windows user,
        /// such as C:/Users/user/Documents/Naslovniki.csv.
        /// </summary>
        private NaslovnikDS PreberiCSV()
        {
            string uporabnik = WindowsIdentity.GetCurrent().Name;
            string username = OdstraniDomeno(uporabnik);
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.Filter = "CSV datoteke|*.csv";
            openFileDialog1.FileName = "C:/Users/" + username + "/Documents/Naslovniki.csv";

            // The file is opened directly, so a missing file throws from StreamReader rather than
            // returning null.
            return NaloziNaslovnik(openFileDialog1.FileName);
        }

        /// <summary>
        /// Serializes as NaslovnikDS whatever is passed, using UTF-8 in memory. Any exception is
        /// shown in a message box and turns into null.
        /// </summary>
        string SerializeObject(object pObject)
        {
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(typeof(NaslovnikDS));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xs.Serialize(xmlTextWriter, pObject);
                return UTF8ByteArrayToString(memoryStream.ToArray());
            }
            catch (Exception Exc)
            {
                MessageBox.Show(Exc.Message); 
                return null;
            }
        }

        /// <summary>
        /// Returns null if the file dialog is cancelled; otherwise returns the valid rows in
        /// DataSet XML form without a schema.
        /// </summary>
        public string VrniIzbraneNaslovnike()
        {
            _naslovnikiDS = PreberiDatoteko();

            if (_naslovnikiDS != null)
            {
                StringWriter lStringWriter = new StringWriter();
                _naslovnikiDS.WriteXml(lStringWriter);

                return lStringWriter.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Produces XmlSerializer output, which differs from VrniIzbraneNaslovnike's WriteXml
        /// output, so callers must parse the two results differently.
        /// </summary>
        public string VrniNaslovnike()
        {
            _naslovnikiDS = PreberiCSV();

            if (_naslovnikiDS != null)
            {
                return SerializeObject(_naslovnikiDS);
            }
            else
            {
                return null;
            }
        }

        #region IObjectSafety Members

        /// <summary>
        /// Always advertises both option bits as supported. Dispatch IIDs enable bit 1 and
        /// persistence IIDs enable bit 2 because both flags are true. Any other IID returns
        /// E_NOINTERFACE.
        /// </summary>
        public int GetInterfaceSafetyOptions(ref System.Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            int lrtnVal = E_FAIL;

            string lGuidString = riid.ToString("B");
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;

            switch (lGuidString)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    lrtnVal = S_OK;
                    pdwEnabledOptions = 0;

                    if (_fSafeForScripting == true)
                    {
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    }
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    lrtnVal = S_OK;
                    pdwEnabledOptions = 0;
                    if (_fSafeForInitializing == true)
                    {
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    }
                    break;
                default:
                    lrtnVal = E_NOINTERFACE;
                    break;
            }
            return lrtnVal;
        }

        /// <summary>
        /// Fails only when the masked request equals the one bit whose flag is false. With both
        /// flags true, every recognized IID returns S_OK; for example, mask 1 and options 1 for
        /// IDispatch succeed.
        /// </summary>
        public int SetInterfaceSafetyOptions(ref System.Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            int lrtnVal = E_FAIL;
            string lGuidString = riid.ToString("B");
            switch (lGuidString)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER) && _fSafeForScripting == false)
                        ;
                    else
                        lrtnVal = S_OK;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA) && _fSafeForInitializing == false)
                        ;
                    else
                        lrtnVal = S_OK;
                    
                    break;
                default:
                    lrtnVal = E_NOINTERFACE;
                    break;
            }
            return lrtnVal;
        }

        #endregion
    }
}
