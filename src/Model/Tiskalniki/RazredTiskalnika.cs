/*
 * Printer classes. DPL is the only member.
 */
namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model.Tiskalniki
{
    public enum RazredTiskalnika
    {
        DPL
    }
}
