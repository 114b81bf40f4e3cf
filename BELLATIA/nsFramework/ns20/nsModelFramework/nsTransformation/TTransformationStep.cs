using nsBELLATIA.nsFramework.ns20.nsXml;
using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsTransformation
{
    /// <summary>
    /// A transformation step is used to process nodes from the source to the target model
    /// while controlling the scope of attribute processing by TProcessableAttribute (processing tags).
    /// </summary>
    public abstract class TTransformationStep
    {
        /// <summary>
        /// Processes a source node an writes its information to the target model. The implementation of this method has to
        /// consider that the caller will decide which source attributes are to be processed while using TProcessableAttribute tags 
        /// for each attribute of the source node. To process the source node attributes with respect to their processing tags use processing methods.
        /// </summary>
        protected internal abstract void Process(INode AINodeSource, IModel AIModelTarget, ITransformationInfo AITransformationInfo);
    }
}
