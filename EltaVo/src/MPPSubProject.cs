using System;
using System.Security.Cryptography;
using System.IO;
using Velvario.MPPPCL.Mpp;

namespace EltaVo
{
    public class MPPSubproject
    {
        /// <summary>
        /// The search runs only while the task has no SubprojectFile. Later calls reuse the cached
        /// result.
        /// </summary>
        public static FileInfo GetFileInfo(Task task)
        {
            SubprojectInfo sPrj = task.SubPrjInfo;

            //First, try absolute path, if not go to the relative path(the path relative to the parent project)
            //after that, the local path (the path relative to the directory where the parent project located at),
            //In case of the subproject and parent project are in the same directory as one of the them is copied from other
            //computer's directory.

            if (task.SubprojectFile == null)   //if subproject file is not checked before, check it!
            {
                try
                {
                    try
                    {
                        // The relative path is cleared first, so if its calculation fails it stays
                        // empty and that candidate simply fails File.Exists.
                        sPrj.mRelativePath = "";

                        string localPath = Path.GetDirectoryName(sPrj.mParentProjectLocal) + "\\";
                        string localSubprjDir = Path.GetDirectoryName(sPrj.mParentProject) + "\\";
                        string subPrjDir = Path.GetDirectoryName(sPrj.mSubprojectPath) + "\\";

                        if (localPath != string.Empty && localSubprjDir != string.Empty && subPrjDir != string.Empty)
                        {
                            // The subproject folder's offset from the recorded parent folder is
                            // applied to the parent's local folder. For example, C:\A\B\ to
                            // C:\A\C\ gives "../C/", so the local folder D:\X\Y\ becomes D:\X\C\.
                            Uri localPrjDirUri = new Uri("file://" + localSubprjDir, UriKind.Absolute);
                            Uri subPrjDirUri = new Uri("file://" + subPrjDir, UriKind.Absolute);
                            Uri relDir = localPrjDirUri.MakeRelativeUri(subPrjDirUri);
                            //if relDir would represent ex. "C:/path/path/", it means,when get make absolute again, its value will be file://C:/path/path/
                            //in case the parent project and sub project are in the same folder, it will produce such case, so correct it.
                            if (relDir.OriginalString.IndexOf(':') == 1)
                                relDir = new Uri("");

                            Uri subPrjDirAbsUri = new Uri("file://" + localPath + relDir.OriginalString);
                            sPrj.mRelativePath = subPrjDirAbsUri.LocalPath + Path.GetFileName(sPrj.mSubprojectPath);
                        }
                    }
                    catch
                    {
                        // A failed relative path is not fatal, because the local path is still
                        // tried.
                        ;
                    }

                    // This gives the parent's local folder plus the subproject file name, for
                    // example D:\X\Y\sub.mpp.
                    sPrj.mLocalPath = Path.GetDirectoryName(sPrj.mParentProjectLocal) + "\\" + Path.GetFileName(sPrj.mSubprojectPath);
                    //check if it is a web address
                    if (sPrj.mLocalPath.StartsWith("http:\\") || sPrj.mLocalPath.StartsWith("https:\\"))
                    {
                        // Path.GetDirectoryName turns URL slashes into backslashes, so they are
                        // changed back here.
                        sPrj.mLocalPath = sPrj.mLocalPath.Replace("\\", "//");
                    }

                    // The first candidate that exists wins: the recorded path, then the relative
                    // path, then the local path. If none exists, the local path is kept and
                    // fileExists stays false.
                    sPrj.mPath = sPrj.mSubprojectPath;
                    sPrj.fileExists = File.Exists(sPrj.mPath);

                    if (!sPrj.fileExists)
                    {
                        sPrj.mPath = sPrj.mRelativePath;
                        sPrj.fileExists = File.Exists(sPrj.mPath);
                    }
                    if (!sPrj.fileExists)
                    {
                        sPrj.mPath = sPrj.mLocalPath;
                        sPrj.fileExists = File.Exists(sPrj.mPath);
                    }
                }
                catch
                {
                    // On any other failure the paths are cleared and the file is marked missing.
                    sPrj.mSubprojectPath = "";
                    sPrj.mLocalPath = "";
                    sPrj.fileExists = false;
                }
                task.SubprojectFile = sPrj.SubProjectLocalPath;
            }
            return new FileInfo(task.SubprojectFile);
        }

