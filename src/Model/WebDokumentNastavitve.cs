/*
 * A serializable settings type with no members, so it serializes to an empty element.
 */
using System;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model
{
    [Serializable]
    public class WebDokumentNastavitve
    {
    }
}
