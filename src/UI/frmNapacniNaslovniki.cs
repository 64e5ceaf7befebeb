/*
 * Shows a read-only grid of recipient rows from a NaslovnikDS below a label with an error icon.
 * The rows come from the caller's data set as they are. The label's text describes them as
 * recipients that were skipped for lacking a name, country or ISO country code.
 */
using System.Drawing;
using System.Windows.Forms;
using ZENRIVAN.WebPostnoOkence.ActiveX.Model.Datamax;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.UI
{
    /// <summary>
    /// Okno s seznamom naslovnikov, ki niso bili prebrani, ker jim manjka ime, država ali ISO koda.
    /// </summary>
    public class frmNapacniNaslovniki : Form
    {
        private Label _lblOpis;
        private DataGridView _dgvNaslovniki;

        public frmNapacniNaslovniki(NaslovnikDS aNaslovnikDS)
        {
            _lblOpis = new Label();
            _lblOpis.Dock = DockStyle.Top;
            _lblOpis.Height = 40;
            _lblOpis.Image = Properties.Resources.icon_error;
            _lblOpis.ImageAlign = ContentAlignment.MiddleLeft;
            _lblOpis.TextAlign = ContentAlignment.MiddleCenter;
            _lblOpis.Text = "Naslovniki brez imena, države ali ISO kode države niso bili prebrani:";

            _dgvNaslovniki = new DataGridView();
            _dgvNaslovniki.Dock = DockStyle.Fill;
            _dgvNaslovniki.ReadOnly = true;
            // Hides the empty new-row line, so the grid shows only the rows that were passed in.
            _dgvNaslovniki.AllowUserToAddRows = false;
            // Tables[0] is the NaslovnikDT table created by the NaslovnikDS constructor, so the
            // columns appear in that table's order.
            _dgvNaslovniki.DataSource = aNaslovnikDS.Tables[0];

            Text = "Nepravilni naslovniki";
            Size = new Size(800, 400);
            Controls.Add(_dgvNaslovniki);
            // The label is added last so it docks to the top first, and the grid fills the space
            // left below it.
            Controls.Add(_lblOpis);
        }
    }
}
