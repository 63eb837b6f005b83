/*
 * Hides scene changes behind a fading panel, then fades back in. Update calls whichever fade step
 * updateFunc holds, and each step swaps in the next one. LoadCoroutine loads the next scene
 * asynchronously but waits for sceneChangeTiming, which the fade-out sets, before it lets the
 * scene activate. It then clears nextSceneName and switches to fade-in. A non-empty nextSceneName
 * makes Load ignore new requests until the current change finishes.
 */
using UnityEngine;
using System.Collections;

/// <summary> シーンの遷移処理 </summary>
public class SceneManager2:MonoBehaviour
{
    public GameObject loading;
    public UIPanel fadeSprite; // フェード用のSprite

    public float fadeTime; // フェードの速度調整用

    public float fadeOutLateTime;
    public float fadeInLateTime;

    public float lateTimer;

    private float fadeTimer;
    private System.Action updateFunc;

    private string nextSceneName; // 遷移予定のシーン名
    private AsyncOperation asyncOperation;
    private bool sceneChangeTiming; // シーン遷移を可能にするタイミング

    public static SceneManager2 instance { get; private set; }

    /// <summary>
    /// Only the first instance survives; a later copy removes its whole GameObject, so no second
    /// loading object or fade panel stays in the new scene.
    /// </summary>
    private void Awake ()
    {
        // シングルトン処理
        if( instance != null )
        {
            Destroy( this.gameObject );
            return;
        }
        instance = this;
        DontDestroyOnLoad( this.gameObject );
        // Starting with fade-in and a full timer makes the first scene open fully covered and fade
        // in.
        updateFunc = UpdateFadein;
        fadeTimer = fadeTime;
        DontDestroyOnLoad( this.gameObject );

        if( !fadeSprite )
        {
            Debug.LogError( "fadeSprite" );
        }
    }

    void Start ()
    {

    }

    private void Update ()
    {
        updateFunc();
    }

    private void UpdateDummy ()
    {

    }

    // フェードアウト処理
    private void UpdateFadeout ()
    {
        fadeTimer += Time.deltaTime;
        // Alpha is the elapsed fraction of fadeTime; with fadeTime 0.5, after 0.25 s the alpha is
        // 0.5.
        fadeSprite.alpha = fadeTimer / fadeTime;

        if( fadeTimer >= fadeTime )
        {
            // The timer is clamped so the next fade-in starts from exactly full cover.
            fadeTimer = fadeTime;
            updateFunc = UpdateDummy;

            // This releases the wait in LoadCoroutine.
            sceneChangeTiming = true;
        }
    }

    // フェードアウト処理
    private void UpdateFadeoutLate()
    {
        lateTimer += Time.deltaTime;

        // Fading waits until lateTimer reaches the delay passed to Load(sceneName, time).
        if (fadeOutLateTime <= lateTimer)
        {
            fadeTimer += Time.deltaTime;
            fadeSprite.alpha = fadeTimer / fadeTime;

            if (fadeTimer >= fadeTime)
            {
                fadeTimer = fadeTime;
                updateFunc = UpdateDummy;

                sceneChangeTiming = true;

                // Both the delay and lateTimer are reset so that the fade-in's own delay is timed
                // from zero.
                fadeOutLateTime = 0;
                lateTimer = 0f;
            }
        }
    }

    // フェードイン処理
    private void UpdateFadein ()
    {
        lateTimer += Time.deltaTime;

        // lateTimer is shared with the delayed fade-out, and fade-in starts only after
        // fadeInLateTime has passed.
        if (fadeInLateTime <= lateTimer)
        {
            fadeTimer -= Time.deltaTime;
            fadeSprite.alpha = fadeTimer / fadeTime;

            if (fadeTimer <= 0)
            {
                fadeTimer = 0;
                updateFunc = UpdateDummy;
                // The loading object is hidden once the panel is fully transparent.
                loading.SetActive(false);

                lateTimer = 0f;
            }
        }
    }

    /// <summary> シーン遷移 </summary>
    /// <param name="sceneName"> 遷移先のシーン名 </param>
    public void Load(string sceneName)
    {
        // フェードアウト終了後に遷移先に飛ぶ
        if (!string.IsNullOrEmpty(nextSceneName)) return;

        Screen.orientation = ScreenOrientation.AutoRotation;
        Time.timeScale = 1.0f;

        nextSceneName = sceneName;
        // The load starts at once, in parallel with the fade-out selected next.
        StartCoroutine(LoadCoroutine());
        updateFunc = UpdateFadeout;
        loading.SetActive(true);
    }

    public void Load(string sceneName, float time)
    {
        // フェードアウト終了後に遷移先に飛ぶ
        if (!string.IsNullOrEmpty(nextSceneName)) return;

        Screen.orientation = ScreenOrientation.AutoRotation;
        Time.timeScale = 1.0f;

        nextSceneName = sceneName;
        StartCoroutine(LoadCoroutine());
        fadeOutLateTime = time;
        updateFunc = UpdateFadeoutLate;
        loading.SetActive(true);
    }
    public IEnumerator LoadCoroutine ()
    {
        asyncOperation = Application.LoadLevelAsync( nextSceneName );
        // Loading continues, but activation is held until the fade-out is done.
        asyncOperation.allowSceneActivation = false;//このフラグがfalseだと読み込み完了、trueだと読み込み終了時にすぐ遷移する

        // フェードアウトが終わるまで待機(処理終了のフラグがたつまで待機)
        while (!sceneChangeTiming)
        {
            yield return null;
        }

        // The flag is reset so that the next transition waits again.
        sceneChangeTiming = false;
        asyncOperation.allowSceneActivation = true; //読み込みが完了した際に遷移
        while (!asyncOperation.isDone)
        {
            yield return null;
        }

        // Clearing the name reopens Load for the next request.
        nextSceneName = null;
        updateFunc = UpdateFadein;
        
    }
}