        /// <summary>
        /// The search runs only while BrowsePath is null. Unlike GetFileInfo there is no outer
        /// catch here, so errors after the relative step reach the caller.
        /// </summary>
        public static Stream GetStream(MPPFile file)
        {
            ResourcePoolInfo resInfo = file.ResourcePool;

            //First, try absolute path, if not go to the relative path(the path relative to the parent project)
            //after that, the local path (the path relative to the directory where the parent project located at),
            //In case of the subproject and parent project are in the same directory as one of the them is copied from other
            //computer's directory.
            if (resInfo.BrowsePath == null)
            {
                try
                {
                    resInfo.mResourcePoolRelativePath = "";

                    // The local folder comes from ProjectPath, while the relative offset is
                    // measured from the folder of file.Path.
                    string localPath = Path.GetDirectoryName(file.ProjectPath) + "\\";
                    string localResDir = Path.GetDirectoryName(file.Path) + "\\";
                    string resPoolDir = Path.GetDirectoryName(resInfo.mResourcePoolPath) + "\\";

                    if (localPath != string.Empty && localResDir != string.Empty && resPoolDir != string.Empty)
                    {
                        Uri localPrjDirUri = new Uri("file://" + localResDir, UriKind.Absolute);
                        Uri resPoolUri = new Uri("file://" + resPoolDir, UriKind.Absolute);
                        Uri relDir = localPrjDirUri.MakeRelativeUri(resPoolUri);
                        //if relDir would represent ex. "C:/path/path/", it means,when get make absolute again, its value will be file://C:/path/path/
                        //in case the parent project and sub project are in the same folder, it will produce such case, so correct it.
                        if (relDir.OriginalString.IndexOf(':') == 1)
                            relDir = new Uri("");
                        Uri resDirAbsUri = new Uri("file://" + localPath + relDir.OriginalString);
                        resInfo.mResourcePoolRelativePath = resDirAbsUri.LocalPath + Path.GetFileName(resInfo.mResourcePoolPath);
                    }
                }
                catch
                {
                    // As with subprojects, a failed relative path leaves it empty and the local
                    // path is tried next.
                    ;
                }

                resInfo.mResourcePoolLocalPath = Path.GetDirectoryName(file.ProjectPath) + "\\" + Path.GetFileName(resInfo.mResourcePoolPath);
                //check if it is a web address
                if (resInfo.mResourcePoolLocalPath.StartsWith("http:\\") || resInfo.mResourcePoolLocalPath.StartsWith("https:\\"))
                {
                    resInfo.mResourcePoolLocalPath = resInfo.mResourcePoolLocalPath.Replace("\\", "//");
                }

                resInfo.mResourcePoolBrowsePath = resInfo.mResourcePoolPath;
                resInfo.mFileExists = File.Exists(resInfo.mResourcePoolBrowsePath);

                if (!resInfo.mFileExists)
                {
                    resInfo.mResourcePoolBrowsePath = resInfo.mResourcePoolRelativePath;
                    resInfo.mFileExists = File.Exists(resInfo.mResourcePoolBrowsePath);
                }
                if (!resInfo.mFileExists)
                {
                    resInfo.mResourcePoolBrowsePath = resInfo.ResourcePoolLocalPath;
                    resInfo.mFileExists = File.Exists(resInfo.mResourcePoolBrowsePath);
                }
            }
            return StreamUtils.GetReadStream(resInfo.BrowsePath);
        }

  
    }
}
