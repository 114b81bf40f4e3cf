/*
 * Base types for log actions with a life cycle of Init, a ProcessLogEntry call per entry, and
 * DeInit. Init and ProcessLogEntry may return extra log entries, and null means there is nothing
 * to report. Synchronous actions run on the caller's thread and can return entries directly.
 * Asynchronous actions queue each entry on the thread pool and return null at once. The mail,
 * net-message and XML-server-user actions have empty bodies and report nothing.
 */
namespace nsXMLLogServer.nsLogActions {
    using System;
    using System.Timers;
    using nsXMLLayer;
    using nsXMLLayer.nsTypes;
    using nsXMLLogServer;
    using nsXMLLogServer.nsLogEntrys;
    using nsXMLLogServer.nsLogServer;
    using nsXMLLogServer.nsTypes;

    #region TLogActions

    /// <summary>
    /// Every member has a no-op default, so a subclass overrides only what it needs.
    /// </summary>
    public abstract class TLogAction {
        public virtual void DeInit() {
        }

        public virtual TLogEntry[] Init() {
            return null;
        }

        public virtual TLogEntry[] ProcessLogEntry(TLogEntry ALogEntry) {
            return null;
        }
    }

    #endregion

    #region TLogActionSync
    /// <summary>
    /// ProcessLogEntry runs on the caller's thread, so any entries it returns are available to the
    /// caller straight away. These overrides only pass through to the base defaults.
    /// </summary>
    public abstract class TLogActionSync : TLogAction {
        #region Init / Deinit

        public override void DeInit() {
            base.DeInit();
        }

        public override TLogEntry[] Init() {
            return base.Init();
        }

        #endregion

        #region ProcessLogEntry
        public override TLogEntry[] ProcessLogEntry(TLogEntry ALogEntry) {
            return base.ProcessLogEntry(ALogEntry);
        }
        #endregion
    }
    #endregion

    #region TLogActionAsync

    /// <summary>
    /// Subclasses do their work in ProcessLogEntryAsync, which runs on a thread-pool thread instead
    /// of the caller's.
    /// </summary>
    public abstract class TLogActionAsync : TLogAction {
        #region Init / Deinit
        public override void DeInit() {
        }

        public override TLogEntry[] Init() {
            return null;
        }

        #endregion

        #region ProcessLogEntry
        protected virtual void ProcessLogEntryAsync(TLogEntry ALogEntry) {
        }

        /// <summary>
        /// Sealed so that subclasses cannot bypass the queueing. Null is returned before the work
        /// item runs, so nothing the work does can be reported through this return value. The
        /// thread pool gives no ordering guarantee between queued entries.
        /// </summary>
        public sealed override TLogEntry[] ProcessLogEntry(TLogEntry ALogEntry) {
            System.Threading.ThreadPool.QueueUserWorkItem(delegate { ProcessLogEntryAsync(ALogEntry); });
            return null;
        }
        #endregion
    }

    #endregion

    #region TLogAction_Mail
    public class TLogAction_Mail : TLogActionAsync {
        #region Init / Deinit

        public override void DeInit() {
        }

        public override TLogEntry[] Init() {
            return null;
        }

        #endregion

        #region ProcessLogEntry

        /// <summary>
        /// Empty, so entries queued for this action are discarded.
        /// </summary>
        protected override void ProcessLogEntryAsync(TLogEntry ALogEntry) {
        }

        #endregion
    }
    #endregion

    #region TLogAction_NetMessage
    public class TLogAction_NetMessage : TLogActionAsync {
        #region Init / Deinit

        public override void DeInit() {
        }

        public override TLogEntry[] Init() {
            return null;
        }
        #endregion

        #region ProcessLogEntry
        protected override void ProcessLogEntryAsync(TLogEntry ALogEntry) {
        }
        #endregion
    }

    #endregion

    #region TLogAction_XMLServer_User

    public class TLogAction_XMLServer_User : TLogActionSync {

        #region Init / Deinit

        public override void DeInit() {
        }

        public override TLogEntry[] Init() {
            return null;
        }
        #endregion

        #region ProcessLogEntry

        public override TLogEntry[] ProcessLogEntry(TLogEntry ALogEntry) {
            return null;
        }

        #endregion
    }
    #endregion
}
