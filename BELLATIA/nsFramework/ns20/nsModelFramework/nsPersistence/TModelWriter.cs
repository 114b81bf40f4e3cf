/*
 * Base class for model writers. Subclasses implement OnWrite, and the public Write overloads
 * require a model, a target and a non-empty version string, wrapping any failure in
 * TPersistenceException.
 */
using System;
using System.IO;

using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsPersistence
{
  public abstract class TModelWriter
  {
    #region Public constructors

    public TModelWriter()
    {
    }

    #endregion

    #region Public methods

    public void Write(IModel AISourceModel, string AITargetFilePath, string AIModelVersion)
    {
      if(AISourceModel == null)
        throw new ArgumentNullException("AISourceModel");

      if(String.IsNullOrEmpty(AITargetFilePath))
        throw new ArgumentNullException("AITargetFilePath");

      if(String.IsNullOrEmpty(AIModelVersion))
        throw new ArgumentNullException("AIModelVersion");

      try
      {
        // OnWrite runs into memory first, and the file is written only if it succeeds. A failing
        // OnWrite therefore leaves an existing file untouched, while a successful one overwrites
        // it completely.
        using (MemoryStream cStream = new MemoryStream())
        {
          OnWrite(AISourceModel, cStream, AIModelVersion);
          File.WriteAllBytes(AITargetFilePath, cStream.ToArray());
        }
      }
      catch(Exception e)
      {
        throw new TPersistenceException(TModelWriterRES.Exception_WriteToFile, e);
      }
    }

    public void Write(IModel AISourceModel, Stream AITargetStream, string AIModelVersion)
    {
      if(AISourceModel == null)
        throw new ArgumentNullException("AISourceModel");

      if(AITargetStream == null)
        throw new ArgumentNullException("AITargetStream");

      if(String.IsNullOrEmpty(AIModelVersion))
        throw new ArgumentNullException("AIModelVersion");

      try
      {
        // Writes straight to the caller's stream, so a failure can leave partial output in it. The
        // stream is not disposed.
        OnWrite(AISourceModel, AITargetStream, AIModelVersion);
      }
      catch(Exception e)
      {
        throw new TPersistenceException(TModelWriterRES.Exception_WriteToStream, e);
      }
    }

    #endregion

    #region Protected methods

    protected abstract void OnWrite(IModel AISourceModel, Stream AITargetStream, string AIModelVersion);

    #endregion
  }
}
