/*
 * Base class for model readers. Subclasses implement OnRead, and the public Read overloads check
 * their arguments and wrap any failure in TPersistenceException.
 */
using System;
using System.IO;

using nsBELLATIA.nsFramework.ns20.nsModelFramework.nsModel;
using nsBELLATIA.nsFramework.ns20.nsXml;

namespace nsBELLATIA.nsFramework.ns20.nsModelFramework.nsPersistence
{
  public abstract class TModelReader
  {
    #region Public constructors

    public TModelReader()
    {
    }

    #endregion

    #region Public methods

    public IModel Read(string AIFilePath)
    {
      if(String.IsNullOrEmpty(AIFilePath))
        throw new ArgumentNullException("AIFilePath");

      try
      {
        // The whole file is read into memory first, so OnRead gets a seekable MemoryStream and the
        // file is already closed while parsing runs.
        byte[] cBytes = File.ReadAllBytes(AIFilePath);
        using(MemoryStream cStream = new MemoryStream(cBytes))
        {
          return OnRead(cStream);
        }
      }
      catch(Exception e)
      {
        throw new TPersistenceException(TModelReaderRES.Exception_ReadFile, e);
      }
    }

    public IModel Read(Stream AIStream)
    {
      if(AIStream == null)
        throw new ArgumentNullException("AIStream");

      try
      {
        // The caller's stream is not disposed here; the caller keeps ownership of it.
        return OnRead(AIStream);
      }
      catch(Exception e)
      {
        throw new TPersistenceException(TModelReaderRES.Exception_ReadStream, e);
      }
    }

    #endregion

    #region Protected methods

    protected abstract IModel OnRead(Stream AIStream);

    #endregion
  }
}
