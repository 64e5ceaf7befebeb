/*
 * A COM-visible entry point that takes HTML content and base64-encoded settings and passes them to
 * a new preview form. One method hands them to the form's Inicializacija and the other to
 * InitTiskanje, so each call works on its own form instance. The class also implements
 * IObjectSafety with the same rules as the other scriptable objects: both option bits are
 * supported and both are enabled for the recognized dispatch and persistence interfaces.
 */
using System;
using System.Runtime.InteropServices;

using ZENRIVAN.WebPostnoOkence.ActiveX.Model;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Datamax;
using ZENRIVAN.WebPostnoOkence.ActiveX.UI;

namespace ZENRIVAN.WebPostnoOkence.ActiveX
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("ZENRIVAN.WebPostnoOkence.ActiveX.Predogled"), Guid("5788C52D-3086-4937-B836-297106970C49")]
    public class Predogled : Model.IObjectSafety
    {

        /// <summary>
        /// No code here assigns these flags, so the safety methods always treat them as true.
        /// </summary>
        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;

        /// <summary>
        /// Kept in lowercase brace format to match the GUID strings from riid.ToString("B").
        /// </summary>
        private const string _IID_IDispatch = "{00020400-0000-0000-c000-000000000046}";
        private const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
        private const string _IID_IPersistStorage = "{0000010a-0000-0000-c000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-c000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37d84f60-42cb-11ce-8135-00aa004bb851}";
        /// <summary>
        /// Option bit 1 covers scripting by untrusted callers and bit 2 covers initialization from
        /// untrusted data.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        
        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor.
        /// </summary>
        public Predogled()
        {
            
        }

        /// <summary>
        /// Creates a new form for each call; what the form does with the HTML and settings is
        /// decided inside Inicializacija.
        /// </summary>
        public void PrikaziPredogled(string aHtmlVsebina, string aWebNastavitveBase64)
        {
            FrmPredogled lFrmPredogled = new FrmPredogled();
            lFrmPredogled.Inicializacija(aHtmlVsebina, aWebNastavitveBase64);
        }

        /// <summary>
        /// Also uses a fresh form, but passes the same two inputs to InitTiskanje instead of
        /// Inicializacija.
        /// </summary>
        public void Tiskaj(string aHtmlVsebina, string aWebNastavitveBase64)
        {
            FrmPredogled lFrmPredogled = new FrmPredogled();
            lFrmPredogled.InitTiskanje(aHtmlVsebina, aWebNastavitveBase64);
        }

        #region IObjectSafety Members

        /// <summary>
        /// Reports both bits as supported. For IDispatch or IDispatchEx it returns S_OK with bit 1
        /// enabled, and for the three persistence IIDs S_OK with bit 2 enabled. Anything else gets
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
        /// Returns E_FAIL only when the masked request equals a bit whose flag is false, which the
        /// current flags never allow. Unknown IIDs get E_NOINTERFACE.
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
