/*
 * Starts, stops and watches one program, identified by its executable path, either by launching
 * the file directly or through a named Windows service, on the local machine or on a named one.
 * Each constructor looks for an already running process whose main module path matches the file
 * and keeps it in _pProcess, which Start, Stop, AktState and the memory properties all read. Start
 * returns at once while that process is alive; otherwise it starts the service or the file and
 * waits up to 60 seconds. Stop escalates from stopping the service to closing windows and finally
 * killing the process, then clears the reference.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.IO;
using System.Runtime.InteropServices;

namespace nsBELLATIA.nsRuntime.nsProcessControl {
  public class TProcessControl {
    private string _sServiceName = string.Empty;
    /// <summary>
    /// "." stands for the local machine; it selects the ServiceController constructor and is the
    /// only case in which CloseApp runs.
    /// </summary>
    private string _sMachineName = ".";
    private FileInfo _fiProcessExeFile;
    private bool _bIsService;
    /// <summary>
    /// The tracked process; null when no match was found or after Stop.
    /// </summary>
    private Process _pProcess;
    [DllImport("user32.dll", EntryPoint = "FindWindow")]
    private static extern int FindWindow(string className,
      string windowName);
    // Get the handle to a window's enclosing window ("parent" in this case). 
    [DllImport("user32.dll", EntryPoint = "GetParent")]
    private static extern int GetParent(int hWnd);
    // Iterate through the list of windows. 
    [DllImport("user32.dll", EntryPoint = "GetWindow")]
    private static extern int GetWindow(int hWnd, int uCmd);
    // Gets the process ID associated with a window handle. 
    [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
    private static extern int GetWindowThreadProcessId(int hwnd,
      ref int lpdwProcessId);
    // Sends a message to a window's message queue.
    [DllImport("user32", EntryPoint = "PostMessage")]
    private static extern int PostMessage(int hwnd, int wMsg,
      int wParam, int lParam);

    /// <summary>
    /// Walks the top-level windows from the first one returned, and posts the close message to the
    /// first window without a parent whose process id equals ApProcess.Id; if no window matches,
    /// nothing is sent.
    /// </summary>
    private void CloseApp(Process ApProcess) {
      int lpdwProcessId;
      // Get the handle to the first window. 
      int intH = FindWindow(null, null);
      if (intH != 0) {
        // Iterate through all open windows. 
        while (intH != 0) {
          // If the window has no parent
          if (GetParent(intH) == 0) {
            // Get the process id for the window. 
            lpdwProcessId = 0;
            GetWindowThreadProcessId(intH, ref lpdwProcessId);
            // If the window process id is the same as your 
            // app's process id, tell Windows to close it.
            if (lpdwProcessId == ApProcess.Id) {
              // PostMessage does not wait for the window to close, so Stop still waits for the
              // process to exit afterwards.
              PostMessage(intH, 0x0010, 0, 0);
              break;
            }
          }
          // Get the handle to the next window. 
          intH = GetWindow(intH, 2);
        }
      }
    }

    /// <summary>
    /// Forces termination and allows 20 seconds for the exit; the timeout exception is thrown
    /// inside the try, so it is caught and wrapped again together with the file name.
    /// </summary>
    private void KillProcess() {
      if (_pProcess == null) return;
      try {
        _pProcess.Kill();
        if (!_pProcess.WaitForExit(20000)) {
          throw new ApplicationException("Der Process konnte sich nach der 'Kill'-Anforderung innerhalb von 20 Sekunden nicht beenden!");
        }
      }
      catch (Exception E) {
        throw new ApplicationException("Der Process [" + _fiProcessExeFile.FullName + "] konnte nicht 'gekillt' werden! " + E.Message, E);
      }
    }

    private Process GetProcess(FileInfo AFileInfo) {
      Process[] pProcessList;
      string sFileName;
      int iOffset;
      try {
        sFileName = AFileInfo.Name;
        // GetProcessesByName expects the name without extension, so for server.exe the part from
        // ".exe" on is cut, leaving server.
        iOffset = sFileName.LastIndexOf(AFileInfo.Extension);
        if (iOffset > -1) sFileName = sFileName.Substring(0, iOffset);
        pProcessList = Process.GetProcessesByName(sFileName, _sMachineName);
        foreach (Process pItem in pProcessList) {
          try {
            // Several processes can share a name, so only the one whose main module path equals
            // the full file path, compared without regard to case, is returned.
            if ((pItem != null) && (pItem.MainModule != null) && (pItem.MainModule.FileName.ToUpper() == AFileInfo.FullName.ToUpper())) {
              return pItem;
            }
          }
          catch (Exception) { } // main module not readable: not the searched process, go on with the next one
        }
      }
      catch (Exception) { }
      return null;
    }

    /// <summary>
    /// For "." the constructor without a machine name is used.
    /// </summary>
    private ServiceController GetServiceController() {
      if (_sMachineName == ".")
        return new ServiceController(_sServiceName);
      else
        return new ServiceController(_sServiceName, _sMachineName);
    }

    public TProcessControl(FileInfo AFileInfo) {
      _fiProcessExeFile = AFileInfo;
      _pProcess = GetProcess(AFileInfo);
    }

    /// <summary>
    /// The chained constructor already searched the local machine, so the lookup is repeated once
    /// AMachineName is set.
    /// </summary>
    public TProcessControl(FileInfo AFileInfo, string AMachineName)
      : this(AFileInfo) {
      _sMachineName = AMachineName;
      _pProcess = GetProcess(AFileInfo);
    }

    public TProcessControl(string AServiceName, FileInfo AFileInfo) {
      _sServiceName = AServiceName;
      _fiProcessExeFile = AFileInfo;
      _bIsService = true;
      _pProcess = GetProcess(AFileInfo);
    }

    public TProcessControl(string AServiceName, FileInfo AFileInfo, string AMachineName)
      : this(AServiceName, AFileInfo) {
      _sMachineName = AMachineName;
      _pProcess = GetProcess(AFileInfo);
    }

    public void Start() {
      try {
        // A live tracked process, such as one found by a constructor, makes Start do nothing.
        if (_pProcess != null && !_pProcess.HasExited) return;
        if (_bIsService) {
          ServiceController scService = GetServiceController();
          try {
            scService.Start();
            scService.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 60));
            if (scService.Status != ServiceControllerStatus.Running) {
              throw new ApplicationException("Der Dienst [" + _sServiceName + "] hat nach dem Starten den Zustand 'Running' nicht erreicht!");
            }
            // Starting a service yields no Process object, so it is looked up again by executable
            // path; not finding it counts as a failed start.
            _pProcess = GetProcess(_fiProcessExeFile);
            if (_pProcess == null) {
              throw new ApplicationException("Der Dienst [" + _sServiceName + "] hat nach dem starten keinen Process-Referenz erhalten!");
            }
          }
          finally {
            scService.Close();
          }
        }
        else {
          _pProcess = Process.Start(_fiProcessExeFile.FullName);
          bool bIdle;
          // Waits up to 60 seconds for the new program's message loop to become idle; false after
          // that time counts as failure.
          try { bIdle = _pProcess.WaitForInputIdle(60000); }
          catch (InvalidOperationException) { bIdle = true; } // no window (console program): nothing to wait for
          if (!bIdle) {
            throw new ApplicationException("Der Process [" + _fiProcessExeFile.FullName + "] hat nach dem Starten den Zustand 'Running' nicht erreicht!");
          }
        }
      }
      catch (Exception E) {
        // Rolls back a half-finished start before rethrowing; if Stop itself throws, its exception
        // propagates instead of this one.
        Stop();
        throw new ApplicationException("Server konnte nicht gestartet werden! " + E.Message, E);
      }
    }

    public void Stop() {
      try {
        // A service is stopped even when no process is tracked, so only a plain program without a
        // process returns early.
        if (_pProcess == null && !_bIsService) return;
        if (_bIsService) {
          ServiceController scService = GetServiceController();
          try {
            if (scService.Status != ServiceControllerStatus.Stopped) {
              scService.Stop();
              scService.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 60));
            }
          }
          finally {
            scService.Close();
          }
        }
        if (_pProcess != null && !_pProcess.HasExited) {
          _pProcess.CloseMainWindow();
          // CloseApp also posts a close to the process's top-level window; it works with local
          // window handles, so it runs only for ".".
          if (_sMachineName == ".") CloseApp(_pProcess);
          if (!_pProcess.WaitForExit(60000)) {
            KillProcess();
          }
        }
        _pProcess = null;
      }
      catch (Exception E) {
        // The reference is dropped even on failure, so AktState then reports psStopping and Start
        // launches anew.
        _pProcess = null;
        throw new ApplicationException("Server konnte nicht angehalten bzw. beendet werden! " + E.Message, E);
      }
    }

    public bool IsService {
      get { return _bIsService; }
    }

    public TProcessState AktState {
      get {
        // No tracked process and an exited one both map to psStopping; the enum has no separate
        // stopped value.
        if (_pProcess == null) return TProcessState.psStopping;
        if (_pProcess.HasExited) return TProcessState.psStopping;
        return TProcessState.psRunning;

      }
    }

    public long MaxMemorySize {
      get {
        try {
          if (_pProcess == null) return -1;
          if (_pProcess.HasExited) return -1;
          // Peak paged memory plus paged and nonpaged system memory, in bytes; -1 means no live
          // process or a failed read.
          return _pProcess.PeakPagedMemorySize64 + _pProcess.NonpagedSystemMemorySize64 + _pProcess.PagedSystemMemorySize64;
        }
        catch (Exception) { return -1; }
      }
    }

    public long MemorySize {
      get {
        try {
          if (_pProcess == null) return -1;
          if (_pProcess.HasExited) return -1;
          // Like MaxMemorySize, but with the current paged memory instead of the peak.
          return _pProcess.PagedMemorySize64 + _pProcess.NonpagedSystemMemorySize64 + _pProcess.PagedSystemMemorySize64;
        }
        catch (Exception) { return -1; }
      }
    }

  }
}
