namespace nsBELLATIA.nsFramework.ns35.nsLicenseManagement{
    using System.Linq;
    using nsBELLATIA.nsFramework.ns35.nsString;

    /// <summary>
    /// Contains all licenses of a product.
    /// </summary>
    [System.Serializable]
    public sealed class TLicenseContainer : System.Runtime.Serialization.ISerializable{
        /// <summary>
        /// Every field except _dt is written by GetObjectData and read back by the deserialization
        /// constructor.
        /// </summary>
        private TProduct _pProduct = null;
        private System.Collections.Generic.List<TLicense> _lLicenses = null;
        private System.DateTime _dtCreated = System.DateTime.MinValue;
        private System.DateTime _dtChanged = System.DateTime.MinValue;
        private bool _bIsDestroyed = false;
        private string _sReaseonForDestroy = System.String.Empty;

        #region private constructor
        /// <summary>
        /// Initialisiert eine neue Instanz des TLicenseContainer - Objektes.
        /// </summary>
        /// <param name="AIInfo">Enthält alle zum Serialisieren oder Deserialisieren eines Objekts erforderlichen Daten.</param>
        /// <param name="AIContext">Beschreibt die Quelle und das Ziel eines bestimmten Serialisierungsstreams und bietet ein zusätzlichen, benutzerdefinierten Kontext.</param>
        private TLicenseContainer(System.Runtime.Serialization.SerializationInfo AIInfo, System.Runtime.Serialization.StreamingContext AIContext) {
            // The keys must match those in GetObjectData, including the spelling
            // "_sReaseonForDestroy". Renaming a key makes stored containers unreadable.
            if (AIInfo == null) throw new System.ArgumentNullException("AIInfo"); 
            this._pProduct = (TProduct)AIInfo.GetValue("_pProduct", typeof(TProduct));
            this._lLicenses = (System.Collections.Generic.List<TLicense>)AIInfo.GetValue("_lLicenses", typeof(System.Collections.Generic.List<TLicense>));
            this._dtCreated = AIInfo.GetDateTime("_dtCreated");
            this._dtChanged = AIInfo.GetDateTime("_dtChanged");
            this._bIsDestroyed = AIInfo.GetBoolean("_bIsDestroyed");
            this._sReaseonForDestroy = AIInfo.GetString("_sReaseonForDestroy");
        }
        #endregion

        #region intern methods
        /// <summary>
        /// _dt is not serialized, so after deserialization it starts again at MinValue.
        /// </summary>
        private System.DateTime _dt = System.DateTime.MinValue;
        private void UpdateLicenses() {
            // On the first call, Update receives the current time. After that it receives the time
            // of the previous call, and _dt then moves on to now.
            if (this._dt == System.DateTime.MinValue) this._dt = System.DateTime.Now;
            foreach (TLicense _pLicense in this._lLicenses)
                _pLicense.Update(this._dt);
            this._dt = System.DateTime.Now;
        }

        /// <summary>
        /// Initialisiert eine neue Instanz des TLicenseContainer - Objektes.
        /// </summary>
        /// <param name="AIProduct">Scheinprodukt.</param>
        /// <param name="AILicenses">Lizenzen.</param>
        /// <param name="AICreated">Lizenzerzeugung.</param>
        /// <param name="AIChanged">Letzte Lizenzbearbeitung.</param>
        /// <param name="AIIsDestroyed">Gibt an, ob die Lizenzen übgergeben wurden.</param>
        /// <param name="AIReaseonForDestroy">Übertragungsgrund.</param>
        internal TLicenseContainer(TProduct AIProduct, System.Collections.Generic.IEnumerable<TLicense> AILicenses, System.DateTime AICreated, System.DateTime AIChanged, bool AIIsDestroyed, string AIReaseonForDestroy) {
            if (AIProduct == null) throw new TLicenseException(11u, 15u, 1u);
            if (AILicenses == null) throw new TLicenseException(11u, 15u, 2u);
            this._pProduct = AIProduct;
            // The sequence is copied, so later changes to the caller's collection do not reach the
            // container. The license objects themselves are shared.
            this._lLicenses = new System.Collections.Generic.List<TLicense>(AILicenses);
            this._dtCreated = AICreated;
            this._dtChanged = AIChanged;
            this._bIsDestroyed = AIIsDestroyed;
            this._sReaseonForDestroy = AIReaseonForDestroy.NullAsEmpty();
        }
        #endregion

        #region public properties
        /// <summary>
        /// Erzeugungsdatum.
        /// </summary>
        public System.DateTime Created {
            get {
                // A DateTime built from ticks alone has Kind Unspecified, so any Local or Utc
                // marking of the stored value is lost.
                return new System.DateTime(this._dtCreated.Ticks);
            }
        }

        /// <summary>
        /// Letzte Änderung.
        /// </summary>
        public System.DateTime Changed {
            get {
                return new System.DateTime(this._dtChanged.Ticks);
            }
        }

        /// <summary>
        /// Liefert die Produkt - ID.
        /// </summary>
        public TProduct Product {
            get {
                // A new TProduct carrying only ID and Version is returned, so callers cannot
                // replace the stored instance.
                return new TProduct(this._pProduct.ID, this._pProduct.Version);
            }
        }

        /// <summary>
        /// Gibt an, ob die Lizenzen übergeben wurden.
        /// </summary>
        public bool IsDestroyed {
            get {
                return this._bIsDestroyed;
            }
        }

        /// <summary>
        /// Übertragungsgrund
        /// </summary>
        public string ReasonForDestroy {
            get {
                return this._sReaseonForDestroy;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Füllt das SerializationInfo-Objekt mit den Daten, die zum Serialisieren des -Objekts erforderlich sind.
        /// </summary>
        /// <param name="AIInfo">Zu ladendes SerializationInfo-Objekt.</param>
        /// <param name="AIContext">Quell- und Zielkontext des Streams, in den serialisiert wird.</param>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo AIInfo, System.Runtime.Serialization.StreamingContext AIContext) {
            if (AIInfo == null) throw new System.ArgumentNullException("AIInfo"); 
            // These keys must match those read in the deserialization constructor.
            AIInfo.AddValue("_pProduct", this._pProduct);
            AIInfo.AddValue("_lLicenses", this._lLicenses);
            AIInfo.AddValue("_dtCreated", this._dtCreated);
            AIInfo.AddValue("_dtChanged", this._dtChanged);
            AIInfo.AddValue("_bIsDestroyed", this._bIsDestroyed);
            AIInfo.AddValue("_sReaseonForDestroy", this._sReaseonForDestroy);
        }
        
        /// <summary>
        /// Liefert die Lizenzen.
        /// </summary>
        /// <returns>Lizenzen.</returns>
        public System.Collections.Generic.List<TLicense> GetLicenses() {
            // This is a shallow copy. Adding or removing items does not affect the container, but
            // the licenses are the same objects.
            return new System.Collections.Generic.List<TLicense>(this._lLicenses);
        }
        
        /// <summary>
        /// Liefert die aktuell freie Lizenzen.
        /// </summary>
        /// <returns>Lizenzen.</returns>
        public System.Collections.Generic.List<TLicense> GetLicensesAvailable() {
            // Licenses are updated before filtering, so IsLocked reflects the time of this call.
            // GetLicenses does not update them.
            this.UpdateLicenses();
            var mvLicenses = this._lLicenses.Where(license => license.IsLocked == false);
            return mvLicenses.ToList<TLicense>();
        }
        #endregion
    }
}
