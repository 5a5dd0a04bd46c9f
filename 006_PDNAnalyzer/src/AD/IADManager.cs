/*
 * Declares the calls the analyzer makes into the host design application. These read the current
 * board with its nets and components, and open, find and close documents. Others query the project
 * and the extensions folder, write to the message panel, and run host commands by name with
 * arguments.
 */
using System;
using System.Collections.Generic;
using DXP;
using EDP;
using PCB;
using PDNAnalyzer.Data;

namespace PDNAnalyzer.AD
{
    /// <summary>
    /// The host calls the plug-in makes: boards, nets and components, documents, project and
    /// messages.
    /// </summary>
    public interface IADManager
    {
        String GetExtensionsFolder();
        IPCB_Board GetCurrentBoard();
        List<NetObject> GetNetList(IPCB_Board pcbBoard);
        List<ComponentObject> GetComponentList(IPCB_Board pcbBoard);
        IProject GetCurrentProject();
        IServerDocument OpenDocument(String kind, String path);
        void CloseDocument(IServerDocument serverDocument);
        string GetViewConfigFile();
        void ShowMessagePanel();
        void OutputMessage(string documentString, MessageClass messageClass, string message);
        IServerDocument GetDocumentByPath(String path);
        void RunADCommand(string command, string args);
        bool IsFreeDocumentProject(IProject project);
    }
}
