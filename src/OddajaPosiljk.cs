/*
 * A COM-visible object that lets a script host pick an XML file through a modal dialog and get its
 * text back as a base64 string. PreberiDatoteko shows the dialog and passes the chosen path to
 * NaloziXml, which reads the file. VrniXml hands the resulting list to SerializerHelper. The
 * IObjectSafety methods tell the host which safety options this object reports, based on two flags
 * that start true.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model;

namespace ZENRIVAN.WebPostnoOkence.ActiveX
{
    [Guid("3C6C37FF-642C-4e4e-A0E5-2CE9DEC445CF")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("ZENRIVAN.WebPostnoOkence.ActiveX.OddajaPosiljk")]
    public class OddajaPosiljk : IObjectSafety
    {
        /// <summary>
        /// Interface IDs in braced lowercase form. They must match the output of Guid.ToString("B")
        /// for the switch statements to hit.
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
        /// Both flags start true and nothing in this class changes them. The enabled options
        /// therefore depend only on the IID requested.
        /// </summary>
        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;
        #region IPureExport Members

        /// <summary>
        /// Chains the dialog and the loader. When the dialog is cancelled, the null list is still
        /// passed to SerializerHelper.SerializeBase64.
        /// </summary>
        public string VrniXml()
        {
            List<string> paket = PreberiDatoteko();

            return SerializerHelper.SerializeBase64(paket);
        }

        /// <summary>
        /// Blocks on a modal open-file dialog filtered to .xml files. Returns null on cancel,
        /// otherwise the list built by NaloziXml.
        /// </summary>
        public List<string> PreberiDatoteko()
        {
            using (OpenFileDialog dlgLoadFromFile = new OpenFileDialog())
            {
                dlgLoadFromFile.Filter = "Xml datoteke|*.xml";
                if (dlgLoadFromFile.ShowDialog() == DialogResult.OK)
                {
                    return NaloziXml(dlgLoadFromFile.FileName);
                }
                else
                    return null;
            }

        }

        /// <summary>
        /// Hidden from COM, so only managed callers reach it. The list holds the file text at index
        /// 0 and the path at index 1. An empty file gives an empty list.
        /// </summary>
        [ComVisible(false)]
        public List<string> NaloziXml(string aFileName)
        {
            string xmlData;
            string xmlNaziv;
            List<string> lista = new List<string>();

            // With byte-order-mark detection on, a BOM at the start of the file overrides the
            // Windows-1250 default.
            using (StreamReader dataReader = new StreamReader(aFileName, Encoding.GetEncoding("Windows-1250"), true))
            {
                if (dataReader != null)
                {
                    xmlData = dataReader.ReadToEnd();
                    xmlNaziv = aFileName;
                    if (!(string.IsNullOrEmpty(xmlData) || string.IsNullOrEmpty(xmlNaziv)))
                    {
                        lista.Add(xmlData);
                        lista.Add(xmlNaziv);
                    }
                    return lista;
                }
                return null;

            }
        }

        #endregion

        #region IObjectSafety Members

        /// <summary>
        /// Supported options are always reported as both bits, 3. For IDispatch and IDispatchEx the
        /// enabled value is 1, and for the three persistence interfaces it is 2. Any other IID
        /// returns E_NOINTERFACE and leaves pdwEnabledOptions unchanged.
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
        /// Succeeds only when the requested bits, after masking, equal exactly the one bit that
        /// interface group accepts. Example: for IDispatch, mask 1 with options 1 gives S_OK. Mask
        /// 3 with options 3 gives 3, which is not 1, so the call returns E_FAIL, as does mask 0.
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
