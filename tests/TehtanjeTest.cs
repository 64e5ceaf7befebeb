/*
 * Runs Tehtanje against a scale stub started as a child bash process. The stub creates the port
 * file and keeps sending a reading. Each case builds settings with a single Tehtnica device whose
 * Nastavitve holds the XML of that model's settings type, naming the port. The settings are passed
 * in as base64, ZacniTehtaj is called, and the test checks the value read and whether the reading
 * was stable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tehtnice;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Tests
{
    /// <summary>
    /// Tehtnica je stubs/tehtnica.sh: psevdoterminal, ki ves čas pošilja odčitek izbranega modela.
    /// </summary>
    public class TehtanjeTest
    {
        /// <summary>
        /// Stable readings give TehtanjeOk true and unstable ones give false. For
        /// MettlerToledoViperSW3 the expected Vrednost has a decimal comma, although the stub sends
        /// 3.75.
        /// </summary>
        [Theory]
        [InlineData("LibelaELSI", "1.250", "stabilno", "1.250", true)]
        [InlineData("LibelaELSI", "1.250", "nestabilno", "1.250", false)]
        [InlineData("MettlerToledo", "12.5", "stabilno", "12.5", true)]
        [InlineData("MettlerToledo", "12.5", "nestabilno", "12.5", false)]
        [InlineData("MettlerToledoViperSW3", "3.75", "stabilno", "3,75", true)]
        [InlineData("MettlerToledoViperSW3", "3.75", "nestabilno", "3,75", false)]
        public void ZacniTehtajPrebereTezoInStanje(string aModel, string aTeza, string aStanje, string aVrednost, bool aTehtanjeOk)
        {
            string lVrata = Path.Combine(Path.GetTempPath(), "tehtnica-" + aModel);
            // SistemskoIme carries the model name, and the settings type is chosen to match it.
            // Any other model falls through to the ViperSW3 type.
            object lNastavitveTehtnice = aModel == "LibelaELSI" ? new LibelaELSISettings { PortName = lVrata }
                : aModel == "MettlerToledo" ? new MettlerToledoSettings { PortName = lVrata }
                : (object)new MettlerToledoViperSW3Setting { PortName = lVrata };
            WebNastavitve lNastavitve = new WebNastavitve();
            lNastavitve.PeriferneNaprave.Add(new PerifernaNaprava { TipPeriferije = TipPeriferije.Tehtnica, SistemskoIme = aModel, Nastavitve = SerializerHelper.Serialize(lNastavitveTehtnice) });

            // Removes a port file left by an earlier run, so the wait loop below only sees the
            // file the new stub creates.
            File.Delete(lVrata);
            // The stub is run as: bash, the script path from the TEHTNICA variable, then model,
            // weight, state and port path as arguments.
            using (Process lTehtnica = Process.Start(new ProcessStartInfo("bash", string.Join(" ", Environment.GetEnvironmentVariable("TEHTNICA"), aModel, aTeza, aStanje, lVrata)) { UseShellExecute = false }))
            {
                try
                {
                    // Waits up to 100 × 50 ms = 5 s for the port to appear. If it never does, the
                    // test carries on and the assertions decide.
                    for (int i = 0; i < 100 && !File.Exists(lVrata); i++)
                    {
                        Thread.Sleep(50);
                    }
                    Tehtanje lTehtanje = new Tehtanje();
                    lTehtanje.PodajNastavitve(SerializerHelper.SerializeBase64(lNastavitve));

                    lTehtanje.ZacniTehtaj();

                    Assert.Equal(aVrednost, lTehtanje.Vrednost);
                    Assert.Equal(aTehtanjeOk, lTehtanje.TehtanjeOk);
                }
                finally
                {
                    // The stub is killed in finally, so it does not keep running after a failed
                    // assertion.
                    lTehtnica.Kill();
                }
            }
        }

        [Theory]
        [InlineData(TipPeriferije.Tiskalnik, "Pisarna", "<TiskalnikSettings />", true)]
        [InlineData(TipPeriferije.Tehtnica, "LibelaELSI", "<LibelaELSISettings PortName=\"\" />", false)]
        public void ZacniTehtajBrezVratTehtniceNePrebere(TipPeriferije aTip, string aSistemskoIme, string aNastavitve, bool aRocnoTehtanje)
        {
            WebNastavitve lNastavitve = new WebNastavitve();
            lNastavitve.PeriferneNaprave.Add(new PerifernaNaprava { TipPeriferije = aTip, SistemskoIme = aSistemskoIme, Nastavitve = aNastavitve });
            // _SerialPort is static, so it is cleared here to keep a port opened by an earlier
            // test from being used.
            Tehtanje._SerialPort = null;
            Tehtanje lTehtanje = new Tehtanje();
            lTehtanje.PodajNastavitve(SerializerHelper.SerializeBase64(lNastavitve));

            lTehtanje.ZacniTehtaj();

            // No value is read in either case. RocnoTehtanje is true only in the case without a
            // scale device.
            Assert.Null(lTehtanje.Vrednost);
            Assert.Equal(aRocnoTehtanje, lTehtanje.RocnoTehtanje);
        }
    }
}
