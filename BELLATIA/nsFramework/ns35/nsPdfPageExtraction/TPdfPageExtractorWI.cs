using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using nsBELLATIA.nsFramework.ns35.nsThreading;
using nsBELLATIA.nsFramework.ns35.nsExceptionHandling;

namespace nsBELLATIA.nsFramework.ns35.nsPdfPageExtraction
{
	/// <summary>
	/// Renders one chosen PDF page to a WPF bitmap on a worker thread while a progress window
	/// animates. ExtractPage asks the user to pick a page when the document has more than one,
	/// starts the work item with the 1-based page number, and pumps the UI dispatcher while it
	/// waits. The worker's progress updates and bitmap loading are marshalled to the UI thread, so
	/// that pumping is needed. The worker's hooks show the progress window and start an endless
	/// progress thread before rendering, and afterwards abort that thread and close the window.
	/// </summary>
	public class TPdfPageExtractorWI : TWorkItem<TWorkItemState, BitmapImage, Int32>
	{
		public static BitmapImage ExtractPage(String AIFileName)
		{
			return ExtractPage(AIFileName, null);
		}

		public static BitmapImage ExtractPage(String AIFileName, Window AIOwnerWindow)
		{
			if (String.IsNullOrEmpty(AIFileName))
			{
				throw new ArgumentNullException("AIFileName");
			}

			try
			{
				// The constructor checks that the file exists, so a missing file throws
				// FileNotFoundException here and is handled by the catch below.
				TPdfPageExtractorWI tWorkItem = new TPdfPageExtractorWI(AIFileName, AIOwnerWindow);

				int startItemIndex = 1;
				var lPageIndexes = TQuickPDFInterop.CreatePageLabelList(AIFileName);

				if (lPageIndexes.Count() > 1)
				{
					// The selection result is shifted by one to get a page number; if Show yields
					// -1, the index becomes 0 and the load is cancelled below.
					startItemIndex = TPageSelectionWindow.Show(lPageIndexes, AIOwnerWindow) + 1;
				}

				//Cancel PDf page loading
				if (startItemIndex < 1)
				{
					return null;
				}

				tWorkItem.Start(startItemIndex);

				// Waits up to five minutes while keeping the UI responsive; on timeout the worker
				// is aborted and the timeout exception goes through the same catch.
				bool isQuit = tWorkItem.WaitForStoppedAndDoEvents(TimeSpan.FromMinutes(5));
				if (!isQuit)
				{
					tWorkItem.Abort();
					//Maximum page extraction time is time expired
					throw new Exception(TPdfPageExtractorWIRES.Exception_TimeoutAbort);
				}
				// Result properties throw while the item is running, so they are read only after
				// the wait has returned true.
				if (tWorkItem.ResultException != null)
				{
					throw tWorkItem.ResultException;
				}
				return tWorkItem.ResultObject;
			}
			catch (Exception e)
			{
				// When the policy asks for a rethrow, the error is wrapped; otherwise the method
				// falls through and returns null.
				if (TExceptionPolicy.HandleException(e, TPdfPageExtractorWIRES.Exception_PolicyName))
				{
					throw new Exception(TPdfPageExtractorWIRES.Exception_ExtractPage, e);
				}
			}
			return null;
		}

		private String _sFileName = String.Empty;
		private Thread _thAutoProgress = null;
		private BitmapImage _biResult = null;
		private TProgressWindow _pwProgress = null;

		private TPdfPageExtractorWI(String AIFilename, Window AIOwnerWindow)
		{
			if (String.IsNullOrEmpty(AIFilename))
			{
				throw new ArgumentNullException("AIFilename");
			}
			if( !File.Exists(AIFilename) )
			{
				throw new FileNotFoundException(AIFilename);
			}
			_sFileName = AIFilename;
			_pwProgress = new TProgressWindow();
			if (AIOwnerWindow != null)
			{
				_pwProgress.Owner = AIOwnerWindow;
			}
			_biResult = new BitmapImage();
		}

		/// <summary>
		/// Cycles the percentage 10, 20, ..., 100, then 0, and so on every half second. The loop
		/// has no exit condition; it ends only when OnAfterWorkItemExecute aborts its thread.
		/// </summary>
		private void UpdateAutoProgress()
		{
			int iPercent = 0;
			while (true)
			{
				iPercent += 10;
				if (iPercent > 100)
				{
					iPercent = 0;
				}
				TWorkItemState workItemState = new TWorkItemState();
				workItemState.Percent = iPercent;
				SetState(workItemState);

				if (Application.Current != null)
				{
					// Invoke blocks this thread until the UI thread runs the update, which depends
					// on the UI thread pumping in WaitForStoppedAndDoEvents.
					Application.Current.Dispatcher.Invoke(new Action(() => { _pwProgress.SetProgressValue(iPercent); }), DispatcherPriority.Normal);
				}

				Thread.Sleep(500);
			}
		}

