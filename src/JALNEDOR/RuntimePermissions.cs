/*
 * Requests Android runtime permissions through a Java class and passes the outcome to an
 * IRequestPermissionsEvent listener. On first use, RequestPermissions creates one lasting hidden
 * host object and stores the listener on it. It then removes duplicate permissions and sends the
 * host's name with the request. The public methods ending in Root take the string replies and call
 * Success or Failure. One listener is kept, so each request replaces the previous one.
 */
using UnityEngine;
using JALNEDOR;
using System;
using System.Collections.Generic;

namespace JALNEDOR
{
    public class RuntimePermissions : MonoBehaviour
    {
        const string LogName = "RuntimePermissions";

        public static void RequestPermissions(IRequestPermissionsEvent iRuntimePermissionsEvent , bool useDialog , string title , string message , string button , params Permission[] permissions) 
        {
			if(_instance == null)
			{
                // The instance ID suffix gives the host a distinct name, and DontDestroyOnLoad
                // keeps it, and its listener, across scene loads.
                GameObject newObject = new GameObject("RequestPermissions_");
				newObject.name =newObject.name + newObject.GetInstanceID();
                GameObject.DontDestroyOnLoad(newObject);
                _instance = newObject.AddComponent<RuntimePermissions>();
			}
            _instance._iRequestPermissionsEvent = iRuntimePermissionsEvent;
            List<Permission> permissionList = new List<Permission>(permissions);
            // Removes later duplicates and keeps the first of each in order: [A, B, A] becomes [A,
            // B]. max keeps the original count, but the inner loop runs only while Count - 1 > i,
            // so indexes past the shortened list are never read.
            for(int i = 0, max = permissionList.Count ; i < max ; i++)
            {
                for(int j = permissionList.Count - 1 ; j > i ; j--)
                {
                    if(permissionList[i] == permissionList[j])
                    {
                        permissionList.RemoveAt(j);
                    }
                }
            }
            AndroidJavaClass runtimePermissions = new AndroidJavaClass("com.obveza.runtimepermissions.RuntimePermissions");
            runtimePermissions.CallStatic("requestPermissions", useDialog , _instance.gameObject.name , title , message , button , permissionList.ToStringArray());
        }

        public void OnNoPermissionsRoot()
        {
            Debug.Log(LogName + ".OnNoPermissionsRoot()");
            if(_iRequestPermissionsEvent == null)
            {
                return;
            }
            _iRequestPermissionsEvent.Failure(null);
        }

        public void OnAlreadyPermissionsRoot()
		{
            Debug.Log(LogName + ".OnAlreadyPermissionsRoot()");
			_iRequestPermissionsEvent.Success(null);
		}

        /// <summary>
        /// Parses replies of the form name,code;name,code. A code of 0 counts as granted, and a
        /// missing code keeps -1 and counts as denied. If any permission is denied, only the denied
        /// list goes to Failure: "A,0;B,-1" gives Failure([B]). Otherwise every permission goes to
        /// Success.
        /// </summary>
        public void OnRequestPermissionsResultRoot(string permissionResult)
        {
            Debug.Log(LogName + ".OnRequestPermissionsResultRoot(string permissionResult) : " + (permissionResult != null ? permissionResult : string.Empty));
            if(_iRequestPermissionsEvent == null)
            {
                return;
            }
            string[] results = permissionResult.Split(new string[]{Split[0]} , StringSplitOptions.None);
            if(results == null || results.Length == 0)
            {
                _iRequestPermissionsEvent.Failure(null);
                return;
            }
            List<Permission> successPermissions = new List<Permission>();
            List<Permission> failurePermissions = new List<Permission>();
            for(int i = 0 , max = results.Length ; i < max  ; i++)
            {
                string[] result = results[i].Split(new string[]{Split[1]} , StringSplitOptions.None);
                if(result == null || result.Length == 0)
                {
                    continue;
                }
                string permission = result[0];
                int granted = -1;
                if(result.Length > 1)
                {
                    int.TryParse(result[1] , out granted);
                }
                if(granted == 0)
                {
                    successPermissions.Add(permission.ToPermission());
                }
                else
                {
                    failurePermissions.Add(permission.ToPermission());
                }
            }
            if(failurePermissions.Count == 0)
            {
			    _iRequestPermissionsEvent.Success(successPermissions);
            }
            else
            {
			    _iRequestPermissionsEvent.Failure(failurePermissions);
            }
        }

		public void OnRequestPermissionsErrorRoot(string error)
		{
            Debug.Log(LogName + ".OnRequestPermissionsErrorRoot : " + (error != null ? error : string.Empty));
            if(_iRequestPermissionsEvent == null)
            {
                return;
            }
			_iRequestPermissionsEvent.Failure(null);
		}

		public void OnRequestPermissionsResultErrorRoot(string error)
		{
            Debug.Log(LogName + ".OnRequestPermissionsResultErrorRoot : " + (error != null ? error : string.Empty));
            if(_iRequestPermissionsEvent == null)
            {
                return;
            }
			_iRequestPermissionsEvent.Failure(null);
		}

        /// <summary>
        /// Index 0 splits a reply into entries; index 1 splits a permission name from its code.
        /// </summary>
        static readonly string[] Split = new string[]{";" , ","};
        /// <summary>
        /// Host created by the first RequestPermissions call and reused by later calls.
        /// </summary>
        static RuntimePermissions _instance = null;
        private IRequestPermissionsEvent _iRequestPermissionsEvent = null;
    }
}
