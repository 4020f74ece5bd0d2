using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent scene changer (OptionSetting.sceneTransition): the black fade over every scene, the
/// loads by build index, and the arena search panel shown while a match is looked for. A scene that
/// is loaded behind the black clears the fade itself when it is ready (MenuUI, MenuExUI, NoviceUI);
/// a battle scene is cleared here once it has loaded.
/// </summary>
public class SceneTransition : MonoBehaviour
{
    public static SceneTransition ins { get; private set; }

    public CanvasGroup fadeCanvas;
    public LoadArenaPanel loadArenaPanel;
    /// <summary>Seconds of one fade.</summary>
    public float fadeTime = 0.5f;

    Coroutine coro_Fade;
    Coroutine coro_Load;
    bool isExitingArena;

    private void Awake()
    {
        // The first instance survives scene loads (with the root it sits under); a later copy
        // destroys its own object.
        if (ins == null)
        {
            ins = this;
            DontDestroyOnLoad(transform.root.gameObject);
        }
        else if (ins != this)
        {
            Destroy(gameObject);
        }
    }

    #region 淡入淡出
    /// <summary>Fades the screen to black from where the fade stands.</summary>
    public void FadeInBlack()
    {
        Fade(fadeCanvas, fadeCanvas.alpha, 1f);
    }

    /// <summary>Starts from full black and fades to clear.</summary>
    public void BlackFadeOut(CanvasGroup canvas)
    {
        Fade(canvas, 1f, 0f);
    }

    /// <summary>Fades to clear from where the fade stands.</summary>
    public void FadeOutClear(CanvasGroup canvas)
    {
        Fade(canvas, canvas.alpha, 0f);
    }

    void Fade(CanvasGroup canvas, float from, float to)
    {
        if (coro_Fade != null)
            StopCoroutine(coro_Fade);
        coro_Fade = StartCoroutine(IFade(canvas, from, to));
    }

    IEnumerator IFade(CanvasGroup canvas, float from, float to)
    {
        // The fade blocks clicks until it is clear again, and it ends exactly on the target alpha,
        // which callers wait for.
        canvas.blocksRaycasts = true;
        float t = 0f;
        canvas.alpha = from;
        while (t < fadeTime)
        {
            yield return null;
            t += Time.unscaledDeltaTime;
            canvas.alpha = Mathf.Lerp(from, to, t / fadeTime);
        }
        canvas.alpha = to;
        canvas.blocksRaycasts = to > 0f;
        coro_Fade = null;
    }
    #endregion

    #region 場景
    public string GetNowSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }

    public int GetNowSceneIndex()
    {
        return SceneManager.GetActiveScene().buildIndex;
    }

    /// <summary>Loads at once, without a fade (a restart may be destroying this object meanwhile).</summary>
    public void LoadScene(int index)
    {
        SceneManager.LoadScene(index);
    }

    /// <summary>The menu scene, loaded behind the black; the menu clears the fade.</summary>
    public void LoadMenuScene(int index)
    {
        Load(index, false);
    }

    /// <summary>A battle scene, loaded behind the black and cleared once it has loaded.</summary>
    public void LoadGameScene(int index)
    {
        Load(index, true);
    }

    /// <summary>The tutorial, loaded behind the black; NoviceUI clears the fade.</summary>
    public void LoadNoviceScene()
    {
        Load(-1, false, "Novice");
    }

    void Load(int index, bool clearAfter, string sceneName = null)
    {
        if (coro_Load != null)
            StopCoroutine(coro_Load);
        coro_Load = StartCoroutine(ILoad(index, clearAfter, sceneName));
    }

    /// <summary>Loads by name when one is given, else by build index.</summary>
    IEnumerator ILoad(int index, bool clearAfter, string sceneName)
    {
        FadeInBlack();
        yield return new WaitForSecondsRealtime(fadeTime);
        yield return (sceneName != null) ? SceneManager.LoadSceneAsync(sceneName) : SceneManager.LoadSceneAsync(index);
        coro_Load = null;
        if (clearAfter)
            BlackFadeOut(fadeCanvas);
    }
    #endregion

    #region 競技場
    /// <summary>
    /// Shows the search panel and loads the PvP client scene, where the match is looked for; the
    /// panel closes when the fight starts or the search gives up.
    /// </summary>
    public void LoadArenaScene(BattleState battleState)
    {
        isExitingArena = false;
        loadArenaPanel.Open(battleState);
        SceneManager.LoadSceneAsync((int)SceneList.Game_PVPScene);
    }

    /// <summary>The ranked competition's match: the search starts through the master server.</summary>
    public void LoadTraditionalScene()
    {
        InitMGConnection.ins().StartPointPVP(BattleState.PVT);
    }

    public void CloseArenaSearchingPanel()
    {
        if (loadArenaPanel.gameObject.activeSelf)
            loadArenaPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaves the arena for the menu, or, when the arena let the player go to fight the bot
    /// (RemoveMatchType.pvbot), for the bot fight of the searched mode. Only the first call of a
    /// trip loads a scene, so a cancel and the disconnect it causes do not load the menu twice.
    /// </summary>
    public void ExitArena()
    {
        CloseArenaSearchingPanel();
        if (isExitingArena)
            return;
        isExitingArena = true;
        if (BattleSetup.ins() != null && BattleSetup.ins().removeMatchType == RemoveMatchType.pvbot)
        {
            MSFServerManager.ins().ClientDisconnect();
            OptionSetting.ins().battleState = BattleState.PVPBot;
            OptionSetting.ins().pvpbotBattleState = loadArenaPanel.battleState;
            OptionSetting.ins().LoadBattle();
            return;
        }
        OptionSetting.ins().LoadMenu();
    }
    #endregion
}
