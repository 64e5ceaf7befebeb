/*
 * Kinds of peripheral device, used to look up each device's settings.
 */
namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki
{
    public enum TipPeriferije
    {
        Tiskalnik,
        TermalniTiskalnik,
        Tehtnica
    }
}
