/*
 * Selects one control by the verb in args[0], feeds it file contents in the same form the page
 * would, and writes what it returns to standard output. It then keeps the process alive while any
 * form that the control opened is still open. A missing or unknown verb returns 2 before any
 * control is created. A completed verb returns 0 once the last form is closed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ZENRIVAN.WebPostnoOkence.ActiveX;

namespace Primer
{
    /// <summary>
    /// Igra vlogo spletne strani okenca: ustvari kontrolo za glagol, jo pokliče tako kot skripta strani
    /// in izpiše, kar vrne. Datoteke, ki jih strežnik poda v base64, podamo kot pot.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// WinForms and the WebBrowser control that Predogled uses need a single-threaded
        /// apartment, so Main is marked STAThread.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Uporaba: Primer GLAGOL [argumenti]; glagoli: OddajaPosiljk.VrniXml, Naslovniki.VrniIzbraneNaslovnike, Naslovniki.VrniNaslovnike, Tehtanje.ZacniTehtaj nastavitve.xml, Tiskanje.VrniSistemskeTiskalnike, Tiskanje.Tiskaj izpisi.xml, Predogled.PrikaziPredogled stran.html nastavitve.xml, Predogled.Tiskaj stran.html nastavitve.xml");
                return 2;
            }

            switch (args[0])
            {
                case "OddajaPosiljk.VrniXml":
                    Console.WriteLine(new OddajaPosiljk().VrniXml());
                    break;
                case "Naslovniki.VrniIzbraneNaslovnike":
                    Console.WriteLine(new Naslovniki().VrniIzbraneNaslovnike());
                    break;
                case "Naslovniki.VrniNaslovnike":
                    Console.WriteLine(new Naslovniki().VrniNaslovnike());
                    break;
                case "Tehtanje.ZacniTehtaj":
                    Tehtanje lTehtanje = new Tehtanje();
                    // PodajNastavitve has to run before ZacniTehtaj, which reads the scale.
                    // args[1] is the path of a settings XML file, which Base64 encodes.
                    lTehtanje.PodajNastavitve(Base64(args[1]));
                    lTehtanje.ZacniTehtaj();
                    Console.WriteLine("Vrednost: " + lTehtanje.Vrednost);
                    Console.WriteLine("TehtanjeOk: " + lTehtanje.TehtanjeOk);
                    Console.WriteLine("RocnoTehtanje: " + lTehtanje.RocnoTehtanje);
                    break;
                case "Tiskanje.VrniSistemskeTiskalnike":
                    Console.WriteLine(new Tiskanje().VrniSistemskeTiskalnike());
                    break;
                case "Tiskanje.Tiskaj":
                    new Tiskanje().Tiskaj(Base64(args[1]));
                    break;
                case "Predogled.PrikaziPredogled":
                    // The HTML page is passed as plain text and the settings file as base64, to
                    // match the two parameters of PrikaziPredogled.
                    new Predogled().PrikaziPredogled(File.ReadAllText(args[1]), Base64(args[2]));
                    break;
                case "Predogled.Tiskaj":
                    new Predogled().Tiskaj(File.ReadAllText(args[1]), Base64(args[2]));
                    break;
                default:
                    Console.Error.WriteLine("Neznan glagol: " + args[0]);
                    return 2;
            }

            // Controls such as Predogled open forms with Show, which returns at once. Running a
            // message loop on each open form in turn keeps the process alive until the last one
            // closes. Verbs that open no form skip this loop.
            while (Application.OpenForms.Count > 0)
            {
                Application.Run(Application.OpenForms[0]);
            }
            return 0;
        }

        private static string Base64(string aPot)
        {
            // The file is read as raw bytes, not text, so its own encoding passes through the
            // base64 unchanged.
            return Convert.ToBase64String(File.ReadAllBytes(aPot));
        }
    }
}
