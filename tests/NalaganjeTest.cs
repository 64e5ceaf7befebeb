/*
 * Tests file loading by two controls. OddajaPosiljk.NaloziXml must return the text of a
 * Windows-1250 XML file followed by its path. Naslovniki.VrniNaslovnike reads Naslovniki.csv from
 * the current user's Documents folder. It must return each valid recipient once, even when called
 * twice, and drop a row with no country.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Tests
{
    public class NalaganjeTest
    {
        [Fact]
        public void NaloziXmlVrneVsebinoWindows1250InImeDatoteke()
        {
            string lDatoteka = Path.GetTempFileName();
            // The declared encoding and the non-ASCII letters make the test fail if the file is
            // decoded with any encoding other than Windows-1250.
            string lXml = "<?xml version=\"1.0\" encoding=\"windows-1250\"?><posiljka>Čebelarska ulica, Šoštanj</posiljka>";
            File.WriteAllBytes(lDatoteka, Encoding.GetEncoding("Windows-1250").GetBytes(lXml));
            try
            {
                List<string> lVrnjeno = new OddajaPosiljk().NaloziXml(lDatoteka);

                // The list holds exactly two items: the decoded XML text first, then the path it
                // was read from.
                Assert.Equal(new[] { lXml, lDatoteka }, lVrnjeno);
            }
            finally
            {
                File.Delete(lDatoteka);
            }
        }

        [Fact]
        public void VrniNaslovnikePonovnoVrneVsakegaVeljavnegaNaslovnikaEnkrat()
        {
            string[] lUporabnik = WindowsIdentity.GetCurrent().Name.Split('\\');
            string lMapa = "C:/Users/" + lUporabnik[lUporabnik.Length - 1] + "/Documents";
            Directory.CreateDirectory(lMapa);
            // Four rows: one full row, a blank line, a row with only eight fields, and a row with
            // an empty country. The short row is still expected in the output, and the
            // empty-country row is not.
            File.WriteAllText(lMapa + "/Naslovniki.csv",
                "Janez Žagar;Slovenska;12;;1000;Ljubljana;Slovenija;SI;123;041111111;janez@example.com\r\n" +
                "\r\n" +
                "Ana Novak;Cesta;5;;3000;Celje;Slovenija;SI\r\n" +
                "Brez Drzave;Ulica;1;;2000;Maribor;;SI;;;\r\n", Encoding.GetEncoding("Windows-1250"));
            try
            {
                Naslovniki lNaslovniki = new Naslovniki();
                lNaslovniki.VrniNaslovnike();
                // The first result is discarded. Checking the second call shows that repeated
                // reads do not add the same rows again.
                string lXml = lNaslovniki.VrniNaslovnike();

                // Assert.Single requires exactly one match, so a duplicated recipient fails here.
                Assert.Single(Regex.Matches(lXml, "<ImePriimek>Janez Žagar</ImePriimek>"));
                Assert.Contains("<ImePriimek>Ana Novak</ImePriimek>", lXml);
                Assert.Contains("<DrzavaISO>SI</DrzavaISO>", lXml);
                Assert.Contains("<email>janez@example.com</email>", lXml);
                Assert.DoesNotContain("Brez Drzave", lXml);
            }
            finally
            {
                Directory.Delete("C:", true);
            }
        }
    }
}
