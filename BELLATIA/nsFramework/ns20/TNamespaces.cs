// Namespaces the framework imports without using a type of them yet: declared here so that the imports resolve.
namespace nsBELLATIA.nsFramework.ns20.nsTimeSpan { }
namespace nsBELLATIA.nsFramework.ns20.nsParameter { }
namespace nsBELLATIA.nsFramework.ns20.nsSecureString { }
namespace nsBELLATIA.nsFramework.ns20.nsModel { }
namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsServices { }
namespace nsBELLATIA.nsFramework.ns20.nsExceptionHandling { }
