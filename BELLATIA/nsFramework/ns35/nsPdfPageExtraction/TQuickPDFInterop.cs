using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;

namespace nsBELLATIA.nsFramework.ns35.nsPdfPageExtraction
{
  /// <summary>
  /// Holds one handle of the native library. Every call passes _iInstance, and Dispose releases the
  /// handle.
  /// </summary>
  internal class TQuickPDFInterop : IDisposable
  {
    #region DLL Constants
    const string cDLL = "QuickPDFDLL0717.dll";
    const string cKEY = "YOUR-QUICKPDF-LICENSE-KEY";
    #endregion

    #region DLL Imports
    [DllImport(cDLL, EntryPoint = "QuickPDFCreateLibrary")]
    static extern int QuickPDFCreateLibrary();

    [DllImport(cDLL, EntryPoint = "QuickPDFUnlockKey")]
    static extern int QuickPDFUnlockKey(int P1, string P2);

    [DllImport(cDLL, EntryPoint = "QuickPDFLoadFromFile")]
    static extern int QuickPDFLoadFromFile(int P1, byte[] P2);

    [DllImport(cDLL, EntryPoint = "QuickPDFRenderPageToFile")]
    static extern int QuickPDFRenderPageToFile(int P1, int P2, int P3, int P4, byte[] P6);

    [DllImport(cDLL, EntryPoint = "QuickPDFPageCount")]
    static extern int QuickPDFPageCount(int P1);

    [DllImport(cDLL, EntryPoint = "QuickPDFReleaseLibrary")]
    static extern int QuickPDFReleaseLibrary(int P1);

    [DllImport(cDLL, EntryPoint = "QuickPDFStringResultLength")]
    static extern int QuickPDFStringResultLength(int P1);

    [DllImport(cDLL, EntryPoint = "QuickPDFGetPageLabel")]
    static extern IntPtr QuickPDFGetPageLabel(int P1, int P2);
    #endregion

    #region Private fields
    int _iInstance;
    #endregion

    #region Public methods
    /// <summary>
    /// Extracts every PageLabels from the Pdf Source.
    /// </summary>
    /// <param name="AIFileName">The Filename of the Pdf Document</param>
    /// <returns>A list containing every PageLabel</returns>
    internal static IEnumerable<string> CreatePageLabelList(string AIFileName)
    {
      // Opens its own library instance just to read the labels and releases it before returning.
      using (TQuickPDFInterop lDLL = new TQuickPDFInterop())
      {
        //Create the Label List
        List<string> lLabelList = new List<string>();

        //Load the PDf Document
        lDLL.LoadFromFile(AIFileName);

        int lPageCount = lDLL.GetPageCount();
        // Pages are 1-based. A negative page count, meaning an error, gives an empty list.
        for (int lCount = 1; lCount <= lPageCount; lCount++)
        {
          string sLabel = lDLL.GetPageLabel(lCount);

          lLabelList.Add(sLabel);
        }

        //return the results
        return lLabelList;
      }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Creates a new QuickPdf Library Instance.
    /// </summary>
    private void CreateLibrary()
    {
      _iInstance = QuickPDFCreateLibrary();

      // A handle of 0 means the library could not create an instance.
      if (_iInstance == 0)
        throw new TQuickPDFException(TQuickPDFInteropRES.Exception_CreateLibrary);
    }

    private string GetPageLabel(int AIPageNumber)
    {
      IntPtr lPage = QuickPDFGetPageLabel(_iInstance, AIPageNumber);

      if (lPage == IntPtr.Zero)
        throw new TQuickPDFException(string.Format(TQuickPDFInteropRES.Exception_QuickPDFLib, lPage));

      // The length belongs to the library's latest string result. It must be read right after
      // QuickPDFGetPageLabel on the same instance, before any other string call.
      int lLengthResult = QuickPDFStringResultLength(_iInstance);

      byte[] lByteArray = new byte[lLengthResult];

      Marshal.Copy(lPage, lByteArray, 0, lLengthResult);

      // The label bytes are decoded as UTF-8 with no terminator included.
      return Encoding.UTF8.GetString(lByteArray);
    }

    /// <summary>
    /// Checks the Result of an QuickPdf Function Call.
    /// </summary>
    /// <param name="AIAction">The Function Call returning the Result Code</param>
    private void AssertNoError(Func<int> AIAction)
    {
      // The wrapped library calls report success as 1. Any other code throws with that code in the
      // message.
      int lResultCode = AIAction.Invoke();

     if(lResultCode != 1)
       throw new TQuickPDFException(string.Format(TQuickPDFInteropRES.Exception_QuickPDFLib, lResultCode));
    }
    #endregion

    #region Constructors, destructor
    /// <summary>
    /// The class constructor. It generates a new instance and unlocks the library.
    /// </summary>
    internal TQuickPDFInterop()
      : base()
    {
      //Create Instance
      CreateLibrary();

      //Unclock Key
      AssertNoError(() => 
        { return QuickPDFUnlockKey(_iInstance, cKEY); } );
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Loads a pdf document from file.
    /// If the pdf document is encrypted and the file is not password protected, a valid
    /// password must be set on the QuickPDFLibrary before this function is called.
    /// </summary>
    /// <param name="AIFileName">File Location.</param>
    internal void LoadFromFile(string AIFileName)
    {
      if (string.IsNullOrEmpty(AIFileName))
        throw new ArgumentNullException("AIFileName");

      // The native function takes a null-terminated byte string, hence the UTF-8 bytes with "\0"
      // appended.
      AssertNoError(() =>
       { return QuickPDFLoadFromFile(_iInstance, Encoding.UTF8.GetBytes(AIFileName + "\0")); });
    }

    /// <summary>
    /// Renders a page in the PDF document to a file using the options specified.
    /// </summary>
    /// <param name="AIDPI">The desired number of dots per inch resolution.</param>
    /// <param name="AIPageNumber">The page to render.</param>
    /// <param name="AIOptions">One or more flag values that alter the appearance of the rendered page.</param>
    /// <param name="AIFileName">Target file name, like "c:\temp\myDoc.bmp".</param>
    internal void RenderPageToFile(int AIDPI, int AIPageNumber, int AIOptions, string AIFileName)
    { 
      AssertNoError(() => 
      { return QuickPDFRenderPageToFile(_iInstance, AIDPI, AIPageNumber, AIOptions, Encoding.UTF8.GetBytes(AIFileName + "\0")); });
    } 

    /// <summary>
    /// Gets the number of pages in the document.
    /// </summary>
    /// <returns>The total number of pages in the pdf document, or a negative value if an error occurs.</returns>
    internal int GetPageCount()
    {
      // Not checked here. Callers get a negative value on error and must compare it themselves.
      return QuickPDFPageCount(_iInstance);
    }
    #endregion

    #region Implementation of IDisposable
    public void Dispose()
    {
      QuickPDFReleaseLibrary(_iInstance);
    }
    #endregion
  }
}
