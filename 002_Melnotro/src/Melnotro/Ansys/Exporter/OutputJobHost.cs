/*
 * Drives one export for an output job: Initialize stores the board and paths and resolves the
 * target folder. GetOutputFileName builds the single .edb path from them. GenerateOutput passes
 * that path to the module created by OutputJobFactory.Initialize.
 */
using System.IO;
using System.Runtime.InteropServices;
using DXP;
using PCB;

namespace Melnotro.Ansys.Exporter
{

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class OutputJobHost
    {
        private IPCB_Board board;
        private string boardDocumentPath;
        private string exportFolderPath;

        public void Initialize(IPCB_Board boardParam, string exportFolderPathParam, string boardDocumentPathParam)
        {
            board = boardParam;
            exportFolderPath = exportFolderPathParam;
            boardDocumentPath = boardDocumentPathParam;
            // An empty folder or one starting with a directory separator falls back to the board
            // document's folder, e.g. "\out" with C:\work\Board.PcbDoc becomes C:\work.
            if (string.IsNullOrEmpty(exportFolderPath) || exportFolderPath[0] == Path.DirectorySeparatorChar)
            {
                exportFolderPath = Path.GetDirectoryName(boardDocumentPath);
            }
        }

        public int GetOutputFilesCount()
        {
            return 1;
        }

        /// <summary>
        /// Ignores index and always produces "&lt;folder&gt;\&lt;board name&gt;.edb", matching the
        /// count of one.
        /// </summary>
        public string GetOutputFileName(int index)
        {
            return Path.Combine(exportFolderPath, Path.GetFileNameWithoutExtension(boardDocumentPath) + ".edb");
        }

        public void GenerateOutput()
        {
            IPCB_ServerInterface pcbServer = PCB.GlobalVars.PCBServer;
            // The view passed on is the client's current view.
            IServerDocumentView documentView = DXP.GlobalVars.Client.GetCurrentView();
            OutputJobFactory.Module.RunExportPCBToAnsysEDB(documentView, pcbServer, board,  GetOutputFileName(0));
        }
    }
}
