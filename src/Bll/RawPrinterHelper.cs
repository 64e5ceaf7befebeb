/*
 * Sends a block of unmanaged bytes to a named Windows printer as a single RAW print job. It does
 * this through the ANSI winspool calls declared below, which must run in nesting order: open
 * printer, start document, start page, write, end page, end document, close. Each inner step runs
 * only if the outer one succeeded. Every level that was opened is closed again, whatever happened
 * inside it.
 */
using System;
using System.Runtime.InteropServices;

namespace ZENRIVAN.WebPostnoOkence.ActiveX.Bll
{
    /// <summary>
    /// Pošlje surove podatke tiskalniku kot en dokument prek Windows spoolerja (winspool).
    /// </summary>
    public class RawPrinterHelper
    {
        /// <summary>
        /// Passed to StartDocPrinter as a level-1 document description. Sequential layout and LPStr
        /// fields match the ANSI struct that the A entry points expect.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDataType;
        }

        #region winspool

        /// <summary>
        /// The ANSI entry point is used, so the printer name is marshalled as an 8-bit string.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

        #endregion

        /// <summary>
        /// pBytes must point to at least dwCount bytes that stay valid for the whole call. The
        /// caller keeps ownership of that memory. Returns false if opening, starting the document
        /// or page, writing, or ending the document fails.
        /// </summary>
        public static bool SendBytesToPrinter(string szPrinterName, IntPtr pBytes, int dwCount)
        {
            IntPtr hPrinter;
            int dwWritten = 0;
            bool bSuccess = false;

            DOCINFOA di = new DOCINFOA();
            // pOutputFile stays null, so the job goes to the printer's port rather than to a file.
            di.pDocName = "WebPostnoOkence";
            // With the RAW data type the spooler hands the bytes to the printer without rendering
            // them.
            di.pDataType = "RAW";

            if (OpenPrinter(szPrinterName, out hPrinter, IntPtr.Zero))
            {
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    if (StartPagePrinter(hPrinter))
                    {
                        // bSuccess is assigned only here, so a failed StartPagePrinter leaves it
                        // false.
                        bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten);
                        EndPagePrinter(hPrinter);
                    }
                    // EndDocPrinter is on the left of && so that it always runs, even after a
                    // failed write. If it fails, the job counts as failed.
                    bSuccess = EndDocPrinter(hPrinter) && bSuccess;
                }
                // The result of ClosePrinter is ignored and does not affect the returned value.
                ClosePrinter(hPrinter);
            }
            return bSuccess;
        }
    }
}
