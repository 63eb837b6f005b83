/*
 * Sets up Firebase Analytics for one user and logs login events. Initialize checks Firebase
 * dependencies first; when they are available it runs the setup lambda at once, otherwise it
 * starts the asynchronous fix and runs setup from the continuation only if a recheck reports them
 * available, logging an error if not.
 */
using System;
using UnityEngine;
using Firebase;

/// <summary>
/// firebaseAnalyticsのユーティリティクラス
/// </summary>
namespace JALNEDOR.Firebase
{
	public static class Analytics
	{
		/// <summary>
		/// Holds the latest dependency check result from Initialize.
		/// </summary>
		private static DependencyStatus _dependencyStatus = DependencyStatus.UnavailableOther;

		/// <summary>
		/// firebaseの初期化処理
		/// </summary>
		/// <param name="userId">ユーザー一意ID</param>
		public static void Initialize(string userId){

			//firebase初期化処理
			Action initialize = () => {
				global::Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled (true);

				//ログイン方法設定
				global::Firebase.Analytics.FirebaseAnalytics.SetUserProperty (
					global::Firebase.Analytics.FirebaseAnalytics.UserPropertySignUpMethod, "Google");

				// ユーザー一意IDを設定
				global::Firebase.Analytics.FirebaseAnalytics.SetUserId(userId);
			};

			//依存関係が解決しているかどうかを確認
			_dependencyStatus = FirebaseApp.CheckDependencies ();
			//依存が解決していない
			if (_dependencyStatus != DependencyStatus.Available) {
				//依存関係解決(非同期)	
				FirebaseApp.FixDependenciesAsync ().ContinueWith (task => {
					//依存が解決された
					_dependencyStatus = FirebaseApp.CheckDependencies ();
					// Rechecks after the fix instead of trusting the task's outcome.
					if (_dependencyStatus == DependencyStatus.Available) {
						//初期化
						initialize();
					} else {
						Debug.LogError(
							"Could not resolve all Firebase dependencies: " + _dependencyStatus);
					}
				});
			} else {
				//初期化
				initialize();
			}
		}

		/// <summary>
		/// ログイン処理
		/// </summary>
		public static void Login(){
			// Logs the standard login event.
			global::Firebase.Analytics.FirebaseAnalytics.LogEvent(
				global::Firebase.Analytics.FirebaseAnalytics.EventLogin);
		}


	}
}
