/*
 * Packs files into OPC zip packages and unpacks them again, working either on disk or in memory.
 * Each public GeneratePackage overload opens a ZipPackage on a destination stream and fills it
 * through AddDirectoryToZipFile, which keeps folder structure, or AddFilesToZipFile, which
 * flattens it. Each public ExtractPackage overload wraps its input in a stream and hands it to the
 * private stream overload, which writes every part below a target folder. Errors are rethrown as
 * InvalidOperationException, apart from one overload that uses plain Exception, with a resource
 * message, and the original error is kept as the inner exception.
 */
using System;
using System.Linq;
using System.IO;
using System.IO.Packaging;

namespace nsBELLATIA.nsFramework.ns35.nsPackage
{
    public class TPackageManager
    {
        #region •  Gestão de Empacotamento  •

        #region Nested Methods

        /// <summary>
        /// Walks the tree depth first and turns relative paths into part URIs built from
        /// AIParentUri. Starting from "", the file bin\app.dll becomes "/bin/app.dll" and a
        /// top-level readme.txt becomes "/readme.txt".
        /// </summary>
        private static void AddDirectoryToZipFile(ZipPackage AIZipFile, DirectoryInfo AIParentDirectory, String AIParentUri)
        {
            foreach (DirectoryInfo lDirectory in AIParentDirectory.GetDirectories())
            {
                // Subfolders are added before the files of this folder. A folder with no files
                // adds nothing, so empty folders do not appear in the package.
                TPackageManager.AddDirectoryToZipFile(AIZipFile, lDirectory, AIParentUri + "/" + lDirectory.Name);
            }

            foreach (FileInfo lFile in AIParentDirectory.GetFiles())
            {
                Uri lResolvedUri;
                try
                {
                    // A relative URI is needed because CreatePart takes part names relative to the
                    // package root.
                    lResolvedUri = new Uri(AIParentUri + "/" + lFile.Name, UriKind.Relative);
                    try
                    {
                        // The content type is given as an empty string and maximum compression is
                        // chosen. CreatePart fails if a part with the same URI already exists.
                        ZipPackagePart lPart =
                            (ZipPackagePart)
                            AIZipFile.CreatePart(lResolvedUri,
                                                  "",
                                                  System.IO.Packaging.CompressionOption.Maximum);

                        // The whole file is read into memory, and it is read twice, once for the
                        // bytes and once for the length. Very large files therefore cost twice
                        // their size in reads.
                        lPart.GetStream().Write(File.ReadAllBytes(lFile.FullName),
                            0,
                            File.ReadAllBytes(lFile.FullName).Length);
                    }
                    catch (Exception exc)
                    {
                        throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotAddFileToZipFile, lFile), exc);
                    }
                }
                catch (Exception exc)
                {
                    // This outer catch also catches the exception thrown by the inner catch, so a
                    // failed write comes out as a URI error whose inner exception is the add-file
                    // error.
                    throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotCreateUri, AIParentUri + "/" + lFile.Name), exc);
                }

            }
        }

        /// <summary>
        /// Only the file name goes into the part URI, so folder structure is dropped. Two paths
        /// that end in the same file name collide, and the second CreatePart fails.
        /// </summary>
        private static void AddFilesToZipFile(ZipPackage AIZipFile, string[] AIFilesPathList)
        {
            foreach (String lFilePath in AIFilesPathList)
            {
                try
                {
                    FileInfo lFile = new FileInfo(lFilePath);

                    // Relative input paths are resolved by FileInfo against the current working
                    // directory.
                    Uri lResolvedUri = new Uri("/" + lFile.Name, UriKind.Relative);

                    ZipPackagePart lPart =
                        (ZipPackagePart)
                        AIZipFile.CreatePart(lResolvedUri,
                                              "",
                                              System.IO.Packaging.CompressionOption.Maximum);

                    lPart.GetStream().Write(File.ReadAllBytes(lFile.FullName),
                        0,
                        File.ReadAllBytes(lFile.FullName).Length);
                }
                catch (Exception exc)
                {
                    // Any failure for one file stops the loop, so files listed after it are not
                    // added.
                    throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotAddFileToZipFile, lFilePath), exc);
                }
            }
        }

        /// <summary>
        /// Writes each part to the target folder plus the part's URI. Because part URIs begin with
        /// "/", the folder "C:\out" and the part "/bin/app.dll" give "C:\out/bin/app.dll".
        /// </summary>
        private static void ExtractPackage(Stream AISource, string AIPackageExtractPath)
        {
            // Opened for reading only; the source stream belongs to the caller, who closes it.
            ZipPackage pkg = (ZipPackage)ZipPackage.Open(AISource, FileMode.Open, FileAccess.Read);

            foreach (PackagePart pkgPart in pkg.GetParts())
            {
                BinaryReader lSource = null;

                try
                {
                    lSource = new BinaryReader(pkgPart.GetStream());
                    try
                    {
                        // The whole part is read in one call, so its length must fit in an int.
                        byte[] bytes = lSource.ReadBytes((int)(lSource.BaseStream.Length));
                        try
                        {
                            // Creates any missing folders for the part's path before the file is
                            // written; existing files are overwritten by WriteAllBytes.
                            Directory.CreateDirectory(Path.GetDirectoryName(AIPackageExtractPath + pkgPart.Uri));
                            try
                            {
                                File.WriteAllBytes(AIPackageExtractPath + pkgPart.Uri, bytes);
                            }
                            catch (Exception exc)
                            {
                                throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotExtractFile, Path.GetFileName(pkgPart.Uri.OriginalString)), exc);
                            }

                        }
                        catch (Exception exc)
                        {
                            throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotExtractFile, Path.GetFileName(pkgPart.Uri.OriginalString)), exc);
                        }
                    }
                    catch (Exception exc)
                    {
                        // The nested catches rewrap one another, so a failed write reaches the
                        // caller as a read-bytes error that holds two extract-file errors inside
                        // it.
                        throw new InvalidOperationException(TPackageManagerRES.Exception_CouldNotReadBytes, exc);
                    }
                }
                finally
                {
                    if (lSource != null)
                    {
                        // The reader is closed for every part, including one that fails, before
                        // the exception leaves the loop.
                        lSource.Close();
                    }
                }


            }

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Extrai um pacote da mídia do servidor para o caminho especificado
        /// </summary>
        /// <param name="AIPackageFileName">Nome do Pacote que deve ser extraído. Nome deve ser qualificado!</param>
        /// <param name="AIPackageExtractPath">Caminho de extração do pacote</param>
        /// <remarks>O caminho final de extração do aplicativo será [AIPackageExtractPath]\[Nome do Pacote]</remarks>
        public static void ExtractPackage(String AIPackageFileName, string AIPackageExtractPath)
        {
            // An empty name is reported as ArgumentNullException, the same as null.
            if (String.IsNullOrEmpty(AIPackageFileName))
            {
                throw new ArgumentNullException("AIPackageFileName");
            }

            if (String.IsNullOrEmpty(AIPackageExtractPath))
            {
                throw new ArgumentNullException("AIPackageExtractPath");
            }

            FileStream lSource = null;

            try
            {
                lSource = new FileStream(AIPackageFileName, FileMode.Open, FileAccess.Read);
                try
                {
                    TPackageManager.ExtractPackage(lSource, AIPackageExtractPath);
                }
                catch (Exception exc)
                {
                    // The open error below also wraps this one, because the outer catch covers the
                    // whole inner try.
                    throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotExtractPackage, AIPackageFileName), exc);
                }
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotOpenStream, AIPackageFileName), exc);
            }
            finally
            {
                if (lSource != null)
                {
                    // Runs after the private overload returns or throws, so the file handle is
                    // released in both cases.
                    lSource.Close();
                }
            }

        }

        /// <summary>
        /// Extrai um pacote de um array para o caminho especificado
        /// </summary>
        /// <param name="AIPackage">Pacote com o aplicativo a ser extraído</param>
        /// <param name="AIPackageExtractPath">Caminho de extração do pacote</param>
        public static void ExtractPackage(byte[] AIPackage, string AIPackageExtractPath)
        {
            if (String.IsNullOrEmpty(AIPackageExtractPath))
            {
                throw new ArgumentNullException("AIPackageExtractPath", String.Format(TPackageManagerRES.Exception_ArgumentNullOrEmpty, "AIPackageExtractPath"));
            }

            // An empty array is rejected before any stream is created.
            if (AIPackage.Length < 1)
            {
                throw new ArgumentNullException("AIPackage", String.Format(TPackageManagerRES.Exception_ArgumentNullOrEmpty, "AIPackage"));
            }

            MemoryStream lSource = null;

            try
            {
                lSource = new MemoryStream(AIPackage);
                try
                {
                    TPackageManager.ExtractPackage(lSource, AIPackageExtractPath);
                }
                catch (Exception exc)
                {
                    throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotExtractPackage, ""), exc);
                }
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotOpenStream, ""), exc);
            }
            finally
            {

                // Closes the memory stream whether extraction succeeded or failed.
                lSource.Close();
            }

        }


        /// <summary>
        /// Gera um pacote do aplicativo a partir do diretório salvando-o em disco.
        /// </summary>
        /// <param name="AIPackageFileName">Nome da mídia onde o pacote de aplicativo será gerado</param>
        /// <param name="AIPackagePath">Diretório que contém o aplicativo</param>
        public static void GeneratePackage(String AIPackageFileName, String AIPackagePath)
        {
            if (String.IsNullOrEmpty(AIPackageFileName))
            {
                throw new ArgumentNullException("AIPackageFileName", String.Format(TPackageManagerRES.Exception_ArgumentNullOrEmpty, "AIPackageFileName"));
            }

            if (String.IsNullOrEmpty(AIPackagePath))
            {
                throw new ArgumentNullException("AIPackagePath", String.Format(TPackageManagerRES.Exception_ArgumentNullOrEmpty, "AIPackagePath"));
            }

            ZipPackage lPackage = null;
            // FileMode.Create replaces any existing file of that name with an empty one before
            // packing starts.
            using (FileStream lDestination = new FileStream(AIPackageFileName, FileMode.Create))
            {
                try
                {
                    lPackage = (ZipPackage)ZipPackage.Open(lDestination, FileMode.CreateNew);
                    try
                    {
                        // Packs the contents of AIPackagePath, not the folder itself, so its files
                        // sit at the package root.
                        TPackageManager.AddDirectoryToZipFile(lPackage, new DirectoryInfo(AIPackagePath), "");
                    }
                    catch (Exception exc)
                    {
                        throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotAddDirectoryToZipFile, AIPackagePath), exc);
                    }
                }
                catch (Exception exc)
                {
                    throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotOpenStream, AIPackageFileName), exc);
                }
                finally
                {
                    // Closing the package writes the zip directory to the file stream; this must
                    // happen before the using block disposes that stream.
                    lPackage.Close();
                }
            }

        }

        /// <summary>
        /// Gera um pacote do aplicativo a partir do diretório salvando-o em memória.
        /// </summary>
        /// <param name="AIPackagePath">Caminho cujo diretório contém o aplicativo</param>
        public static byte[] GeneratePackage(String AIPackagePath)
        {
            if (String.IsNullOrEmpty(AIPackagePath))
            {
                throw new ArgumentNullException("AIPackagePath", String.Format(TPackageManagerRES.Exception_ArgumentNullOrEmpty, "AIPackagePath"));
            }

            ZipPackage lPackage = null;
            using (MemoryStream lDestination = new MemoryStream())
            {
                try
                {
                    lPackage = (ZipPackage)ZipPackage.Open(lDestination, FileMode.CreateNew);
                    try
                    {
                        // Packs the folder that contains the given path. For "C:\app\main.exe" or
                        // "C:\app\", GetDirectoryName returns "C:\app", and that folder is packed.
                        TPackageManager.AddDirectoryToZipFile(lPackage, new DirectoryInfo(Path.GetDirectoryName(AIPackagePath)), "");
                    }
                    catch (Exception exc)
                    {
                        throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotAddDirectoryToZipFile, Path.GetDirectoryName(AIPackagePath)), exc);
                    }
                }
                catch (Exception exc)
                {
                    throw new InvalidOperationException(String.Format(TPackageManagerRES.Exception_CouldNotOpenStream, AIPackagePath), exc);
                }
                finally
                {
                    // Closing the package finishes the zip data in the memory stream, so ToArray
                    // must come after this call to get a complete archive.
                    lPackage.Close();
                }

                return lDestination.ToArray();
            }

        }

        /// <summary>
        /// Gera um pacote a partir de um array com o caminho relativo de arquivos salvando-o em memória.
        /// </summary>
        /// <param name="AIFilesPathList">Array com o caminho relativo dos arquivos que serão incluídos no pacote</param>
        public static byte[] GeneratePackage(String[] AIFilesPathList)
        {
            // A null or empty list is rejected with the parameter name "AIFilesPath".
            if (AIFilesPathList == null || AIFilesPathList.Length < 1)
            {
                throw new ArgumentNullException("AIFilesPath");
            }

            ZipPackage lPackage = null;
            using (MemoryStream lDestination = new MemoryStream())
            {
                // If opening the package fails here, the error is not wrapped by this method.
                lPackage = (ZipPackage)ZipPackage.Open(lDestination, FileMode.CreateNew);
                try
                {
                    AddFilesToZipFile(lPackage, AIFilesPathList);
                }
                catch (Exception exc)
                {
                    // Failures are wrapped in plain Exception, not InvalidOperationException as in
                    // the other overloads.
                    throw new Exception(String.Format(TPackageManagerRES.Exception_CouldNotCreatePackage, ""), exc);
                }
                finally
                {
                    lPackage.Close();
                }

                return lDestination.ToArray();
            }

        }

        #endregion

        #endregion
    }
}
