/*
 * Starts, stops and watches one program, either as a Windows service through ServiceController or
 * as a plain process started from its executable. Each constructor looks up an already running
 * process whose main module path equals the given file, so Start returns at once while that
 * process still runs. Stop asks the service to stop, then closes the process window, posts a close
 * message on the local machine, and kills the process after 60 seconds. The found or started
 * Process is the shared state behind the state and memory properties.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Diagnostics;

using System.IO;

namespace nsBELLATIA.nsFramework.ns20.nsProcessControl
{
    public class TProcessControl
    {
        #region nativ methods



        [DllImport("user32.dll")]
        private static extern int FindWindow(string className, string windowName);

        [DllImport("user32")]
        private static extern int GetParent(int hWnd);

        [DllImport("user32")]
        private static extern int GetWindow(int hWnd, int uCmd);

        [DllImport("user32")]
        private static extern int GetWindowThreadProcessId(int hwnd,ref int lpdwProcessId);

        [DllImport("user32")]
		private static extern int PostMessage(int hwnd, int wMsg, int wParam, int lParam);

        #endregion

        #region varibles
        private string _sServiceName = string.Empty;
        /// <summary>
        /// A single dot stands for the local machine; GetServiceController and Stop test for
        /// exactly this value.
        /// </summary>
        private string _sMachineName = ".";

        private FileInfo _fiProcessExeFile;
        private bool _bIsService;
        /// <summary>
        /// Null when no matching process was found; Stop sets it back to null, also when stopping
        /// fails.
        /// </summary>
        private Process _pProcess;
        #endregion
        #region public methods

        public TProcessControl(FileInfo AIFileInfo)
        {
            if (AIFileInfo == null)
                throw new ArgumentNullException("AIFileInfo");

            _fiProcessExeFile = AIFileInfo;
            _pProcess = GetProcess(AIFileInfo);            
        }



        /// <summary>
        /// The chained constructor already searched on the local machine; the search is repeated
        /// here once the machine name is set, so the result refers to the given machine.
        /// </summary>
        public TProcessControl(FileInfo AIFileInfo, string AIMachineName)
            : this(AIFileInfo)
        {
            if (AIFileInfo == null)
                throw new ArgumentNullException("AIFileInfo");
            if (string.IsNullOrEmpty(AIMachineName))
                throw new ArgumentNullException("AIMachineName");

            _sMachineName = AIMachineName;
            _pProcess = GetProcess(AIFileInfo);
        }

        public TProcessControl(string AIServiceName, FileInfo AIFileInfo)
        {
            if (AIFileInfo == null)
                throw new ArgumentNullException("AIFileInfo");
            if (string.IsNullOrEmpty(AIServiceName))
                throw new ArgumentNullException("AIServiceName");

            _sServiceName = AIServiceName;
            _fiProcessExeFile = AIFileInfo;
            _bIsService = true;
            _pProcess = GetProcess(AIFileInfo);
        }

        /// <summary>
        /// As above, the second lookup replaces the local result of the chained constructor with
        /// one from the given machine.
        /// </summary>
        public TProcessControl(string AIServiceName, FileInfo AIFileInfo, string AIMachineName)
            : this(AIServiceName, AIFileInfo)
        {
            if (AIFileInfo == null)
                throw new ArgumentNullException("AIFileInfo");
            if (string.IsNullOrEmpty(AIServiceName))
                throw new ArgumentNullException("AIServiceName");
            if (string.IsNullOrEmpty(AIMachineName))
                throw new ArgumentNullException("AIMachineName");

            _sMachineName = AIMachineName;
            _pProcess = GetProcess(AIFileInfo);
        }


        /// <summary>
        /// Does nothing while the tracked process runs. Any failure on the way calls Stop to undo a
        /// partial start and is rethrown wrapped, with the original as inner exception.
        /// </summary>
        public void Start()
        {
            try
            {
                // do nothing if the process is running
                if (_pProcess != null && !_pProcess.HasExited) 
                    return;

                if (_bIsService)
                {
                    ServiceController service = GetServiceController();
                    try
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 60));
                        if (service.Status != ServiceControllerStatus.Running)
                            throw new ApplicationException(
                                string.Format(TProcessControlRES.Exception_ServiceCanNotArriveRuningState, _sServiceName));
                        // A service yields no Process object from starting it, so its process is
                        // looked up by executable path once the service reports Running.
                        _pProcess = GetProcess(_fiProcessExeFile);
                        if (_pProcess == null)
                            throw new ApplicationException(
                                 string.Format(TProcessControlRES.Exception_ServiceCanNotGetReference, _sServiceName));
                    }
                    finally { service.Close(); }
                }
                else
                {
                    _pProcess = System.Diagnostics.Process.Start(_fiProcessExeFile.FullName);
                    bool lbIdle;
                    // Waits up to 60 seconds until the new program can take input.
                    try { lbIdle = _pProcess.WaitForInputIdle(60000); }
                    catch (InvalidOperationException) { lbIdle = true; } // no window (console program): nothing to wait for
                    if (!lbIdle)
                        throw new ApplicationException(
                          string.Format(TProcessControlRES.Exception_ServiceCanNotArriveRuningState, _fiProcessExeFile.FullName));
                }
            }
            catch (Exception E)
            {
                Stop();
                throw new ApplicationException(
                      String.Format(TProcessControlRES.Exception_CanNotStartTheServer, E.Message), E);
            }
        }


        /// <summary>
        /// The service is stopped first; afterwards the tracked process, if still running, is
        /// closed and as a last resort killed.
        /// </summary>
        public void Stop()
        {
            try
            {
                // A service is always asked to stop, even when no process was found for it.
                if (_pProcess == null && !_bIsService)  
                    return;

                if (_bIsService)
                {          
                     
                    ServiceController service = GetServiceController();
                    try
                    {
                        if (service.Status != ServiceControllerStatus.Stopped)
                        {
                            service.Stop();         
                            service.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 60));
                        }
                    }
                    finally { service.Close(); }
                }
                
                if (_pProcess != null && !_pProcess.HasExited)
                {
                    _pProcess.CloseMainWindow();
                    // CloseApp enumerates the windows of this desktop, so it only runs when the
                    // process is on the local machine.
                    if (_sMachineName == ".")
                        CloseApp(_pProcess);
                    // Waits 60 seconds for a clean exit before killing.
                    if (!_pProcess.WaitForExit(60000))
                        KillProcess();
                }
                
                _pProcess = null;
            }
            catch (Exception E)
            {
                _pProcess = null;
                throw new ApplicationException(
                      String.Format(TProcessControlRES.Exception_CanNotStopTheServer, E.Message), E);
            }

        }



        #endregion
        #region private methods


        /// <summary>
        /// Walks the top-level windows from the first one FindWindow(null, null) returns through
        /// their siblings (GetWindow with 2, GW_HWNDNEXT) and posts WM_CLOSE (0x0010) to the first
        /// parentless window owned by the process; later windows of the same process are left open.
        /// </summary>
        private void CloseApp(Process AIProcess)
        {
            int iHandle = FindWindow(null, null);
            while (iHandle != 0)
            {
                if (GetParent(iHandle) == 0)
                {
                    int ProcessId = 0;
                    GetWindowThreadProcessId(iHandle, ref ProcessId);

                    if (ProcessId == AIProcess.Id)
                    {
                        PostMessage(iHandle, 0x0010, 0, 0);
                        return;
                    }
                }

                iHandle = GetWindow(iHandle, 2);
            }

        }


        /// <summary>
        /// Kills the tracked process and waits 20 seconds for it to end; a timeout or any other
        /// failure is thrown as ApplicationException naming the executable.
        /// </summary>
        private void KillProcess()
        {
            if (_pProcess == null)  
                return;

            try
            {
                 _pProcess.Kill();
                if (!_pProcess.WaitForExit(20000))                    
                    throw new ApplicationException(TProcessControlRES.Exception_CanNotKillTheProcessWithCounter);
            }
            catch (Exception E)
            {
                throw new ApplicationException(String.Format(TProcessControlRES.Exception_CanNotKillTheProcess,
                                _fiProcessExeFile.FullName, E.Message), E);
            }

        }


        /// <summary>
        /// Finds a running process by executable path, returning null when none matches or when
        /// listing the processes fails.
        /// </summary>
        private Process GetProcess(FileInfo AIFileInfo)
        {
            try
            {
                string sProcessName = AIFileInfo.Name;

                // Strips the extension to get the process name, e.g. server.exe becomes server,
                // since GetProcessesByName expects a name without extension.
                int iPos = sProcessName.LastIndexOf(AIFileInfo.Extension);
                if (iPos > -1)
                    sProcessName = sProcessName.Substring(0, iPos);
                foreach (Process clProcess in Process.GetProcessesByName(sProcessName, _sMachineName))
                {
                    try
                    {
                        if (clProcess != null && clProcess.MainModule != null)
                        {
                            // Several processes can share a name, so the full path decides,
                            // compared case-insensitively.
                            if (clProcess.MainModule.FileName.ToUpper() == AIFileInfo.FullName.ToUpper())
                                return clProcess;
                        }
                    }
                    catch (Exception)
                    { } // main module not readable: not the searched process, go on with the next one
                }
            }
            catch (Exception) 
            { }
            return null;
            
        }


        /// <summary>
        /// The returned controller must be closed by the caller, as Start and Stop do in their
        /// finally blocks.
        /// </summary>
        private ServiceController GetServiceController()
        {
            if (_sMachineName == ".")
                return new ServiceController(_sServiceName);
            else
                return new ServiceController(_sServiceName, _sMachineName);
        }

        #endregion

        #region properties

        public bool IsService
        {
            get { return _bIsService; }
        }

        /// <summary>
        /// Reports psRunning only for a tracked process that has not exited; no process and an
        /// exited one both give psStopping.
        /// </summary>
        public TProcessState AktState
        {
            get
            {
                if (_pProcess == null)
                    return TProcessState.psStopping;

                if (_pProcess.HasExited)
                    return TProcessState.psStopping;

                return TProcessState.psRunning;               
            }
        }


        /// <summary>
        /// Sum of peak paged memory and the paged and nonpaged system memory in bytes; -1 when no
        /// live process is tracked or reading the values fails.
        /// </summary>
        public Int64 MaxMemorySize
        {
            get 
            {
                try
                {
                    if (_pProcess == null)
                        return -1;

                    if (_pProcess.HasExited)
                        return -1;

                    return _pProcess.PeakPagedMemorySize64
                        + _pProcess.NonpagedSystemMemorySize64
                        + _pProcess.PagedSystemMemorySize64;

                }
                catch(Exception) 
                { 
                }
                return -1; 
            }
        }


        /// <summary>
        /// Like MaxMemorySize, but with the current paged memory instead of its peak.
        /// </summary>
        public Int64 MemorySize
        {
            get
            {
                try
                {
                    if (_pProcess == null)
                        return -1;

                    if (_pProcess.HasExited)
                        return -1;

                    return  _pProcess.PagedMemorySize64
                            + _pProcess.NonpagedSystemMemorySize64
                            + _pProcess.PagedSystemMemorySize64;
                }
                catch (Exception) 
                { 
                }
                return -1; 
            }
        }

        #endregion


    }
}
