/*
 * A generic base that keeps one static instance per T. The first Awake claims the slot, and any
 * later copy disables itself and destroys its GameObject. Awake returns false only when this call
 * claimed the slot.
 */
using UnityEngine;

namespace Cross
{
    public class Singleton<T> : MonoBehaviour
        where T : MonoBehaviour
    {
        public static T Instance
        {
            get
            {
                // When nothing has claimed the slot, this only logs and still returns null.
                if( instance == null )
                {
                    Debug.Log( typeof( T ).Name + " is not exist." );
                }
                return instance;
            }
        }

        protected virtual bool Awake ()
        {
            if( instance == this )
            {
                return true; //続行のフラグ
            } else if( instance == null )
            {
                instance = this as T;
                return false;
            } else
            {
                enabled = false; //コンポーネントを無効
                Destroy( gameObject );
                return true;   //続行のフラグ
            }
        }
        protected static T instance = null;
    }
}
