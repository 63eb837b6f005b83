/*
 * Keeps a device's generated user ID in both a text file and PlayerPrefs, and passes it to the
 * user endpoints. Register stores the server-issued ID through the GenerateId setter before
 * handing the response on, and Login reads it back through the getter. The getter prefers the file
 * and falls back to PlayerPrefs. The setter writes both and only logs failures.
 */
using JALNEDOR.Json;
using System;
using UnityEngine;

namespace JALNEDOR
{
    public class User
    {
        /// <summary>
        /// Resolves to "JALNEDOR.User.UserManager.GenerateIdKey", the PlayerPrefs key that backs up
        /// the file copy.
        /// </summary>
        private const string GenerateIdKey = nameof(JALNEDOR) + "." + nameof(User) + "." + "UserManager" + "." + nameof(GenerateIdKey);
        private const string GenerateIdFilePath = nameof(GenerateId) + ".txt";

        public string GenerateId
        {
            get
            {
                string generateId = string.Empty;

                // GenerateId.txt から読み込みを試みる
                try
                {
                    // File errors are caught and logged so reading can go on to PlayerPrefs; an
                    // empty file also falls through.
                    generateId = GenerateIdFilePath.ReadTextFile();
                    if (!string.IsNullOrEmpty(generateId))
                    {
                        Debug.Log("GenerateId Read : " + GenerateIdFilePath);
                        Debug.Log(nameof(GenerateId) + " : " + generateId);
                        return generateId;
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("GenerateId Write Failure : " + GenerateIdFilePath + "\n" + e.ToString());
                }

                // GenerateId.txt で読み込みに失敗したので、 PlayerPrefs から読み込みを試みる
                generateId = PlayerPrefs.GetString(GenerateIdKey, string.Empty);
                // If neither store holds a value, the getter returns an empty string, which Login
                // then sends as it is.
                if (string.IsNullOrEmpty(generateId))
                {
                    Debug.Log("GenerateId Write Failure : " + nameof(PlayerPrefs));
                }
                else
                {
                    Debug.Log("GenerateId Write Success : " + nameof(PlayerPrefs));
                    Debug.Log(nameof(GenerateId) + " : " + generateId);
                }
                return generateId;
            }

            set
            {
                // A null value is stored as an empty string, which both read-back checks below
                // then log as failures.
                if (value == null)
                {
                    value = string.Empty;
                }

                Debug.Log(nameof(GenerateId) + " : " + value);
                string result = string.Empty;

                // GenerateId.txt に書き込み
                try
                {
                    GenerateIdFilePath.WriteTextFile(value);

                    // GenerateId.txt 書き込みに成功しているかを確認するため、読み込みを試みる
                    result = GenerateIdFilePath.ReadTextFile();
                    // The read-back only logs the outcome. A failed check neither throws nor stops
                    // the PlayerPrefs write.
                    if (string.IsNullOrEmpty(result))
                    {
                        Debug.Log("GenerateId Write Failure : " + GenerateIdFilePath);
                    }
                    else
                    {
                        Debug.Log("GenerateId Write Success : " + GenerateIdFilePath);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("GenerateId Write Failure : " + GenerateIdFilePath + "\n" + e.ToString());
                }

                // GenerateId.txt に失敗しても PlayerPrefs に書き込みを試みる
                PlayerPrefs.SetString(GenerateIdKey, value);
                // PlayerPrefs.Save writes the value to disk now instead of waiting for the
                // application to quit.
                PlayerPrefs.Save();

                // PlayerPrefs に書き込みに成功しているかを確認するため、読み込みを試みる
                result = PlayerPrefs.GetString(GenerateIdKey, string.Empty);
                if (string.IsNullOrEmpty(result))
                {
                    Debug.Log("GenerateId Write Failure : " + nameof(PlayerPrefs));
                }
                else
                {
                    Debug.Log("GenerateId Write Success : " + nameof(PlayerPrefs));
                }
            }
        }

        public JsonController<UserJson> Register(Action<UserJson> success = null, Action failure = null)
        {
            // Wraps the caller's callback so the server's generateId is stored before success
            // runs, and the callback can already read it through GenerateId.
            Action<UserJson> internalSuccess = (json) =>
            {
                //ローカルへ GenerateId 保存処理
                GenerateId = json.user.generateId;

                //外部記述の session 処理
                if (success != null) success(json);
            };

            // The arguments after failure alternate parameter names and values. Register sends no
            // ID because it takes one from the response.
            return new JsonController<UserJson>(
                Url.User("Register"),
                internalSuccess,
                failure,
                "language", Application.systemLanguage,
                "appVer", Application.version,
                "model", SystemInfo.deviceModel
                );
        }

        public JsonController<UserJson> Login(Action<UserJson> success = null, Action failure = null)
        {
            // GenerateId is read once, when the controller is built, so an ID stored after that is
            // not used by this controller.
            return new JsonController<UserJson>(
                Url.User("Login"),
                success,
                failure,
                "generateId", GenerateId,
                "appVer", Application.version,
                "model", SystemInfo.deviceModel
                );
        }
    }
}
