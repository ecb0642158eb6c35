/*
 * Runs a computer-controlled player that keeps its hand face down and plays on its own. OnPlayTurn
 * schedules HandleAutoPlay after m_Delay, which either uses the All Fives scoring rule or falls
 * back to the base auto-play, and then recomputes the delay for later turns. OpenDrawADomino runs
 * a coroutine that draws random dominoes from the deck until a play is possible or the deck runs
 * out, then reports the result through its callback. m_IsOpenFakeDeck is set while that coroutine
 * runs so a second one cannot start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MyClasses;
using UnityEngine;

public class CPlayerBot : CPlayer
{
    protected  Sprite m_BackDomino;
    float m_Delay;
    WaitForSeconds m_WaitTo = new WaitForSeconds(1f);
    WaitForSeconds m_WaitToShort = new WaitForSeconds(0.5f);
    bool m_IsOpenFakeDeck;

    protected override void Awake()
    {
        base.Awake();

    }

    public override void InitPlayer()
    {
        base.InitPlayer();
        // Delay before the bot's first move, growing with the opening hand size: with
        // firstDrawCards = 7 it is 0.3 * 7 + 0.65 = 2.75 seconds.
        m_Delay = 0.3f * m_Host.firstDrawCards  + 0.3f + 0.1f + 0.25f; 
        string path = CGameSetting.GetDominoesStylePaths(CGameSetting.DOMINO_STYLE_SELECTED);
        m_BackDomino = MyResourceManager.LoadSprite(path + "/domino_back", true);
    }

    public override void ClearPlayer()
    {
        base.ClearPlayer();
        m_Delay = 0.3f * m_Host.firstDrawCards  + 0.3f + 0.1f + 0.25f;
        m_IsOpenFakeDeck = false;
    }
    public override void OpenDrawADomino(Action<bool> complete)
    {
        // Repeat calls are ignored until HandleOpenDrawADomino clears the flag at its end.
        if (m_IsOpenFakeDeck) return;
        m_IsOpenFakeDeck = true;
        StartCoroutine(HandleOpenDrawADomino(complete));
    }

    IEnumerator HandleOpenDrawADomino(Action<bool> complete)
    {
        if (CheckCanPlay())
        {
            complete?.Invoke(true);
            m_Deck.CloseDeck();
        }
        else
        {
            // With no callback and no playable domino, nothing is drawn and the deck is only
            // closed.
            if(complete != null)
            {
                if(m_Deck.Count == 0)
                {
                    complete?.Invoke(false);
                    m_Deck.CloseDeck();
                }
                else
                {
                    m_Deck.OpenFakeDeck();
                    yield return m_WaitTo;
                    // Draws one domino every half second, stopping as soon as any domino in hand
                    // is playable or the deck is empty, so the callback may still receive false.
                    while(!CheckCanPlay())
                    {
                        DrawRandomADomino();
                        m_Deck.DisableRandomButtonOnDeck();
                        m_Host.OnLoadGameDisplay();
                        // Reset after each draw, so the next OnPlayTurn delay adds nothing for
                        // spawning.
                        m_DelaySpawnDomino = 0f;
                        yield return m_WaitToShort;
                        if(m_Deck.Count == 0) break;
                    }
                    complete?.Invoke(CheckCanPlay());
                }
            }
            m_Deck.CloseDeck();
        }
        m_IsOpenFakeDeck = false;
    }
    
    public override CDominoOnHand OnHandADomino(CDominoData data)
    {
        CDominoOnHand sDomino = base.OnHandADomino(data);
        if (sDomino != null && m_BackDomino != null)
        {
            // Shows the back sprite instead of the face so the bot's values stay hidden; if no
            // back sprite loaded, the face stays visible.
            sDomino.displayImg.sprite = m_BackDomino;
        }
        return sDomino;
    }
    public override CDominoOnHand OnHandADominoFast(CDominoData data)
    {
        CDominoOnHand sDomino = base.OnHandADominoFast(data);
        if (sDomino != null && m_BackDomino != null)
        {
            sDomino.displayImg.sprite = m_BackDomino;
        }
        return sDomino;
    }
    /// <summary>
    /// The bot's hand is never highlighted, so these focus overrides do nothing.
    /// </summary>
    public override void FocusAllOnHand()
    {
        return;
    }
    public override void FocusDominoesOnHand()
    {
        return;
    }

    public override void FocusHighestPointsOnHand()
    {

    }

    public override bool IsPlaying()
    {
        return m_Host.CheckTurn(this);
    }

    public override void ReloadStyle()
    {
        string path = CGameSetting.GetDominoesStylePaths(CGameSetting.DOMINO_STYLE_SELECTED);
        m_BackDomino = MyResourceManager.LoadSprite(path + "/domino_back", true);
        CDominoOnHand item;
        Sprite sprite = null;
        for (int i = 0; i < m_OnHandList.Count; i++)
        {
            item = m_OnHandList[i];
            // The face sprite comes from the deck's domino of the same name and is kept in
            // item.value, while the displayed image stays the back.
            sprite = m_Deck.FindDomino(item.value.GetName()).sprite;
            if(m_BackDomino != null)
            {
                item.displayImg.sprite = m_BackDomino;
            }
            item.value.sprite = sprite;
        }
    }
    
    public override void OnStartTurn()
    {
        if (m_Host == null || !m_Host.isGamePlaying) return;

        m_IsPlaying = true;
        isPassThisTurn = false;
        m_DelaySpawnDomino = 0f;
    }

    public override void HandleOnPlayFirstTurn()
    {
        switch (m_Mode)
        {
            case EGameMode.ALL_FIVES:
                // On the first All Fives turn the highest domino is played only if the board
                // accepts it; otherwise nothing is dropped here.
                CDominoOnHand item = GetHighestDomino();
                if(item != null && m_Board.IsOnHandCanPlay(item))
                {
                    m_Board.OnDropDominoWith(item, item.dragObject.position);
                }
                break;
            default:
                OnPlayTurn();
                break;
        }
        m_DelaySpawnDomino = 0f;
    }

    public override void OnPlayTurn()
    {
        if (m_Host == null || !m_Host.isGamePlaying) return;
        isPassThisTurn = false;
        // The call uses the current m_Delay; the line after sets the delay for later turns to 1.7
        // seconds plus m_DelaySpawnDomino.
        Invoke("HandleAutoPlay", m_Delay);
        m_Delay = 0.3f + 0.1f + 0.3f + m_DelaySpawnDomino + 1f;
    }

    public void HandleAutoPlay()
    {
        switch (m_Mode)
        {
           
            case EGameMode.ALL_FIVES:
                OnAutoPlayAllFives();
                break;
            default:
                OnAutoPlay();
                break;
        }
    }

    /// <summary>
    /// Scans the hand in order and plays the first playable domino whose points plus the board's
    /// free points give a positive multiple of five, for example 3 + 7 = 10; if none scores, it
    /// plays the first playable domino. Returns false when the game is stopped, it is not the bot's
    /// turn, or nothing can be played.
    /// </summary>
    public virtual bool OnAutoPlayAllFives()
    {
        if (m_Host == null || !m_Host.isGamePlaying) return false;
        if (!IsPlaying())
        {
            return false;
        }
        CDominoOnHand item = null;
        CDominoOnHand firstItemCanPlay = null;
        CSingleDomino toDomino = null;
        int points = 0;
        for (int i = 0; i < m_OnHandList.Count; i++)
        {
            item = m_OnHandList[i];
            if (m_Board.IsOnHandCanPlay(item, out toDomino))
            {
                if (firstItemCanPlay == null) firstItemCanPlay = item;
                points = item.GetPoints() + m_Board.GetPointsWithFree();
                if (points > 0 
                    && points % 5 == 0
                )
                {
                    // A null target means the board picks where to attach the domino.
                    if (toDomino == null)
                    {
                        m_Board.OnDropDominoWith(item, item.dragObject.position);
                    }
                    else
                    {
                        m_Board.OnDropDominoWith(item, toDomino, item.dragObject.position);
                    }
                    return true;
                }

            }
        }
        if(firstItemCanPlay != null)
        {
            m_Board.OnDropDominoWith(firstItemCanPlay, firstItemCanPlay.dragObject.position);
            return true;
        }
        return false;
    }
    
    public override void OnScaleDominoBaseEndPoint()
    {
        return;
    }

    /// <summary>
    /// Always false, so no end point is ever treated as nearest for the bot.
    /// </summary>
    public override bool IsNearestEndPoint(Vector3 value)
    {
        return false;
    }
}
