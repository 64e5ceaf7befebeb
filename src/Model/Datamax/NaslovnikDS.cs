/*
 * Builds an untyped DataSet holding one table, NaslovnikDT, with eleven string columns. Their
 * order matches the field order of the semicolon-separated rows in NalaganjeTest.
 */
using System.Data;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Model.Datamax
{
    /// <summary>
    /// DataSet naslovnikov, prebranih iz CSV datoteke.
    /// </summary>
    public class NaslovnikDS : DataSet
    {
        public NaslovnikDS()
        {
            DataSetName = "NaslovnikDS";
            Tables.Add(new NaslovnikDTDataTable());
        }

        public class NaslovnikDTDataTable : DataTable
        {
            /// <summary>
            /// Shared by every instance. Only the column names and their order are fixed here, and
            /// every column holds strings.
            /// </summary>
            private static readonly string[] _stolpci = { "ImePriimek", "Ulica", "HisnaSt", "PredalSt", "PostaSt", "Posta", "Drzava", "DrzavaISO", "IdentSt", "TelefonSt", "email" };

            public NaslovnikDTDataTable() : base("NaslovnikDT")
            {
                foreach (string lStolpec in _stolpci)
                {
                    Columns.Add(lStolpec, typeof(string));
                }
            }
        }
    }
}
