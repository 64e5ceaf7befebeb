/*
 * A form that shows an HTML page in a WebBrowser under a toolbar and prints it to the printer
 * named in the page's settings. Inicializacija loads the page and shows the form without blocking.
 * InitTiskanje loads it, pumps messages until the page has loaded, and prints without showing
 * anything. Both store the decoded settings in _webNastavitve, which Natisni reads. Natisni prints
 * a single page, which NarisiStran fills with a bitmap of the browser.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.UI
{
    /// <summary>
    /// Predogled HTML dokumenta in njegovo tiskanje na tiskalnik iz nastavitev strani.
    /// </summary>
    public class FrmPredogled : Form
    {
        #region Polja

        private ToolStrip _tsOrodja;
        private ToolStripButton _tsbTiskaj;
        private ToolStripButton _tsbIzhod;
        private WebBrowser _wbPredogled;
        /// <summary>
        /// Set by NaloziDokument. The Tiskaj button and InitTiskanje both depend on it being
        /// present before Natisni runs.
        /// </summary>
        private WebNastavitve _webNastavitve;

        #endregion

        public FrmPredogled()
        {
            _tsbTiskaj = new ToolStripButton("Tiskaj", Properties.Resources.Tiskaj, delegate { Natisni(); });
            _tsbIzhod = new ToolStripButton("Izhod", Properties.Resources.Izhod, delegate { Close(); });
            _tsOrodja = new ToolStrip();
            _tsOrodja.Items.AddRange(new ToolStripItem[] { _tsbTiskaj, _tsbIzhod });

            _wbPredogled = new WebBrowser();
            _wbPredogled.Dock = DockStyle.Fill;

            Text = "Predogled";
            Size = new Size(850, 1000);
            Controls.Add(_wbPredogled);
            // Docking is laid out from the last added control backwards, so the toolbar takes the
            // top edge first and the browser fills the space below it.
            Controls.Add(_tsOrodja);
        }

        public void Inicializacija(string aHtmlVsebina, string aWebNastavitveBase64)
        {
            NaloziDokument(aHtmlVsebina, aWebNastavitveBase64);
            Show();
        }

        public void InitTiskanje(string aHtmlVsebina, string aWebNastavitveBase64)
        {
            NaloziDokument(aHtmlVsebina, aWebNastavitveBase64);
            // počakamo, da brskalnik dokument naloži (brskalnik brez pogona ostane Uninitialized)
            while (_wbPredogled.ReadyState != WebBrowserReadyState.Complete && _wbPredogled.ReadyState != WebBrowserReadyState.Uninitialized)
            {
                // Setting DocumentText loads the page asynchronously through the message loop.
                // Without DoEvents the ReadyState would never reach Complete.
                Application.DoEvents();
            }
            Natisni();
        }

        private void NaloziDokument(string aHtmlVsebina, string aWebNastavitveBase64)
        {
            // Settings are decoded before the page is loaded, so invalid base64 or XML fails
            // before the browser changes.
            _webNastavitve = SerializerHelper.DeserializeBase64<WebNastavitve>(aWebNastavitveBase64);
            _wbPredogled.DocumentText = aHtmlVsebina;
        }

        private void Natisni()
        {
            // Only the device of type Tiskalnik is used. TiskanjeTest checks that a
            // TermalniTiskalnik entry in the same settings receives nothing.
            PerifernaNaprava lTiskalnik = _webNastavitve.VrniZaTipPeriferneNaprave(TipPeriferije.Tiskalnik);
            XmlSerializer lSerializer = new XmlSerializer(typeof(TiskalnikSettings));
            // Nastavitve holds plain XML, not base64, as built by SerializerHelper.Serialize in
            // the tests.
            TiskalnikSettings lNastavitve = (TiskalnikSettings)lSerializer.Deserialize(new StringReader(lTiskalnik.Nastavitve));

            using (PrintDocument lDokument = new PrintDocument())
            {
                lDokument.PrinterSettings.PrinterName = lTiskalnik.SistemskoIme;
                // These margins set e.MarginBounds, which decides the size and position of the
                // printed image in NarisiStran.
                lDokument.DefaultPageSettings.Margins = lNastavitve.AbsolutniOdmik;
                // The handler never sets HasMorePages, so each print job contains exactly one
                // page.
                lDokument.PrintPage += NarisiStran;
                lDokument.Print();
            }
        }

        private void NarisiStran(object sender, PrintPageEventArgs e)
        {
            // The bitmap is as large as the printable area, so page content taller than that area
            // is cut off.
            Rectangle lObmocje = e.MarginBounds;
            using (Bitmap lStran = new Bitmap(lObmocje.Width, lObmocje.Height))
            {
                // The browser is resized to the printable area first, so DrawToBitmap renders the
                // page at the size it will be printed.
                _wbPredogled.Size = lObmocje.Size;
                _wbPredogled.DrawToBitmap(lStran, new Rectangle(Point.Empty, lObmocje.Size));
                e.Graphics.DrawImage(lStran, lObmocje.Location);
            }
        }
    }
}
