/*
 * A COM-visible printing object. Tiskaj takes a base64 string of UTF-8 XML and deserializes it
 * into WebDokumentIzpisi. Each document in it goes through Print, which expands "##n;" escapes
 * into single bytes with PostProcesirajBinarno and sends the raw bytes to the named printer
 * through RawPrinterHelper. VrniSistemskeTiskalnike lists the installed printers for the caller.
 * The IObjectSafety part repeats the one in OddajaPosiljk, with its own constants and flags.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ZENRIVAN.WebPostnoOkence.ActiveX.Bll;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki;
using System.Drawing.Printing;
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace ZENRIVAN.WebPostnoOkence.ActiveX
{
    [Guid("93C614FB-F5D6-44eb-AD41-CFEECE286EFF")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("ZENRIVAN.WebPostnoOkence.ActiveX.Tiskanje")]
    public class Tiskanje : IObjectSafety
    {
        private string _sistemskoImeTiskalnika;
        /// <summary>
        /// Each Print call sets this to the printer it just used, so after Tiskaj it holds the last
        /// document's printer. The printing path itself never reads it.
        /// </summary>
        public string SistemskoImeTiskalnika
        {
            get { return _sistemskoImeTiskalnika; }
            set { _sistemskoImeTiskalnika = value; }
        }

        #region IPrintable Members

        /// <summary>
        /// Joins the installed printer names with ';' and leaves the separator off after the last
        /// one. For example, printers A and B give "A;B", and no printers give an empty string.
        /// </summary>
        public string VrniSistemskeTiskalnike()
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                sb.Append(printer);

                if (i < PrinterSettings.InstalledPrinters.Count - 1)
                    sb.Append(';');
                i++;
            }

            return sb.ToString();
        }

        public void Tiskaj(string aBase64)
        {
            // Null or empty input does nothing. Invalid base64 makes Convert.FromBase64String
            // throw before any printing starts.
            if (!string.IsNullOrEmpty(aBase64))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(WebDokumentIzpisi));

                StringReader sr = new StringReader(Encoding.UTF8.GetString(Convert.FromBase64String(aBase64)));
                WebDokumentIzpisi webDokument = deserializer.Deserialize(sr) as WebDokumentIzpisi;

                if (webDokument != null)
                {
                    // Documents print in list order, each to its own printer with its own copy
                    // count.
                    foreach (WebDokument dokument in webDokument.Dokumenti)
                    {
                        Print(dokument.SistemskoImeTiskalnika, dokument.Vsebina,dokument.StKopij);
                    }
                }
            }
        }

        /// <summary>
        /// Expands the content, copies it once into unmanaged memory and sends that same buffer
        /// once per copy. The finally block frees the buffer even if sending throws partway through
        /// the copies.
        /// </summary>
        private void Print(string aImeTiskalnika, byte[] aVsebina, int aSteviloKopij)
        {
            _sistemskoImeTiskalnika = aImeTiskalnika;
            byte[] vsebina = PostProcesirajBinarno(aVsebina);

            // A byte has size 1, so the allocation equals the content length.
            int magnitude = Marshal.SizeOf(typeof(byte)) * vsebina.Length;
            IntPtr unmanagedPointer = Marshal.AllocHGlobal(magnitude);
            try
            {
                Marshal.Copy(vsebina, 0, unmanagedPointer, vsebina.Length);
                // A copy count of zero or below still prints once. A count of 3 prints three
                // times.
                for (int i = 0; i < Math.Max(aSteviloKopij, 1); i++)
                {
                    RawPrinterHelper.SendBytesToPrinter(aImeTiskalnika, unmanagedPointer, vsebina.Length);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(unmanagedPointer);
            }
        }
        #endregion

        /// <summary>
        /// Replaces each "##&lt;decimal&gt;;" sequence with a single byte of that value and copies
        /// all other bytes unchanged. For example, the bytes "A##27;B" become 'A', 0x1B, 'B'.
        /// </summary>
        private static byte[] PostProcesirajBinarno(byte[] aIzvor)
        {
            MemoryStream stream = new MemoryStream();
            for (int i = 0; i < aIzvor.Length; i++)
            {
                if (aIzvor[i] == 0x23) //#
                {
                    if (i + 1 < aIzvor.Length && aIzvor[i + 1] == 0x23)
                    {
                        //ESC code je
                        int indexsemikolona = -1;
                        // The search runs to the end of the buffer, so the first ';' anywhere
                        // after "##" closes the code, even one far away.
                        for (int j = i + 2; j < aIzvor.Length; j++)
                        {
                            if (aIzvor[j] == 0x3B) //;
                            {
                                indexsemikolona = j;
                                break;
                            }
                        }
                        if (indexsemikolona > -1)
                        {
                            string code = string.Empty;
                            // Each byte becomes the char with the same numeric code, so only ASCII
                            // digits can form a number that parses.
                            for (int j = i + 2; j < indexsemikolona; j++)
                            {
                                code += Convert.ToChar(aIzvor[j]);
                            }
                            byte koda;
                            // Text that is not a number, or a number outside 0–255 such as
                            // "##300;", fails to parse. Then only the first '#' is written and the
                            // loop continues at the second '#'. A digit follows that one, so it is
                            // copied literally too, and "##300;" passes through unchanged.
                            if (byte.TryParse(code, out koda))
                            {
                                stream.WriteByte(koda);
                                // Setting i to the semicolon's index lets the loop's i++ step past
                                // it, so the whole escape is consumed.
                                i = indexsemikolona;
                            }
                            else
                            {
                                //ni stevilska koda
                                stream.WriteByte(aIzvor[i]);
                            }
                        }
                        else
                        {
                            //ni cloveske kode
                            stream.WriteByte(aIzvor[i]);
                        }
                    }
                    else
                    {
                        //ni EscCode, ampak le kljukec
                        stream.WriteByte(aIzvor[i]);
                    }

                }
                else
                {
                    stream.WriteByte(aIzvor[i]);
                }
            }
            return stream.ToArray();

        }
        /// <summary>
        /// Same braced lowercase IIDs as in OddajaPosiljk, compared as strings after
        /// Guid.ToString("B").
        /// </summary>
        private const string _IID_IDispatch = "{00020400-0000-0000-c000-000000000046}";
        private const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
        private const string _IID_IPersistStorage = "{0000010a-0000-0000-c000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-c000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37d84f60-42cb-11ce-8135-00aa004bb851}";

        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        /// <summary>
        /// Nothing in this class changes these flags, so both stay true.
        /// </summary>
        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;

        #region IObjectSafety Members



        /// <summary>
        /// Reports 3 as supported for every IID. It sets enabled to 1 for the dispatch interfaces
        /// or 2 for the persistence ones, and returns E_NOINTERFACE for anything else.
        /// </summary>
        public int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            int retval = E_FAIL;

            string iid = riid.ToString("B");
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;

            switch (iid)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    {
                        retval = S_OK;
                        pdwEnabledOptions = 0;

                        if (_fSafeForScripting == true)
                            pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                        break;
                    }
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    {
                        retval = S_OK;
                        pdwEnabledOptions = 0;

                        if (_fSafeForInitializing == true)
                            pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
                        break;
                    }
                default:
                    retval = E_NOINTERFACE;
                    break;
            }

            return retval;

        }


        /// <summary>
        /// The masked request must equal exactly 1 for the dispatch interfaces or 2 for the
        /// persistence ones. Asking for both bits at once fails with E_FAIL.
        /// </summary>
        public int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            int retval = E_FAIL;
            string iid = riid.ToString("B");

            switch (iid)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    {
                        if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER) && (_fSafeForScripting == true))
                            retval = S_OK;

                        break;
                    }

                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    {
                        if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA) && (_fSafeForInitializing == true))
                            retval = S_OK;

                        break;
                    }
                default:
                    retval = E_NOINTERFACE;
                    break;
            }

            return retval;

        }

        #endregion
    }
}
