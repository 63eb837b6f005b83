/*
 * Holds one language's texts for a permission dialog, editable in the Inspector and read-only from
 * code.
 */
using UnityEngine;

namespace JALNEDOR
{
    //ダイアログ用のクラス
    [System.Serializable]
    public class RuntimePermissionsDialog
    {
        [SerializeField] protected SystemLanguage _language;
        [SerializeField] protected string _title;
        [SerializeField] protected string _messsge;
        [SerializeField] protected string _button;
        public SystemLanguage SystemLanguage {get{return _language;}}
        public string Title{get{return _title;}}
        public string Messsge{get{return _messsge;}}
        public string Button{get{return _button;}}

        /// <summary>
        /// Carries the same three texts (title, message, button) that
        /// RuntimePermissions.RequestPermissions takes.
        /// </summary>
        public RuntimePermissionsDialog(SystemLanguage language , string title , string messsge , string button)
        {
            this._language = language;
            this._title = title ;
            this._messsge = messsge;
            this._button = button;
        }
    }
}
