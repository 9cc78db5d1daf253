/*
 * Protobuf message describing one installed printer: its name, the width of its default paper
 * size, and whether it is the system default printer.
 */
using ProtoBuf;
using System.Drawing.Printing;

namespace Coffee.Data
{
    [ProtoContract]
    public class LocalPrinter
    {
        [ProtoMember(1)]
        public string PrinterName
        {
            get;
            private set;
        }

        [ProtoMember(2)]
        public int PaperWidth
        {
            get;
            private set;
        }

        [ProtoMember(3)]
        public bool IsDefault
        {
            get;
            private set;
        }

        private LocalPrinter()
        {
        }

        public LocalPrinter(PrinterSettings settings)
        {
            this.PrinterName = settings.PrinterName;
            // PaperSize.Width is in hundredths of an inch; for example, A4 paper gives 827.
            this.PaperWidth = settings.DefaultPageSettings.PaperSize.Width;
            this.IsDefault = settings.IsDefaultPrinter;
        }
    }
}
