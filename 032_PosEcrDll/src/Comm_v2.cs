/*
 * Declares the COM-facing contracts: an event interface whose dispatch IDs name the events PosEcr
 * raises, the dispatch interface PosEcr implements for scripting clients, the handler delegate
 * those events use, and IViewable, the byte-buffer view shared by replies and commands.
 */
using System;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PosEcrDll
{
    #region structs, classes and interfaces

    #region for Microsoft .NET
    /// <summary>
    /// Bound as PosEcr's event source; its member names match PosEcr's event names, which is how
    /// COM clients receive them.
    /// </summary>
    [ComVisible(true), Guid("9192A49A-9BA1-4b5a-96AD-AEACA3626E8D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosEcrEvents
    {
        [DispId(1)]
        void COMDataReceived(object sender, MyEventArgs e);
        [DispId(2)]
        void COMErrorReceived(object sender, MyEventArgs e);
        [DispId(3)]
        void COMBytesSent(object sender, MyEventArgs e);
        [DispId(4)]
        void COMBytesReceived(object sender, MyEventArgs e);
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch), ComVisible(true), Guid("5CBA4289-4D0D-4fb8-B99E-ED2080243E18")]
    public interface IPosEcrInterface
    {
        [DispId(1)]
        void Initialize();
        [DispId(2)]
        string GetVersion();
        [DispId(3)]
        string GetAssemblyVersion();
        [DispId(4)]
        int OpenPort(int portNumber);
        [DispId(5)]
        int Close();
        [DispId(6)]
        string GetLastError();
        /// <summary>
        /// In PosEcr this returns 0 on success and -1 on failure, like OpenPort and Close.
        /// </summary>
        [DispId(7)]
        int SendEcrCommand(int EcrNumber, int Amount, int InstallmentCount, int CommandType, string AuthorizationCode, int ProcessID, int InstalmentAmount);
    }    

    public delegate void MyEventWithArgsHandler(object sender, MyEventArgs e);
    #endregion

    public interface IViewable
    {
        byte[] Data { set; get; }
    }

    #endregion
}
