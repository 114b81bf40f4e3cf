using nsBELLATIA.nsFramework.ns20.nsPooling;
using nsBELLATIA.nsFramework.ns35.nsThreading;

namespace nsBELLATIA.nsFramework.ns35.nsData
{
    /// <summary>
    /// User handle for a buffered object storage work item. The constructor only accepts a
    /// TWorkItemBufferedObjectStorage, and GetLast and Append rely on that when they cast Resource
    /// back.
    /// </summary>
    public class TWorkItemBufferedObjectStorageUser<TypeObjectStorage> : TWorkItemUser<TWorkItemState, TypeObjectStorage, IObjectStorageAdapter<TypeObjectStorage>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TWorkItemBufferedObjectStorageUser&lt;TypeObjectStorage&gt;"/> class.
        /// </summary>
        /// <param name="AResource">The resource.</param>
        internal TWorkItemBufferedObjectStorageUser(TWorkItemBufferedObjectStorage<TypeObjectStorage> AResource)
            :
            base(AResource)
        {
        }

	    public TypeObjectStorage GetLast()
        {
            return ((TWorkItemBufferedObjectStorage<TypeObjectStorage>)this.Resource).GetLast();
        }

        /// <summary>
        /// Appends the value.
        /// </summary>
        /// <param name="AValue">The A value.</param>
        public void Append(TypeObjectStorage AValue)
        {
            ((TWorkItemBufferedObjectStorage<TypeObjectStorage>)this.Resource).Append(AValue);
        }
    }
}
