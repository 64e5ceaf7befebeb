/*
 * Tests three things: that each listed control answers IObjectSafety queries with fixed option
 * masks, that the default settings survive a Base64 round trip with every device's settings still
 * readable as XML, and that the XSLT type converter lists only some template files from a Reporti
 * folder beside the test binaries. The last test creates that folder and deletes it itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tehtnice;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Tests
{
    public class ModelTest
    {
        [Theory]
        [InlineData(typeof(OddajaPosiljk))]
        [InlineData(typeof(Naslovniki))]
        [InlineData(typeof(Tehtanje))]
        [InlineData(typeof(Tiskanje))]
        [InlineData(typeof(Predogled))]
        public void ObjectSafetyDovoliSkriptoInPodatke(Type aKontrola)
        {
            IObjectSafety lVarnost = (IObjectSafety)Activator.CreateInstance(aKontrola);
            int lPodprto = 0, lOmogoceno = 0;

            // This is the well-known IDispatch interface ID, the one scripting calls go through.
            Guid lIDispatch = new Guid("00020400-0000-0000-C000-000000000046");
            Assert.Equal(0, lVarnost.GetInterfaceSafetyOptions(ref lIDispatch, ref lPodprto, ref lOmogoceno));
            // 3 sets both the safe-for-untrusted-caller bit (1) and the safe-for-untrusted-data
            // bit (2), while only the caller bit is reported as enabled.
            Assert.Equal(3, lPodprto);
            Assert.Equal(1, lOmogoceno);

            // This is the IPersistStorage interface ID, for which only the data bit (2) is
            // enabled.
            Guid lIPersistStorage = new Guid("0000010A-0000-0000-C000-000000000046");
            Assert.Equal(0, lVarnost.GetInterfaceSafetyOptions(ref lIPersistStorage, ref lPodprto, ref lOmogoceno));
            Assert.Equal(2, lOmogoceno);
            Assert.Equal(0, lVarnost.SetInterfaceSafetyOptions(ref lIPersistStorage, 2, 2));

            Guid lNeznan = Guid.NewGuid();
            // 0x80004002 is E_NOINTERFACE, expected from both methods for any interface ID the
            // control does not know.
            Assert.Equal(unchecked((int)0x80004002), lVarnost.GetInterfaceSafetyOptions(ref lNeznan, ref lPodprto, ref lOmogoceno));
            Assert.Equal(unchecked((int)0x80004002), lVarnost.SetInterfaceSafetyOptions(ref lNeznan, 1, 1));
        }

        [Fact]
        public void PrivzeteNastavitvePrenesejoNastavitveVsehNaprav()
        {
            // Going through serialization means the assertions check what survives it, not just
            // the in-memory defaults.
            WebNastavitve lNastavitve = SerializerHelper.DeserializeBase64<WebNastavitve>(SerializerHelper.SerializeBase64(WebNastavitve.VrniPrivzete()));

            Assert.Equal(3, lNastavitve.PeriferneNaprave.Count);
            Assert.IsType<TiskalnikSettings>(Preberi<TiskalnikSettings>(lNastavitve, TipPeriferije.TermalniTiskalnik));
            Assert.Equal(RazredTiskalnika.DPL, Preberi<TiskalnikSettings>(lNastavitve, TipPeriferije.Tiskalnik).RazredTiskalnika);
            Assert.Equal("COM1", Preberi<MettlerToledoSettings>(lNastavitve, TipPeriferije.Tehtnica).PortName);
        }

        private static T Preberi<T>(WebNastavitve aNastavitve, TipPeriferije aTip)
        {
            // Each device entry stores its settings as an XML string, which is deserialized into
            // T.
            string lXml = aNastavitve.VrniZaTipPeriferneNaprave(aTip).Nastavitve;
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(lXml));
        }

        [Fact]
        public void XsltConverterNastejeLeHtmlInDirektnePredloge()
        {
            string lReporti = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reporti");
            Directory.CreateDirectory(lReporti);
            // Nalepka.xslt and the .xml file are decoys, and the expected list shows that an
            // upper-case .XSLT extension is still accepted.
            foreach (string lIme in new[] { "Nalepka_Html.xslt", "Nalepka_Direktni.XSLT", "Nalepka.xslt", "Nalepka_Html.xml" })
            {
                File.WriteAllText(Path.Combine(lReporti, lIme), "");
            }
            try
            {
                // Sorting makes the assertion independent of the converter's output order.
                string[] lSeznam = new TiskalnikEsXsltTypeConverter().GetStandardValues(null).Cast<string>().OrderBy(s => s).ToArray();

                Assert.Equal(new[] { "Nalepka_Direktni.XSLT", "Nalepka_Html.xslt" }, lSeznam);
            }
            finally
            {
                Directory.Delete(lReporti, true);
            }
        }
    }
}
