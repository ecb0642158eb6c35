/*
 * Shows the outcome of a finished match as a scene. Init finds the Image on the scene's own
 * object. Entry first applies the chosen background sprite to that Image. It then reads the
 * result, the player count and both scores left in CGameSetting.GAME_REMAIN_DATA, and opens the
 * win or lose popup filled with them. The other lifecycle overrides only call the base.
 */
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.UI;

public class MatchResultScene : MyUGUIScene
{
    Image m_Background;

	public MatchResultScene(ESceneID id, string prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, 
                            float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f) : 
                            base(id, prefabName, isInitWhenLoadScene, isHideHUD, fadeInDuration, fadeOutDuration){ }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        // Kept so LoadSettingStyle can swap its sprite on every entry. If the object has no Image
        // this stays null, and the background change is skipped.
        m_Background = GameObject.GetComponent<Image>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        LoadSettingStyle();
        // Each value is unboxed with a direct cast, so it must have been stored as exactly a bool
        // or an int. A long or a string stored under one of these keys makes the cast throw before
        // any popup opens.
        SetResult((bool)CGameSetting.GAME_REMAIN_DATA["MATCH_RESULT"], (int)CGameSetting.GAME_REMAIN_DATA["AMOUNT_PLAYERS"], (int)CGameSetting.GAME_REMAIN_DATA["PLAYER_SCORE"],
                        (int)CGameSetting.GAME_REMAIN_DATA["BOT_SCORE"]);
    }

    public override bool OnUGUIVisible()
    {
        return base.OnUGUIVisible();
    }

    public override void OnUGUIUpdate(float deltaTime)
    {
        base.OnUGUIUpdate(deltaTime);
    }

    public override void OnUGUIExit()
    {
        base.OnUGUIExit();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
        base.OnUGUIBackKey();
    }

    public virtual void SetResult(bool isWin, int amountPlayers, int playerScore, int botScore)
    {
        if (isWin)
        {
            WinGamePopup popup = MyUGUIManager.Instance.ShowPopup(EPopupID.WinGamePopup) as WinGamePopup;
            // With exactly two players the labels read YOU and HIM. Any other count, such as 4,
            // gives OUR and THEIR.
            popup.SetResult("YOU WIN", amountPlayers == 2 ? "YOU" : "OUR", amountPlayers == 2 ? "HIM" : "THEIR", playerScore, botScore);
        }
        else
        {
            // The lose popup inherits SetResult from WinGamePopup, so it fills the same text
            // fields with the same labels.
            LoseGamePopup popup = MyUGUIManager.Instance.ShowPopup(EPopupID.LoseGamePopup) as LoseGamePopup;
            popup.SetResult("YOU LOSE", amountPlayers == 2 ? "YOU" : "OUR", amountPlayers == 2 ? "HIM" : "THEIR", playerScore, botScore);
        }
    }

    public void LoadSettingStyle()
    {
        string path = CGameSetting.GetBackgroundStylePaths(CGameSetting.BACKGROUND_STYLE_SELECTED);
        Sprite backgroundSprite = MyResourceManager.LoadSprite(path, true);

        // Leaves the current sprite in place when nothing loads from the path or the Image was not
        // found.
        if (backgroundSprite != null && this.m_Background != null)
        {
            m_Background.sprite = backgroundSprite;
        }
    }
}
