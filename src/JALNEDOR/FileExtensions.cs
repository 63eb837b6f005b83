/*
 * Reads and writes text files below a storage root that is resolved once and cached. The root is a
 * company and bundle-identifier folder on Android external storage, or the persistent data path
 * when that lookup yields nothing. WriteTextFile and ReadTextFile turn a relative name into a full
 * .txt path. Writing goes through CreateFile, which makes missing folders, replaces or opens the
 * file, and signals failure by logging and returning null.
 */
using UnityEngine;
using System.IO;
using System;

namespace JALNEDOR
{
    public static class FileExtensions
    {
        /// <summary>
        /// Built on the first CreateFile call and reused; it takes a title, the path involved and
        /// the caught exception.
        /// </summary>
        static Action<string, string, Exception> errorLog;

        static string _basePath = string.Empty;

        public static string BasePath
        {
            get
            {
                if (string.IsNullOrEmpty(_basePath))
                {
                    using (AndroidJavaClass objEnv = new AndroidJavaClass("android.os.Environment"))
                    {
                        using (AndroidJavaObject objExtFile = objEnv.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
                        {
                            //ルート階層
                            _basePath = objExtFile.Call<string>("getPath");
                        }
                    }

                    // With an external root, the company name and bundle identifier are appended
                    // as two nested folders; the persistent data path is used without them.
                    if (string.IsNullOrEmpty(_basePath))
                    {
                        _basePath = Application.persistentDataPath;
                    }
                    else
                    {
                        //会社名と製品名取得してフォルダ切る
                        _basePath += "/" + Application.companyName + "/" + Application.bundleIdentifier;
                    }
                }

                return _basePath;
            }
        }

        public static FileStream CreateFile(string path)
        {
            return CreateFile(path, true);
        }

        /// <summary>
        /// ファイルがない場合は作成するはず。
        /// </summary>
        /// <param name="force">ファイルがあった場合は強制的に削除する。</param>
        public static FileStream CreateFile(string path, bool force)
        {
            // Returns null for a null or empty path; callers check for null rather than catching
            // exceptions.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (errorLog == null)
            {
                errorLog = (_title, _path, _exception) =>
                {
                    Debug.Log(_title + "\n" +
                      "Path : " + _path + "\n" +
                      "Exception : " + _exception + "\n" +
                      "パーミッションを許可していない可能性があります\n" +
                      "OtherSettingsのWriteAccessがExternal(SDCard)になっていない可能性があります");
                };
            }

            // Folders are created before the file; a failure here returns null without trying the
            // file.
            string directoryName = Path.GetDirectoryName(path);

            if (!Directory.Exists(directoryName))
            {
                try
                {
                    Directory.CreateDirectory(directoryName);
                }
                catch (Exception e)
                {
                    errorLog("フォルダ作成失敗", directoryName, e);
                    return null;
                }
            }

            FileStream returnValue = null;

            Func<FileStream> createFile = () =>
            {
                try
                {
                    return File.Create(path);
                }
                catch (Exception e)
                {
                    errorLog("ファイル作成失敗", path, e);
                    return null;
                }
            };

            // There are three outcomes: an existing file with force is deleted and recreated, an
            // existing file without force is opened as is, and a missing file is created. If the
            // delete fails, the result stays null.
            if (File.Exists(path))
            {
                if (force)
                {
                    bool deleted = false;
                    try
                    {
                        File.Delete(path);
                        deleted = true;
                    }
                    catch (Exception e)
                    {
                        errorLog("ファイル削除失敗", path, e);
                    }

                    if (deleted)
                    {
                        returnValue = createFile();
                    }
                }
                else
                {
                    // Opening without force keeps the current contents; a failed open is logged
                    // without the exception and returns null.
                    try
                    {
                        returnValue = File.Open(path, FileMode.Open);
                    }
                    catch
                    {
                        Debug.Log("ファイルオープン");
                    }
                }
            }
            else
            {
                returnValue = createFile();
            }

            return returnValue;
        }

        /// <summary>
        /// basePath以下に相対パスでファイルにテキストを出力します。
        /// </summary>
        public static void WriteTextFile(this string path, string text)
        {
            if (text == null)
            {
                text = string.Empty;
            }

            // The suffix test looks for .txt anywhere in the path, so "log.txt.bak" is used
            // unchanged while "save/data" becomes BasePath/save/data.txt.
            string file = BasePath + "/" + path;
            if (!file.Contains(".txt"))
            {
                file += ".txt";
            }

            Debug.Log("FileExtensions.WriteTextFile(string path, string text) Path : " + file);

            // The one-argument overload passes force as true, so any existing file is deleted
            // first; a null stream means that step failed and nothing is written.
            FileStream fs = CreateFile(file);
            if (fs != null)
            {
                // The stream is closed at once so the StreamWriter below can open the same path;
                // StreamWriter with append false truncates the file anyway.
                fs.Close();
                using (StreamWriter sw = new StreamWriter(file, false))
                {
                    for (int i = 0, m = text.Length; i < m; i++)
                    {
                        sw.Write(text[i]);
                    }

                    sw.Close();
                }
            }
        }

        /// <summary>
        /// basePath以下に相対パスにあるファイルのテキストを返します。
        /// ファイルがない場合は空文字を返します。
        /// </summary>
        public static string ReadTextFile(this string path)
        {
            string file = BasePath + "/" + path;
            if (!file.Contains(".txt"))
            {
                file += ".txt";
            }

            Debug.Log("FileExtensions.ReadTextFile(string path) Path : " + file);

            // A missing file yields an empty string, the same as an existing empty file.
            if (File.Exists(file))
            {
                string text = string.Empty;
                using (StreamReader sr = new StreamReader(file))
                {
                    text = sr.ReadToEnd();
                    sr.Close();
                }

                Debug.Log(text);

                return text;
            }

            return string.Empty;
        }
    }
}
