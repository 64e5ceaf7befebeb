/*
 * Prints to two CUPS queues whose received bytes are appended to files in the TISKALNIKI folder.
 * Before printing, each test records the file lengths and uses them as offsets. After printing,
 * Prejeto waits for and returns only the new bytes. The tests check the printer list, that
 * Tiskanje.Tiskaj sends each document to its own printer with converted escape codes and copy
 * counts, and that Predogled.Tiskaj prints only to the Tiskalnik device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Tests
{
    /// <summary>
    /// Tiskalnika Datamax in Pisarna sta čakalni vrsti CUPS, ki ju postavi stubs/okolje.sh; kar prejmeta, zapišeta v $TISKALNIKI.
    /// </summary>
    public class TiskanjeTest
    {
        /// <summary>
        /// If TISKALNIKI is not set this is null, and Path.Combine in Dolzina throws
        /// ArgumentNullException.
        /// </summary>
        private static readonly string _mapa = Environment.GetEnvironmentVariable("TISKALNIKI");

        [Fact]
        public void VrniSistemskeTiskalnikeNastejeObeVrsti()
        {
            // The printers are returned as one string separated by semicolons.
            string[] lTiskalniki = new Tiskanje().VrniSistemskeTiskalnike().Split(';');

            Assert.Contains("Datamax", lTiskalniki);
            Assert.Contains("Pisarna", lTiskalniki);
        }

        [Fact]
        public void TiskajPosljeVsakDokumentSvojemuTiskalnikuVStKopijInPretvoriEscKode()
        {
            // A fresh 32-character tag per run, so bytes left over from earlier jobs cannot match.
            string lOznaka = Guid.NewGuid().ToString("N");
            long lDatamax = Dolzina("Datamax"), lPisarna = Dolzina("Pisarna");
            WebDokumentIzpisi lIzpisi = new WebDokumentIzpisi();
            lIzpisi.Dokumenti.Add(new WebDokument { Vsebina = Encoding.ASCII.GetBytes(lOznaka + "##27;L#1##2"), SistemskoImeTiskalnika = "Datamax", StKopij = 1 });
            lIzpisi.Dokumenti.Add(new WebDokument { Vsebina = Encoding.ASCII.GetBytes("Pisarna " + lOznaka), SistemskoImeTiskalnika = "Pisarna", StKopij = 2 });

            new Tiskanje().Tiskaj(SerializerHelper.SerializeBase64(lIzpisi));

            // The 43 bytes sent become 39 received. "##27;" is replaced by the single byte 27,
            // while the trailing "##2", which has no semicolon, stays as it is. That gives 32 + 1
            // + 6 = lOznaka.Length + 7.
            Assert.Equal(Encoding.ASCII.GetBytes(lOznaka + "\x1bL#1##2"), Prejeto("Datamax", lDatamax, lOznaka.Length + 7));
            // StKopij = 2 sends the 40-byte content twice in a row: 2 × (32 + 8) = 80 bytes.
            Assert.Equal(Encoding.ASCII.GetBytes("Pisarna " + lOznaka + "Pisarna " + lOznaka), Prejeto("Pisarna", lPisarna, 2 * (lOznaka.Length + 8)));
        }

        [Fact]
        public void PredogledTiskajNatisneStranNaTiskalnikIzNastavitev()
        {
            long lDatamax = Dolzina("Datamax"), lPisarna = Dolzina("Pisarna");
            WebNastavitve lNastavitve = new WebNastavitve();
            // Both a thermal and an office printer are defined, so the test also shows which one
            // Predogled picks.
            lNastavitve.PeriferneNaprave.Add(new PerifernaNaprava { TipPeriferije = TipPeriferije.TermalniTiskalnik, SistemskoIme = "Datamax", Nastavitve = SerializerHelper.Serialize(new TiskalnikSettings()) });
            lNastavitve.PeriferneNaprave.Add(new PerifernaNaprava { TipPeriferije = TipPeriferije.Tiskalnik, SistemskoIme = "Pisarna", Nastavitve = SerializerHelper.Serialize(new TiskalnikSettings()) });

            new Predogled().Tiskaj("<html><body><h1>Potrdilo o oddaji</h1></body></html>", SerializerHelper.SerializeBase64(lNastavitve));

            // The office queue receives a PostScript job, checked by its first four bytes.
            Assert.Equal("%!PS", Encoding.ASCII.GetString(Prejeto("Pisarna", lPisarna, 4)));
            Thread.Sleep(2000);
            // After a 2 s pause the thermal printer's file must still have its starting length, so
            // nothing was sent to it.
            Assert.Equal(lDatamax, Dolzina("Datamax"));
        }

        private static long Dolzina(string aTiskalnik)
        {
            FileInfo lDatoteka = new FileInfo(Path.Combine(_mapa, aTiskalnik));
            // A file that does not exist yet counts as length 0, so a queue's first job is read
            // from offset 0.
            return lDatoteka.Exists ? lDatoteka.Length : 0;
        }

        /// <summary>
        /// Počaka (največ 30 s), da tiskalnik po zamiku aOd prejme vsaj aDolzina bajtov, in vrne te bajte.
        /// </summary>
        private static byte[] Prejeto(string aTiskalnik, long aOd, int aDolzina)
        {
            // If the bytes never arrive, the loop ends after 300 × 100 ms and returns a shorter
            // slice, which makes the caller's Assert.Equal fail.
            for (int i = 0; i < 300 && Dolzina(aTiskalnik) < aOd + aDolzina; i++)
            {
                Thread.Sleep(100);
            }
            return File.ReadAllBytes(Path.Combine(_mapa, aTiskalnik)).Skip((int)aOd).Take(aDolzina).ToArray();
        }
    }
}