		private void LoadResultBitmap(String AIFileName)
		{
			try
			{
				using (System.IO.FileStream fileStream = new System.IO.FileStream(AIFileName, FileMode.Open, FileAccess.Read))
				{
					_biResult.BeginInit();
					try
					{
						// OnLoad makes EndInit read the whole image into memory, so the stream can
						// close and the temporary file can be deleted afterwards.
						_biResult.CacheOption = BitmapCacheOption.OnLoad;
						_biResult.StreamSource = fileStream;
					}
					finally
					{
						// EndInit sits in finally so a BeginInit is always closed even when
						// setting the source fails.
						_biResult.EndInit();
					}
				}
			}
			catch (Exception e)
			{
				TExceptionPolicy.HandleException(e, TPdfPageExtractorWIRES.Exception_PolicyName);
				throw;
			}
		}

		private bool WaitForStoppedAndDoEvents(TimeSpan AITimeout)
		{
			try
			{
				DateTime dtStart = DateTime.Now;
				while (IsRunning)
				{
					TimeSpan tsDif = (DateTime.Now - dtStart);
					if (tsDif.CompareTo(AITimeout) > 0)
					{
						return false;
					}
					if (Application.Current != null)
					{
						// Invoking an empty delegate at Background priority lets queued dispatcher
						// work of higher priority run first, including the worker's progress and
						// bitmap calls.
						Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate { return; }));
					}

					Thread.Sleep(100);
				}
			}
			catch (Exception e)
			{
				// A failure while pumping is handled and reported as stopped, so the caller goes
				// on to read the results.
				TExceptionPolicy.HandleException(e, TPdfPageExtractorWIRES.Exception_PolicyName);
			}
			return true;
		}

		protected override ns20.nsPooling.TResourceUser OnCreateUser()
		{
			throw new NotSupportedException();
		}

		protected override void OnWorkItemExecute()
		{
			try
			{
				using (TQuickPDFInterop tQuickPDF = new TQuickPDFInterop())
				{
					int iStartPageIndex;
					tQuickPDF.LoadFromFile(_sFileName);

					iStartPageIndex = GetStartParam();
					if (iStartPageIndex < 1 || iStartPageIndex > tQuickPDF.GetPageCount())
					{
						throw new ArgumentOutOfRangeException("StartParam");
					}
					//Create the temporary bitmap file
					String sTempFile = Path.GetTempFileName();
					try
					{
						// Renders the chosen page into the temporary file, which is then loaded
						// into the bitmap on the UI thread.
						tQuickPDF.RenderPageToFile(97, iStartPageIndex, 5, sTempFile);
						if (Application.Current != null)
						{
							Application.Current.Dispatcher.Invoke(new Action(() => { LoadResultBitmap(sTempFile); }), DispatcherPriority.Background);
						}
					}
					finally
					{
						//Delete the temporary bitmap file again
						File.Delete(sTempFile);
					}
					SetResult(_biResult);
				}
			}
			catch (Exception e)
			{
				throw new Exception(TPdfPageExtractorWIRES.Exception_ExtractPage, e);
			}
		}

		protected override void OnConnect(ns20.nsPooling.TResourceConnection AIConnection)
		{
			throw new NotSupportedException();
		}

		protected override void OnDisconnect()
		{
			base.OnDisconnect();
		}

		protected sealed override void OnBeforeWorkItemExecute()
		{
			if (Application.Current != null)
			{
				Application.Current.Dispatcher.Invoke(new Action(() => { _pwProgress.Show(); }), DispatcherPriority.Background);
			}
			_thAutoProgress = null;
			_thAutoProgress = new Thread(new ThreadStart(UpdateAutoProgress));
			_thAutoProgress.Start();
		}

		/// <summary>
		/// Each cleanup step has its own try, so a failure stopping the progress thread does not
		/// keep the window from closing.
		/// </summary>
		protected sealed override void OnAfterWorkItemExecute()
		{
			try
			{
				if (_thAutoProgress != null)
				{
					_thAutoProgress.Abort();
					_thAutoProgress = null;
				}
			}
			catch (Exception e)
			{
				TExceptionPolicy.HandleException(e, TPdfPageExtractorWIRES.Exception_PolicyName);
			}
			try
			{
				if (Application.Current != null)
				{
					Application.Current.Dispatcher.Invoke(new Action(() => { _pwProgress.Close(); }), DispatcherPriority.Background);
				}
			}
			catch (Exception e)
			{
				TExceptionPolicy.HandleException(e, TPdfPageExtractorWIRES.Exception_PolicyName);
			}

		}
	}
}
