/*
 * Declares the COM-visible IUnknown interface that GeneratorModule uses to hand a board, its
 * server and view, and the target path to the converter.
 */
using DXP;
using PCB;
using System;
using System.Runtime.InteropServices;


namespace Melnotro.Ansys.Exporter
{
    [Guid("05952225-FEC1-4658-836A-9B9DBD3F116D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IAnsysConverter
    {
        void SavePCBToEDB(IServerDocumentView pcbDocView, IPCB_ServerInterface serverInterface, IPCB_Board sourceBoard, string outputFileName);
    }
}
